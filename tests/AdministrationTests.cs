using System.Linq;
using System.Windows.Forms;
using Seltezo.DataFunction.Models;
using Seltezo.DataFunction.Presenters;
using Seltezo.DataFunction.Providers.Knime;
using Seltezo.DataFunction.Views;
using Spotfire.Dxp.Data.DataFunctions;
using Spotfire.Dxp.Framework.Library;
using Xunit;
using ApplicationContext = Seltezo.DataFunction.Context.ApplicationContext;

namespace Seltezo.Tests
{
    /// <summary>
    /// The administration window, with its presenter made as the administration tool makes them once
    /// its licence check has passed.
    /// </summary>
    [Collection("host")]
    public class AdministrationTests
    {
        private const string LibraryFolder = "/Knime Data Functions";

        private readonly HostFixture _host;

        public AdministrationTests(HostFixture p_host)
        {
            _host = p_host;
        }

        private static DataFunctionsAdministrationView OpenWindow()
        {
            var view = new DataFunctionsAdministrationView(new DataFunctionsAdministrationPresenter("knime"));
            view.Show();
            return view;
        }

        private static TreeView Tree(DataFunctionsAdministrationView p_view)
        {
            return p_view.Controls.Find("trvDataFunctions", true).OfType<TreeView>().Single();
        }

        private LibraryItem LibraryItem(string p_name)
        {
            LibraryItem item;
            _host.Application.GetService<LibraryManager>().TryGetItem(LibraryFolder + "/" + p_name, LibraryItemType.DataFunction, out item);
            return item;
        }

        /// <summary>
        /// Saves a workflow of the server as a data function through the provider's presenter, as the
        /// editor does once a workflow is chosen.
        /// </summary>
        private static void SaveWorkflow(DataFunctionsAdministrationPresenter p_presenter, string p_path)
        {
            ProviderViewPresenter knimePresenter = p_presenter.CurrentProviderViewPresenter;
            knimePresenter.Edit(new ProviderFunctionCatalogElement(p_path, "knime"));
            knimePresenter.SaveDataFunction();
        }

        [Fact]
        public void TheWindowShowsTheConnectionAndLogsInThroughTheDialog()
        {
            HostFixture.StoreCredentials(HostFixture.User, string.Empty);
            using (DataFunctionsAdministrationView view = OpenWindow())
            {
                Assert.Equal("Not Connected to Knime", view.tslInfo.Text);
                Ui.WhenShown("KnimeLoginForm", p_form =>
                {
                    var login = (KnimeLoginForm)p_form;
                    login.txtUsername.Text = HostFixture.User;
                    login.txtPassword.Text = HostFixture.Password;
                    login.btnLogin.PerformClick();
                });
                view.btnLogin.PerformClick();
                Assert.Equal("Connected to Knime", view.tslInfo.Text);
            }
        }

