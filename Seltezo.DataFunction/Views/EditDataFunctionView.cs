/*
 * Edits the function catalog element currently selected on a shared ProviderViewPresenter. The
 * form loads the element's values into its controls on Load, and again whenever the presenter
 * reports a new selection. Each field handler writes its control's value back into the element and
 * sets IsDirty. Save passes the element to the presenter after an overwrite check. Closing uses
 * LastSaveResult and IsDirty to choose the dialog result or to ask before discarding changes. Two
 * picker dialogs set the function and the library folder, and the presenter's LastMessage appears
 * in the status strip.
 */
using Seltezo.DataFunction.Models;
using Seltezo.DataFunction.Presenters;
using Seltezo.DataFunction.Providers.Spotfire;
using Spotfire.Dxp.Data.DataFunctions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Seltezo.DataFunction.Views
{
    /// <summary>
    /// Modal editor for the presenter's selected function catalog element. Field edits are written
    /// straight into that element, and Save hands it to the presenter.
    /// </summary>
    public class EditDataFunctionView : Form
    {
        /// <summary>
        /// Assigned only through the Presenter property, so the PropertyChanged subscription always
        /// follows the presenter held here.
        /// </summary>
        private ProviderViewPresenter _presenter;
        /// <summary>
        /// Created in InitializeComponent. Dispose uses it being non-null as the signal to detach
        /// the presenter and release components.
        /// </summary>
        private IContainer components;

        public EditDataFunctionView()
        {
            // InitializeComponent creates every control, so it must run first; the other
            // constructor chains here before touching any control.
            this.InitializeComponent();
        }

        /// <summary>
        /// Handlers are attached only in this overload, so the parameterless constructor gives a
        /// form that never loads values or tracks edits.
        /// </summary>
        public EditDataFunctionView(ProviderViewPresenter p_presenter, bool p_isEditMode = false) : this()
        {
            // Going through the property subscribes OnPropertyChanged at once. The text and check
            // handlers below are attached afterwards, so nothing is written into the element
            // during construction.
            this.Presenter = p_presenter;
            this.Load += OnLoad;
            this.txtName.TextChanged += OnNameChanged;
            this.txtDescription.TextChanged += OnDescriptionChanged;
            this.txtKeywords.TextChanged += OnKeywordsChanged;
            this.chkAllowCache.CheckedChanged += OnAllowCacheChanged;
            this.txtLibraryPath.TextChanged += OnLibraryPathChanged;
            this.Closing += OnClosing;
            // None marks that neither Save nor Close has been clicked yet.
            this.LastSaveResult = DialogResult.None;
            this.IsEditMode = p_isEditMode;
            // Edit mode locks name, description, keywords and both pickers, but Allow Cache stays
            // editable. The two path boxes are always disabled, so they change only through the
            // pickers.
            if (this.IsEditMode)
            {
                this.txtDescription.Enabled = false;
                this.txtKeywords.Enabled = false;
                this.txtName.Enabled = false;
                this.btnSelectLibraryPath.Enabled = false;
                this.btnProviderPathSelect.Enabled = false;
            }
            this.IsDirty = false;
        }

        /// <summary>
        /// Set by the field handlers, and cleared by InitValues when an element is selected and by
        /// a successful save. OnClosing and OnCancel read it to decide whether to prompt.
        /// </summary>
        public bool IsDirty { get; set; }
        /// <summary>
        /// Fixed at construction. Besides locking the fields, it makes OnSave skip the existence
        /// check.
        /// </summary>
        public bool IsEditMode { get; }
        /// <summary>
        /// LastSaveResult None, e.g. closing from the title bar before any Save or Close click,
        /// closes without a prompt even when dirty.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Example: Save, then edit Name, then click Close. OnCancel sees IsDirty true and sets
            // Cancel, so the prompt appears even though an earlier save succeeded.
            if (this.LastSaveResult == DialogResult.OK)
            {
                // A successful save is reported to the caller as OK however the form is closed.
                this.DialogResult = this.LastSaveResult;
            }
            else if (this.LastSaveResult == DialogResult.Cancel && this.IsDirty)
            {
                // Choosing Cancel in the prompt keeps the editor open.
                e.Cancel = MessageBox.Show("The data function was modified but not saved, are you sure you wish to discard the changes ?", "Closing Editor", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel;
            }
        }

        /// <summary>
        /// The path is written back without setting IsDirty, so a folder choice alone never
        /// triggers the discard prompt.
        /// </summary>
        private void OnLibraryPathChanged(object sender, EventArgs e)
        {
            // The box is disabled, so this runs only when code sets its text, as InitValues does,
            // writing back the value just read.
            if (this.Presenter != null)
            {
                // The element is looked up at each change, so every handler writes to whichever
                // element is selected at that moment.
                var dafunc = this.Presenter.SelectedFunctionCatalogElement;
                if (dafunc != null)
                    dafunc.LibraryPath = this.txtLibraryPath.Text;
            }
        }

        private void OnAllowCacheChanged(object sender, EventArgs e)
        {
            if (this.Presenter != null)
            {
                var dafunc = this.Presenter.SelectedFunctionCatalogElement;
                if (dafunc != null)
                {
                    // With the text boxes disabled in edit mode, this is the only user edit there
                    // that can set IsDirty.
                    dafunc.AllowCache = chkAllowCache.Checked;
                    this.IsDirty = true;
                }
            }
        }

        private void OnKeywordsChanged(object sender, EventArgs e)
        {
            if (this.Presenter != null)
            {
                var dafunc = this.Presenter.SelectedFunctionCatalogElement;
                if (dafunc != null)
                {
                    // The keyword text is stored whole as typed, with no splitting or trimming.
                    dafunc.Tags = txtKeywords.Text;
                    this.IsDirty = true;
                }
            }
        }

        private void OnDescriptionChanged(object sender, EventArgs e)
        {
            if (this.Presenter != null)
            {
                var dafunc = this.Presenter.SelectedFunctionCatalogElement;
                if (dafunc != null)
                {
                    dafunc.Description = txtDescription.Text;
                    this.IsDirty = true;
                }
            }
        }

        private void OnNameChanged(object sender, EventArgs e)
        {
            if (this.Presenter != null && this.Presenter.SelectedFunctionCatalogElement != null)
            {
                // The name is part of the path shown in OnSave's overwrite prompt: LibraryPath
                // /lib with Name f reads /lib/f.
                this.Presenter.SelectedFunctionCatalogElement.Name = txtName.Text;
                this.IsDirty = true;
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // Runs after the constructor has attached the change handlers, so the initial load
            // passes through them and InitValues must reset IsDirty.
            this.InitValues();
        }

        /// <summary>
        /// Setting the text boxes below fires the change handlers, which write the same values back
        /// and set IsDirty. The reset at the end undoes that, but only when an element is selected.
        /// </summary>
        protected virtual void InitValues()
        {
            // With no presenter or no selected element, the controls keep their previous contents
            // and IsDirty is left as it was.
            if (this.Presenter != null)
            {
                var dafunc = this.Presenter.SelectedFunctionCatalogElement;
                if (dafunc != null)
                {
                    this.txtName.Text = dafunc.Name;
                    this.txtDescription.Text = dafunc.Description;
                    this.txtKeywords.Text = dafunc.Tags;
                    // The provider path box has no change handler, so Path is only displayed here;
                    // it changes only when the function picker selects another element.
                    this.txtProviderPath.Text = dafunc.Path;
                    this.chkAllowCache.Checked = dafunc.AllowCache;
                    // Rebinding to the element's own parameter collections replaces the grid rows
                    // with one row per parameter.
                    this.inputParametersDataSource.DataSource = dafunc.InputParameters;
                    this.outputParametersDataSource.DataSource = dafunc.OutputParameters;

                    this.txtLibraryPath.Text = dafunc.LibraryPath;

                    // The Type and Required columns have no DataPropertyName, so they are filled
                    // per row. This must follow the DataSource assignment, because rows exist only
                    // after binding. A type X allowing A and B shows "X (A,B)".
                    foreach (DataGridViewRow row in this.gvInputParameters.Rows)
                    {
                        // Rows with no bound InputParameter are skipped and keep empty Type and
                        // Required cells.
                        InputParameter para = row.DataBoundItem as InputParameter;
                        if (para != null)
                        {
                            // An empty AllowedDataTypes gives "X ()".
                            row.Cells["clInputType"].Value = string.Format(
                                "{0} ({1})", para.ParameterType, string.Join(",", para.AllowedDataTypes));
                            // The grid shows Required, the inverse of IsOptional.
                            row.Cells["Required"].Value = !para.IsOptional;
                        }
                    }
                    this.IsDirty = false;
                }
            }
        }

        public ProviderViewPresenter Presenter
        {
            get { return this._presenter; }
            // The old presenter is unsubscribed first, so a replaced presenter no longer drives
            // this form. A null value leaves the form without a presenter.
            set
            {
                if (this._presenter != null)
                {
                    this.Unsubscribe();
                }
                this._presenter = value;
                if (this._presenter != null)
                {
                    this.Subscribe();
                }
            }
        }

        private void Subscribe()
        {
            if (this._presenter != null)
            {
                this._presenter.PropertyChanged += OnPropertyChanged;
            }
        }

        /// <summary>
        /// Both helpers act on the _presenter field, so the setter calls Unsubscribe before
        /// replacing the field and Subscribe after it.
        /// </summary>
        private void Unsubscribe()
        {
            if (this._presenter != null)
            {
                this._presenter.PropertyChanged -= OnPropertyChanged;
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change of selection reloads every field and clears IsDirty.
            if (e.PropertyName == "SelectedFunctionCatalogElement" || e.PropertyName == "SelectedFolderCatalogElement")
            {
                this.InitValues();
            }
            // Warnings show in orange and errors in red. Any other message type shows in black.
            if (e.PropertyName == "LastMessage" && this.Presenter.LastMessage != null)
            {
                // The message is read from the presenter when the event is handled, and its type
                // and text both come from that same message.
                switch (this.Presenter.LastMessage.MessageType)
                {
                    case LogMessageType.Warning:
                        this.tslInfo.ForeColor = Color.Orange;
                        break;

                    case LogMessageType.Error:
                        this.tslInfo.ForeColor = Color.Red;
                        break;

                    default:
                        this.tslInfo.ForeColor = Color.Black;
                        break;
                }
                // Each message replaces the previous one, so the strip shows only the most recent
                // message.
                this.tslInfo.Text = this.Presenter.LastMessage.Message;
            }
        }

        private void OnCancel(object sender, EventArgs e)
        {
            // Marks the close as a cancel so OnClosing asks before discarding unsaved edits. A save
            // with no edit after it stays OK.
            if (this.LastSaveResult != DialogResult.OK || this.IsDirty)
            {
                this.LastSaveResult = DialogResult.Cancel;
            }
            // Close raises Closing, where OnClosing may cancel it and leave the editor open.
            this.Close();
        }

        private void OnProviderPathSelectClick(object sender, EventArgs e)
        {
            // The picker shares this presenter, so choosing a function there raises
            // SelectedFunctionCatalogElement here and reloads the form.
            using (ProviderFunctionsView dfview = new ProviderFunctionsView(this._presenter.ProviderName, this._presenter))
            {
                // The dialog's return value is not read. A choice reaches this form only through
                // the presenter's property events.
                dfview.ShowDialog();
            }
        }

        private void OnSave(object sender, EventArgs e)
        {
            // Edit mode saves without the existence check. Otherwise the overwrite prompt appears
            // only when the function exists, and Cancel there leaves the form and LastSaveResult
            // unchanged.
            if (this.IsEditMode || (!this.Presenter.DataFunctionExists(this.Presenter.SelectedFunctionCatalogElement) ||
                (this.Presenter.DataFunctionExists(this.Presenter.SelectedFunctionCatalogElement) &&
                MessageBox.Show("A DataFunction already exists in path : \n" + Presenter.SelectedFunctionCatalogElement.LibraryPath + "/" + Presenter.SelectedFunctionCatalogElement.Name + ".\n" + "Do you really want to overwrite it ?",
                    "Saving Data Function", MessageBoxButtons.OKCancel) == DialogResult.OK)))
            {
                // Saving does not close the form. LastSaveResult OK makes the later close return
                // OK.
                Presenter.SaveDataFunction();
                // These are set only after SaveDataFunction returns, so if it throws,
                // LastSaveResult and IsDirty keep their earlier values.
                this.LastSaveResult = DialogResult.OK;
                this.IsDirty = false;
            }
        }

        /// <summary>
        /// The class assigns only None, Cancel and OK. The public getter lets the caller see
        /// whether a save happened.
        /// </summary>
        public DialogResult LastSaveResult { get; private set; }

        private void OnSelectLibraryPathClick(object sender, EventArgs e)
        {
            // The picker always browses the "spotfire" provider and shows folders only.
            var view = new ProviderFunctionsView("spotfire", null, p_showFolderOnly: true, p_showEditor: false);
            // A Spotfire picker model is linked to this editor's provider model.
            var spotModel = view.Presenter.ProviderModel as SpotfireProviderModel;
            // If the picker's model is not a SpotfireProviderModel, no link is made and the picker
            // runs on its own model alone.
            if (spotModel != null)
                spotModel.OtherProviderModel = Presenter.ProviderModel;

            // The picker's own presenter, separate from this form's Presenter. The handler below
            // captures it.
            var presenter = view.Presenter;
            // The catalog is loaded before the dialog is shown.
            presenter.LoadCatalogFromProvider();
            PropertyChangedEventHandler l_handler = (p_sender, p_args) =>
            {
                // Every property change on the picker presenter copies a non-blank selected folder
                // path into the edited element while the picker is open. Edits made before stay
                // marked as unsaved.
                if (presenter != null && presenter.SelectedFolderCatalogElement != null && !string.IsNullOrWhiteSpace(presenter.SelectedFolderCatalogElement.Path))
                {
                    Presenter.SelectedFunctionCatalogElement.LibraryPath = presenter.SelectedFolderCatalogElement.Path;
                    // InitValues clears IsDirty, so the flag is saved here and restored after
                    // txtLibraryPath has been refreshed.
                    bool isDirty = this.IsDirty;
                    InitValues();
                    this.IsDirty = isDirty;
                }
            };
            // Attached before ShowDialog, so selections made during the modal loop reach the
            // handler.
            presenter.PropertyChanged += l_handler;
            view.Text = "Select Library Folder";

            // A form shown with ShowDialog is not disposed when it closes, so the using block
            // releases it.
            using (view)
            {
                view.ShowDialog();
            }
            // Detached after the modal dialog returns, so later changes on that presenter no
            // longer touch this element.
            presenter.PropertyChanged -= l_handler;
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the two binding sources created with it. The presenter outlives the
            // form, so the form's handler is removed from it.
            if (disposing && (this.components != null))
            {
                this.Presenter = null;
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the definition group in the upper row, about 30 percent of the height, and the
        /// input and output parameter tabs below it. A fixed 35-pixel bottom row holds the status
        /// label and the Save and Close buttons. The four button Click handlers are wired here,
        /// while the text and check handlers are wired in the constructor. Both grids have
        /// AutoGenerateColumns off, so only the declared columns appear. The output Type column
        /// binds to ParameterType, whereas the input Type column is filled per row by InitValues.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditDataFunctionView));
            this.pnlDataFunction = new System.Windows.Forms.TableLayoutPanel();
            this.grpDefinition = new System.Windows.Forms.GroupBox();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.lblProviderPath = new System.Windows.Forms.Label();
            this.btnProviderPathSelect = new System.Windows.Forms.Button();
            this.txtProviderPath = new System.Windows.Forms.TextBox();
            this.btnSelectLibraryPath = new System.Windows.Forms.Button();
            this.txtLibraryPath = new System.Windows.Forms.TextBox();
            this.lblLibraryPath = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.txtKeywords = new System.Windows.Forms.TextBox();
            this.txtName = new System.Windows.Forms.TextBox();
            this.lblAllowCache = new System.Windows.Forms.Label();
            this.chkAllowCache = new System.Windows.Forms.CheckBox();
            this.lblKeywords = new System.Windows.Forms.Label();
            this.lblName = new System.Windows.Forms.Label();
            this.grpParameters = new System.Windows.Forms.GroupBox();
            this.tcParameters = new System.Windows.Forms.TabControl();
            this.tbInputParameters = new System.Windows.Forms.TabPage();
            this.gvInputParameters = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.clInputType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Required = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.descriptionDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.inputParametersDataSource = new System.Windows.Forms.BindingSource(this.components);
            this.tbOutputParameters = new System.Windows.Forms.TabPage();
            this.gvOutputParameters = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.clOutputType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.descriptionDataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.outputParametersDataSource = new System.Windows.Forms.BindingSource(this.components);
            this.pnlMain = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tslInfo = new System.Windows.Forms.ToolStripLabel();
            this.pnlDataFunction.SuspendLayout();
            this.grpDefinition.SuspendLayout();
            this.grpParameters.SuspendLayout();
            this.tcParameters.SuspendLayout();
            this.tbInputParameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gvInputParameters)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.inputParametersDataSource)).BeginInit();
            this.tbOutputParameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gvOutputParameters)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.outputParametersDataSource)).BeginInit();
            this.pnlMain.SuspendLayout();
            this.panel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlDataFunction
            // 
            this.pnlDataFunction.ColumnCount = 1;
            this.pnlDataFunction.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlDataFunction.Controls.Add(this.grpDefinition, 0, 0);
            this.pnlDataFunction.Controls.Add(this.grpParameters, 0, 1);
            this.pnlDataFunction.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDataFunction.Location = new System.Drawing.Point(3, 3);
            this.pnlDataFunction.Name = "pnlDataFunction";
            this.pnlDataFunction.RowCount = 2;
            this.pnlDataFunction.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 29.84791F));
            this.pnlDataFunction.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 70.15209F));
            this.pnlDataFunction.Size = new System.Drawing.Size(1030, 521);
            this.pnlDataFunction.TabIndex = 1;
            // 
            // grpDefinition
            // 
            this.grpDefinition.Controls.Add(this.txtDescription);
            this.grpDefinition.Controls.Add(this.lblProviderPath);
            this.grpDefinition.Controls.Add(this.btnProviderPathSelect);
            this.grpDefinition.Controls.Add(this.txtProviderPath);
            this.grpDefinition.Controls.Add(this.btnSelectLibraryPath);
            this.grpDefinition.Controls.Add(this.txtLibraryPath);
            this.grpDefinition.Controls.Add(this.lblLibraryPath);
            this.grpDefinition.Controls.Add(this.lblDescription);
            this.grpDefinition.Controls.Add(this.txtKeywords);
            this.grpDefinition.Controls.Add(this.txtName);
            this.grpDefinition.Controls.Add(this.lblAllowCache);
            this.grpDefinition.Controls.Add(this.chkAllowCache);
            this.grpDefinition.Controls.Add(this.lblKeywords);
            this.grpDefinition.Controls.Add(this.lblName);
            this.grpDefinition.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpDefinition.Location = new System.Drawing.Point(3, 3);
            this.grpDefinition.Name = "grpDefinition";
            this.grpDefinition.Size = new System.Drawing.Size(1024, 149);
            this.grpDefinition.TabIndex = 0;
            this.grpDefinition.TabStop = false;
            this.grpDefinition.Text = "Data Function Definition";
            // 
            // txtDescription
            // 
            this.txtDescription.Location = new System.Drawing.Point(466, 17);
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Size = new System.Drawing.Size(551, 126);
            this.txtDescription.TabIndex = 7;
            // 
            // lblProviderPath
            // 
            this.lblProviderPath.AutoSize = true;
            this.lblProviderPath.Location = new System.Drawing.Point(11, 122);
            this.lblProviderPath.Name = "lblProviderPath";
            this.lblProviderPath.Size = new System.Drawing.Size(77, 13);
            this.lblProviderPath.TabIndex = 12;
            this.lblProviderPath.Text = "Provider Path :";
            this.lblProviderPath.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnProviderPathSelect
            // 
            this.btnProviderPathSelect.Location = new System.Drawing.Point(385, 120);
            this.btnProviderPathSelect.Name = "btnProviderPathSelect";
            this.btnProviderPathSelect.Size = new System.Drawing.Size(75, 23);
            this.btnProviderPathSelect.TabIndex = 6;
            this.btnProviderPathSelect.Text = "Select";
            this.btnProviderPathSelect.UseVisualStyleBackColor = true;
            this.btnProviderPathSelect.Click += new System.EventHandler(this.OnProviderPathSelectClick);
            // 
            // txtProviderPath
            // 
            this.txtProviderPath.Enabled = false;
            this.txtProviderPath.Location = new System.Drawing.Point(89, 119);
            this.txtProviderPath.Name = "txtProviderPath";
            this.txtProviderPath.Size = new System.Drawing.Size(289, 20);
            this.txtProviderPath.TabIndex = 5;
            // 
            // btnSelectLibraryPath
            // 
            this.btnSelectLibraryPath.Location = new System.Drawing.Point(384, 91);
            this.btnSelectLibraryPath.Name = "btnSelectLibraryPath";
            this.btnSelectLibraryPath.Size = new System.Drawing.Size(75, 23);
            this.btnSelectLibraryPath.TabIndex = 4;
            this.btnSelectLibraryPath.Text = "Select";
            this.btnSelectLibraryPath.UseVisualStyleBackColor = true;
            this.btnSelectLibraryPath.Click += new System.EventHandler(this.OnSelectLibraryPathClick);
            // 
            // txtLibraryPath
            // 
            this.txtLibraryPath.Enabled = false;
            this.txtLibraryPath.Location = new System.Drawing.Point(89, 93);
            this.txtLibraryPath.Name = "txtLibraryPath";
            this.txtLibraryPath.Size = new System.Drawing.Size(289, 20);
            this.txtLibraryPath.TabIndex = 3;
            // 
            // lblLibraryPath
            // 
            this.lblLibraryPath.AutoSize = true;
            this.lblLibraryPath.Location = new System.Drawing.Point(11, 96);
            this.lblLibraryPath.Name = "lblLibraryPath";
            this.lblLibraryPath.Size = new System.Drawing.Size(69, 13);
            this.lblLibraryPath.TabIndex = 11;
            this.lblLibraryPath.Text = "Library Path :";
            this.lblLibraryPath.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.Location = new System.Drawing.Point(394, 23);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(66, 13);
            this.lblDescription.TabIndex = 6;
            this.lblDescription.Text = "Description :";
            this.lblDescription.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtKeywords
            // 
            this.txtKeywords.Location = new System.Drawing.Point(89, 46);
            this.txtKeywords.Name = "txtKeywords";
            this.txtKeywords.Size = new System.Drawing.Size(216, 20);
            this.txtKeywords.TabIndex = 1;
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(89, 20);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(216, 20);
            this.txtName.TabIndex = 0;
            // 
            // lblAllowCache
            // 
            this.lblAllowCache.AutoSize = true;
            this.lblAllowCache.Location = new System.Drawing.Point(11, 73);
            this.lblAllowCache.Name = "lblAllowCache";
            this.lblAllowCache.Size = new System.Drawing.Size(72, 13);
            this.lblAllowCache.TabIndex = 10;
            this.lblAllowCache.Text = "Allow Cache :";
            this.lblAllowCache.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // chkAllowCache
            // 
            this.chkAllowCache.AutoSize = true;
            this.chkAllowCache.Location = new System.Drawing.Point(89, 73);
            this.chkAllowCache.Name = "chkAllowCache";
            this.chkAllowCache.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.chkAllowCache.Size = new System.Drawing.Size(15, 14);
            this.chkAllowCache.TabIndex = 2;
            this.chkAllowCache.UseVisualStyleBackColor = true;
            // 
            // lblKeywords
            // 
            this.lblKeywords.AutoSize = true;
            this.lblKeywords.Location = new System.Drawing.Point(11, 49);
            this.lblKeywords.Name = "lblKeywords";
            this.lblKeywords.Size = new System.Drawing.Size(59, 13);
            this.lblKeywords.TabIndex = 9;
            this.lblKeywords.Text = "Keywords :";
            this.lblKeywords.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(11, 23);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(41, 13);
            this.lblName.TabIndex = 8;
            this.lblName.Text = "Name :";
            this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // grpParameters
            // 
            this.grpParameters.Controls.Add(this.tcParameters);
            this.grpParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpParameters.Location = new System.Drawing.Point(3, 158);
            this.grpParameters.Name = "grpParameters";
            this.grpParameters.Size = new System.Drawing.Size(1024, 360);
            this.grpParameters.TabIndex = 1;
            this.grpParameters.TabStop = false;
            this.grpParameters.Text = "Parameters";
            // 
            // tcParameters
            // 
            this.tcParameters.Controls.Add(this.tbInputParameters);
            this.tcParameters.Controls.Add(this.tbOutputParameters);
            this.tcParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcParameters.Location = new System.Drawing.Point(3, 16);
            this.tcParameters.Name = "tcParameters";
            this.tcParameters.SelectedIndex = 0;
            this.tcParameters.Size = new System.Drawing.Size(1018, 341);
            this.tcParameters.TabIndex = 0;
            // 
            // tbInputParameters
            // 
            this.tbInputParameters.Controls.Add(this.gvInputParameters);
            this.tbInputParameters.Location = new System.Drawing.Point(4, 22);
            this.tbInputParameters.Name = "tbInputParameters";
            this.tbInputParameters.Padding = new System.Windows.Forms.Padding(3);
            this.tbInputParameters.Size = new System.Drawing.Size(1010, 315);
            this.tbInputParameters.TabIndex = 0;
            this.tbInputParameters.Text = "Inputs";
            this.tbInputParameters.UseVisualStyleBackColor = true;
            // 
            // gvInputParameters
            // 
            this.gvInputParameters.AutoGenerateColumns = false;
            this.gvInputParameters.BackgroundColor = System.Drawing.SystemColors.Control;
            this.gvInputParameters.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gvInputParameters.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.clInputType,
            this.Required,
            this.descriptionDataGridViewTextBoxColumn});
            this.gvInputParameters.DataSource = this.inputParametersDataSource;
            this.gvInputParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gvInputParameters.Location = new System.Drawing.Point(3, 3);
            this.gvInputParameters.Name = "gvInputParameters";
            this.gvInputParameters.Size = new System.Drawing.Size(1004, 309);
            this.gvInputParameters.TabIndex = 0;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.DataPropertyName = "Name";
            this.dataGridViewTextBoxColumn1.HeaderText = "Name";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // clInputType
            // 
            this.clInputType.HeaderText = "Type";
            this.clInputType.Name = "clInputType";
            this.clInputType.ReadOnly = true;
            // 
            // Required
            // 
            this.Required.HeaderText = "Required";
            this.Required.Name = "Required";
            this.Required.ReadOnly = true;
            this.Required.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Required.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // descriptionDataGridViewTextBoxColumn
            // 
            this.descriptionDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.descriptionDataGridViewTextBoxColumn.DataPropertyName = "Description";
            this.descriptionDataGridViewTextBoxColumn.HeaderText = "Description";
            this.descriptionDataGridViewTextBoxColumn.Name = "descriptionDataGridViewTextBoxColumn";
            this.descriptionDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // inputParametersDataSource
            // 
            this.inputParametersDataSource.DataSource = typeof(Spotfire.Dxp.Data.DataFunctions.InputParameter);
            // 
            // tbOutputParameters
            // 
            this.tbOutputParameters.Controls.Add(this.gvOutputParameters);
            this.tbOutputParameters.Location = new System.Drawing.Point(4, 22);
            this.tbOutputParameters.Name = "tbOutputParameters";
            this.tbOutputParameters.Padding = new System.Windows.Forms.Padding(3);
            this.tbOutputParameters.Size = new System.Drawing.Size(1010, 315);
            this.tbOutputParameters.TabIndex = 1;
            this.tbOutputParameters.Text = "Outputs";
            this.tbOutputParameters.UseVisualStyleBackColor = true;
            // 
            // gvOutputParameters
            // 
            this.gvOutputParameters.AutoGenerateColumns = false;
            this.gvOutputParameters.BackgroundColor = System.Drawing.SystemColors.Control;
            this.gvOutputParameters.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gvOutputParameters.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn2,
            this.clOutputType,
            this.descriptionDataGridViewTextBoxColumn1});
            this.gvOutputParameters.DataSource = this.outputParametersDataSource;
            this.gvOutputParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gvOutputParameters.Location = new System.Drawing.Point(3, 3);
            this.gvOutputParameters.Name = "gvOutputParameters";
            this.gvOutputParameters.Size = new System.Drawing.Size(1004, 309);
            this.gvOutputParameters.TabIndex = 0;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.DataPropertyName = "Name";
            this.dataGridViewTextBoxColumn2.HeaderText = "Name";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // clOutputType
            // 
            this.clOutputType.DataPropertyName = "ParameterType";
            this.clOutputType.HeaderText = "Type";
            this.clOutputType.Name = "clOutputType";
            this.clOutputType.ReadOnly = true;
            // 
            // descriptionDataGridViewTextBoxColumn1
            // 
            this.descriptionDataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.descriptionDataGridViewTextBoxColumn1.DataPropertyName = "Description";
            this.descriptionDataGridViewTextBoxColumn1.HeaderText = "Description";
            this.descriptionDataGridViewTextBoxColumn1.Name = "descriptionDataGridViewTextBoxColumn1";
            this.descriptionDataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // outputParametersDataSource
            // 
            this.outputParametersDataSource.DataSource = typeof(Spotfire.Dxp.Data.DataFunctions.OutputParameter);
            // 
            // pnlMain
            // 
            this.pnlMain.ColumnCount = 1;
            this.pnlMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlMain.Controls.Add(this.pnlDataFunction, 0, 0);
            this.pnlMain.Controls.Add(this.panel1, 0, 1);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.RowCount = 2;
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.pnlMain.Size = new System.Drawing.Size(1036, 562);
            this.pnlMain.TabIndex = 3;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnClose);
            this.panel1.Controls.Add(this.btnSave);
            this.panel1.Controls.Add(this.toolStrip1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 530);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1030, 29);
            this.panel1.TabIndex = 2;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(948, 2);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.OnCancel);
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(867, 2);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 3;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.OnSave);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tslInfo});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1030, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tslInfo
            // 
            this.tslInfo.Name = "tslInfo";
            this.tslInfo.Size = new System.Drawing.Size(0, 22);
            // 
            // EditDataFunctionView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1036, 562);
            this.Controls.Add(this.pnlMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "EditDataFunctionView";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Provider Data Function View";
            this.pnlDataFunction.ResumeLayout(false);
            this.grpDefinition.ResumeLayout(false);
            this.grpDefinition.PerformLayout();
            this.grpParameters.ResumeLayout(false);
            this.tcParameters.ResumeLayout(false);
            this.tbInputParameters.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gvInputParameters)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.inputParametersDataSource)).EndInit();
            this.tbOutputParameters.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gvOutputParameters)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.outputParametersDataSource)).EndInit();
            this.pnlMain.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }
        #region Controls declaration

        /// <summary>
        /// Many controls are protected, so a derived form, which can also override InitValues, can
        /// reach them.
        /// </summary>
        protected System.Windows.Forms.TableLayoutPanel pnlDataFunction;
        protected System.Windows.Forms.CheckBox chkAllowCache;
        protected System.Windows.Forms.GroupBox grpDefinition;
        protected System.Windows.Forms.TextBox txtKeywords;
        protected System.Windows.Forms.TextBox txtName;
        protected System.Windows.Forms.Label lblAllowCache;
        protected System.Windows.Forms.Label lblKeywords;
        protected System.Windows.Forms.Label lblName;
        protected System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.TextBox txtDescription;
        protected System.Windows.Forms.Label lblProviderPath;
        private System.Windows.Forms.Button btnProviderPathSelect;
        protected System.Windows.Forms.TextBox txtProviderPath;
        protected System.Windows.Forms.Button btnSelectLibraryPath;
        protected System.Windows.Forms.TextBox txtLibraryPath;
        protected System.Windows.Forms.Label lblLibraryPath;
        protected System.Windows.Forms.GroupBox grpParameters;
        private System.Windows.Forms.TabControl tcParameters;
        protected System.Windows.Forms.TabPage tbInputParameters;
        protected System.Windows.Forms.TabPage tbOutputParameters;
        private System.Windows.Forms.TableLayoutPanel pnlMain;
        private System.Windows.Forms.DataGridView gvInputParameters;
        private System.Windows.Forms.BindingSource inputParametersDataSource;
        private System.Windows.Forms.DataGridView gvOutputParameters;
        private System.Windows.Forms.BindingSource outputParametersDataSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        /// <summary>
        /// InitValues finds these two columns by their Name strings "clInputType" and "Required",
        /// so renaming either breaks that lookup.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn clInputType;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Required;
        private System.Windows.Forms.DataGridViewTextBoxColumn descriptionDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn clOutputType;
        private System.Windows.Forms.DataGridViewTextBoxColumn descriptionDataGridViewTextBoxColumn1;
        private System.Windows.Forms.Panel panel1;
        protected System.Windows.Forms.Button btnClose;
        protected System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.ToolStrip toolStrip1;
        /// <summary>
        /// Shows the presenter's latest LastMessage, colored by its type in OnPropertyChanged.
        /// </summary>
        private System.Windows.Forms.ToolStripLabel tslInfo;

        #endregion Controls declaration
    }
}
