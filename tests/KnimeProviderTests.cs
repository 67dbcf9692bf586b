/*
 * Tests the knime provider layers built on the client. These are the provider model's catalog,
 * function loading and job calls, the presenter, login form and login panel that store credentials
 * in provider preferences, the factory that turns result values into row readers, and the data
 * function executor. Every test shares the "host" collection fixture, so they run one at a time
 * against one server and one preferences file. Tests that depend on stored credentials set them
 * first through HostFixture.StoreCredentials, since an earlier test may have left other values.
 * Job tests check the server's job count, so created jobs must be deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Seltezo.DataFunction.DataFunctionExecutors;
using Seltezo.DataFunction.Models;
using Seltezo.DataFunction.Presenters;
using Seltezo.DataFunction.Providers.Knime;
using Seltezo.DataFunction.TypeIdentifiers;
using Spotfire.Dxp.Data;
using Spotfire.Dxp.Data.DataFunctions;
using Xunit;
using ApplicationContext = Seltezo.DataFunction.Context.ApplicationContext;

namespace Seltezo.Tests
{
    /// <summary>
    /// The knime provider against the workflow server's stand-in.
    /// </summary>
    [Collection("host")]
    public class KnimeProviderTests
    {
        private readonly HostFixture _host;

        public KnimeProviderTests(HostFixture p_host)
        {
            _host = p_host;
        }

        /// <summary>
        /// Builds a model with the fixture's URL and valid credentials; tests that need a refused
        /// login construct their own with the password wrong.
        /// </summary>
        private KnimeProviderModel Model()
        {
            return new KnimeProviderModel(_host.Url, HostFixture.User, HostFixture.Password);
        }

        [Fact]
        public void LoadsTheCatalogOfTheRootAndOfAFolder()
        {
            var model = Model();
            // With no argument the root is listed, and folders become FolderCatalogElement entries
            // whose Path is the server path.
            var root = Assert.IsType<FolderCatalogElement>(model.LoadCatalogFromProvider()[0]);
            Assert.Equal("/Examples", root.Path);
            // Passing a folder element lists its children: groups map to folder elements and
            // workflows to ProviderFunctionCatalogElement.
            var children = model.LoadCatalogFromProvider(root);
            Assert.Equal(new[] { "/Examples/Archive", "/Examples/Failing", "/Examples/Scoring" }, children.Select(p_child => p_child.Path).ToArray());
            Assert.IsType<FolderCatalogElement>(children[0]);
            Assert.IsType<ProviderFunctionCatalogElement>(children[2]);
            // A refused login yields an empty catalog rather than an exception.
            Assert.Empty(new KnimeProviderModel(_host.Url, HostFixture.User, "wrong").LoadCatalogFromProvider());
        }

        [Fact]
        public void LoadsAWorkflowAsAFunctionWithItsParameters()
        {
            var model = Model();
            // Initialize sets the library path that LoadProviderFunction then copies onto each
            // loaded function.
            model.Initialize("/Knime Data Functions");
            var function = new ProviderFunctionCatalogElement("/Examples/Scoring", "knime");
            // LoadProviderFunction fills the passed element in place, so the assertions read the
            // same object back.
            model.LoadProviderFunction(function);

            Assert.Equal("/Knime Data Functions", function.LibraryPath);
            Assert.Equal("Scores the rows of a table with a threshold.\n", function.Description);
            Assert.Equal("scoring,demo", function.Tags);
            var inputs = function.InputParameters.ToDictionary(p_parameter => p_parameter.Name);
            // A numeric input becomes a Value parameter with the single data type Real; threshold
            // is optional while label, a String, is required.
            Assert.Equal(ParameterType.Value, inputs["threshold"].ParameterType);
            Assert.Equal(DataType.Real, Assert.Single(inputs["threshold"].AllowedDataTypes));
            Assert.True(inputs["threshold"].IsOptional);
            Assert.Equal("Lowest score kept", inputs["threshold"].Description);
            Assert.Equal(DataType.String, Assert.Single(inputs["label"].AllowedDataTypes));
            Assert.False(inputs["label"].IsOptional);
            // options becomes a Column parameter and table a Table parameter, so one workflow
            // mixes all three kinds.
            Assert.Equal(ParameterType.Column, inputs["options"].ParameterType);
            Assert.True(inputs["options"].IsOptional);
            Assert.Equal(ParameterType.Table, inputs["table"].ParameterType);
            // Outputs map the same way: the scalar count is a Value and table is a Table.
            var outputs = function.OutputParameters.ToDictionary(p_parameter => p_parameter.Name, p_parameter => p_parameter.ParameterType);
            Assert.Equal(ParameterType.Value, outputs["count"]);
            Assert.Equal(ParameterType.Table, outputs["table"]);

            // An array travels as JSON text.
            var summary = new ProviderFunctionCatalogElement("/Summary", "knime");
            model.LoadProviderFunction(summary);
            // Single also asserts that the array input has exactly one allowed type.
            Assert.Equal(DataType.String, Assert.Single(summary.InputParameters.Single(p_parameter => p_parameter.Name == "ids").AllowedDataTypes));
        }

        [Fact]
        public void RunsAJobThroughTheModel()
        {
            var model = Model();
            // CreateJobAndGetId returns only the id string; an empty string rather than an
            // exception means no job was created, as the last assertion shows.
            string jobId = model.CreateJobAndGetId("/Examples/Scoring");
            Assert.NotEmpty(jobId);
            using (var content = new MultipartFormDataContent { { new StringContent("a;b"), "table" } })
            {
                // Unlike the client call, the model's ExecuteJob takes no third argument.
                JObject job = model.ExecuteJob(jobId, content);
                Assert.Equal("EXECUTION_FINISHED", (string)job["state"]);
            }
            // The uploaded text part comes back unchanged as the table resource.
            using (var reader = new StreamReader(model.DownloadResource("table", jobId)))
            {
                Assert.Equal("a;b", reader.ReadToEnd());
            }
            model.DeleteJob(jobId);
            // No jobs remain after DeleteJob, so deletion through the model reaches the server.
            Assert.Equal(0, _host.Server.JobCount);
            Assert.Equal(string.Empty, new KnimeProviderModel(_host.Url, HostFixture.User, "wrong").CreateJobAndGetId("/Examples/Scoring"));
        }

        [Fact]
        public void ThePresenterLogsInWithTheStoredCredentials()
        {
            // Each export reads the credentials stored at that moment, as the second lookup with a
            // wrong password shows.
            HostFixture.StoreCredentials(HostFixture.User, HostFixture.Password);
            var presenter = ApplicationContext.Context.GetProviderExportedValue<ProviderViewPresenter>("knime");
            Assert.True(presenter.IsAuthenticated);
            // The default library path is set without any call to Initialize.
            Assert.Equal("/Knime Data Functions", presenter.ProviderModel.DefaultLibraryPath);

            HostFixture.StoreCredentials(HostFixture.User, "wrong");
            Assert.False(ApplicationContext.Context.GetProviderExportedValue<ProviderViewPresenter>("knime").IsAuthenticated);
        }

        [Fact]
        public void TheLoginFormStoresTheCredentialsItLoggedInWith()
        {
            // Blank stored credentials ensure the values checked afterwards were written by the
            // form.
            HostFixture.StoreCredentials(string.Empty, string.Empty);
            // The model starts with only a server URL, and the form supplies username and
            // password.
            var model = new KnimeProviderModel { ServerUrl = _host.Url };
            using (var form = new KnimeLoginForm(model))
            {
                form.Show();
                form.txtUsername.Text = HostFixture.User;
                form.txtPassword.Text = "wrong";
                form.btnLogin.PerformClick();
                // A refused login shows Authentication KO and leaves the same form usable for
                // another try.
                Assert.Equal("Authentication KO", form.lblInfo.Text);

                form.txtPassword.Text = HostFixture.Password;
                form.btnLogin.PerformClick();
                Assert.Equal("Authentication OK", form.lblInfo.Text);
            }
            // Preferences are read after the form is disposed, so the successful click must
            // already have stored them.
            var preferences = ApplicationContext.Context.GetProviderPreference<KnimeProviderPreferences>("knime");
            Assert.Equal(HostFixture.User, preferences.Username);
            // The stored password is encrypted; assigning it to EncryptedPassword on a fresh model
            // and reading Password must give the plain text back.
            Assert.Equal(HostFixture.Password, new KnimeProviderModel { EncryptedPassword = preferences.Password }.Password);
            // Without Save Credentials the password saved in the file is blank.
            Assert.Contains("SeltezoKnimeDataFunction.Configuration.Password=" + Environment.NewLine, File.ReadAllText(_host.PreferencesFile) + Environment.NewLine);

            using (var form = new KnimeLoginForm(new KnimeProviderModel { ServerUrl = _host.Url }))
            {
                form.Show();
                form.txtUsername.Text = HostFixture.User;
                form.txtPassword.Text = HostFixture.Password;
                // Checking Save Credentials is what makes the file keep the encrypted password
                // instead of a blank one.
                form.chkSaveCredentials.Checked = true;
                form.btnLogin.PerformClick();
            }
            // The file line must now carry the preference's encrypted value rather than ending
            // blank.
            Assert.Contains("SeltezoKnimeDataFunction.Configuration.Password=" + preferences.Password, File.ReadAllText(_host.PreferencesFile));
        }

        [Fact]
        public void ResultValuesBecomeOneRowReadersOfTheirType()
        {
            // The factory turns a single JSON result value into a reader with one column, named
            // after the output, and one row.
            var factory = ApplicationContext.Context.GetProviderExportedValue<ResultRowReaderFactory>("knime");
            // Each JSON literal maps by token kind: a fraction to Real, a whole number to Integer,
            // true to Boolean, and a quoted string to String without its quotes.
            var cases = new Dictionary<string, Tuple<DataType, object>>
            {
                { "0.123456789", Tuple.Create(DataType.Real, (object)0.123456789) },
                { "42", Tuple.Create(DataType.Integer, (object)42) },
                { "true", Tuple.Create(DataType.Boolean, (object)true) },
                { "\"done\"", Tuple.Create(DataType.String, (object)"done") }
            };
            foreach (var value in cases)
            {
                DataRowReader reader = factory.CreateReader("result", JToken.Parse(value.Key));
                var column = Assert.Single(reader.Columns);
                Assert.Equal("result", column.Name);
                Assert.Equal(value.Value.Item1, column.DataType);
                Assert.True(reader.MoveNext());
                // The boxed values must be equal, so 42 must come back as an int, not a long or
                // double.
                Assert.Equal(value.Value.Item2, column.Cursor.CurrentDataValue.ValidValue);
                // A second MoveNext is false, so the reader holds exactly one row.
                Assert.False(reader.MoveNext());
            }
        }

        [Fact]
        public void TheExecutorRefusesWithoutALicenceAndCreatesNoJob()
        {
            HostFixture.StoreCredentials(HostFixture.User, HostFixture.Password);
            var typeIdentifier = TypeIdentifiersFactory.GetProviderDataFunctionTypeIdentifier("knime");
            // Registers the provider's executor for the knime type identifier on the shared
            // application so that Execute dispatches to it.
            _host.Application.DataFunctionExecutors[typeIdentifier] = ApplicationContext.Context.GetProviderExportedValue<BaseProviderDataFunctionExecutor>("knime");
            var builder = new DataFunctionDefinitionBuilder("Scoring", typeIdentifier);
            // The path setting names the workflow the executor would run.
            builder.Settings.Add("path", "/Examples/Scoring");
            var dataFunction = new Spotfire.Dxp.Data.DataFunction(_host.Application, builder.Build(), new Dictionary<string, DataRowReader>());

            // Execute is refused with the licence message.
            var error = Assert.Throws<ApplicationException>(() => dataFunction.Execute());
            Assert.Equal("Seltezo Knime datafunction License expired. Please Contact Seltezo Support for renewal.", error.Message);
            // No job exists afterwards, so the licence check runs before any job is created on the
            // server.
            Assert.Equal(0, _host.Server.JobCount);
        }

        [Fact]
        public void TheLoginPanelReadsLogsInAndHides()
        {
            // A stored user with a blank password lets the panel show the username while a login
            // is still needed.
            HostFixture.StoreCredentials("someone", string.Empty);
            var presenter = new KnimeLoginPanelFactory().Create(_host.Application);
            presenter.Visible = true;
            var view = new KnimeLoginPanelView(presenter);
            // GetCredentials answers with JSON holding the stored username, and index.html is
            // served as a resource containing a form.
            Assert.Equal("someone", (string)JObject.Parse(view.Read("GetCredentials", string.Empty))["username"]);
            Assert.Contains("<form", Encoding.UTF8.GetString(view.GetResource("index.html", null).Data));

            // Modify with Login takes the credentials as JSON; a refused login keeps the panel
            // visible and raises no client event.
            view.Modify("Login", "{\"username\":\"analyst\",\"password\":\"wrong\",\"saveCredentials\":true}");
            Assert.True(presenter.Visible);
            Assert.Empty(view.ClientEvents);

            // A good login hides the panel and raises exactly one authenticated event.
            view.Modify("Login", "{\"username\":\"analyst\",\"password\":\"s3cret\",\"saveCredentials\":true}");
            Assert.False(presenter.Visible);
            Assert.Equal("authenticated", Assert.Single(view.ClientEvents));
            var preferences = ApplicationContext.Context.GetProviderPreference<KnimeProviderPreferences>("knime");
            // The successful panel login writes the username and encrypted password to the knime
            // preferences, read back as in the login form test.
            Assert.Equal(HostFixture.User, preferences.Username);
            Assert.Equal(HostFixture.Password, new KnimeProviderModel { EncryptedPassword = preferences.Password }.Password);
        }
    }
}
