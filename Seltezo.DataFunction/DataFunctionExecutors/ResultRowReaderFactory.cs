using Spotfire.Dxp.Data;

namespace Seltezo.DataFunction.DataFunctionExecutors
{
    /// <summary>
    /// Turns a value a provider returned into a row reader the host imports.
    /// </summary>
    public abstract class ResultRowReaderFactory
    {
        public abstract DataRowReader CreateReader(string p_columnName, object p_value);
    }
}
