/*
 * Main window for one sample. After the form loads, it builds an intro label and About and
 * Generate buttons in code, filled from the example object that the base constructor created.
 * Generate runs the example's Execute, keeps the returned path and opens it; About shows the
 * example's HTML description in an HtmlViewer dialog. The ExampleName override derives the
 * example's name from the assembly's simple name, so the assembly name decides which sample runs.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

namespace ComponentPro.Samples
{
    public class MainForm : MainFormBase
    {
        protected const string FilesFilter = "PDF files (*.pdf)|*.pdf|All files (*.*)|*.*";
        private string _exampleName;
        private bool _exampleNameSet;
        private string _outputFile;
        protected System.Windows.Forms.Button btnGenerate;
        protected System.Windows.Forms.Label lblIntro;
        protected System.Windows.Forms.Button btnDescription;

        public MainForm()
        {
            StartPosition = FormStartPosition.CenterScreen;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Size is set before CreateControls because the buttons are placed from the resulting
            // ClientSize; their bottom-right anchors keep them in place after later resizes.
            Size = new Size(521, 243);
            CreateControls();
        }

        protected void CreateControls()
        {
            Size size = ClientSize;
            this.btnGenerate = new System.Windows.Forms.Button();
            this.lblIntro = new System.Windows.Forms.Label();
            this.btnDescription = new System.Windows.Forms.Button();
            //
            // btnGenerate
            //
            this.btnGenerate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Right)));
            this.btnGenerate.Name = "btnGenerate";
            this.btnGenerate.Size = new System.Drawing.Size(101, 34);
            // Places the button 15 pixels from the right and bottom edges of the client area: with
            // a 500 by 200 client area, the 101 by 34 button lands at (384, 151).
            this.btnGenerate.Location = new Point(size.Width - this.btnGenerate.Size.Width - 15, size.Height - this.btnGenerate.Size.Height - 15);
            this.btnGenerate.TabIndex = 0;
            // This is the base form's ActionTitle field, which already holds the example's own
            // title when the example supplied one.
            this.btnGenerate.Text = this.ActionTitle;
            this.btnGenerate.UseVisualStyleBackColor = true;
            this.btnGenerate.Click += new System.EventHandler(this.OnGenerate);
            //
            // lblIntro
            // 
            this.lblIntro.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblIntro.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIntro.Location = new System.Drawing.Point(13, 13);
            this.lblIntro.Name = "lblIntro";
            this.lblIntro.Size = new System.Drawing.Size(496, 106);
            this.lblIntro.TabIndex = 1;
            this.lblIntro.Text = "Text";
            //
            // btnDescription
            // 
            this.btnDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom
|System.Windows.Forms.AnchorStyles.Right)));
            this.btnDescription.Location = new System.Drawing.Point(size.Width - this.btnGenerate.Size.Width - this.btnDescription.Size.Width - 50, size.Height - this.btnGenerate.Size.Height - 15);
            this.btnDescription.Name = "btnDescription";
            this.btnDescription.Size = new System.Drawing.Size(101, 34);
            this.btnDescription.TabIndex = 2;
            this.btnDescription.Text = "&About";
            this.btnDescription.UseVisualStyleBackColor = true;
            this.btnDescription.Click += new System.EventHandler(this.OnViewDescription);
            //
            // MainForm
            // 
            this.Controls.Add(this.lblIntro);
            this.Controls.Add(this.btnDescription);
            this.Controls.Add(this.btnGenerate);

            // If the common data folder was not found, no example exists, so the label keeps its
            // placeholder text and the window title stays unset.
            if (IsValid)
            {
                // With no overrides, the label reads the intro, a blank line, then "Click on the
                // &Generate button to see the output.", formatted earlier by the base constructor.
                this.lblIntro.Text = _example.Intro + "\r\n\r\n" + ActionText;
                this.Text = _example.Title;
                // About is shown only when the example has a description to display.
                this.btnDescription.Visible = !string.IsNullOrEmpty(_example.Descripiton);
            }
        }

        protected void OnViewDescription(object sender, EventArgs e)
        {
            // Reached only through the About button, which can stay visible without an example.
            if (_example == null)
                return;

            HtmlViewer dlg = new HtmlViewer(_example.Descripiton);
            dlg.Text = _example.Title;
            dlg.ShowDialog();
        }

        protected virtual void OnGenerate(object sender, EventArgs e)
        {
            if (_example == null)
                return;

            // Any exception from Execute or from opening the file is shown in an error box, so it
            // does not end the application.
            try
            {
                // The path is kept so that subclasses can read the last generated file through
                // OutputFile.
                _outputFile = _example.Execute();
                AskAndOpen(_outputFile);
            }
            catch (Exception ex)
            {
                _example.ShowError(ex.Message);
            }
        }

        protected string OutputFile
        {
            get { return _outputFile; }
        }

        /// <summary>
        /// The base constructor calls this property virtually, so it runs before this class's
        /// constructor body; the cache flag and field are still at their defaults at that point.
        /// </summary>
        protected override string ExampleName
        {
            get
            {
                if (!_exampleNameSet)
                {
                    string fullTypeName = Assembly.GetExecutingAssembly().FullName;
                    // Assembly.FullName begins with the simple name followed by a comma, so a full
                    // name starting "PageSettings," yields "PageSettingsExample".
                    int length = fullTypeName.IndexOf(',');
                    _exampleNameSet = true;
                    _exampleName = fullTypeName.Substring(0, length) + "Example";
                }
                return _exampleName;
            }
        }
    }
}
