/*
 * Registers the KNIME data functions administration tool with MEF under both the "knime" contract
 * name and the unnamed contract. It passes the provider key, license feature and title to the
 * shared base tool.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Seltezo.DataFunction.Presenters;
using Seltezo.DataFunction.Tools;

namespace Seltezo.DataFunction.Providers.Knime
{
    [Export("knime", typeof(BaseDataFunctionsAdministrationTool))]
    [Export(typeof(BaseDataFunctionsAdministrationTool))]
    public class KnimeProviderDataFunctionsAdministrationTool : BaseDataFunctionsAdministrationTool
    {
        public KnimeProviderDataFunctionsAdministrationTool() : base("knime",  KnimeDataFunctionLicense.Functions.DataFunctionLicense, "Seltezo Knime data functions Administration")
        {

        }

    }
}
