/*
 * Displays a provider's function catalog as a tree and keeps it in step with a
 * ProviderViewPresenter. Assigning Presenter subscribes to its PropertyChanged and starts
 * LoadCatalog, which fetches the catalog on a background thread. The presenter's "Catalog"
 * notification then triggers OnCatalogChanged, which rebuilds the root nodes on the UI thread.
 * Clicks and double-clicks push the chosen function or folder back into the presenter, and its
 * selection notifications move the tree selection in return. ShowFolderOnly filters out non-folder
 * elements both when nodes are built and when they are expanded.
 */
using Seltezo.DataFunction.Models;
using Seltezo.DataFunction.Presenters;
using log4net.Repository.Hierarchy;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Seltezo.DataFunction.Views
{
    public partial class BaseProviderDataFunctionsView : UserControl
    {
        /// <summary>
        /// Chains with a null presenter, so nothing is subscribed or loaded until Presenter is set.
        /// </summary>
        public BaseProviderDataFunctionsView() : this("Provider", null) {}

        public BaseProviderDataFunctionsView(string p_label, ProviderViewPresenter p_presenter)
        {
            InitializeComponent();
            ProviderLabel = p_label;
            DataFunctionsTreeView = trvDataFunctions;
            // Presenter is set after InitializeComponent and DataFunctionsTreeView because a
            // non-null presenter immediately starts a catalog load that later rebuilds the tree.
            // The Load handler starts another load when the control is first loaded.
            Presenter = p_presenter;
            // event subscription
            trvDataFunctions.NodeMouseClick += OnNodeClick;
            trvDataFunctions.NodeMouseDoubleClick += OnNodeDoubleClick;
            trvDataFunctions.Disposed += OnTreeViewDisposed;
            this.ParentChanged += OnParentChanged;
            Load += OnLoad;
            this.VisibleChanged += OnVisibleChanged;
        }

        private void OnVisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                this.trvDataFunctions.Focus();
                // After a 500 ms one-shot delay, the presenter's selected function, if any, is
                // looked up in the tree and selected. If its node is not present yet, the
                // selection stays unchanged.
                var timer = new Timer() {
                    Interval = 500,
                };
                timer.Tick += (p_sender, p_args) =>
                {
                    timer.Stop();
                    if (Presenter != null && Presenter.SelectedFunctionCatalogElement != null)
                    {
                        CatalogTreeElement node = FindNode(Presenter.SelectedFunctionCatalogElement);
                        if (node != null)
                        {
                            this.trvDataFunctions.SelectedNode = node;
                        }
                    }
                };
                timer.Start();
            }
        }

        private void OnNodeClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            var node = e.Node as CatalogTreeElement;
            if (node != null)
            {
                // A single click records only function elements as the presenter's selection.
                // Clicks on folders or placeholder nodes change nothing.
                var functionElement = node.CatalogElement as ProviderFunctionCatalogElement;
                if (functionElement != null && Presenter != null)
                {
                    Presenter.SelectedFunctionCatalogElement = functionElement;
                }
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
            LoadCatalog();
        }

        private void OnParentChanged(object sender, EventArgs e)
        {
            if (ParentForm != null)
            {
                // Closing the hosting form detaches this control and its root nodes from the
                // presenter.
                ParentForm.Closed += OnParentClosed;
            }
        }

        private void OnParentClosed(object sender, EventArgs e)
        {
            Unsubscribe();
        }

        private void OnTreeViewDisposed(object sender, EventArgs e)
        {
            // Clearing Presenter detaches the control. Disposing each root node also disposes its
            // descendant nodes and clears their presenter links.
            foreach (var node in trvDataFunctions.Nodes)
            {
                Presenter = null;
                var cte = node as CatalogTreeElement;
                if (cte != null)
                {
                    cte.Dispose();
                }
            }
        }

        private void OnNodeDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            var node = e.Node as CatalogTreeElement;
            if (node != null)
            {
                var functionElement = node.CatalogElement as ProviderFunctionCatalogElement;
                if (functionElement != null)
                {
                    Presenter.Edit(functionElement);
                    return;
                }
                // A double-click on a folder makes it the presenter's selected folder. In
                // ShowFolderOnly mode, that notification closes the parent form.
                var folderElement = node.CatalogElement as FolderCatalogElement;
                if (folderElement != null)
                {
                    Presenter.SelectedFolderCatalogElement = folderElement;
                }
            }
        }

        /// <summary>
        /// Uses the same dispatch as a double-click, applied to the selected node. It does nothing
        /// when no node is selected or when the selected node is a placeholder.
        /// </summary>
        virtual public void Edit()
        {
            if (trvDataFunctions.SelectedNode != null)
            {
                var node = trvDataFunctions.SelectedNode as CatalogTreeElement;
                if (node != null)
                {
                    var functionElement = node.CatalogElement as ProviderFunctionCatalogElement;
                    if (functionElement != null)
                    {
                        Presenter.Edit(functionElement);
                        return;
                    }
                    var folderElement = node.CatalogElement as FolderCatalogElement;
                    if (folderElement != null)
                    {
                        Presenter.SelectedFolderCatalogElement = folderElement;
                    }
                }
            }
        }

        public TreeView DataFunctionsTreeView { get; }
        public string ProviderLabel { get; set; }

        private ProviderViewPresenter _presenter = null;
        public ProviderViewPresenter Presenter
        {
            get { return _presenter; }
            set
            {
                // Replacing the presenter first detaches the old one and the root nodes. It then
                // subscribes to the new presenter and starts a background load; setting null only
                // detaches.
                if (_presenter != null)
                {
                    Unsubscribe();
                }
                _presenter = value;
                if (_presenter != null)
                {
                    Subscribe();
                    LoadCatalog();
                }
            }
        }

        public bool ShowFolderOnly { get; set; }

        void Subscribe()
        {
            if (_presenter != null)
            {
                _presenter.PropertyChanged += OnPresenterPropertyChanged;
            }
        }
        void Unsubscribe()
        {
            if (_presenter != null)
            {
                _presenter.PropertyChanged -= OnPresenterPropertyChanged;
            }
            // Only root-level nodes are unsubscribed here; nested nodes keep their presenter
            // subscription.
            foreach(var node in DataFunctionsTreeView.Nodes)
            {
                CatalogTreeElement cte = node as CatalogTreeElement;
                if (cte != null)
                {
                    cte.Unsubscribe();
                }
            }
        }

        private void OnPresenterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names are matched as literal strings and must equal the names the presenter
            // raises.
            if (e.PropertyName == "Catalog")
            {
                OnCatalogChanged();
            }
            // In ShowFolderOnly mode, a folder selection closes the parent form, if there is one.
            if (e.PropertyName == "SelectedFolderCatalogElement" && ShowFolderOnly)
            {
                this.ParentForm?.Close();
            }
            if (e.PropertyName == "SelectedFunctionCatalogElement")
            {
                CatalogTreeElement node = FindNode(Presenter.SelectedFunctionCatalogElement);
                if (node != null)
                {
                    this.trvDataFunctions.SelectedNode = node;
                }
            }
        }

        /// <summary>
        /// Rebuilds the root nodes on the UI thread from a snapshot of Presenter.Catalog. Old nodes
        /// are unsubscribed before Clear so they stop reacting. Without a handle, the rebuild waits
        /// for HandleCreated, and that handler removes itself once it has run.
        /// </summary>
        protected virtual void OnCatalogChanged()
        {
            Action initTree = () =>
            {
                CatalogElement[] presenterCatalog = Presenter.Catalog.ToArray();
                foreach(var node in trvDataFunctions.Nodes)
                {
                    var cte = node as CatalogTreeElement;
                    if (cte != null)
                    {
                        cte.Unsubscribe();
                    }
                }
                trvDataFunctions.Nodes.Clear();
                foreach (CatalogElement catalog in presenterCatalog)
                {
                    AddTreeNode(catalog);
                }
            };
            if (IsHandleCreated)
            {
                Invoke(initTree);
            }
            else
            {
                EventHandler handle = null;
                handle = (p_sender, p_args) => { HandleCreated -= handle; Invoke(initTree); };
                HandleCreated += handle;
            }
        }


        public bool KeepParentOpenedOnSave { get; set; }

        virtual public void LoadCatalog()
        {
            // LoadCatalogFromProvider runs on a thread-pool thread and requires Presenter to be
            // set. The tree is not touched here; it is rebuilt later, when the presenter raises
            // "Catalog".
            using (BackgroundWorker worker = new BackgroundWorker())
            {
                worker.DoWork += (p_sender, p_arg) =>
                {
                    Presenter.LoadCatalogFromProvider();
                };
                worker.RunWorkerAsync();
            }
        }

        virtual protected void trvDataFunctions_AfterExpand(object sender, TreeViewEventArgs e)
        {
            var cte = e.Node as CatalogTreeElement;
            if (cte != null)
            {
                // Expansion is delegated to the node, which loads and shows its children in the
                // background, filtered by ShowFolderOnly.
                cte.OnExpand(ShowFolderOnly);
            }
        }
        virtual protected void trvDataFunctions_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            var cte = e.Node as CatalogTreeElement;
            if (cte != null)
            {
                cte.OnCollapse();
            }
        }

        virtual public void AddTreeNode(CatalogElement p_element, CatalogTreeElement p_treeNodeParent = null)
        {
            // In folder-only mode, a non-folder element is dropped together with any children it
            // has.
            if (ShowFolderOnly && !(p_element is FolderCatalogElement))
            {
                return;
            }
            // Each new node receives the presenter so it can react to per-path change
            // notifications.
            var newNode = new CatalogTreeElement(p_element, Presenter);
            AddTreeNode(newNode, p_treeNodeParent);
        }

        protected void AddTreeNode(CatalogTreeElement p_newNode, CatalogTreeElement p_treeNodeParent)
        {
            // If a sibling whose CatalogElement equals this one already exists, nothing is added,
            // not even the children.
            if (!NodeExists(p_newNode, p_treeNodeParent))
            {
                if (p_treeNodeParent == null)
                {
                    // A duplicate sibling Name gets a suffix: a second "Sales" becomes "Sales
                    // (1)", a third "Sales (2)". Text keeps the original name.
                    int count = DataFunctionsTreeView.Nodes.OfType<CatalogTreeElement>().Count(ce => ce.Text == p_newNode.Text);
                    p_newNode.Name = count > 0 ? $"{p_newNode.Name} ({count})" : p_newNode.Name;
                    DataFunctionsTreeView.Nodes.Add(p_newNode);
                }
                else
                {
                    int count = p_treeNodeParent.Nodes.OfType<CatalogTreeElement>().Count(ce => ce.Text == p_newNode.Text);
                    p_newNode.Name = count > 0 ? $"{p_newNode.Name} ({count})" : p_newNode.Name;
                    p_treeNodeParent.Nodes.Add(p_newNode);
                }
                // Adding children
                foreach (var child in p_newNode.CatalogElement.Children)
                {
                    // The recursion adds the whole subtree that is already loaded. A folder node
                    // still holds the empty placeholder from its constructor until DisplayChildren
                    // removes it on expand.
                    AddTreeNode(child, p_newNode);
                }
            }
        }

        public bool NodeExists(CatalogTreeElement p_newNode, CatalogTreeElement p_treeNodeParent)
        {
            // The == operator compares CatalogElement values rather than node references, so a
            // fresh node for an element already shown counts as existing. Only direct children of
            // the given parent, or the roots when it is null, are checked.
            foreach(var node in p_treeNodeParent == null ? DataFunctionsTreeView.Nodes : p_treeNodeParent.Nodes)
            {
                CatalogTreeElement cte = node as CatalogTreeElement;
                if (cte != null && cte == p_newNode)
                {
                    return true;
                }
            }
            return false;
        }

        public CatalogTreeElement FindNode(CatalogElement element, CatalogTreeElement root = null)
        {
            CatalogTreeElement find = null;
            // This is a depth-first, pre-order search that returns the first node whose
            // CatalogElement equals the element, or null; OfType skips placeholder nodes. For
            // roots A(B, C) and D, searching for C visits A, B and C, then stops before D.
            IEnumerable<CatalogTreeElement> targetNodes = root == null ? DataFunctionsTreeView.Nodes.OfType<CatalogTreeElement>() : root.Nodes.OfType<CatalogTreeElement>();
            foreach (var node in targetNodes)
            {
                if (node.CatalogElement.Equals(element))
                {
                    find = node;
                    break;
                }
                else
                {
                    find = FindNode(element, node);
                    if (find != null)
                    {
                         break;
                    }
                }
            }
            return find;
        }
    }
}
