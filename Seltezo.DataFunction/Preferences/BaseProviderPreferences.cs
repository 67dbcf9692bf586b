/*
 * Holds a provider's server URL and login details as Spotfire preferences that are persisted with
 * server scope. The constructor registers the four properties through AddPreference, and the
 * public properties read and write the values of those registered properties. Save hands any
 * changes to the base class to persist.
 */
using Spotfire.Dxp.Framework.Library;
using Spotfire.Dxp.Framework.Preferences;

namespace Seltezo.DataFunction.Preferences
{
    public abstract class BaseProviderPreferences : BasePreferences
    {
        protected PreferenceProperty<string> _serverUrl;
        protected PreferenceProperty<string> _username;
        protected PreferenceProperty<string> _password;
        protected PreferenceProperty<bool> _saveCredentials;

        public string BaseUrlServer
        {
            get { return _serverUrl.Value; }
            set { _serverUrl.Value = value; }

        }
        public string Username
        {
            get
            {
                return _username.Value;
            }
            set
            {
                _username.Value = value;
            }
        }

        public string Password
        {
            get
            {
                return _password.Value;
            }
            set
            {
                _password.Value = value;
            }
        }

        public bool SaveCredentials
        {
            get
            {
                return _saveCredentials.Value;
            }
            set
            {
                _saveCredentials.Value = value;
            }
        }
        protected BaseProviderPreferences()
        {
            // The server URL is shared by a user group, while the credentials and the save flag
            // below are kept for a single user.
            _serverUrl = AddPreference(new PreferenceProperty<string>("ServerUrl", "1.0", PreferencePersistenceScope.Server, PreferenceUsage.UserGroup));
            _username = AddPreference(new PreferenceProperty<string>("Username", "1.0", PreferencePersistenceScope.Server, PreferenceUsage.SingleUser));
            _password = AddPreference(new PreferenceProperty<string>("Password", "1.0", PreferencePersistenceScope.Server, PreferenceUsage.SingleUser));
            // SaveCredentials is given false as its default value.
            _saveCredentials = AddPreference(new PreferenceProperty<bool>("SaveCredentials", "1.0", PreferencePersistenceScope.Server, PreferenceUsage.SingleUser, false));
        }

        /// <summary>
        /// Persists all the registered preference values through the base class.
        /// </summary>
        public void Save()
        {
            base.Save();
        }
    }
}
