/*
 * Configuration element naming one provider assembly; the required assemblyName attribute also
 * serves as the element's key in its collection.
 */
using System.Configuration;

namespace Seltezo.DataFunction.Configuration
{
    public class ProviderCatalogConfigurationElement : ConfigurationElement 
    {
        [ConfigurationProperty("assemblyName", IsRequired = true, IsKey = true)]
        public string AssemblyName
        {
            get { return base["assemblyName"].ToString(); }
            set { base["assemblyName"] = value; }
        }

    }
}
