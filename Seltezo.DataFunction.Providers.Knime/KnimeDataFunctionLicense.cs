using Spotfire.Dxp.Application.Extension;
using Spotfire.Dxp.Framework.License;

namespace Seltezo.DataFunction.Providers.Knime
{
    /// <summary>
    /// Custom license to avoid unautorized usage of the installation
    /// </summary>
    public class KnimeDataFunctionLicense : CustomLicense
    {
		/// <summary>
		/// Block of available functions
		/// </summary>
		public class Functions : CustomLicense.Functions
        {
			/// <summary>
			/// Knime (SeltezoKnimeDataFunction)
			/// </summary>
			public static readonly LicensedFunction DataFunctionLicense = CreateLicensedFunction("SeltezoKnimeDataFunction", "Seltezo Knime Data Function", "Seltezo Knime Data Function and associated tools");
		}
	}
}
