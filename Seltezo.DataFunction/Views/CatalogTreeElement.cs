/*
 * A tree node bound to one CatalogElement that loads and shows its children on demand. Folder
 * nodes start with an empty placeholder child so the tree draws an expand glyph. Expanding a
 * folder runs the presenter's load for its element on a background thread, then on the UI thread
 * replaces the placeholder with real child nodes. Each node also listens to the presenter's
 * PropertyChanged and refreshes its children when the raised name equals its element's Path.
 * Equals, GetHashCode and the == operator all go through the bound CatalogElement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Seltezo.DataFunction.Models;
using Seltezo.DataFunction.Presenters;

namespace Seltezo.DataFunction.Views
{
    public class CatalogTreeElement : TreeNode, IDisposable, IEquatable<CatalogTreeElement>
    {
        public CatalogTreeElement(CatalogElement p_element, ProviderViewPresenter p_providerViewPresenter) : base(p_element.Name)
        {
            Name = p_element.Name;
            LazyLoading = true;
            CatalogElement = p_element;
            Presenter = p_providerViewPresenter;
            // Image index 0 is the closed folder, 1 the open folder and 2 is used for functions.
            // Elements of any other type get the folder image and a placeholder, but OnExpand
            // loads only true folders.
            switch (CatalogElement.ElementType)
            {
                case CatalogElementType.Folder :
                    StateImageIndex = 0;
                    Nodes.Add(new TreeNode(""));
                    break;
                case CatalogElementType.ProviderFunction :
                    StateImageIndex = 2;
                    break;
                default :
                    StateImageIndex = 0;
                    Nodes.Add(new TreeNode(""));
                    break;
            }
        }

        public void OnExpand(bool p_showFolderOnly = false)
        {
            if (CatalogElement.ElementType == CatalogElementType.Folder)
            {
                StateImageIndex = 1;
                using (BackgroundWorker worker = new BackgroundWorker())
                {
                    worker.DoWork += (p_sender, p_arg) =>
                    {
                        // Any exception from loading or from Invoke is caught and discarded, so
                        // the node keeps its existing children, placeholder included.
                        try
                        {
                            // When LazyLoading is set, the children are fetched from the provider
                            // first. The result is shown through TreeView.Invoke because this
                            // lambda runs off the UI thread.
                            if (LazyLoading)
                            {
                                Presenter.LoadCatalogFromProvider(CatalogElement);
                            }
                            TreeView.Invoke(new Action(() => DisplayChildren(p_showFolderOnly)));
                        }
                        catch (Exception ) { }                        
                    };
                    worker.RunWorkerAsync();
                }
            }
        }

        public void OnCollapse()
        {
            if (CatalogElement.ElementType == CatalogElementType.Folder)
            {
                StateImageIndex = 0;
            }
        }

        public void DisplayChildren(bool p_showFolderOnly = false)
        {
            // Removing non CatalogTreeElement children
            var toRemoveNodes = new List<TreeNode>();
            // This first pass removes plain TreeNodes, the placeholder in particular. They are
            // collected first because the collection cannot be changed while it is enumerated.
            foreach (TreeNode cte in Nodes)
            {
                if (cte is CatalogTreeElement)
                {
                    continue;
                }
                toRemoveNodes.Add(cte);
            }
            toRemoveNodes.ForEach(t => Nodes.Remove(t));
            // END of remove
            if (CatalogElement.ElementType == CatalogElementType.Folder)
            {
                foreach (var child in CatalogElement.Children)
                {
                    if (p_showFolderOnly && !(child is FolderCatalogElement))
                    {
                        continue;
                    }
                    // Children are matched to existing nodes by Path, so a repeated call adds only
                    // newly loaded children and never removes nodes whose elements have gone.
                    bool found = false;
                    foreach (TreeNode node in Nodes)
                    {
                        var cte = node as CatalogTreeElement;
                        if (cte != null && cte.CatalogElement.Path == child.Path)
                        {
                            found = true;
                            continue;
                        }
                    }
                    if (!found)
                    {
                        Nodes.Add(new CatalogTreeElement(child, Presenter));
                    }
                }
            }
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing Presenter unsubscribes this node. Child nodes are disposed recursively,
                // so disposing a root releases its whole subtree.
                Presenter = null;
                foreach (TreeNode node in Nodes)
                {
                    if (node is CatalogTreeElement)
                    {
                        ((CatalogTreeElement)node).Dispose();
                    }
                }
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        private ProviderViewPresenter _presenter = null;
        public ProviderViewPresenter Presenter
        {
            get { return _presenter; }
            set
            {
                if (_presenter != null)
                {
                    _presenter.PropertyChanged -= PresenterOnPropertyChanged;
                }
                _presenter = value;
                if (_presenter != null)
                {
                    _presenter.PropertyChanged += PresenterOnPropertyChanged;
                }
            }
        }

        private void PresenterOnPropertyChanged(object p_sender, PropertyChangedEventArgs p_e)
        {
            
            // The presenter uses a catalog path as the property name. Only the node with a
            // matching Path refreshes, and only once its tree has a window handle.
            if (p_e.PropertyName == CatalogElement.Path) {
                if (TreeView != null && TreeView.IsHandleCreated) {
                    TreeView.Invoke(new Action(() => DisplayChildren()));
                } 
            }
        }
        
        #region Object implementation
        
        public override bool Equals(Object p_other)
        {
            if (p_other == null)
            {
                return false;
            }
            if (Object.ReferenceEquals(this, p_other))
            {
                return true;
            }
            // Comparing GetType means a subclass node never equals a base node, even when both
            // hold the same element.
            if (p_other.GetType() != this.GetType())
            {
                return false;
            }
            return Equals((CatalogTreeElement)p_other);
        }
        
        public bool Equals(CatalogTreeElement p_other)
        {
            return (p_other != null && p_other.CatalogElement.Equals(this.CatalogElement));
        }
        
        public override int GetHashCode()
        {
            // The hash combines the runtime type name with the element's hash, so nodes that are
            // equal through Equals(object) hash alike.
            return String.Format("{0}:{1}", this.GetType().FullName ,this.CatalogElement.GetHashCode()).GetHashCode();
        }

        #endregion
        
        #region Object operators overload
        
        public static bool operator == (CatalogTreeElement p_leftCte, CatalogTreeElement p_rightCte)
        {
            // The reference checks avoid recursing into this operator. Null equals only null, and
            // a non-null left side defers to Equals(CatalogTreeElement), which compares elements.
            if (Object.ReferenceEquals(p_leftCte, null))
            {
                if (Object.ReferenceEquals(p_rightCte, null))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return p_leftCte.Equals(p_rightCte);
        }
        
        public static bool operator != (CatalogTreeElement p_leftCte, CatalogTreeElement p_rightCte)
        {
            return !(p_leftCte == p_rightCte);
        }

        #endregion

        /// <summary>
        /// Detaches from the presenter but keeps the reference, unlike setting Presenter to null.
        /// The tree view calls this when it clears the tree or its form closes.
        /// </summary>
        public void Unsubscribe()
        {
            if (_presenter != null)
            {
                _presenter.PropertyChanged -= PresenterOnPropertyChanged;
            }
        }
        
        public CatalogElement CatalogElement { get; set; }
        public bool LazyLoading { get; set; }
    }

}
