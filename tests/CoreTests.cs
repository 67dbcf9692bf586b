/*
 * Exercises the core without windows. It covers the provider container built from configuration,
 * per-provider preferences, and the library provider model and presenter saving, listing and
 * deleting data functions. It also covers password encryption, the licence check and type
 * identifiers. Function builds a catalog element with an optional real-valued input, a table input
 * and a value output. LibraryPresenter links the library presenter to the "knime" one. The library
 * tests work under "/Library" and "/Presenter", apart from the "/Knime Data Functions" folder the
 * window tests use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Seltezo.DataFunction.Configuration;
using Seltezo.DataFunction.License;
using Seltezo.DataFunction.Models;
using Seltezo.DataFunction.Preferences;
using Seltezo.DataFunction.Presenters;
using Seltezo.DataFunction.Providers.Knime;
using Seltezo.DataFunction.Providers.Spotfire;
using Seltezo.DataFunction.TypeIdentifiers;
using Spotfire.Dxp.Data;
using Spotfire.Dxp.Data.DataFunctions;
using Spotfire.Dxp.Framework.Library;
using Xunit;
using ApplicationContext = Seltezo.DataFunction.Context.ApplicationContext;

namespace Seltezo.Tests
{
    /// <summary>
    /// The core part: configuration, preferences, the library provider and its presenter, the
    /// stored password, the licence check and the type identifiers.
    /// </summary>
    [Collection("host")]
    public class CoreTests
    {
        private readonly HostFixture _host;

        public CoreTests(HostFixture p_host)
        {
            _host = p_host;
        }

        /// <summary>
        /// A function of the workflow server with one parameter of each kind, to be saved under a
        /// library folder.
        /// </summary>
        internal static ProviderFunctionCatalogElement Function(string p_path, string p_libraryPath, string p_tags = "scoring,demo")
        {
            // AllowCache is set true so that a load reading it back proves the flag was stored.
            // Tags come back with the provider name in front: "scoring,demo" loads as
            // "knime,scoring,demo".
            var function = new ProviderFunctionCatalogElement(p_path, "knime") { LibraryPath = p_libraryPath, Description = "Scores rows", Tags = p_tags, AllowCache = true };
            // Optional and restricted to real values, so both the flag and the allowed type travel
            // through a save.
            var threshold = new InputParameterBuilder("threshold", ParameterType.Value) { IsOptional = true };
            threshold.AllowedDataTypes.Add(DataType.Real);
            function.AddInputParameters(threshold.Build());
            function.AddInputParameters(new InputParameterBuilder("table", ParameterType.Table).Build());
            function.AddOutputParameters(new OutputParameterBuilder("count", ParameterType.Value).Build());
            return function;
        }

        /// <summary>
        /// The library presenter as the administration presenter links it to the knime one, showing
        /// the given library folder.
        /// </summary>
        internal static SpotfireProviderViewPresenter LibraryPresenter(string p_libraryPath)
        {
            // The knime presenter's default library path is set before linking, so the presenter
            // under test works in p_libraryPath.
            var knimePresenter = ApplicationContext.Context.GetProviderExportedValue<ProviderViewPresenter>("knime");
            knimePresenter.ProviderModel.DefaultLibraryPath = p_libraryPath;
            var presenter = (SpotfireProviderViewPresenter)ApplicationContext.Context.GetProviderExportedValue<ProviderViewPresenter>("spotfire");
            presenter.OtherProviderPresenter = knimePresenter;
            return presenter;
        }

        [Fact]
        public void InitBuildsTheContainerFromTheConfiguredProviders()
        {
            // The provider catalogs are listed in configuration order, and each exports its model
            // and views under its provider name.
            Assert.Equal(new[] { "Seltezo.DataFunction", "Seltezo.DataFunction.Providers.Knime" },
                _host.Configuration.ProviderCatalogs.Cast<ProviderCatalogConfigurationElement>().Select(p_element => p_element.AssemblyName).ToArray());
            Assert.IsType<SpotfireProviderModel>(ApplicationContext.Context.GetProviderExportedValue<BaseProviderModel>("spotfire"));
            Assert.IsType<KnimeProviderModel>(ApplicationContext.Context.GetProviderExportedValue<BaseProviderModel>("knime"));
            Assert.IsType<SpotfireDataFunctionsView>(ApplicationContext.Context.GetProviderExportedValue<Seltezo.DataFunction.Views.BaseProviderDataFunctionsView>("spotfire"));
        }

        [Fact]
        public void PreferencesAreReadFromTheHostAndCachedPerProvider()
        {
            var preferences = ApplicationContext.Context.GetProviderPreference<KnimeProviderPreferences>("knime");
            Assert.Equal(_host.Url, preferences.BaseUrlServer);
            Assert.Equal(600, preferences.WorkflowTimeoutInSeconds);
            // The untyped overload returns the same instance, so preferences are read once per
            // provider and then cached.
            Assert.Same(preferences, ApplicationContext.Context.GetProviderPreference("knime"));
            Assert.Equal("/Knime Data Functions", ApplicationContext.Context.GetGeneralPreferences<KnimeProviderGeneralPreferences>("knime").DefaultLibraryPath);

            // A preference type the provider does not register is refused with an exception rather
            // than created.
            Assert.Throws<ApplicationException>(() => ApplicationContext.Context.GetProviderPreference<OtherPreferences>("knime"));
            Assert.Throws<ApplicationException>(() => ApplicationContext.Context.GetGeneralPreferences<OtherGeneralPreferences>("knime"));
        }

        [Fact]
        public void TheLibraryProviderSavesLoadsAndDeletesADataFunction()
        {
            var model = (SpotfireProviderModel)ApplicationContext.Context.GetProviderExportedValue<BaseProviderModel>("spotfire");
            // Initialize gives the folder whose subfolders LoadCatalogFromProvider lists. Here
            // that is "/Library", so the single folder returned is "/Library/Sub".
            model.OtherProviderModel = new KnimeProviderModel();
            model.OtherProviderModel.Initialize("/Library");
            // The folders "/Library" and "/Library/Sub" are created on the way.
            model.SaveSpotfireDataFunction(Function("/Examples/Scoring", "/Library/Sub"));

            var folder = Assert.IsType<FolderCatalogElement>(Assert.Single(model.LoadCatalogFromProvider()));
            Assert.Equal("/Library/Sub", folder.Path);
            // Rebuilt from the library item: Path is the server path, Name its last segment,
            // LibraryPath the folder holding it.
            var function = Assert.IsType<ProviderFunctionCatalogElement>(Assert.Single(folder.Children));
            Assert.Equal("/Examples/Scoring", function.Path);
            Assert.Equal("Scoring", function.Name);
            Assert.Equal("knime", function.ProviderName);
            Assert.Equal("/Library/Sub", function.LibraryPath);
            Assert.Equal("knime,scoring,demo", function.Tags);
            Assert.True(function.AllowCache);
            Assert.Equal(new[] { "threshold", "table" }, function.InputParameters.Select(p_parameter => p_parameter.Name).ToArray());
            Assert.Equal(ParameterType.Table, function.InputParameters[1].ParameterType);
            Assert.Equal("count", Assert.Single(function.OutputParameters).Name);

            // After the delete the folder lists nothing, while the folder itself stays.
            model.Delete(function);
            Assert.Empty(model.LoadCatalogFromProvider(folder));

            // Beside an existing folder only the missing one is created; a name with regex
            // characters keeps its library path; a data function saved without a provider path,
            // as another tool saves one, is listed too.
            model.SaveSpotfireDataFunction(Function("/Examples/Scoring (v2)", "/Library/Other"));
            LibraryItem other;
            Assert.True(_host.Application.GetService<LibraryManager>().TryGetItem("/Library/Other", LibraryItemType.Folder, out other));
            DataFunctionDefinition saved;
            // Built with only the "knime" type identifier and no server path setting, then saved
            // straight into the library folder.
            new DataFunctionDefinitionBuilder("Plain", TypeIdentifiersFactory.GetProviderDataFunctionTypeIdentifier("knime")).Build().SaveAs(other, "Plain", new List<string>(), out saved);
            var functions = model.LoadCatalogFromProvider(new FolderCatalogElement("/Library/Other", "spotfire")).Cast<ProviderFunctionCatalogElement>().ToArray();
            // The names are expected in this order. "Scoring (v2)" is named by the last segment of
            // its server path, parentheses included.
            Assert.Equal(new[] { "Plain", "Scoring (v2)" }, functions.Select(p_function => p_function.Name).ToArray());
            Assert.All(functions, p_function => Assert.Equal("/Library/Other", p_function.LibraryPath));
        }

        [Fact]
        public void ThePresenterLoadsCatalogAndFoldersAndEditsSavesAndDeletes()
        {
            var presenter = LibraryPresenter("/Presenter");
            var changes = new List<string>();
            // Records property-change names and save counts to check which notifications each call
            // raises.
            presenter.PropertyChanged += (p_sender, p_args) => changes.Add(p_args.PropertyName);
            var saved = 0;
            presenter.DataFunctionSaved += (p_sender, p_args) => saved++;

            var function = Function("/Examples/Scoring", "/Presenter/Sub", null);
            // DataFunctionExists is false before the save and true after it. The save raises
            // DataFunctionSaved once and leaves an Info message.
            Assert.False(presenter.DataFunctionExists(function));
            presenter.SelectedFunctionCatalogElement = function;
            presenter.SaveDataFunction();
            Assert.Equal(1, saved);
            Assert.True(presenter.DataFunctionExists(function));
            Assert.Equal(LogMessageType.Info, presenter.LastMessage.MessageType);

            presenter.LoadCatalogFromProvider();
            // Loading the root raises a change named "Catalog". Its single folder is
            // "/Presenter/Sub", the library path the function was saved with.
            Assert.Contains("Catalog", changes);
            var folder = (FolderCatalogElement)Assert.Single(presenter.Catalog);
            // Cleared so that loading the folder must refill it; loading a folder raises a change
            // named by its path.
            folder.Children.Clear();
            presenter.LoadCatalogFromProvider(folder);
            Assert.Contains("/Presenter/Sub", changes);
            var loaded = (ProviderFunctionCatalogElement)Assert.Single(folder.Children);

            var editing = 0;
            presenter.Editing += (p_sender, p_args) => editing++;
            presenter.Edit(loaded);
            Assert.Equal(1, editing);
            Assert.Same(loaded, presenter.SelectedFunctionCatalogElement);

            var afterDelete = 0;
            presenter.AfterDelete += (p_sender, p_args) => afterDelete++;
            // Cancels only the deletion of this function. While it is attached, Delete keeps the
            // function and raises no AfterDelete; once removed, the delete goes through and
            // AfterDelete fires once.
            EventHandler<DeleteFunctionCancelEventArgs> cancel = (p_sender, p_args) => p_args.Cancel = p_args.Function == loaded;
            presenter.BeforeDelete += cancel;
            presenter.Delete(loaded);
            Assert.True(presenter.DataFunctionExists(loaded));
            Assert.Equal(0, afterDelete);

            presenter.BeforeDelete -= cancel;
            presenter.Delete(loaded);
            Assert.False(presenter.DataFunctionExists(loaded));
            Assert.Equal(1, afterDelete);
        }

        [Fact]
        public void TheStoredPasswordIsEncryptedAndRoundTrips()
        {
            // The stored form must be valid base64 whose bytes, read as UTF-8, do not hold the
            // password.
            var model = new KnimeProviderModel { Password = HostFixture.Password };
            string encrypted = model.EncryptedPassword;
            Assert.NotEqual(HostFixture.Password, encrypted);
            Assert.DoesNotContain(HostFixture.Password, Encoding.UTF8.GetString(Convert.FromBase64String(encrypted)));

            var changes = new List<string>();
            var other = new KnimeProviderModel();
            other.PropertyChanged += (p_sender, p_args) => changes.Add(p_args.PropertyName);
            // Setting the encrypted form decrypts into Password and raises changes for Password
            // and then EncryptedPassword.
            other.EncryptedPassword = encrypted;
            Assert.Equal(HostFixture.Password, other.Password);
            Assert.Equal(new[] { "Password", "EncryptedPassword" }, changes);

            // An empty encrypted value gives an empty password, and the empty value is kept as it
            // was.
            other.EncryptedPassword = string.Empty;
            Assert.Equal(string.Empty, other.Password);
            Assert.Equal(string.Empty, other.EncryptedPassword);
        }

        [Fact]
        public void TheLicenceCheckRefusesBlankMalformedAndForgedKeys()
        {
            var preferences = new KnimeProviderGeneralPreferences();
            // Each of these keys must be refused: null, blank, text without a dot, three
            // dot-separated parts, and the payload text with no signature.
            foreach (string key in new[] { null, "  ", "not a key", "a.b.c", "knime|2099-12-31" })
            {
                preferences.LicenseKey = key;
                Assert.False(LicenseHelper.CheckLicense("knime", preferences));
            }

            // Well formed and signed, but not with the maker's key.
            byte[] payload = Encoding.UTF8.GetBytes("knime|2099-12-31");
            using (RSA forger = RSA.Create())
            {
                forger.KeySize = 2048;
                byte[] signature = forger.SignData(payload, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                preferences.LicenseKey = Convert.ToBase64String(payload) + "." + Convert.ToBase64String(signature);
            }
            Assert.False(LicenseHelper.CheckLicense("knime", preferences));
        }

        [Fact]
        public void TypeIdentifiersAreRegisteredOncePerProviderAndLeadBackToIt()
        {
            // The factory caches one identifier per provider. Its Name is the executor's full type
            // name, and the reverse lookup returns the provider name.
            var typeIdentifier = TypeIdentifiersFactory.GetProviderDataFunctionTypeIdentifier("knime");
            Assert.Same(typeIdentifier, TypeIdentifiersFactory.GetProviderDataFunctionTypeIdentifier("knime"));
            Assert.Equal(typeof(KnimeDataFunctionExecutor).FullName, typeIdentifier.Name);
            Assert.Equal("Knime DataFunction Executor", typeIdentifier.DisplayName);
            Assert.Equal("knime", TypeIdentifiersFactory.GetProviderNameFromExecutorTypeIdentifier(typeIdentifier));
            // A login panel identifier is not an executor identifier, so the reverse lookup gives
            // null.
            Assert.Null(TypeIdentifiersFactory.GetProviderNameFromExecutorTypeIdentifier(TypeIdentifiersFactory.GetProviderLoginPanelTypeIdentifier("knime")));
        }

        /// <summary>
        /// Registered for no provider; used only to provoke the refusals in the preferences test.
        /// </summary>
        public class OtherPreferences : BaseProviderPreferences
        {
        }

        public class OtherGeneralPreferences : GeneralDataFunctionPreferences
        {
            public OtherGeneralPreferences() : base("/Other")
            {
            }
        }
    }
}
