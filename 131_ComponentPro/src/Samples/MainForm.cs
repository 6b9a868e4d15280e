/*
 * Hosts the sample window. The base constructor resolves and creates the example object, and
 * OnLoad then sizes the form and builds the intro label, format list and two buttons, placing them
 * from ClientSize. Clicking Generate maps the selected list index to an ExcelVersion, runs the
 * example and opens the file it returns. Description shows the example's HTML text in an
 * HtmlViewer. When no common data folder is found, _example stays null and both handlers return
 * without doing anything.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

namespace ComponentPro.Samples
{
    /// <summary>
    /// Generic sample
    /// </summary>
    public class MainForm : MainFormBase
    {
        #region Data
        /// <summary>
        /// Cached result of ExampleName, with _exampleNameSet telling whether it has been computed.
        /// The getter is first reached from the MainFormBase constructor, before this class's
        /// constructor body runs.
        /// </summary>
        private string _exampleName;
        private bool _exampleNameSet;
        private int _heightDelta;
        private string _outputFile;

        protected const string FileFilters = "Word 2007 or above Documents (*.docx)|*.docx|Word Documents (*.doc)|*.doc" + "|Word 2007 or above Document Template (*.dotx)|*.dotx|Word 2003 Document Template (*.dot)|*.dot";
        protected Button btnGenerate;
        protected Label lblIntro;
        protected Button btnDescription;
        protected ComboBox cbxFormat;
        protected Label lblVersions;
        /// <summary>
        /// Appended after the example intro in lblIntro, separated by a blank line.
        /// </summary>
        protected string ActionText = "Click on the Generate button to see the output.";
        #endregion

        public MainForm()
        {
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// Create the controls
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The size must be set before CreateControls, which positions the bottom and right
            // controls from the resulting ClientSize.
            Size = new Size(521, 243);

            CreateControls();
        }

        protected void CreateControls()
        {
            var size = ClientSize;

            btnGenerate = new System.Windows.Forms.Button();
            lblIntro = new System.Windows.Forms.Label();
            btnDescription = new System.Windows.Forms.Button();
            cbxFormat = new System.Windows.Forms.ComboBox();
            lblVersions = new System.Windows.Forms.Label();

            // generate
            btnGenerate.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
            btnGenerate.Name = "btnGenerate";
            btnGenerate.Size = new Size(101, 34);
            // Places Generate in the bottom-right corner with a 15-pixel margin: x =
            // ClientSize.Width - 101 - 15, y = ClientSize.Height - 34 - 15.
            btnGenerate.Location = new Point(size.Width - btnGenerate.Size.Width - 15, size.Height - btnGenerate.Size.Height - 15);
            btnGenerate.TabIndex = 0;
            btnGenerate.Text = "&Generate";
            btnGenerate.UseVisualStyleBackColor = true;
            btnGenerate.Click += OnGenerate;

            // intro
            lblIntro.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            lblIntro.Font = new Font("Microsoft Sans Serif", 9.75F, ((FontStyle)((FontStyle.Regular))), GraphicsUnit.Point, ((byte)(0)));
            lblIntro.Location = new Point(13, 13);
            lblIntro.Name = "lblIntro";
            lblIntro.Size = new Size(496, 106);
            lblIntro.TabIndex = 1;
            lblIntro.Text = "Text";

            // description
            btnDescription.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
            // Placed on the same row as Generate, to its left.
            btnDescription.Location = new Point(size.Width - btnGenerate.Size.Width - btnDescription.Size.Width - 30, size.Height - btnGenerate.Size.Height - 15);
            btnDescription.Name = "btnDescription";
            btnDescription.Size = new Size(83, 34);
            btnDescription.TabIndex = 2;
            btnDescription.Text = "&Description";
            btnDescription.UseVisualStyleBackColor = true;
            btnDescription.Click += OnViewDescription;
            
            // cbxFormat
            cbxFormat.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            cbxFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            cbxFormat.FormattingEnabled = true;
            // Item order matters, because OnGenerate maps each index from 0 to 4 to an
            // ExcelVersion in this same order.
            cbxFormat.Items.AddRange(new object[] {
            "Excel 97-2003",
            "Excel 2007",
            "Excel 2010",
            "Excel 2013",
            "Excel 2016"});
            cbxFormat.Name = "cbxFormat";
            cbxFormat.Size = new Size(149, 21);
            // Aligned to the bottom edge with a 20-pixel margin: y = ClientSize.Height - 21 - 20.
            cbxFormat.Location = new Point(78, size.Height - cbxFormat.Size.Height - 15 - 5);
            cbxFormat.TabIndex = 3;

            // lblVersions
            lblVersions.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            lblVersions.AutoSize = true;
            lblVersions.Name = "lblVersion";
            lblVersions.Size = new Size(42, 13);
            lblVersions.Location = new Point(16, size.Height - cbxFormat.Size.Height - 13 - 5);
            lblVersions.TabIndex = 4;
            lblVersions.Text = "Version";

            Controls.Add(lblIntro);
            Controls.Add(lblVersions);
            Controls.Add(cbxFormat);
            Controls.Add(btnDescription);
            Controls.Add(btnGenerate);

            // Set after the items are added. Index 1 is Excel 2007, which matches
            // ExcelExampleBase's default SaveAsFormat.
            cbxFormat.SelectedIndex = 1;

            // Without a common data folder no example exists, so the label keeps its placeholder
            // text and the form keeps its default title.
            if (IsValid)
            {
                lblIntro.Text = _example.Intro + "\r\n\r\n" + ActionText;
                Text = _example.Title;
                // The Description button is hidden when the example XML gave an empty description.
                btnDescription.Visible = !String.IsNullOrEmpty(_example.Descripiton);
            }
        }

        protected void ShowVersions(bool show)
        {
            cbxFormat.Visible = show;
            lblVersions.Visible = show;
        }

        protected void OnViewDescription(object sender, EventArgs e)
        {
            // _example is null when IsValid was false in the base constructor.
            if (_example == null)
                return;
            var form = new HtmlViewer(_example.Descripiton);
            form.Text = _example.Title;
            form.ShowDialog();
        }

        /// <summary>
        /// Called when generate button is clicked
        /// </summary>
        protected virtual void OnGenerate(object sender, EventArgs e)
        {
            // A direct cast: a null _example passes through and hits the return below, but a
            // non-null example that is not an ExcelExampleBase throws InvalidCastException here.
            var ex = (ExcelExampleBase)_example;
            if (ex == null)
                return;
            // Any index other than 0 to 4 leaves SaveAsFormat as it was.
            switch (cbxFormat.SelectedIndex)
            {
                case 0:
                    ex.SaveAsFormat = ComponentPro.Excel.ExcelVersion.Excel97To2003;
                    break;
                case 1:
                    ex.SaveAsFormat = ComponentPro.Excel.ExcelVersion.Excel2007;
                    break;
                case 2:
                    ex.SaveAsFormat = ComponentPro.Excel.ExcelVersion.Excel2010;
                    break;
                case 3:
                    ex.SaveAsFormat = ComponentPro.Excel.ExcelVersion.Excel2013;
                    break;
                case 4:
                    ex.SaveAsFormat = ComponentPro.Excel.ExcelVersion.Excel2016;
                    break;
            }

            try
            {
                // Execute may return null, as PivotChartExample does for Excel 97-2003, and
                // AskAndOpen then returns without starting a process. Exceptions from Execute or
                // from opening the file are shown in the example's error box.
                _outputFile = _example.Execute();
                AskAndOpen(OutputFile);
            }
            catch (Exception ex1)
            {
                _example.ShowError(ex1.Message);
            }
        }

        /// <summary>
        /// Output file
        /// </summary>
        protected string OutputFile
        {
            // Holds the path from the last Generate click, or null if that run returned none. It
            // keeps its previous value when Execute throws.
            get { return _outputFile; }
        }

        /// <summary>
        /// Sample name based on type
        /// </summary>
        protected override string ExampleName
        {
            get
            {
                // Computed once by cutting the assembly's FullName at its first comma and
                // appending "Example". For a FullName starting "PivotChart, ...", pos is 10 and
                // the result is "PivotChartExample", which MainFormBase turns into
                // ComponentPro.Samples.PivotChartExample.
                if (!_exampleNameSet)
                {
                    string name = Assembly.GetExecutingAssembly().FullName;
                    int pos = name.IndexOf(',');

                    _exampleNameSet = true;
                    _exampleName = name.Substring(0, pos) + "Example";
                }

                return _exampleName;
            }
        }
    }
}
