/*
 * Creates the desktop ("analyst") and web ("webplayer") add-ins from the test output folder,
 * registers them, and checks what each registers: executor, preference types, panel factory, views
 * and tools. Register holds the checks both variants share and returns the registrars for the
 * checks that differ. AssertToolsRefuse then requires every registered tool to be disabled and to
 * throw the licence message. The web test's registration puts the shared context into web mode,
 * and the test resets it in finally. A last test renders the web login page and validates typed
 * credentials against the fixture's server.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using Seltezo.DataFunction.Knime.WebPlayer.Views;
using Seltezo.DataFunction.Presenters;
using Seltezo.DataFunction.Providers.Knime;
using Seltezo.DataFunction.TypeIdentifiers;
using Seltezo.DataFunction.Views;
using Seltezo.Example;
using Spotfire.Dxp.Application;
using Spotfire.Dxp.Application.Extension;
using Spotfire.Dxp.Web.Forms;
using Xunit;
using ApplicationContext = Seltezo.DataFunction.Context.ApplicationContext;

namespace Seltezo.Tests
{
    /// <summary>
    /// The desktop and web add-ins, created from the add-in folder as the start example creates them.
    /// </summary>
    [Collection("host")]
    public class AddInTests
    {
        /// <summary>
        /// Injected by xUnit for the "host" collection, so every test class in it shares one
        /// application and server, and none of them runs in parallel with another.
        /// </summary>
        private readonly HostFixture _host;

        public AddInTests(HostFixture p_host)
        {
            _host = p_host;
        }

        /// <summary>
        /// Besides creating and registering, this checks the parts both variants share: the
        /// executor under the factory's "knime" type identifier, both preference types in this
        /// order, and exactly one panel factory, the login one.
        /// </summary>
        private AddIn.Registrars Register(string p_name)
        {
            AddIn addIn = Host.CreateAddIn(AppDomain.CurrentDomain.BaseDirectory, p_name);
            AddIn.Registrars registrars = addIn.Register();
            Assert.IsType<KnimeDataFunctionExecutor>(registrars.DataFunctionExecutors.Executors[TypeIdentifiersFactory.GetProviderDataFunctionTypeIdentifier("knime")]);
            Assert.Equal(new[] { typeof(KnimeProviderGeneralPreferences), typeof(KnimeProviderPreferences) }, registrars.Preferences.PreferenceTypes);
            Assert.IsType<KnimeLoginPanelFactory>(Assert.Single(registrars.Panels.Factories));
            return registrars;
        }

        /// <summary>
        /// Without a licence key each tool is disabled and refuses with its licence message.
        /// </summary>
        private void AssertToolsRefuse(AddIn.Registrars p_registrars)
        {
            foreach (CustomTool<AnalysisApplication> tool in p_registrars.Tools.Tools)
            {
                Assert.False(tool.IsEnabled(_host.Application));
                // ToList enumerates the result, so the refusal is thrown inside Assert.Throws even
                // if the sequence is produced lazily.
                var error = Assert.Throws<ApplicationException>(() => tool.ExecuteAndPrompt(_host.Application).ToList());
                Assert.Equal("Knime Seltezo datafunction license expired. Please contact Seltezo Support for renewal.", error.Message);
            }
        }

        [Fact]
        public void TheDesktopAddInRegistersItsPartsAndItsToolsRefuseWithoutALicence()
        {
            AddIn.Registrars registrars = Register("analyst");
            // Each view is registered as a tuple of host base type, presenter or model type, and
            // view type. Only the desktop add-in adds the administration window and its
            // administration tool.
            Assert.Equal(new[]
            {
                Tuple.Create(typeof(Form), typeof(DataFunctionsAdministrationPresenter), typeof(DataFunctionsAdministrationView)),
                Tuple.Create(typeof(Form), typeof(KnimeProviderModel), typeof(KnimeLoginForm)),
                Tuple.Create(typeof(CustomPanelView), typeof(KnimeLoginPanelPresenter), typeof(KnimeLoginPanelView))
            }, registrars.Views.Views);
            Assert.Equal(new[] { typeof(KnimeProviderDataFunctionsAdministrationTool), typeof(KnimeLoginTool) }, registrars.Tools.Tools.Select(p_tool => p_tool.GetType()));
            AssertToolsRefuse(registrars);
        }

        [Fact]
        public void TheWebAddInRegistersItsPartsAndItsToolsRefuseWithoutALicence()
        {
            try
            {
                AddIn.Registrars registrars = Register("webplayer");
                // Registering the web add-in switches the shared context to web mode. The finally
                // block undoes this so later tests in the collection run as desktop.
                Assert.True(ApplicationContext.Context.IsWebPlayer);
                Assert.Equal(new[]
                {
                    Tuple.Create(typeof(PromptControl), typeof(KnimeProviderModel), typeof(KnimeWebLoginForm)),
                    Tuple.Create(typeof(CustomPanelView), typeof(KnimeLoginPanelPresenter), typeof(KnimeLoginPanelView))
                }, registrars.Views.Views);
                Assert.IsType<KnimeLoginTool>(Assert.Single(registrars.Tools.Tools));
                AssertToolsRefuse(registrars);
            }
            finally
            {
                ApplicationContext.Context.IsWebPlayer = false;
            }
        }

        [Fact]
        public void TheWebLoginPageShowsTheStoredValuesEncodedAndValidatesTypedCredentials()
        {
            // The username holds a quote and angle brackets to check encoding: a"><b> must appear
            // as a&quot;>&lt;b>, so only the quote and the opening bracket are escaped.
            var model = new KnimeProviderModel { ServerUrl = _host.Url, Username = "a\"><b>" };
            var page = Assert.Single(new KnimeWebLoginForm(model).Pages);
            string html = page.GetContents();
            Assert.Contains("name=\"user\" value=\"a&quot;>&lt;b>\"", html);
            Assert.Contains("value=\"" + _host.Url + "\"", html);

            // A wrong password fails validation. The fixture's credentials pass and leave the
            // model authenticated, so validation logs in against the server at the model's URL.
            Assert.False(page.ValidatePrompt(new FormData(new NameValueCollection { { "user", HostFixture.User }, { "password", "wrong" } })));
            Assert.True(page.ValidatePrompt(new FormData(new NameValueCollection { { "user", HostFixture.User }, { "password", HostFixture.Password } })));
            Assert.True(model.IsAuthenticated);
        }
    }
}
