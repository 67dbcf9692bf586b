/*
 * Collection of provider assembly elements, keyed by assembly name, with typed lookup and
 * replacement by position or by key.
 */
using System.Configuration;

namespace Seltezo.DataFunction.Configuration
{
    public class ProviderCatalogConfigurationElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ProviderCatalogConfigurationElement();
        }

        /// <summary>
        /// The assembly name is the key, so BaseGet(key) and the string indexer find elements by
        /// that name.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ProviderCatalogConfigurationElement) element).AssemblyName;
        }

        public ProviderCatalogConfigurationElement this[int index]
        {
            get { return (ProviderCatalogConfigurationElement)BaseGet(index); }
            // An existing element at the index is removed first, so the new one takes its place
            // rather than shifting it along.
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        new public ProviderCatalogConfigurationElement this[string key]
        {
            get { return (ProviderCatalogConfigurationElement)BaseGet(key); }
            // An element found under the key is removed and the new one is appended, so it moves
            // to the end of the collection rather than keeping its old position.
            set
            {
                if (BaseGet(key) != null)
                {
                    BaseRemoveAt(BaseIndexOf(BaseGet(key)));
                }
                BaseAdd(value);
            }
        }
    }
}
