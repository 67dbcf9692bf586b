/*
 * Provider model that works directly with the Spotfire library. It is exported under the name
 * "spotfire", with a new instance for each import. It reads the catalog by walking library folders
 * below another provider model's default path and turning each stored data function into a
 * ProviderFunctionCatalogElement. It saves such elements back as data function definitions whose
 * settings record the provider path and provider name. Saving creates any missing folders along
 * the target library path, and deleting removes the data function found at the library path plus
 * the name.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Seltezo.DataFunction.Context;
using Seltezo.DataFunction.Models;
using Seltezo.DataFunction.TypeIdentifiers;
using Spotfire.Dxp.Data.DataFunctions;
using Spotfire.Dxp.Framework.ApplicationModel;
using Spotfire.Dxp.Framework.Library;

namespace Seltezo.DataFunction.Providers.Spotfire
{

    [Export("spotfire", typeof(BaseProviderModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SpotfireProviderModel : BaseProviderModel
    {
        public override void Initialize(string p_defaultLibraryPath)
        {

        }

        /// <summary>
        /// Supplies the default library path when the catalog is read from the root. It is set
        /// through the view presenter's OtherProviderPresenter, and while it is null
        /// LoadCatalogFromProvider returns an empty list.
        /// </summary>
        public BaseProviderModel OtherProviderModel { get; set; }



        public SpotfireProviderModel()
        {


        }

        /// <summary>
        /// Reports valid in every case.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Recursive. With no element, the walk starts at OtherProviderModel.DefaultLibraryPath;
        /// otherwise it starts at the element's path. Subfolders come first, each filled with its
        /// own children, and the data functions placed directly in the folder follow them.
        /// </summary>
        public override IList<CatalogElement> LoadCatalogFromProvider(CatalogElement p_rootElement = null)
        {
            var results = new List<CatalogElement>();

            if (OtherProviderModel != null)
            {
                string rootPath = p_rootElement != null ? p_rootElement.Path : OtherProviderModel.DefaultLibraryPath;

                var libraryManager = ApplicationContext.Context.GetService<LibraryManager>();

                LibraryItem rootItem;
                // A root folder that cannot be found gives an empty list rather than an error.
                if (libraryManager.TryGetItem(rootPath, LibraryItemType.Folder, out rootItem,
                    LibraryItemRetrievalOption.IncludePath, LibraryItemRetrievalOption.IncludeProperties))
                {
                    //contain folders

                    foreach (LibraryItem folder in libraryManager.Search(string.Format("type:folder parent_id::{0}", rootItem.Id), LibraryItemRetrievalOption.IncludePath, LibraryItemRetrievalOption.IncludeProperties))
                    {
                        // Folders are tagged with the spotfire provider name, whatever provider
                        // the functions inside them belong to.
                        var newFolder = new FolderCatalogElement(folder.Path, "spotfire");

                        results.Add(newFolder);
                        // Each subfolder recurses with its own path, so the whole tree below the
                        // root is read depth first before the next sibling.
                        IList<CatalogElement> innerResults = LoadCatalogFromProvider(newFolder);
                        newFolder.AddChildren(innerResults);

                    }

                    foreach (LibraryItem df in libraryManager.Search(string.Format("type:datafunction parent_id::{0}", rootItem.Id), LibraryItemRetrievalOption.IncludePath, LibraryItemRetrievalOption.IncludeProperties))
                    {

                        var threadService = ApplicationContext.Context.GetService<ApplicationThread>();
                        CatalogElement newElement = null;

                        ManualResetEvent resetEvent = new ManualResetEvent(false);
                        System.Exception loadError = null;

                        // Each definition is loaded and converted on a worker thread while this
                        // thread waits on resetEvent, so items are added one at a time and in
                        // search order. A failure there is raised again on this thread.
                        threadService.ExecuteOnWorkerThread("DFLoadingthread",
                            delegate
                            {
                                try
                                {
                                    DataFunctionDefinition dataFunction = DataFunctionDefinition.Load(df, libraryManager);

                                    newElement = LoadFrom(dataFunction);
                                }
                                catch (System.Exception e)
                                {
                                    loadError = e;
                                }

                                resetEvent.Set();

                            });
                        // The event is disposed only after the wait returns, which happens once
                        // the worker has called Set.
                        resetEvent.WaitOne();
                        resetEvent.Dispose();
                        if (loadError != null)
                        {
                            // The worker's exception is wrapped with its message and kept as the
                            // inner exception, so one failing item stops the whole load.
                            throw new System.ApplicationException(loadError.Message, loadError);
                        }

                        results.Add(newElement);

                    }

                }


            }
            return results;
        }

        public override void LoadProviderFunction(ProviderFunctionCatalogElement p_functionElement)
        {

        }

        /// <summary>
        /// Builds a definition from the element, choosing the type identifier by provider name and
        /// copying the parameters. It saves the definition in the folder at the element's
        /// LibraryPath under its Name, with keywords made of the provider name and any tags.
        /// </summary>
        public void SaveSpotfireDataFunction(ProviderFunctionCatalogElement p_function)
        {
            var libraryManager = ApplicationContext.Context.GetService<LibraryManager>();

            var dataFunctionBuilder = new DataFunctionDefinitionBuilder(p_function.Name, TypeIdentifiersFactory.GetProviderDataFunctionTypeIdentifier(p_function.ProviderName))
            {
                Description = p_function.Description,
                FunctionName = p_function.Name,
                AllowCaching = p_function.AllowCache

            };

            foreach (InputParameter inputParameter in p_function.InputParameters)
            {
                dataFunctionBuilder.InputParameters.Add(inputParameter);
            }
            foreach (OutputParameter outputParameter in p_function.OutputParameters)
            {
                dataFunctionBuilder.OutputParameters.Add(outputParameter);
            }
            // These two settings are what LoadFrom reads back to restore Path and ProviderName.
            dataFunctionBuilder.Settings.Add("path", p_function.Path);
            dataFunctionBuilder.Settings.Add("providerName", p_function.ProviderName);

            DataFunctionDefinition dataFunction = dataFunctionBuilder.Build();


            LibraryItem itemFolder = GetLibraryFolder(p_function, libraryManager);
            // Nothing is saved when no folder is returned.
            if (itemFolder != null)
            {
                DataFunctionDefinition dataFunctionSaved;


                if (string.IsNullOrWhiteSpace(p_function.Tags))
                {
                    dataFunction.SaveAs(itemFolder, p_function.Name, new List<string> { p_function.ProviderName }, out dataFunctionSaved);

                }

                else
                {
                    var keywords = new List<string> { p_function.ProviderName };
                    // Tags are split on commas without trimming, so the tags "a, b" with provider
                    // "p" give the keywords p, a and " b".
                    keywords.AddRange(p_function.Tags.Split(','));

                    dataFunction.SaveAs(itemFolder, p_function.Name, keywords, out dataFunctionSaved);
                }

            }
        }

        /// <summary>
        /// Looks the definition up in the library to get its path and keywords, and throws if it is
        /// not there. The provider name comes from the providerName setting, or otherwise is
        /// derived from the definition's service type.
        /// </summary>
        public CatalogElement LoadFrom(DataFunctionDefinition p_dfDefinition)
        {

            LibraryManager libraryManager = ApplicationContext.Context.GetService<LibraryManager>();

            LibraryItem libraryItem;
            if (libraryManager.TryGetItem(p_dfDefinition.LibraryIdentifier, out libraryItem, LibraryItemRetrievalOption.IncludePath, LibraryItemRetrievalOption.IncludeProperties))
            {

                string providerName = p_dfDefinition.Settings.ContainsKey("providerName") ? p_dfDefinition.Settings["providerName"] : TypeIdentifiersFactory.GetProviderNameFromExecutorTypeIdentifier(p_dfDefinition.ServiceType);
                // Removes a trailing /DisplayName from the item path to get the containing folder.
                // For the path /A/B/Calc and the display name Calc, libraryPath is /A/B. Escape
                // makes characters such as dots match literally.
                var trailingDisplayName = new Regex("/" + Regex.Escape(p_dfDefinition.DisplayName) + "$");

                string libraryPath = trailingDisplayName.Replace(libraryItem.Path, string.Empty);


                // A data function saved without a provider path, e.g. by another tool, keeps its
                // library path.
                var providerFunctionCatalogElement = new ProviderFunctionCatalogElement(p_dfDefinition.Settings.ContainsKey("path") ? p_dfDefinition.Settings["path"] : libraryItem.Path, providerName);

                providerFunctionCatalogElement.LibraryPath = libraryPath;

                providerFunctionCatalogElement.AllowCache = p_dfDefinition.AllowCaching;
                providerFunctionCatalogElement.Description = p_dfDefinition.Description;
                // The keywords come back joined with commas, and they include the provider name
                // keyword that is added on save.
                providerFunctionCatalogElement.Tags = string.Join(",", libraryItem.Properties.Keywords.ToArray());
                providerFunctionCatalogElement.Name = p_dfDefinition.DisplayName;

                foreach (InputParameter inputParameter in p_dfDefinition.InputParameters)
                {
                    providerFunctionCatalogElement.InputParameters.Add(inputParameter);
                }

                foreach (OutputParameter outputParameter in p_dfDefinition.OutputParameters)
                {
                    providerFunctionCatalogElement.OutputParameters.Add(outputParameter);
                }
                return providerFunctionCatalogElement;
            }

            throw new System.ApplicationException(string.Format("{0} was not found in library. Please Check library and/or permissions.", p_dfDefinition.LibraryIdentifier));

        }

        /// <summary>
        /// Returns the folder at LibraryPath. When it is not found, the folder is built one segment
        /// at a time from the root, creating only the folders that are missing.
        /// </summary>
        private static LibraryItem GetLibraryFolder(ProviderFunctionCatalogElement p_function, LibraryManager p_libraryManager = null)
        {
            if (p_libraryManager == null)
            {
                p_libraryManager = ApplicationContext.Context.GetService<LibraryManager>();
            }

            LibraryItem itemFolder = null;

            if (!p_libraryManager.TryGetItem(p_function.LibraryPath, LibraryItemType.Folder, out itemFolder))
            {

                string[] folderNames = p_function.LibraryPath.Split('/');
                string currFolderPath = "/";
                // A path starting with / splits to an empty first segment, so the walk begins at
                // index 1. For /A/B the segments are "", "A" and "B", and the loop checks /A and
                // then /A/B, creating each folder under its parent when it is absent.
                int i = 1;

                do
                {
                    LibraryItem parentFolder;

                    if (p_libraryManager.TryGetItem(currFolderPath, LibraryItemType.Folder, out parentFolder))
                    {
                        if (!p_libraryManager.TryGetItem(currFolderPath + folderNames[i], LibraryItemType.Folder, out itemFolder))
                            itemFolder = p_libraryManager.CreateFolder(parentFolder, folderNames[i], new LibraryItemMetadataSettings());

                    }
                    else
                    {
                        // A parent that cannot be found ends the walk with an error that names
                        // that path.
                        throw new System.ApplicationException("Parent library item " + currFolderPath + " doesn't exists, check your permissions or the parent folder.");
                    }

                    currFolderPath = currFolderPath + folderNames[i] + "/";
                    i++;
                } while (i < folderNames.Length);

            }
            return itemFolder;
        }


        /// <summary>
        /// No remote sign-in takes place. Login and Logout only set IsAuthenticated.
        /// </summary>
        public override void Login()
        {
            IsAuthenticated = true;
        }

        public override void Logout()
        {
            IsAuthenticated = false;
        }

        /// <summary>
        /// Deletes the data function at LibraryPath/Name, and does nothing if no data function is
        /// found there.
        /// </summary>
        public override void Delete(ProviderFunctionCatalogElement p_functionElement)
        {
            LibraryManager libraryManager = ApplicationContext.Context.GetService<LibraryManager>();

            var path = p_functionElement.LibraryPath + "/" + p_functionElement.Name;


            LibraryItem libraryItem;
            if (libraryManager.TryGetItem(path, LibraryItemType.DataFunction, out libraryItem))
            {
                libraryManager.Delete(libraryItem);
            }
        }
    }


}
