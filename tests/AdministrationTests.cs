/*
 * Drives the administration window against the shared library and workflow server. It covers
 * logging in through the dialog, creating a data function from a browsed workflow in a chosen
 * library folder, an edit that may change only the cache flag, and deleting after a confirmation.
 * Each test first stores credentials, which fixes how the window starts: a blank password leaves
 * it not connected, while the real one lets saves and browsing reach the server. SaveWorkflow adds
 * functions through a separate presenter, bypassing the window, so the window's tree is then
 * expected to pick them up. Every test removes what it created in the library before it ends.
 */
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
        /// <summary>
        /// The default library folder; CoreTests reads the same path as the general preferences'
        /// DefaultLibraryPath. SaveWorkflow stores its functions directly under it, as the cleanup
        /// of "Summary" shows.
        /// </summary>
        private const string LibraryFolder = "/Knime Data Functions";

        private readonly HostFixture _host;

        public AdministrationTests(HostFixture p_host)
        {
            _host = p_host;
        }

        /// <summary>
        /// Show rather than ShowDialog, so the test goes on driving the window; callers dispose it
        /// through using.
        /// </summary>
        private static DataFunctionsAdministrationView OpenWindow()
        {
            var view = new DataFunctionsAdministrationView(new DataFunctionsAdministrationPresenter("knime"));
            view.Show();
            return view;
        }

        /// <summary>
        /// Find searches nested controls as well, and Single throws unless exactly one tree view of
        /// that name exists. The same helper serves the main window, the workflow browser and the
        /// folder picker.
        /// </summary>
        private static TreeView Tree(Form p_view)
        {
            return p_view.Controls.Find("trvDataFunctions", true).OfType<TreeView>().Single();
        }

        /// <summary>
        /// Returns null when the path is missing or names a folder, since TryGetItem leaves its
        /// result null then. A subfolder may be part of the name, e.g. "Sales/Scoring" gives
        /// "/Knime Data Functions/Sales/Scoring".
        /// </summary>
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
            // Edit comes first because it makes the element the presenter's selected one, as
            // CoreTests shows, and SaveDataFunction stores the selected element.
            ProviderViewPresenter knimePresenter = p_presenter.CurrentProviderViewPresenter;
            knimePresenter.Edit(new ProviderFunctionCatalogElement(p_path, "knime"));
            knimePresenter.SaveDataFunction();
        }

        [Fact]
        public void TheWindowShowsTheConnectionAndLogsInThroughTheDialog()
        {
            // A blank password keeps the window from connecting on open, so the status starts as
            // not connected and the dialog must supply the password.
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
        public void ANewWorkflowSavedInAChosenLibraryFolderShowsByLibraryAndByProviderPath()
        {
            HostFixture.StoreCredentials(HostFixture.User, HostFixture.Password);
            var library = _host.Application.GetService<LibraryManager>();
            using (DataFunctionsAdministrationView view = OpenWindow())
            {
                // Saved by a separate presenter, so the window has to pick up a function it did
                // not create. Checked later in provider-path mode as a top-level function.
                SaveWorkflow(new DataFunctionsAdministrationPresenter("knime"), "/Summary");
                LibraryItem folder;
                // The default folder exists at this point because saving "Summary" created it;
                // "Sales" is added beside it for the picker to offer.
                library.TryGetItem(LibraryFolder, LibraryItemType.Folder, out folder);
                library.CreateFolder(folder, "Sales", new LibraryItemMetadataSettings());

                // New browses the server's workflows: open the folder, select a workflow, edit it,
                // choose its library folder in the picker, save it from the editor once closing has
                // asked first, then close the browser, which a save keeps open.
                bool editorKeptOpen = false, browserKeptOpen = false;
                Ui.WhenShown("ProviderFunctionsView", p_browser =>
                {
                    TreeView workflows = Tree(p_browser);
                    Ui.Until(() => workflows.Nodes.Count == 2);
                    Ui.Until(() =>
                    {
                        // The browser's own load may rebuild the tree after a first expand.
                        workflows.Nodes[0].Expand();
                        return workflows.Nodes[0].Nodes.Cast<TreeNode>().Any(p_node => p_node.Text == "Scoring");
                    });
                    workflows.SelectedNode = workflows.Nodes[0].Nodes.Cast<TreeNode>().First(p_node => p_node.Text == "Scoring");
                    Ui.WhenShown("EditDataFunctionView", p_editor =>
                    {
                        Ui.WhenShown("Select Library Folder", p_picker =>
                        {
                            TreeView folders = Tree(p_picker);
                            Ui.Until(() => folders.Nodes.Cast<TreeNode>().Any(p_node => p_node.Text == "Sales"));
                            folders.SelectedNode = folders.Nodes.Cast<TreeNode>().First(p_node => p_node.Text == "Sales");
                            Ui.Control<Button>(p_picker, "btnSelect").PerformClick();
                        });
                        Ui.Control<TextBox>(p_editor, "txtDescription").Text = "Scores rows";
                        Ui.Control<Button>(p_editor, "btnSelectLibraryPath").PerformClick();
                        // Closing with the description changed but unsaved asks first. Cancel must
                        // keep the editor open, and the prompt is stopped once the close attempt
                        // is over.
                        System.Windows.Forms.Timer prompt = Ui.AnswerMessageBox("Cancel");
                        Ui.Control<Button>(p_editor, "btnClose").PerformClick();
                        prompt.Stop();
                        // Read inside the editor's steps, while it still exists, and asserted only
                        // after btnNew returns.
                        editorKeptOpen = p_editor.Visible;
                        Ui.Control<Button>(p_editor, "btnSave").PerformClick();
                        Ui.Control<Button>(p_editor, "btnClose").PerformClick();
                    });
                    Ui.Control<Button>(p_browser, "btnSelect").PerformClick();
                    browserKeptOpen = p_browser.Visible;
                    Ui.Control<Button>(p_browser, "btnCancel").PerformClick();
                });
                // Opens the browser; every step above runs within the nested windows this starts,
                // and the flags are checked once it returns.
                view.btnNew.PerformClick();
                Assert.True(editorKeptOpen);
                Assert.True(browserKeptOpen);

                // Inputs and outputs come from the server's "Scoring" workflow, not from the
                // editor, which changed only the description and folder.
                var definition = DataFunctionDefinition.Load(LibraryItem("Sales/Scoring"), null);
                Assert.Equal(new[] { "threshold", "label", "options", "table" }, definition.InputParameters.Select(p_parameter => p_parameter.Name).ToArray());
                Assert.Equal(5, definition.OutputParameters.Count);
                // The provider path stays the server's workflow path, although the item is stored
                // under the "Sales" library folder.
                Assert.Equal("/Examples/Scoring", definition.Settings["path"]);

                TreeView tree = Tree(view);
                // Sales is expanded on every attempt because the tree may be rebuilt while
                // loading.
                Ui.Until(() =>
                {
                    TreeNode sales = tree.Nodes.Cast<TreeNode>().FirstOrDefault(p_node => p_node.Text == "Sales");
                    sales?.Expand();
                    return sales != null && sales.Nodes.Cast<TreeNode>().Any(p_child => p_child.Text == "Scoring");
                });
                // By provider path, a function of a top-level workflow stands at the top level.
                view.cboDisplayMode.SelectedIndex = 1;
                // In provider-path mode the tree has two top nodes: the "Examples" folder holding
                // Scoring, and the "Summary" function itself.
                Ui.Until(() => tree.Nodes.Count == 2 && tree.Nodes.Cast<TreeNode>().Any(p_node => p_node.Text == "Examples" && p_node.Nodes.Cast<TreeNode>().Any(p_child => p_child.Text == "Scoring")));
                Assert.IsType<ProviderFunctionCatalogElement>(((CatalogTreeElement)tree.Nodes.Cast<TreeNode>().Single(p_node => p_node.Text == "Summary")).CatalogElement);
            }
            // Cleanup after the window is disposed. Deleting the "Sales" folder through Scoring's
            // parent takes Scoring with it, leaving the default folder as it was.
            library.Delete(LibraryItem("Summary"));
            library.Delete(LibraryItem("Sales/Scoring").Parent);
        }

        [Fact]
        public void EditChangesAllowCacheOnlyAndDeleteAsksFirst()
        {
            HostFixture.StoreCredentials(HostFixture.User, HostFixture.Password);
            using (DataFunctionsAdministrationView view = OpenWindow())
            {
                // Saved at the top of the default folder and then shown in the window by Refresh.
                SaveWorkflow(new DataFunctionsAdministrationPresenter("knime"), "/Examples/Failing");
                TreeView tree = Tree(view);
                view.btnRefresh.PerformClick();
                Ui.Until(() => tree.Nodes.Cast<TreeNode>().Any(p_node => p_node.Text == "Failing"));
                // The presenter's selection is set directly because btnEdit below edits that
                // selection.
                var node = (CatalogTreeElement)tree.Nodes.Cast<TreeNode>().First(p_node => p_node.Text == "Failing");
                ((ProviderViewPresenter)node.Presenter).SelectedFunctionCatalogElement = (ProviderFunctionCatalogElement)node.CatalogElement;

                Ui.WhenShown("EditDataFunctionView", p_editor =>
                {
                    // When editing an existing function, name and keywords are locked and only the
                    // cache flag may change.
                    Assert.False(Ui.Control<TextBox>(p_editor, "txtName").Enabled);
                    Assert.False(Ui.Control<TextBox>(p_editor, "txtKeywords").Enabled);
                    CheckBox allowCache = Ui.Control<CheckBox>(p_editor, "chkAllowCache");
                    Assert.True(allowCache.Enabled);
                    allowCache.Checked = !allowCache.Checked;
                    Ui.Control<Button>(p_editor, "btnSave").PerformClick();
                    Ui.Control<Button>(p_editor, "btnClose").PerformClick();
                });
                // Read before btnEdit so the saved flag can be compared with the edited one.
                bool allowCaching = DataFunctionDefinition.Load(LibraryItem("Failing"), null).AllowCaching;
                view.btnEdit.PerformClick();
                var edited = DataFunctionDefinition.Load(LibraryItem("Failing"), null);
                Assert.NotEqual(allowCaching, edited.AllowCaching);
                // Name and the server's description must survive the edit unchanged.
                Assert.Equal("Failing", edited.DisplayName);
                Assert.Equal("Always fails.", edited.Description);

                // "No" to the confirmation must leave the function in the library, while "Yes"
                // removes it both from the library and from the tree.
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
