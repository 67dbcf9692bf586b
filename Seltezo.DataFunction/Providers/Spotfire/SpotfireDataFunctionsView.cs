/*
 * Shows a provider's data-function catalog as a tree, either in the base class's library layout or
 * rebuilt from each function's slash-separated path. In path mode, a catalog change flattens every
 * function out of the presenter's catalog, regroups them into folders shared by path prefix, then
 * replaces the tree nodes on the UI thread. It is exported to MEF under "spotfire", with a new
 * instance per import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spotfire.Dxp.Application;
using Seltezo.DataFunction.Models;
using System.Windows.Forms;
using Seltezo.DataFunction.Presenters;
using Seltezo.DataFunction.Views;
using System.ComponentModel.Composition;
using Spotfire.Dxp.Framework.ApplicationModel;
using log4net;

namespace Seltezo.DataFunction.Providers.Spotfire
{
	[Export("spotfire", typeof(BaseProviderDataFunctionsView))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class SpotfireDataFunctionsView : BaseProviderDataFunctionsView
	{
		public SpotfireDataFunctionsView() : base()
		{
			CatalogDisplayMode = DisplayMode.ByLibraryPath;
			InitializeComponent();
		}

		/// <summary>
		/// MEF uses this constructor and injects the presenter exported under "spotfire"; both
		/// constructors start in the library-path layout.
		/// </summary>
		[ImportingConstructor]
		public SpotfireDataFunctionsView([Import("spotfire", typeof(ProviderViewPresenter))]SpotfireProviderViewPresenter p_presenter) : base("Spotfire", p_presenter)
		{
			CatalogDisplayMode = DisplayMode.ByLibraryPath;
			InitializeComponent();
		}

		public DisplayMode CatalogDisplayMode { get; set; }

		protected override void OnCatalogChanged()
		{
			// ByLibraryPath uses the base layout, the library tree. ByProviderPath rebuilds the tree
			// from the function paths.
			if (DisplayMode.ByLibraryPath == CatalogDisplayMode)
			{
				base.OnCatalogChanged();
			}
			else
			{
				DisplayCatalogByProviderPath();
			}
		}

		private void DisplayCatalogByProviderPath()
		{
			Action initTree = () =>
			{
				IEnumerable<CatalogElement> catalogElements = CreateCatalogFromProviderPath();
				foreach (var t in trvDataFunctions.Nodes)
				{
					if (t is CatalogTreeElement)
						((CatalogTreeElement)t).Unsubscribe();
				}
				trvDataFunctions.Nodes.Clear();
				foreach (CatalogElement e in catalogElements)
				{
					AddTreeNode(e);
				}
			};

			// Invoke needs a window handle. Before one exists, the build waits for HandleCreated,
			// once.
			if (IsHandleCreated)
			{
				Invoke(initTree);
			}
			else
			{
				EventHandler onloadrender = null;
				// The handler removes itself before building, so the tree is built on the first
				// HandleCreated only.
				onloadrender = (p_sender, p_args) => { HandleCreated -= onloadrender; Invoke(initTree); };
				HandleCreated += onloadrender;
			}
		}

		private IEnumerable<CatalogElement> CreateCatalogFromProviderPath()
		{
			IEnumerable<ProviderFunctionCatalogElement> providerFunctions = GetAllFunctions();
			List<CatalogElement> catalogElements = new List<CatalogElement>();

			Dictionary<string, FolderCatalogElement> foldersByPath = new Dictionary<string, FolderCatalogElement>();
			// The greedy ".*" makes the group capture the text after the last slash, e.g. "func"
			// for "/lib/sub/func".
			System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("^.*/(?'functionName'.+)$");
			foreach (ProviderFunctionCatalogElement p in providerFunctions)
			{
				// Stripping that name from the end leaves "/lib/sub/", which splits into "",
				// "lib", "sub", "". A path with no slash does not match, so nothing is stripped
				// and its whole text becomes one folder part.
				string[] allPathParts = new System.Text.RegularExpressions.Regex(System.Text.RegularExpressions.Regex.Escape(re.Match(p.Path).Groups["functionName"].Value) + "$").Replace(p.Path, string.Empty).Split('/');
				FolderCatalogElement currentFolder = null;
				string currentPathPart = "/";

				foreach (string s in allPathParts)
				{
					if (!string.IsNullOrWhiteSpace(s))
					{
						// Keys grow from "/" to "//lib" and then "//lib/sub"; another function
						// with the same prefix finds these folders already made and shares them.
						currentPathPart = currentPathPart + '/' + s;
						FolderCatalogElement folder;
						if (!foldersByPath.TryGetValue(currentPathPart, out folder))
						{
							FolderCatalogElement f = new FolderCatalogElement(currentPathPart, p.ProviderName);
							foldersByPath.Add(currentPathPart, f);
							if (currentFolder != null)
							{
								// A new folder goes under the previous part's folder, or at the
								// top level for the first part.
								currentFolder.AddChildren(new List<CatalogElement>() { f });
							}
							else
							{
								catalogElements.Add(f);
							}

							folder = f;
						}
						currentFolder = folder;
					}
				}
				// If the path has no non-blank part, as with "/func", the function goes to the top
				// level; otherwise it goes into its deepest folder.
				if (currentFolder != null)
				{
					currentFolder.AddChildren(new List<CatalogElement>() { p });
				}
				else
				{
					catalogElements.Add(p);
				}
			}

			return catalogElements;
		}

		/// <summary>
		/// With a null root the walk starts at the presenter's catalog and goes depth-first, adding
		/// each level's functions before those of its subfolders; folders are not returned.
		/// </summary>
		private IEnumerable<ProviderFunctionCatalogElement> GetAllFunctions(FolderCatalogElement root = null)
		{
			List<ProviderFunctionCatalogElement> allProviderFunctions = new List<ProviderFunctionCatalogElement>();
			var catalogElements = root == null ? Presenter.Catalog : root.Children;
			allProviderFunctions.AddRange(catalogElements.OfType<ProviderFunctionCatalogElement>());
			foreach (var subFolders in catalogElements.OfType<FolderCatalogElement>())
			{
				allProviderFunctions.AddRange(GetAllFunctions(subFolders));
			}
			return allProviderFunctions;
		}

		/// <summary>
		/// When ShowFolderOnly is set, functions are dropped and only folders get nodes.
		/// </summary>
		public override void AddTreeNode(CatalogElement p_element, CatalogTreeElement p_treeNodeParent = null)
		{
			if (ShowFolderOnly && !(p_element is FolderCatalogElement))
			{
				return;
			}
			//Add child
			CatalogTreeElement c = new CatalogTreeElement(p_element, Presenter) { LazyLoading = false };
			AddTreeNode(c, p_treeNodeParent);
		}
	}
}
