/*
 * Holds process-wide state for the data function add-in. One lazily created instance carries the
 * parsed configuration, a MEF container built from the configured provider assemblies, the host's
 * service provider and a per-user cache of provider preferences. Init must run before any provider
 * lookup, and SetServiceProvider must run before GetService or the preference methods; until then
 * the notify methods do nothing. Provider preferences are resolved by exporting a provider object
 * by name, then asking the host PreferenceManager for a preference of that object's runtime type.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using System.ComponentModel.Composition.Primitives;
using System.Threading;
using Seltezo.DataFunction.Configuration;
using Seltezo.DataFunction.Preferences;
using Spotfire.Dxp.Framework.ApplicationModel;
using Spotfire.Dxp.Framework.Preferences;
using System.Collections.Generic;
using System.Security.Principal;

namespace Seltezo.DataFunction.Context
{
    public class ApplicationContext
    {
        public static ApplicationContext Context
        {
            get
            {
                // The lock makes sure only one instance is created when several threads read
                // Context at once; after that the same instance is returned.
                lock (LockObject)
                {
                    if (_instance == null)
                    {
                        _instance = new ApplicationContext();
                    }
                }
                return _instance;
            }
        }

        private ApplicationContext()
        {
            _providerPreferencesCache = new Dictionary<string, BaseProviderPreferences>();
        }

        /// <summary>
        /// Calling this again replaces both Configuration and Container with ones built from the
        /// new configuration.
        /// </summary>
        public void Init(Configuration.SeltezoDataFunctionConfiguration p_configuration)
        {
            Configuration = p_configuration;

            AggregateCatalog catalog = new AggregateCatalog();


            foreach (var catalogElement in p_configuration.ProviderCatalogs)
            {
                ProviderCatalogConfigurationElement providerCatalog = catalogElement as ProviderCatalogConfigurationElement;
                // Elements with an empty or whitespace-only assemblyName are skipped.
                if (providerCatalog != null && !string.IsNullOrWhiteSpace(providerCatalog.AssemblyName))
                {
                    // ".dll" is appended to the name and the file is loaded from this assembly's
                    // own directory. For example, "MyProviders" becomes "<add-in
                    // dir>\MyProviders.dll". A missing file throws out of Init.
                    catalog.Catalogs.Add(new AssemblyCatalog(Assembly.LoadFile(Path.GetDirectoryName(typeof (ApplicationContext).Assembly.Location) + Path.DirectorySeparatorChar + providerCatalog.AssemblyName+".dll")));
                }
            }

            // Exports from every listed assembly are looked up through this single container by
            // GetProviderExportedValue.
            Container = new CompositionContainer(catalog);
        }

        /// <summary>
        /// Stays null until SetServiceProvider receives a non-null provider.
        /// </summary>
        private IServiceProvider ServiceProvider { get; set; }

        public SeltezoDataFunctionConfiguration Configuration { get; private set; }

        private CompositionContainer Container { get; set; }

        /// <summary>
        /// A plain flag for callers; nothing in this class reads it.
        /// </summary>
        public bool IsWebPlayer { get; set; }

        private static readonly object LockObject = new object();
        private static ApplicationContext _instance;

        public void NotifyInfo(string p_title, string p_message, string p_details = null)
        {
            if (ServiceProvider != null)
            {
                NotificationService service = ServiceProvider.GetService(typeof(NotificationService)) as NotificationService;
                if (service != null)
                {
                    // When no details are given, the message doubles as the details text.
                    if (p_details == null)
                        p_details = p_message;
                    service.AddInformationNotification(p_title, p_message, p_details);
                }
            }
        }


        /// <summary>
        /// Same flow as NotifyInfo, but posted as an error notification.
        /// </summary>
        public void NotifyError(string p_title, string p_message, string p_details = null)
        {
            if (ServiceProvider != null)
            {
                NotificationService service = ServiceProvider.GetService(typeof(NotificationService)) as NotificationService;
                if (service != null)
                {
                    if (p_details == null)
                        p_details = p_message;
                    service.AddErrorNotification(p_title, p_message, p_details);
                }
            }
        }


        /// <summary>
        /// Same flow as NotifyInfo, but posted as a warning notification.
        /// </summary>
        public void NotifyWarn(string p_title, string p_message, string p_details = null)
        {
            if (ServiceProvider != null)
            {
                NotificationService service = ServiceProvider.GetService(typeof(NotificationService)) as NotificationService;
                if (service != null)
                {
                    if (p_details == null)
                        p_details = p_message;
                    service.AddWarningNotification(p_title, p_message, p_details);
                }
            }
        }


        public T GetService<T>() where T : class
        {
            // Throws if no service provider has been set yet. Returns null when the service is
            // absent or not of type T.
            return ServiceProvider.GetService(typeof(T)) as T;
        }

        public T GetProviderExportedValue<T>(string p_providerName)
        {
            // The provider name serves as the MEF contract name. If no export matches, or more
            // than one does, the container throws.
            return Container.GetExportedValue<T>(p_providerName);
        }

        public void SetServiceProvider(IServiceProvider p_serviceProvider)
        {
            // A null argument is ignored, so an earlier provider stays in place.
            if (p_serviceProvider != null)
                ServiceProvider = p_serviceProvider;
        }

        public GeneralDataFunctionPreferences GetGeneralPreferences(string p_providerName)
        {
            PreferenceManager manager = GetService<PreferenceManager>();
            GeneralDataFunctionPreferences providerPreferences = GetProviderExportedValue<GeneralDataFunctionPreferences>(p_providerName);
            // The exported object only supplies a runtime type. GetPreference<T> is invoked
            // through reflection because that type is not known at compile time. The result is
            // null if it is not a GeneralDataFunctionPreferences.
            return manager.GetType().GetMethod("GetPreference").MakeGenericMethod(providerPreferences.GetType()).Invoke(manager, null) as GeneralDataFunctionPreferences;
        }


        /// <summary>
        /// Narrows the untyped result to T. If it does not match, it throws ApplicationException
        /// naming both the expected and the actual type.
        /// </summary>
        public T GetGeneralPreferences<T>(string p_providerName) where T : GeneralDataFunctionPreferences
        {
            var pref = GetGeneralPreferences(p_providerName);
            T tpref = pref as T;
            if (tpref != null)
                return tpref;
            throw new ApplicationException("Wrong preference type. Expected " + typeof(T).Name + ". Got " + pref.GetType().Name);
        }

        public BaseProviderPreferences GetProviderPreference(string p_providerName)
        {
            // A cache hit skips both the export lookup and the reflective preference call.
            var providerPreferencesFromLocalCache = GetProviderPreferenceFromLocalCache(p_providerName);
            if (providerPreferencesFromLocalCache != null)
            {
                return providerPreferencesFromLocalCache;
            }
            PreferenceManager manager = GetService<PreferenceManager>();
            BaseProviderPreferences providerPreferences = GetProviderExportedValue<BaseProviderPreferences>(p_providerName);
            BaseProviderPreferences providerPreferencesFromPref = manager.GetType().GetMethod("GetPreference").MakeGenericMethod(providerPreferences.GetType()).Invoke(manager, null) as BaseProviderPreferences;
            // A null result is stored too. The cache lookup then returns null, so the next call
            // fetches it again.
            SetProviderPreferencesInLocalCache(p_providerName, providerPreferencesFromPref);
            return providerPreferencesFromPref;
        }

        public void SetProviderPreferencesInLocalCache(string p_providerName, BaseProviderPreferences p_preferences)
        {
            // The cache check and this write take the lock separately, so two threads can both
            // fetch; the later write wins.
            lock (_providerPreferencesCache)
            {
                _providerPreferencesCache[GetProviderPreferenceCacheKey(p_providerName)] = p_preferences;
            }
        }

        public BaseProviderPreferences GetProviderPreferenceFromLocalCache(string p_providerName)
        {
            BaseProviderPreferences pref;
            lock (_providerPreferencesCache)
            {
                if (_providerPreferencesCache.TryGetValue(GetProviderPreferenceCacheKey(p_providerName), out pref))
                {
                    return pref;
                }
            }
            return null;
        }

		public static string GetProviderPreferenceCacheKey(string p_providerName)
        {
            // Keying on the current thread principal's name keeps different users' preferences
            // apart. For example, provider "Sql" for identity "user1" uses key "Sql|user1".
            return p_providerName+"|"+Thread.CurrentPrincipal.Identity.Name;
        }

        /// <summary>
        /// Shared across threads through the singleton, so it is read and written under its own lock.
        /// </summary>
        private readonly Dictionary<string, BaseProviderPreferences> _providerPreferencesCache;
        /// <summary>
        /// Typed form of GetProviderPreference. It throws ApplicationException naming both types
        /// when the cached or fetched preference is not a T.
        /// </summary>
        public T GetProviderPreference<T>(string p_providerName) where T : BaseProviderPreferences
        {
            var pref = GetProviderPreference(p_providerName);
            T tpref = pref as T;
            if (tpref != null)
                return tpref;
            throw new ApplicationException("Wrong preferences type. Expected " + typeof(T).Name + ". Got " + pref.GetType().Name);
        }
    }
}
