/*
 * Coordinates an administration view between a chosen provider's view presenter and the Spotfire
 * library presenter. The constructor looks both presenters up by export name. It sets the provider
 * presenter first, so that its authentication state is copied, and then links the Spotfire
 * presenter to it so the library catalog can be read from that provider's default path. Events
 * from both presenters are raised again or turned into property change notifications for the view,
 * and a save through the provider presenter reloads the catalog. Login, Logout, Delete and Edit
 * simply forward to the presenter that does the work.
 */
using Seltezo.DataFunction.Context;
using Seltezo.DataFunction.Models;
using Seltezo.DataFunction.Providers.Spotfire;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Seltezo.DataFunction.Presenters
{
    public class DataFunctionsAdministrationPresenter : INotifyPropertyChanged
    {
        /// <summary>
        /// Format strings for the status message, where {0} is filled with the provider presenter's
        /// Label.
        /// </summary>
        private static readonly Dictionary<string, string> InfoLabelsTemplate =
    new Dictionary<string, string>
    {
        { "not_connected", "Not Connected to {0}" },
        { "connected", "Connected to {0}"}
    };

        public string ProviderName
        {
            get
            {
                return _providerName;
            }
            set
            {
                _providerName = value;
                OnPropertyChanged("ProviderName");
            }
        }

        public ProviderViewPresenter CurrentProviderViewPresenter
        {
            get
            {
                return _currentProviderViewPresenter;
            }
            // The old presenter is unhooked before the new one is hooked, so a replaced presenter
            // no longer drives this object. IsAuthenticated is reset and then copied from the new
            // presenter, and each of these steps also refreshes LastMessage.
            set
            {
                if (_currentProviderViewPresenter != null)
                {
                    _currentProviderViewPresenter.DataFunctionSaved -= OnDataFunctionSaved;
                    _currentProviderViewPresenter.PropertyChanged -= OnCurrentProviderViewPresenterPropertyChanged;
                    // This runs while the old presenter is still current, because the
                    // IsAuthenticated setter reads its Label to build the message.
                    IsAuthenticated = false;
                }

                _currentProviderViewPresenter = value;

                if (_currentProviderViewPresenter != null)
                {
                    _currentProviderViewPresenter.PropertyChanged += OnCurrentProviderViewPresenterPropertyChanged;
                    _currentProviderViewPresenter.DataFunctionSaved += OnDataFunctionSaved;
                    IsAuthenticated = _currentProviderViewPresenter.IsAuthenticated;
                }
                OnPropertyChanged("CurrentProviderViewPresenter");
            }
        }

        /// <summary>
        /// A save through the provider presenter refreshes the Spotfire catalog, so the new
        /// function shows up in the list.
        /// </summary>
        private void OnDataFunctionSaved(object sender, EventArgs e)
        {
            LoadExistingDataFunctionsForProvider();
        }

        public SpotfireProviderViewPresenter CurrentSpotfireViewPresenter
        {
            get
            {
                return _currentSpotfireViewPresenter;
            }
            // Subscriptions are swapped in the same way as for CurrentProviderViewPresenter, but
            // no change notification is raised for this property itself. The view hears about
            // changes through the forwarded Catalog and SelectedFunctionCatalogElement
            // notifications.
            set
            {
                if (_currentSpotfireViewPresenter != null)
                {
                    _currentSpotfireViewPresenter.DataFunctionSaved -= OnCurrentSpotfireViewPresenterDataFunctionSaved;
                    _currentSpotfireViewPresenter.PropertyChanged -= OnCurrentSpotfireViewPresenterPropertyChanged;
                    _currentSpotfireViewPresenter.BeforeDelete -= OnBeforeDelete;
                    _currentSpotfireViewPresenter.AfterDelete -= OnAfterDelete;
                    _currentSpotfireViewPresenter.Editing -= CurrentSpotfireViewPresenterEditing;
                }
                _currentSpotfireViewPresenter = value;

                if (_currentSpotfireViewPresenter != null)
                {
                    _currentSpotfireViewPresenter.DataFunctionSaved += OnCurrentSpotfireViewPresenterDataFunctionSaved;
                    _currentSpotfireViewPresenter.PropertyChanged += OnCurrentSpotfireViewPresenterPropertyChanged;
                    _currentSpotfireViewPresenter.BeforeDelete += OnBeforeDelete;
                    _currentSpotfireViewPresenter.AfterDelete += OnAfterDelete;
                    _currentSpotfireViewPresenter.Editing += CurrentSpotfireViewPresenterEditing;

                }
            }
        }

        /// <summary>
        /// The same CancelEventArgs object is passed on, so a Cancel set by a handler here is seen
        /// by the Spotfire presenter that raised the event.
        /// </summary>
        public event EventHandler<CancelEventArgs> Editing;

        private void CurrentSpotfireViewPresenterEditing(object sender, CancelEventArgs e)
        {
            Editing?.Invoke(sender, e);
        }

        public event EventHandler<EventArgs> AfterDelete;

        private void OnAfterDelete(object sender, System.EventArgs e)
        {
            AfterDelete?.Invoke(sender, e);
        }

        public event EventHandler<DeleteFunctionCancelEventArgs> BeforeDelete;


        private void OnBeforeDelete(object sender, DeleteFunctionCancelEventArgs e)
        {
            BeforeDelete?.Invoke(sender, e);
        }


        public event EventHandler<EventArgs> DataFunctionSaved;

        private void RaiseDataFunctionSaved()
        {
            DataFunctionSaved?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Saves from the Spotfire presenter are raised again with this presenter as the sender,
        /// unlike the delete and edit events, which keep the original sender.
        /// </summary>
        private void OnCurrentSpotfireViewPresenterDataFunctionSaved(object sender, System.EventArgs e)
        {
            RaiseDataFunctionSaved();
        }
        /// <summary>
        /// Only two property names are forwarded, each with the CurrentSpotfireViewPresenter.
        /// prefix so that it names the nested path. Other property changes are ignored.
        /// </summary>
        private void OnCurrentSpotfireViewPresenterPropertyChanged(object p_sender, PropertyChangedEventArgs p_e)
        {
            if (p_e.PropertyName == "Catalog")
            {
                OnPropertyChanged("CurrentSpotfireViewPresenter.Catalog");
            }
            if (p_e.PropertyName == "SelectedFunctionCatalogElement")
            {
                OnPropertyChanged("CurrentSpotfireViewPresenter.SelectedFunctionCatalogElement");
            }
        }

        /// <summary>
        /// Mirrors the provider presenter's authentication state and last message into this
        /// object's own properties.
        /// </summary>
        private void OnCurrentProviderViewPresenterPropertyChanged(object p_sender, PropertyChangedEventArgs p_e)
        {
            if (p_e.PropertyName == "IsAuthenticated")
            {
                IsAuthenticated = CurrentProviderViewPresenter.IsAuthenticated;


            }
            if (p_e.PropertyName == "LastMessage")
            {
                LastMessage = CurrentProviderViewPresenter.LastMessage;
            }
        }

        public bool IsAuthenticated
        {
            get
            {
                return _isAuthenticated;
            }
            // Every assignment, even one that does not change the value, replaces LastMessage with
            // a status message, so two notifications follow: LastMessage, then IsAuthenticated.
            // CurrentProviderViewPresenter must be non-null here because its Label is read. For
            // example, a Label of Source and a value of true give "Connected to Source" with the
            // title "Source Authentication".
            private set
            {
                _isAuthenticated = value;

                string infoMessage =
                    value
                        ? string.Format(InfoLabelsTemplate["connected"], CurrentProviderViewPresenter.Label)
                        : string.Format(InfoLabelsTemplate["not_connected"], CurrentProviderViewPresenter.Label);

                LastMessage = new LogMessage
                {
                    Title = CurrentProviderViewPresenter.Label + " Authentication",
                    Message = infoMessage,
                    Details = infoMessage
                };

                OnPropertyChanged("IsAuthenticated");
            }
        }

        /// <summary>
        /// The provider name is the export name used to find the provider presenter. The Spotfire
        /// presenter is found under "spotfire", and the cast gives null if that export is of
        /// another type.
        /// </summary>
        public DataFunctionsAdministrationPresenter(string p_providerName)
        {
            ProviderName = p_providerName;

            CurrentProviderViewPresenter = ApplicationContext.Context.GetProviderExportedValue<ProviderViewPresenter>(p_providerName);

            CurrentSpotfireViewPresenter = ApplicationContext.Context.GetProviderExportedValue<ProviderViewPresenter>("spotfire") as
                SpotfireProviderViewPresenter;

            // Linking passes the provider's model to the Spotfire model, whose catalog loading
            // starts from that model's default library path.
            if (CurrentSpotfireViewPresenter != null)
            {
                CurrentSpotfireViewPresenter.OtherProviderPresenter = CurrentProviderViewPresenter;
            }

        }

        public void Login()
        {
            CurrentProviderViewPresenter.Login();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callers here pass the name explicitly, including dotted names for the nested Spotfire
        /// presenter.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string p_propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p_propertyName));
        }


        public void Logout()
        {
            CurrentProviderViewPresenter.Logout();
        }


        public LogMessage LastMessage
        {
            get 
            {
                return _lastMessage;
            }
            set 
            {
                _lastMessage = value;
                OnPropertyChanged("LastMessage");
            }
        }
        /// <summary>
        /// The catalog is rebuilt through the Spotfire presenter, which must be set. The
        /// constructor sets it only when the spotfire export is found.
        /// </summary>
        public void LoadExistingDataFunctionsForProvider()
        {
             _currentSpotfireViewPresenter.LoadCatalogFromProvider();
        }

        public void Delete(ProviderFunctionCatalogElement p_functionElement)
        {
            _currentSpotfireViewPresenter.Delete(p_functionElement);
        }

        public void Edit(ProviderFunctionCatalogElement p_functionElement)
        {
            _currentSpotfireViewPresenter.Edit(p_functionElement);
        }

        private string _providerName;
        private ProviderViewPresenter _currentProviderViewPresenter;
        private SpotfireProviderViewPresenter _currentSpotfireViewPresenter;
        private bool _isAuthenticated;
        private LogMessage _lastMessage;
    }
}
