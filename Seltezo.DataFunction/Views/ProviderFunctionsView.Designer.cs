namespace Seltezo.DataFunction.Views
{
	partial class ProviderFunctionsView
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProviderFunctionsView));
			this.pnlMain = new System.Windows.Forms.TableLayoutPanel();
			this.lbProviderSelector = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnSelect = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.tsBottom = new System.Windows.Forms.ToolStrip();
			this.tslInfo = new System.Windows.Forms.ToolStripLabel();
			this.pnlMain.SuspendLayout();
			this.panel1.SuspendLayout();
			this.tsBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlMain
			// 
			this.pnlMain.ColumnCount = 1;
			this.pnlMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnlMain.Controls.Add(this.lbProviderSelector, 0, 0);
			this.pnlMain.Controls.Add(this.panel1, 0, 2);
			this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlMain.Location = new System.Drawing.Point(0, 0);
			this.pnlMain.Name = "pnlMain";
			this.pnlMain.RowCount = 3;
			this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnlMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
			this.pnlMain.Size = new System.Drawing.Size(800, 447);
			this.pnlMain.TabIndex = 0;
			// 
			// lbProviderSelector
			// 
			this.lbProviderSelector.AutoSize = true;
			this.lbProviderSelector.Dock = System.Windows.Forms.DockStyle.Left;
			this.lbProviderSelector.Location = new System.Drawing.Point(3, 0);
			this.lbProviderSelector.Name = "lbProviderSelector";
			this.lbProviderSelector.Size = new System.Drawing.Size(129, 20);
			this.lbProviderSelector.TabIndex = 2;
			this.lbProviderSelector.Text = "Select Provider Function :";
			this.lbProviderSelector.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btnSelect);
			this.panel1.Controls.Add(this.btnCancel);
			this.panel1.Controls.Add(this.tsBottom);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(3, 415);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(794, 29);
			this.panel1.TabIndex = 3;
			// 
			// btnSelect
			// 
			this.btnSelect.Location = new System.Drawing.Point(635, 3);
			this.btnSelect.Name = "btnSelect";
			this.btnSelect.Size = new System.Drawing.Size(75, 23);
			this.btnSelect.TabIndex = 4;
			this.btnSelect.Text = "Select";
			this.btnSelect.UseVisualStyleBackColor = true;
			this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(716, 3);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Close";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// tsBottom
			// 
			this.tsBottom.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.tsBottom.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tslInfo});
			this.tsBottom.Location = new System.Drawing.Point(0, 0);
			this.tsBottom.Name = "tsBottom";
			this.tsBottom.Size = new System.Drawing.Size(794, 25);
			this.tsBottom.TabIndex = 0;
			this.tsBottom.Text = "toolStrip1";
			// 
			// tslInfo
			// 
			this.tslInfo.Name = "tslInfo";
			this.tslInfo.Size = new System.Drawing.Size(0, 22);
			// 
			// ProviderFunctionsView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(800, 447);
			this.Controls.Add(this.pnlMain);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ProviderFunctionsView";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select the Provider Function";
			this.pnlMain.ResumeLayout(false);
			this.pnlMain.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.tsBottom.ResumeLayout(false);
			this.tsBottom.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel pnlMain;
		private System.Windows.Forms.Label lbProviderSelector;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.ToolStrip tsBottom;
		private System.Windows.Forms.ToolStripLabel tslInfo;
		private System.Windows.Forms.Button btnSelect;
	}
}