        [Fact]
        public void ANewWorkflowChosenAndSavedLandsInTheLibraryAndShowsByLibraryAndByProviderPath()
        {
            HostFixture.StoreCredentials(HostFixture.User, HostFixture.Password);
            using (DataFunctionsAdministrationView view = OpenWindow())
            {
                // New browses the server's workflows: open the folder, select a workflow, save it
                // from the editor with its default library folder, then close the browser.
                Ui.WhenShown("ProviderFunctionsView", p_browser =>
                {
                    TreeView workflows = p_browser.Controls.Find("trvDataFunctions", true).OfType<TreeView>().Single();
                    Ui.Until(() => workflows.Nodes.Count == 1);
                    workflows.Nodes[0].Expand();
                    Ui.Until(() => workflows.Nodes[0].Nodes.Cast<TreeNode>().Any(p_node => p_node.Text == "Scoring"));
                    workflows.SelectedNode = workflows.Nodes[0].Nodes.Cast<TreeNode>().First(p_node => p_node.Text == "Scoring");
                    Ui.WhenShown("EditDataFunctionView", p_editor =>
                    {
                        Assert.Equal(LibraryFolder, Ui.Control<TextBox>(p_editor, "txtLibraryPath").Text);
                        Ui.Control<Button>(p_editor, "btnSave").PerformClick();
                        Ui.Control<Button>(p_editor, "btnClose").PerformClick();
                    });
                    Ui.Control<Button>(p_browser, "btnSelect").PerformClick();
                    Ui.Control<Button>(p_browser, "btnCancel").PerformClick();
                });
                view.btnNew.PerformClick();

                var definition = DataFunctionDefinition.Load(LibraryItem("Scoring"), null);
                Assert.Equal(new[] { "threshold", "label", "options", "table" }, definition.InputParameters.Select(p_parameter => p_parameter.Name).ToArray());
                Assert.Equal(5, definition.OutputParameters.Count);
                Assert.Equal("/Examples/Scoring", definition.Settings["path"]);

                TreeView tree = Tree(view);
                Ui.Until(() => tree.Nodes.Cast<TreeNode>().Any(p_node => p_node.Text == "Scoring"));
                view.cboDisplayMode.SelectedIndex = 1;
                Ui.Until(() => tree.Nodes.Count == 1 && tree.Nodes[0].Text == "Examples" && tree.Nodes[0].Nodes.Cast<TreeNode>().Any(p_node => p_node.Text == "Scoring"));
            }
            _host.Application.GetService<LibraryManager>().Delete(LibraryItem("Scoring"));
        }

        [Fact]
        public void EditChangesAllowCacheOnlyAndDeleteAsksFirst()
        {
            HostFixture.StoreCredentials(HostFixture.User, HostFixture.Password);
            using (DataFunctionsAdministrationView view = OpenWindow())
            {
                SaveWorkflow(new DataFunctionsAdministrationPresenter("knime"), "/Examples/Failing");
                TreeView tree = Tree(view);
                view.btnRefresh.PerformClick();
                Ui.Until(() => tree.Nodes.Cast<TreeNode>().Any(p_node => p_node.Text == "Failing"));
                var node = (CatalogTreeElement)tree.Nodes.Cast<TreeNode>().First(p_node => p_node.Text == "Failing");
                ((ProviderViewPresenter)node.Presenter).SelectedFunctionCatalogElement = (ProviderFunctionCatalogElement)node.CatalogElement;

                Ui.WhenShown("EditDataFunctionView", p_editor =>
                {
                    Assert.False(Ui.Control<TextBox>(p_editor, "txtName").Enabled);
                    Assert.False(Ui.Control<TextBox>(p_editor, "txtKeywords").Enabled);
                    CheckBox allowCache = Ui.Control<CheckBox>(p_editor, "chkAllowCache");
                    Assert.True(allowCache.Enabled);
                    allowCache.Checked = !allowCache.Checked;
                    Ui.Control<Button>(p_editor, "btnSave").PerformClick();
                    Ui.Control<Button>(p_editor, "btnClose").PerformClick();
                });
                bool allowCaching = DataFunctionDefinition.Load(LibraryItem("Failing"), null).AllowCaching;
                view.btnEdit.PerformClick();
                var edited = DataFunctionDefinition.Load(LibraryItem("Failing"), null);
                Assert.NotEqual(allowCaching, edited.AllowCaching);
                Assert.Equal("Failing", edited.DisplayName);
                Assert.Equal("Always fails.", edited.Description);

                Ui.AnswerMessageBox("No");
                view.btnDelete.PerformClick();
                Assert.NotNull(LibraryItem("Failing"));

                Ui.AnswerMessageBox("Yes");
                view.btnDelete.PerformClick();
                Assert.Null(LibraryItem("Failing"));
                Ui.Until(() => !tree.Nodes.Cast<TreeNode>().Any(p_node => p_node.Text == "Failing"));
            }
        }
    }
}
