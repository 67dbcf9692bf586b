using System;
using System.Collections.Generic;
using System.Linq;

namespace Seltezo.DataFunction.Models
{
    /// <summary>
    /// An entry of a provider's catalog. Equality and hashing follow the provider and the path, so
    /// an element loaded again compares equal to the one already shown.
    /// </summary>
    public abstract class CatalogElement : IEquatable<CatalogElement>
    {
        protected CatalogElement(string p_path, string p_providerName, CatalogElementType p_elementType)
        {
            Path = p_path;
            ProviderName = p_providerName;
            ElementType = p_elementType;
            // The name is the last segment of the path, e.g. "/Group/Flow" gives "Flow".
            Name = (p_path ?? string.Empty).TrimEnd('/').Split('/').Last();
            Children = new List<CatalogElement>();
        }

        public string Name { get; set; }

        public string Path { get; }

        public string ProviderName { get; }

        public CatalogElementType ElementType { get; }

        public IList<CatalogElement> Children { get; }

        #region Object implementation

        public override bool Equals(object p_other)
        {
            return Equals(p_other as CatalogElement);
        }

        public bool Equals(CatalogElement p_other)
        {
            return p_other != null && p_other.ProviderName == ProviderName && p_other.Path == Path;
        }

        public override int GetHashCode()
        {
            return string.Format("{0}|{1}", ProviderName, Path).GetHashCode();
        }

        #endregion
    }
}
