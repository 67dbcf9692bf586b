namespace Seltezo.DataFunction.Views
{
	partial class DataFunctionsAdministrationView
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.pnlMain = new System.Windows.Forms.TableLayoutPanel();
			this.pnlHeader = new System.Windows.Forms.Panel();
			this.picLogo = new System.Windows.Forms.PictureBox();
			this.btnLogin = new System.Windows.Forms.Button();
			this.btnLogout = new System.Windows.Forms.Button();
			this.btnNew = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnRefresh = new System.Windows.Forms.Button();
			this.lblDisplayMode = new System.Windows.Forms.Label();
			this.cboDisplayMode = new System.Windows.Forms.ComboBox();
			this.tsBottom = new System.Windows.Forms.ToolStrip();
			this.tslInfo = new System.Windows.Forms.ToolStripLabel();
			this.pnlMain.SuspendLayout();
			this.pnlHeader.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
			this.tsBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlMain
			// 
			this.pnlMain.ColumnCount = 1;
			this.pnlMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnlMain.Controls.Add(this.pnlHeader, 0, 0);
			this.pnlMain.Controls.Add(this.tsBottom, 0, 2);
			this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlMain.Location = new System.Drawing.Point(0, 0);
			this.pnlMain.Name = "pnlMain";
			this.pnlMain.RowCount = 3;
			this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 56F));
			this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.pnlMain.Size = new System.Drawing.Size(800, 560);
			this.pnlMain.TabIndex = 0;
			// 
			// pnlHeader
			// 
			this.pnlHeader.Controls.Add(this.picLogo);
			this.pnlHeader.Controls.Add(this.btnLogin);
			this.pnlHeader.Controls.Add(this.btnLogout);
			this.pnlHeader.Controls.Add(this.btnNew);
			this.pnlHeader.Controls.Add(this.btnEdit);
			this.pnlHeader.Controls.Add(this.btnDelete);
			this.pnlHeader.Controls.Add(this.btnRefresh);
			this.pnlHeader.Controls.Add(this.lblDisplayMode);
			this.pnlHeader.Controls.Add(this.cboDisplayMode);
			this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlHeader.Location = new System.Drawing.Point(3, 3);
			this.pnlHeader.Name = "pnlHeader";
			this.pnlHeader.Size = new System.Drawing.Size(794, 50);
			this.pnlHeader.TabIndex = 1;
			// 
			// picLogo
			// 
			this.picLogo.Image = global::Seltezo.DataFunction.Properties.Resources.DNG_LOGO;
			this.picLogo.Location = new System.Drawing.Point(3, 3);
			this.picLogo.Name = "picLogo";
			this.picLogo.Size = new System.Drawing.Size(56, 44);
			this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.picLogo.TabIndex = 0;
			this.picLogo.TabStop = false;
			// 
			// btnLogin
			// 
			this.btnLogin.Location = new System.Drawing.Point(70, 15);
			this.btnLogin.Name = "btnLogin";
			this.btnLogin.Size = new System.Drawing.Size(75, 23);
			this.btnLogin.TabIndex = 1;
			this.btnLogin.Text = "Login";
			this.btnLogin.UseVisualStyleBackColor = true;
			this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
			// 
			// btnLogout
			// 
			this.btnLogout.Location = new System.Drawing.Point(151, 15);
			this.btnLogout.Name = "btnLogout";
			this.btnLogout.Size = new System.Drawing.Size(75, 23);
			this.btnLogout.TabIndex = 2;
			this.btnLogout.Text = "Logout";
			this.btnLogout.UseVisualStyleBackColor = true;
			this.btnLogout.Click += new System.EventHandler(this.btnLogout_Click);
			// 
			// btnNew
			// 
			this.btnNew.Location = new System.Drawing.Point(313, 15);
			this.btnNew.Name = "btnNew";
			this.btnNew.Size = new System.Drawing.Size(75, 23);
			this.btnNew.TabIndex = 4;
			this.btnNew.Text = "New";
			this.btnNew.UseVisualStyleBackColor = true;
			this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
			// 
			// btnEdit
			// 
			this.btnEdit.Location = new System.Drawing.Point(394, 15);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.Size = new System.Drawing.Size(75, 23);
			this.btnEdit.TabIndex = 5;
			this.btnEdit.Text = "Edit";
			this.btnEdit.UseVisualStyleBackColor = true;
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Location = new System.Drawing.Point(475, 15);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(75, 23);
			this.btnDelete.TabIndex = 6;
			this.btnDelete.Text = "Delete";
			this.btnDelete.UseVisualStyleBackColor = true;
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// btnRefresh
			// 
			this.btnRefresh.Location = new System.Drawing.Point(556, 15);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(75, 23);
			this.btnRefresh.TabIndex = 7;
			this.btnRefresh.Text = "Refresh";
			this.btnRefresh.UseVisualStyleBackColor = true;
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// lblDisplayMode
			// 
			this.lblDisplayMode.AutoSize = true;
			this.lblDisplayMode.Location = new System.Drawing.Point(637, 20);
			this.lblDisplayMode.Name = "lblDisplayMode";
			this.lblDisplayMode.Size = new System.Drawing.Size(44, 13);
			this.lblDisplayMode.TabIndex = 7;
			this.lblDisplayMode.Text = "Display :";
			// 
			// cboDisplayMode
			// 
			this.cboDisplayMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboDisplayMode.Items.AddRange(new object[] {
			"By library path",
			"By provider path"});
			this.cboDisplayMode.Location = new System.Drawing.Point(684, 16);
			this.cboDisplayMode.Name = "cboDisplayMode";
			this.cboDisplayMode.Size = new System.Drawing.Size(107, 21);
			this.cboDisplayMode.TabIndex = 8;
			// 
			// tsBottom
			// 
			this.tsBottom.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tsBottom.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tslInfo});
			this.tsBottom.Location = new System.Drawing.Point(0, 530);
			this.tsBottom.Name = "tsBottom";
			this.tsBottom.Size = new System.Drawing.Size(800, 30);
			this.tsBottom.TabIndex = 2;
			// 
			// tslInfo
			// 
			this.tslInfo.Name = "tslInfo";
			this.tslInfo.Size = new System.Drawing.Size(0, 27);
			// 
			// DataFunctionsAdministrationView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(800, 560);
			this.Controls.Add(this.pnlMain);
			this.Icon = global::Seltezo.DataFunction.Properties.Resources.Logo_bleu_small_ico_32px;
			this.Name = "DataFunctionsAdministrationView";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Seltezo Data Functions Administration";
			this.pnlMain.ResumeLayout(false);
			this.pnlMain.PerformLayout();
			this.pnlHeader.ResumeLayout(false);
			this.pnlHeader.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
			this.tsBottom.ResumeLayout(false);
			this.tsBottom.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel pnlMain;
		private System.Windows.Forms.Panel pnlHeader;
		private System.Windows.Forms.PictureBox picLogo;
		public System.Windows.Forms.Button btnLogin;
		public System.Windows.Forms.Button btnLogout;
		public System.Windows.Forms.Button btnNew;
		public System.Windows.Forms.Button btnEdit;
		public System.Windows.Forms.Button btnDelete;
		public System.Windows.Forms.Button btnRefresh;
		private System.Windows.Forms.Label lblDisplayMode;
		public System.Windows.Forms.ComboBox cboDisplayMode;
		private System.Windows.Forms.ToolStrip tsBottom;
		public System.Windows.Forms.ToolStripLabel tslInfo;
	}
}
