using System.Configuration;

namespace Seltezo.DataFunction.Configuration
{
    /// <summary>
    /// Maps the "seltezoDataFunction" section; the providers collection is the default collection,
    /// so its elements sit directly inside the section.
    /// </summary>
    public class SeltezoDataFunctionConfiguration : ConfigurationSection 
    {
        [ConfigurationProperty("providers", IsDefaultCollection = true), ConfigurationCollection(typeof(ProviderCatalogConfigurationElementCollection))]
        public ProviderCatalogConfigurationElementCollection ProviderCatalogs
        {
            get { return (ProviderCatalogConfigurationElementCollection)base["providers"]; }
        }
    }
}
