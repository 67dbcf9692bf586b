/*
 * Sits between the provider views and a BaseProviderModel. Each operation calls the model and
 * copies what the views need into the presenter's own notifying properties. Most operations catch
 * exceptions and turn them into a LogMessage in LastMessage. Views learn of results only through
 * PropertyChanged and the Editing, BeforeDelete, AfterDelete and DataFunctionSaved events. Saving
 * always uses the model exported as "spotfire", whatever provider the presenter shows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Seltezo.DataFunction.Context;
using Seltezo.DataFunction.Models;
using Seltezo.DataFunction.Providers.Spotfire;
using Spotfire.Dxp.Framework.Library;

namespace Seltezo.DataFunction.Presenters
{
    /// <summary>
    /// Presents a provider's catalog to the views: login, catalog and folder loading, edit, delete
    /// and save of a function. Each property raises PropertyChanged with its name, which the views
    /// compare as plain strings.
    /// </summary>
    public abstract class ProviderViewPresenter : INotifyPropertyChanged
    {
        /// <summary>
        /// Subclasses can reach the model directly through this field. Writing the field skips the
        /// PropertyChanged that ProviderModel raises.
        /// </summary>
        protected BaseProviderModel _providerModel;
        private bool _isAuthenticated;
        private LogMessage _lastMessage;
        /// <summary>
        /// Starts as an empty list so views can enumerate Catalog before the first load.
        /// </summary>
        private IEnumerable<CatalogElement> _catalog = new List<CatalogElement>();
        private ProviderFunctionCatalogElement _selectedFunctionCatalogElement;
        private FolderCatalogElement _selectedFolderCatalogElement;

        protected ProviderViewPresenter(BaseProviderModel p_providerModel, string p_providerName)
        {
            // ProviderName is get-only and set only here. ProviderModel's setter raises
            // PropertyChanged during construction, before any view can have subscribed.
            ProviderName = p_providerName;
            ProviderModel = p_providerModel;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<CancelEventArgs> Editing;

        public event EventHandler<DeleteFunctionCancelEventArgs> BeforeDelete;

        public event EventHandler<EventArgs> AfterDelete;

        public event EventHandler<EventArgs> DataFunctionSaved;

        protected virtual void OnPropertyChanged([CallerMemberName] string p_propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p_propertyName));
        }

        #region Properties

        public virtual BaseProviderModel ProviderModel
        {
            get { return _providerModel; }
            protected set
            {
                _providerModel = value;
                OnPropertyChanged();
            }
        }

        public string ProviderName { get; }

        /// <summary>
        /// The provider's display name: its name with a capital, e.g. "Knime".
        /// </summary>
        public string Label
        {
            // Only the first character is upper-cased. For example, "knime" gives "Knime" and
            // "KNIME" stays as it is. Null or empty is returned unchanged.
            get { return string.IsNullOrEmpty(ProviderName) ? ProviderName : ProviderName.Substring(0, 1).ToUpper() + ProviderName.Substring(1); }
        }

        public bool IsAuthenticated
        {
            get { return _isAuthenticated; }
            protected set
            {
                _isAuthenticated = value;
                OnPropertyChanged();
            }
        }

        public LogMessage LastMessage
        {
            get { return _lastMessage; }
            protected set
            {
                _lastMessage = value;
                OnPropertyChanged();
            }
        }

        public IEnumerable<CatalogElement> Catalog
        {
            get { return _catalog; }
            protected set
            {
                _catalog = value;
                OnPropertyChanged();
            }
        }

        public ProviderFunctionCatalogElement SelectedFunctionCatalogElement
        {
            get { return _selectedFunctionCatalogElement; }
            set
            {
                _selectedFunctionCatalogElement = value;
                OnPropertyChanged();
            }
        }

        public FolderCatalogElement SelectedFolderCatalogElement
        {
            get { return _selectedFolderCatalogElement; }
            set
            {
                _selectedFolderCatalogElement = value;
                OnPropertyChanged();
            }
        }

        #endregion Properties

        #region Operations

        public virtual void Login()
        {
            try
            {
                // A failed login is logged, not thrown. IsAuthenticated is still copied
                // afterwards, so it always ends as the model reports.
                ProviderModel.Login();
            }
            catch (Exception e)
            {
                LogMessage("Login failed : " + e.Message, LogMessageType.Error, e.ToString());
            }
            IsAuthenticated = ProviderModel.IsAuthenticated;
        }

        public virtual void Logout()
        {
            // Unlike Login, an exception from the model's Logout reaches the caller, and
            // IsAuthenticated is then not updated.
            ProviderModel.Logout();
            IsAuthenticated = ProviderModel.IsAuthenticated;
        }

        /// <summary>
        /// With no root the whole catalog is loaded. A folder root gets its children, and
        /// PropertyChanged is then raised with the folder's path as the name, which the folder's
        /// tree node listens for.
        /// </summary>
        public void LoadCatalogFromProvider(CatalogElement p_rootElement = null)
        {
            try
            {
                if (p_rootElement == null)
                {
                    Catalog = ProviderModel.LoadCatalogFromProvider();
                }
                else
                {
                    // Children are attached only when the root is a FolderCatalogElement. For
                    // other element types the loaded list is not kept, but the path notification
                    // below still fires.
                    IList<CatalogElement> children = ProviderModel.LoadCatalogFromProvider(p_rootElement);
                    (p_rootElement as FolderCatalogElement)?.AddChildren(children);
                    OnPropertyChanged(p_rootElement.Path);
                }
            }
            catch (Exception e)
            {
                // A failure in the model call leaves Catalog and the folder's children as they
                // were.
                LogMessage("Error while loading the catalog : " + e.Message, LogMessageType.Error, e.ToString());
            }
        }

        /// <summary>
        /// Loads the function from the provider, selects it and raises Editing so a view opens the
        /// editor on it.
        /// </summary>
        public void Edit(ProviderFunctionCatalogElement p_functionElement)
        {
            try
            {
                // The model loads first. If it throws, the selection does not change and Editing
                // is not raised.
                ProviderModel.LoadProviderFunction(p_functionElement);
                SelectedFunctionCatalogElement = p_functionElement;
                Editing?.Invoke(this, new CancelEventArgs());
            }
            catch (Exception e)
            {
                LogMessage("Error while loading " + p_functionElement.Name + " : " + e.Message, LogMessageType.Error, e.ToString());
            }
        }

        /// <summary>
        /// A subscriber of BeforeDelete can cancel; otherwise the function is deleted, AfterDelete is
        /// raised and the catalog reloads.
        /// </summary>
        public void Delete(ProviderFunctionCatalogElement p_functionElement)
        {
            var args = new DeleteFunctionCancelEventArgs(p_functionElement);
            // All subscribers share one args object, so whatever Cancel holds after the last one
            // runs decides.
            BeforeDelete?.Invoke(this, args);
            if (args.Cancel)
            {
                return;
            }
            try
            {
                // AfterDelete and the reload happen only if the model's Delete returns.
                // LoadCatalogFromProvider logs its own errors, so a failed reload never reaches
                // this catch.
                ProviderModel.Delete(p_functionElement);
                AfterDelete?.Invoke(this, EventArgs.Empty);
                LoadCatalogFromProvider();
            }
            catch (Exception e)
            {
                LogMessage("Error while deleting " + p_functionElement.Name + " : " + e.Message, LogMessageType.Error, e.ToString());
            }
        }

        /// <summary>
        /// Whether the library holds a data function at the function's library path and name.
        /// </summary>
        public bool DataFunctionExists(ProviderFunctionCatalogElement p_functionElement)
        {
            LibraryItem item;
            // The key is LibraryPath + "/" + Name; for example, "/Functions" and "Score" give
            // "/Functions/Score". Only an item of type DataFunction counts, and the item found is
            // discarded. Exceptions are not caught here.
            return ApplicationContext.Context.GetService<LibraryManager>().TryGetItem(p_functionElement.LibraryPath + "/" + p_functionElement.Name, LibraryItemType.DataFunction, out item);
        }

        /// <summary>
        /// Saves the selected function as a data function in the library.
        /// </summary>
        public void SaveDataFunction()
        {
            // Reads the selection once, so the function that is saved is the same one named in the
            // messages.
            ProviderFunctionCatalogElement function = SelectedFunctionCatalogElement;
            try
            {
                // The export is cast with as, so a model of another type gives null. The next line
                // then throws, and that is logged like any other save error.
                var spotfireModel = ApplicationContext.Context.GetProviderExportedValue<BaseProviderModel>("spotfire") as SpotfireProviderModel;
                spotfireModel.SaveSpotfireDataFunction(function);
                LogMessage("Data function " + function.Name + " saved in " + function.LibraryPath);
                // Raised only after the save and its info message have succeeded.
                DataFunctionSaved?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                LogMessage("Error while saving " + function.Name + " : " + e.Message, LogMessageType.Error, e.ToString());
            }
        }

        protected virtual LogMessage LogMessage(string p_message, LogMessageType p_messageType = LogMessageType.Info, string p_details = null)
        {
            // For example, a Label of "Knime" gives the title "Knime Data function by Seltezo".
            // Without details, the message text is used again.
            var message = new LogMessage
            {
                Title = Label + " Data function by Seltezo",
                Message = p_message,
                Details = p_details ?? p_message,
                MessageType = p_messageType
            };
            // Every message, info or error, replaces LastMessage and raises its PropertyChanged.
            // Earlier messages are not kept.
            LastMessage = message;
            return message;
        }

        #endregion Operations
    }
}
