/*
 * Turns one KNIME result value into a one-row Spotfire data reader. The value must be a Json.NET
 * token, and its token type picks the column type. Anything that is not a float, integer or
 * boolean becomes a string column holding the token's text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Dynamic;
using Seltezo.DataFunction.DataFunctionExecutors;
using log4net;
using Newtonsoft.Json.Linq;
using Spotfire.Dxp.Data;

namespace Seltezo.DataFunction.Providers.Knime
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("knime", typeof(ResultRowReaderFactory))]
    [Export(typeof(ResultRowReaderFactory))]
    public class KnimeRowReaderFactory :ResultRowReaderFactory
    {
        private static ILog Logger = LogManager.GetLogger(typeof (KnimeRowReaderFactory));
        public override DataRowReader CreateReader(string p_columnName, object p_value)
        {
            // A value that is not a JToken is logged, and null is returned instead of a reader.
            JToken jToken = p_value as JToken;
            if (jToken != null)
            {
                switch (jToken.Type)
                {
                    case JTokenType.Float:
                        // A JSON float is read as a double, the type of a Real column.
                        return new ResultDataRowReader<double>(p_columnName, DataType.Real, new List<double>() {jToken.Value<double>()});
                    case JTokenType.Integer:
                        // Value<int> converts the integer token to a 32-bit int for an Integer
                        // column.
                        return new ResultDataRowReader<int>(p_columnName, DataType.Integer, new List<int>() {jToken.Value<int>()});
                    case JTokenType.Boolean:
                        return new ResultDataRowReader<bool>(p_columnName, DataType.Boolean, new List<bool>() {jToken.Value<bool>()});
                    default:
                        // Strings, dates, objects, arrays and nulls all land here. Objects and
                        // arrays are written as their JSON text.
                        return new ResultDataRowReader<string>(p_columnName, DataType.String, new List<string>() { jToken.ToString() });
                }
            }
            else
            {
                Logger.Error("Unknown value type : " + p_value.GetType().FullName + ". Must be a " + typeof(JToken).FullName);
                return null;
            }
        }
    }
}
