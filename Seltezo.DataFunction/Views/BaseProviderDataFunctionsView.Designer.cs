namespace Seltezo.DataFunction.Views
{
    partial class BaseProviderDataFunctionsView
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseProviderDataFunctionsView));
            this.trvDataFunctions = new System.Windows.Forms.TreeView();
            this.imsTreeNodeImages = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // trvDataFunctions
            // 
            this.trvDataFunctions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trvDataFunctions.Location = new System.Drawing.Point(0, 0);
            this.trvDataFunctions.Name = "trvDataFunctions";
            this.trvDataFunctions.Size = new System.Drawing.Size(400, 495);
            this.trvDataFunctions.StateImageList = this.imsTreeNodeImages;
            this.trvDataFunctions.TabIndex = 0;
            this.trvDataFunctions.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.trvDataFunctions_AfterCollapse);
            this.trvDataFunctions.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.trvDataFunctions_AfterExpand);
            // 
            // imsTreeNodeImages
            // 
            this.imsTreeNodeImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imsTreeNodeImages.ImageStream")));
            this.imsTreeNodeImages.TransparentColor = System.Drawing.Color.Transparent;
            this.imsTreeNodeImages.Images.SetKeyName(0, "icons8-dossier-96.png");
            this.imsTreeNodeImages.Images.SetKeyName(1, "icons8-open-file-folder-48.png");
            this.imsTreeNodeImages.Images.SetKeyName(2, "icons8-tâches-en-série-200.png");
            // 
            // BaseProviderDataFunctionsView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.trvDataFunctions);
            this.Name = "BaseProviderDataFunctionsView";
            this.Size = new System.Drawing.Size(400, 495);
            this.ResumeLayout(false);
        }

        protected System.Windows.Forms.TreeView trvDataFunctions;
        private System.Windows.Forms.ImageList imsTreeNodeImages;
    }
}
