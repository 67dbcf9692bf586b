/*
 * Stores settings shared by a user group for the data function extension: a license key, a period
 * before expiration and the default library path. They sit under the General subcategory of the
 * shared category. Each property reads or writes the value of a preference that the constructor
 * registers.
 */
using Spotfire.Dxp.Framework.Preferences;

namespace Seltezo.DataFunction.Preferences
{
    public class GeneralDataFunctionPreferences : BasePreferences

    {
        private PreferenceProperty<string> _licenseKey;
        private PreferenceProperty<int> _expirationPeriod;
        private PreferenceProperty<string> _defaultLibraryPath;

        public GeneralDataFunctionPreferences(string p_defaultLibraryPath)
        {
            _licenseKey = AddPreference(new PreferenceProperty<string>("LicenseKey", "1.0", PreferencePersistenceScope.Server, PreferenceUsage.UserGroup));
            // Stored under the name PeriodBeforeExpiration, which differs from the property name
            // ExpirationPeriod.
            _expirationPeriod= AddPreference(new PreferenceProperty<int>("PeriodBeforeExpiration", "1.0", PreferencePersistenceScope.Server, PreferenceUsage.UserGroup));
            // The caller's path is passed as this preference's default value.
            _defaultLibraryPath = AddPreference(new PreferenceProperty<string>("DefaultLibraryPath", "1.0", PreferencePersistenceScope.Server, PreferenceUsage.UserGroup, p_defaultLibraryPath));
           
        }

        public override string SubCategory
        {

            get { return "General"; }
        }

        public string LicenseKey
        {
            get
            {
                return _licenseKey.Value;
            }
            set
            {
                _licenseKey.Value = value;
            }
        }

        public int ExpirationPeriod
        {
            get
            {
                return _expirationPeriod.Value;
            }
            set
            {
                _expirationPeriod.Value = value;
            }
        }

        public string DefaultLibraryPath
        {
            get
            {
                return _defaultLibraryPath.Value;
            }
            set
            {
                _defaultLibraryPath.Value = value;
            }
        }

    }
}
