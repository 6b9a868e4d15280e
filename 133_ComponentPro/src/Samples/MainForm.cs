/*
 * Main window of the sample. MainFormBase's constructor has already built the example through the
 * virtual ExampleName, which takes the name of the running assembly. OnLoad then sizes the form
 * and builds the controls in code, placing them from the client size. If a data folder was found,
 * it fills in the example's intro and title. Description opens the HTML viewer. Generate copies
 * the chosen version into the example's SaveAsFormat, runs Execute and opens the file it returns,
 * or shows the exception message.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using ComponentPro.Excel;
using System.Reflection;

namespace ComponentPro.Samples
{
    public class MainForm : MainFormBase
    {
        protected const string FileFilters =
            "Word 2007 or above Documents (*.docx)|*.docx|"+
            "Word Documents (*.doc)|*.doc|" +
            "Word 2007 or above Document Template (*.dotx)|*.dotx|"+
            "Word 2003 Document Template (*.dot)|*.dot";

        protected Button btnGenerate;
        protected Label lblIntro;
        protected Button btnDescription;
        protected ComboBox cbxFormat;
        protected Label lblVersions;
        /// <summary>
        /// Appended after the intro text, separated by a blank line.
        /// </summary>
        protected string ActionText = "Click on the Generate button to see the output.";

        /// <summary>
        /// Cache for ExampleName; the flag marks it as computed.
        /// </summary>
        private string _exampleName;
        private bool _exampleNameSet;
        private int _heightDelta;

        private string _outputFile;

        public MainForm()
        {
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// Controls are built here rather than in the constructor, after the size is set, so
        /// positions computed from ClientSize use the final size.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Size = new Size(521, 243);
            CreateControls();
        }

        protected void CreateControls()
        {
            // Bottom-anchored controls are placed from this size; with a client width of 505,
            // Generate's x is 505 - 101 - 15 = 389.
            Size sz = ClientSize;

            btnGenerate = new Button();
            lblIntro = new Label();
            btnDescription = new Button();
            cbxFormat = new ComboBox();
            lblVersions = new Label();

            // 
            // btnGenerate
            // 
            this.btnGenerate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            btnGenerate.Name = "btnGenerate";
            btnGenerate.Size = new System.Drawing.Size(101, 34);
            this.btnGenerate.Location = new System.Drawing.Point(sz.Width -
                btnGenerate.Size.Width - 15, sz.Height - this.btnGenerate.Size.Height - 15);
            this.btnGenerate.TabIndex = 0;
            this.btnGenerate.Text = "&Generate";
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
            this.btnDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDescription.Location = new System.Drawing.Point(
                sz.Width - btnGenerate.Size.Width - btnDescription.Size.Width - 30, sz.Height - this.btnGenerate.Size.Height - 15);
            this.btnDescription.Name = "btnDescription";
            this.btnDescription.Size = new System.Drawing.Size(83, 34);
            this.btnDescription.TabIndex = 2;
            this.btnDescription.Text = "&Description";
            this.btnDescription.UseVisualStyleBackColor = true;
            this.btnDescription.Click += new System.EventHandler(this.OnViewDescription);
            // 
            // cbxFormat
            // 
            this.cbxFormat.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | AnchorStyles.Left));
            this.cbxFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxFormat.FormattingEnabled = true;
            // The order of these entries must match the index cases in OnGenerate: 0 is 97-2003
            // through 4 for 2016.
            this.cbxFormat.Items.AddRange(new object[] {
            "Excel 97-2003",
            "Excel 2007",
            "Excel 2010",
            "Excel 2013",
            "Excel 2016"});
            this.cbxFormat.Name = "cbxFormat";
            this.cbxFormat.Size = new System.Drawing.Size(149, 21);
            this.cbxFormat.Location = new Point(78, sz.Height - cbxFormat.Size.Height - 15 - 5);
            this.cbxFormat.TabIndex = 3;
            // 
            // lblVersions
            // 
            this.lblVersions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblVersions.AutoSize = true;
            this.lblVersions.Name = "lblVersion";
            this.lblVersions.Size = new System.Drawing.Size(42, 13);
            this.lblVersions.Location = new Point(16, sz.Height - cbxFormat.Size.Height - 13 - 5);
            this.lblVersions.TabIndex = 4;
            this.lblVersions.Text = "Version";

            Controls.Add(this.lblIntro);
            Controls.Add(this.lblVersions);
            Controls.Add(this.cbxFormat);
            Controls.Add(this.btnDescription);
            Controls.Add(this.btnGenerate);

            // The index is the enum's numeric value, so the Excel 2007 entry is preselected only
            // if that value equals its position in the list.
            cbxFormat.SelectedIndex = (int)ExcelVersion.Excel2007;

            // IsValid is false when no ExcelCommonData folder was found. The labels then keep
            // their default text and _example stays null.
            if (IsValid)
            {
                lblIntro.Text = _example.Intro + "\r\n\r\n" + ActionText;
                Text = _example.Title;
                // The description button is hidden when the example has no description text.
                btnDescription.Visible = !string.IsNullOrEmpty(_example.Descripiton);
            }
        }

        /// <summary>
        /// Shows or hides the version label and combo box together.
        /// </summary>
        protected void ShowVersions(bool show)
        {
            cbxFormat.Visible = show;
            lblVersions.Visible = show;
        }

        protected void OnViewDescription(object sender, EventArgs e)
        {
            if (_example == null)
                return;
            HtmlViewer viewer = new HtmlViewer(_example.Descripiton);
            viewer.Text = _example.Title;
            viewer.ShowDialog();
        }

        /// <summary>
        /// The cast throws if _example is not an Excel example. A null _example casts to null and
        /// the method returns.
        /// </summary>
        protected virtual void OnGenerate(object sender, EventArgs e)
        {
            ExcelExampleBase example = (ExcelExampleBase)_example;
            if (example == null)
                return;

            // With no selection (-1), no case matches and SaveAsFormat keeps its previous value.
            switch (this.cbxFormat.SelectedIndex)
            {
                case 0: example.SaveAsFormat = ExcelVersion.Excel97To2003; break;
                case 1: example.SaveAsFormat = ExcelVersion.Excel2007; break;
                case 2: example.SaveAsFormat = ExcelVersion.Excel2010; break;
                case 3: example.SaveAsFormat = ExcelVersion.Excel2013; break;
                case 4: example.SaveAsFormat = ExcelVersion.Excel2016; break;
            }

            // Any exception from Execute or from opening the file is shown as an error box instead
            // of ending the application.
            try
            {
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
            get
            {
                return _outputFile;
            }
        }

        /// <summary>
        /// Called from MainFormBase's constructor before this class's constructor body runs, so it
        /// depends only on the lazy cache. The simple assembly name is the text before the first
        /// comma of FullName, so an assembly named Foo gives "FooExample".
        /// </summary>
        protected override string ExampleName
        {
            get
            {
                if (!_exampleNameSet)
                {
                    var name = Assembly.GetExecutingAssembly().FullName;
                    int index = name.IndexOf(',');
                    _exampleNameSet = true;
                    _exampleName = name.Substring(0, index) + "Example";
                }

                return _exampleName;
            }
        }
    }
}
