using System.Collections.Generic;
using Spotfire.Dxp.Data.DataFunctions;

namespace Seltezo.DataFunction.Models
{
    /// <summary>
    /// A provider function: what is saved as a data function in the library.
    /// </summary>
    public class ProviderFunctionCatalogElement : CatalogElement
    {
        public ProviderFunctionCatalogElement(string p_path, string p_providerName) : base(p_path, p_providerName, CatalogElementType.ProviderFunction)
        {
            InputParameters = new List<InputParameter>();
            OutputParameters = new List<OutputParameter>();
        }

        public string Description { get; set; }

        public string Tags { get; set; }

        public bool AllowCache { get; set; }

        /// <summary>
        /// The library folder the data function is saved in.
        /// </summary>
        public string LibraryPath { get; set; }

        public IList<InputParameter> InputParameters { get; }

        public IList<OutputParameter> OutputParameters { get; }

        /// <summary>
        /// A parameter of the same name is replaced, so loading a function again does not repeat it.
        /// </summary>
        public void AddInputParameters(InputParameter p_parameter)
        {
            RemoveByName(InputParameters, p_parameter.Name, p_input => p_input.Name);
            InputParameters.Add(p_parameter);
        }

        public void AddOutputParameters(OutputParameter p_parameter)
        {
            RemoveByName(OutputParameters, p_parameter.Name, p_output => p_output.Name);
            OutputParameters.Add(p_parameter);
        }

        private static void RemoveByName<T>(IList<T> p_parameters, string p_name, System.Func<T, string> p_nameOf)
        {
            for (int i = p_parameters.Count - 1; i >= 0; i--)
            {
                if (p_nameOf(p_parameters[i]) == p_name)
                {
                    p_parameters.RemoveAt(i);
                }
            }
        }
    }
}
