namespace WindowsFormsApplication1
{
    partial class ViewerDemo
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private global::ComponentPro.Windows.UI.PdfViewer _pdfViewer1;
        private global::ComponentPro.Windows.UI.PdfViewerNavigator pdfCommandBar1;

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            _pdfViewer1 = new ComponentPro.Windows.UI.PdfViewer();
            pdfCommandBar1 = new ComponentPro.Windows.UI.PdfViewerNavigator();
            ((System.ComponentModel.ISupportInitialize)(_pdfViewer1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pdfCommandBar1)).BeginInit();
            this.SuspendLayout();
            // 
            // _pdfViewer1
            // 
            this._pdfViewer1.BackColor = System.Drawing.SystemColors.Desktop;
            this._pdfViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pdfViewer1.EnableGestures = false;
            this._pdfViewer1.EnableKeyMap = false;
            this._pdfViewer1.EnableTheming = false;
            this._pdfViewer1.ForeColor = System.Drawing.SystemColors.ActiveBorder;
            this._pdfViewer1.Location = new System.Drawing.Point(0, 34);
            this._pdfViewer1.Name = "_pdfViewer1";
            this._pdfViewer1.ReadingMode = global::ComponentPro.Windows.UI.ReadingMode.Continuous;
            this._pdfViewer1.RootElement.ControlBounds = new System.Drawing.Rectangle(0, 34, 200, 200);
            this._pdfViewer1.RootElement.ForeColor = System.Drawing.SystemColors.ActiveBorder;
            this._pdfViewer1.RootElement.ScreenTip = null;
            this._pdfViewer1.Size = new System.Drawing.Size(603, 410);
            this._pdfViewer1.TabIndex = 0;
            this._pdfViewer1.Text = "fViewer1";
            this._pdfViewer1.ThumbnailsScaleFactor = 0.15F;
            this._pdfViewer1.UseCompatibleTextRendering = false;
            // 
            // pdfCommandBar1
            // 
            this.pdfCommandBar1.AssociatedViewer = this._pdfViewer1;
            this.pdfCommandBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.pdfCommandBar1.DragSize = new System.Drawing.Size(10, 10);
            this.pdfCommandBar1.EnableKeyMap = false;
            this.pdfCommandBar1.EnableTheming = false;
            this.pdfCommandBar1.Location = new System.Drawing.Point(0, 0);
            this.pdfCommandBar1.Name = "pdfCommandBar1";
            this.pdfCommandBar1.RootElement.ControlBounds = new System.Drawing.Rectangle(0, 0, 610, 38);
            this.pdfCommandBar1.RootElement.ScreenTip = null;
            this.pdfCommandBar1.Size = new System.Drawing.Size(603, 34);
            this.pdfCommandBar1.TabIndex = 1;
            this.pdfCommandBar1.Text = "pdfCommandBar1";
            // 
            // ViewerDemo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(603, 444);
            this.Controls.Add(this._pdfViewer1);
            this.Controls.Add(this.pdfCommandBar1);
            this.Name = "ViewerDemo";
            this.Text = "PDF Viewer Demo";
            ((System.ComponentModel.ISupportInitialize)(this._pdfViewer1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pdfCommandBar1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
