/*
 * Main window layer for the Word samples. CreateControls builds the intro label, the Description
 * and Generate buttons and an output-format combo box, and fills their text from the example that
 * MainFormBase created. Positions are computed once from the current ClientSize, and anchors keep
 * them in place afterwards. Generate maps the combo selection to a save format on the example,
 * runs Execute and opens any returned path. Exceptions are reported through the example's error
 * box. ExampleName is derived from the assembly name, and the base constructor uses it to choose
 * the example type.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using ComponentPro.Word;

namespace ComponentPro.Samples
{
    public class MainForm : MainFormBase
    {
        /// <summary>
        /// Pairs of display text and wildcard pattern separated by '|', in the form
        /// OpenFileDialog.Filter expects.
        /// </summary>
        protected const string FileFilters = "Word 2007 or above Documents (*.docx)|*.docx|" +
                                             "Word Documents (*.doc)|*.doc|" +
                                             "Word 2007 or above Document Template (*.dotx)|*.dotx|" +
                                             "Word 2003 Document Template (*.dot)|*.dot";

        private string _exampleName;
        private bool _exampleNameSet;
        private string _outputFile;

        protected Button btnGenerate;
        protected Label lblIntro;
        protected Button btnDescription;
        protected ComboBox cbxFormat;
        protected Label lblVersions;

        /// <summary>
        /// This text is appended below the intro text, so a subclass must change it before
        /// CreateControls runs.
        /// </summary>
        protected string ActionText = "Click on the Generate button to see the output.";

        public MainForm()
        {
            this.StartPosition = FormStartPosition.CenterScreen;
        }

        protected void CreateControls()
        {
            var size = this.ClientSize;

            this.btnGenerate = new Button();
            this.lblIntro = new Label();
            this.btnDescription = new Button();
            this.cbxFormat = new ComboBox();
            this.lblVersions = new Label();

            //
            // btnGenerate
            //
            this.btnGenerate.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnGenerate.Name = "btnGenerate";
            this.btnGenerate.Size = new System.Drawing.Size(101, 34);
            // This places the button 15 pixels in from the bottom-right corner. With the 521x173
            // client size that MyMainForm sets, X = 521 - 101 - 15 = 405 and Y = 173 - 34 - 15 =
            // 124.
            this.btnGenerate.Location = new System.Drawing.Point(size.Width - this.btnGenerate.Size.Width - 15, size.Height - this.btnGenerate.Size.Height - 15);
            this.btnGenerate.TabIndex = 0;
            this.btnGenerate.Text = "&Generate";
            this.btnGenerate.UseVisualStyleBackColor = true;
            this.btnGenerate.Click += OnGenerate;

            //
            // lblIntro
            //
            this.lblIntro.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.lblIntro.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIntro.Location = new System.Drawing.Point(13, 13);
            this.lblIntro.Name = "lblIntro";
            this.lblIntro.Size = new System.Drawing.Size(496, 106);
            this.lblIntro.TabIndex = 1;
            this.lblIntro.Text = "Text";
            
            //
            // btnDescription
            //
            this.btnDescription.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            // This reads btnDescription.Size before the next lines assign 83x34, so the X offset
            // uses whatever size the button has at this point.
            this.btnDescription.Location = new System.Drawing.Point(size.Width - this.btnGenerate.Size.Width - this.btnDescription.Size.Width - 30, size.Height - this.btnGenerate.Size.Height - 15);
            this.btnDescription.Name = "btnDescription";
            this.btnDescription.Size = new System.Drawing.Size(83, 34);
            this.btnDescription.TabIndex = 2;
            this.btnDescription.Text = "&Description";
            this.btnDescription.UseVisualStyleBackColor = true;
            this.btnDescription.Click += OnViewDescription;

            
            //
            // cbxFormat
            //
            this.cbxFormat.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.cbxFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxFormat.FormattingEnabled = true;
            this.cbxFormat.Items.AddRange(new object[] {
                                            "Word Doc",
                                            "Word Docx",
                                            "Word ML",
                                            "RTF",
                                            "MS Text format",
                                            "E-book format",
                                            "DLS based Xml file format",
                                            "Html"});
            this.cbxFormat.Name = "cbxFormat";
            this.cbxFormat.Size = new System.Drawing.Size(149, 21);
            // This keeps the combo box 20 pixels above the bottom edge. With a 173-pixel client
            // height and the 21-pixel height set above, Y = 173 - 21 - 15 - 5 = 137.
            this.cbxFormat.Location = new System.Drawing.Point(78, size.Height - this.cbxFormat.Size.Height - 15 - 5);
            this.cbxFormat.TabIndex = 3;

            //
            // lblVersions
            //
            this.lblVersions.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.lblVersions.AutoSize = true;
            this.lblVersions.Name = "lblVersion";
            this.lblVersions.Size = new System.Drawing.Size(42, 13);
            // The label is placed using the combo box height: Y = 173 - 21 - 13 - 5 = 134 for
            // MyMainForm.
            this.lblVersions.Location = new System.Drawing.Point(16, size.Height - this.cbxFormat.Size.Height - 13 - 5);
            this.lblVersions.TabIndex = 4;
            this.lblVersions.Text = "Version";

            // 
            // MainForm
            // 
            this.Controls.Add(this.lblIntro);
            this.Controls.Add(this.lblVersions);
            this.Controls.Add(this.cbxFormat);
            this.Controls.Add(this.btnDescription);
            this.Controls.Add(this.btnGenerate);

            // Index 1 is the "Word Docx" item, which matches case 1 in OnGenerate. The item order
            // here must stay in step with that switch.
            this.cbxFormat.SelectedIndex = 1;

            // Without a WordCommonData folder, _example is never created. The label then keeps its
            // "Text" placeholder, and the Description button stays visible.
            if (IsValid)
            {
                lblIntro.Text = _example.Intro + "\r\n\r\n" + ActionText;
                Text = _example.Title;
                btnDescription.Visible = !string.IsNullOrEmpty(_example.Descripiton);
            }
        }

        protected void ShowVersions(bool show)
        {
            cbxFormat.Visible = show;
            lblVersions.Visible = show;
        }

        protected void OnViewDescription(object sender, EventArgs e)
        {
            // _example is null when MainFormBase found no WordCommonData folder.
            if (_example == null)
                return;
            var hv = new HtmlViewer(_example.Descripiton);
            hv.Text = _example.Title;
            hv.ShowDialog();
        }

        protected virtual void OnGenerate(object sender, EventArgs e)
        {
            // This is a direct cast, so null passes through to the check below. An ExampleBase
            // that is not a WordExampleBase would throw InvalidCastException here.
            var example = ((WordExampleBase)_example);
            if (example == null)
                return;
             
            switch (cbxFormat.SelectedIndex) {
                case 0:
                    example.SaveAsFormat = WordDocumentFormat.Doc;
                    break;
                case 1:
                    example.SaveAsFormat = WordDocumentFormat.Docx;
                    break;
                case 2:
                    example.SaveAsFormat = WordDocumentFormat.WordML;
                    break;
                case 3:
                    example.SaveAsFormat = WordDocumentFormat.Rtf;
                    break;
                case 4:
                    example.SaveAsFormat = WordDocumentFormat.MSTxt;
                    break;
                case 5:
                    example.SaveAsFormat = WordDocumentFormat.EBook;
                    break;
                case 6:
                    example.SaveAsFormat = WordDocumentFormat.RawDoc;
                    break;
                case 7:
                    example.SaveAsFormat = WordDocumentFormat.HTML;
                    break;
            }

            try
            {
                _outputFile = _example.Execute();

                // When Execute returns null, AskAndOpen does nothing; otherwise the path is handed
                // to the shell.
                AskAndOpen(_outputFile);
            }
            catch (Exception ex)
            {
                // Any exception from Execute or from launching the file becomes a message box
                // instead of ending the application.
                _example.ShowError(ex.Message);
            }
        }

        protected string OutputFile
        {
            get { return _outputFile; }
        }

        protected override string ExampleName
        {
            get
            {
                // Computed once. The full name is text such as "Foo, Version=..., Culture=...,
                // PublicKeyToken=...", so the part before the first comma is the simple name, and
                // Foo gives "FooExample".
                if (!_exampleNameSet)
                {
                    var fullName = Assembly.GetExecutingAssembly().FullName;
                    var name = fullName.Substring(0, fullName.IndexOf(','));
                    _exampleNameSet = true;
                    _exampleName = name + "Example";
                }
                return _exampleName;
            }
        }
    }
}
