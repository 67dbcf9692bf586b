using System.Collections.Generic;

namespace Seltezo.DataFunction.Models
{
    public class FolderCatalogElement : CatalogElement
    {
        public FolderCatalogElement(string p_path, string p_providerName) : base(p_path, p_providerName, CatalogElementType.Folder)
        {
        }

        /// <summary>
        /// A folder is reloaded at each expand, so an element already among the children is not
        /// added twice.
        /// </summary>
        public void AddChildren(IEnumerable<CatalogElement> p_children)
        {
            foreach (CatalogElement child in p_children)
            {
                if (!Children.Contains(child))
                {
                    Children.Add(child);
                }
            }
        }
    }
}
