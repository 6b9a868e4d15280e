/*
 * Main window of the sample. It builds its controls in OnLoad, fills the intro and title from the
 * example that MainFormBase loaded, and lets the user pick an output format. Generate maps the
 * chosen combo index to a WordDocumentFormat on the example, runs Execute, and hands the returned
 * path to AskAndOpen, while Description opens the example's HTML description in an HtmlViewer.
 * ExampleName derives, from the assembly name, the class name that MainFormBase instantiates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
    public class MainForm : MainFormBase
    {
        protected Button btnGenerate;
        protected Label lblIntro;
        protected Button btnDescription;
        protected ComboBox cbxFormat;
        protected Label lblVersions;
        protected string ActionText = "Click on the Generate button to see the output.";
        protected const string FileFilters = "Word 2007 or above Documents (*.docx)|*.docx|Word Documents (*.doc)|*.doc|" +
												"Word 2007 or above Document Template (*.dotx)|*.dotx|Word 2003 Document Template (*.dot)|*.dot";
        public MainForm()
        {
            StartPosition = FormStartPosition.CenterScreen;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Set appropriate size and create controls
            this.Size = new Size(521, 243);
            CreateControls();
        }

        protected void CreateControls()
        {
            Size cs = ClientSize;
            // form controls
            btnGenerate = new Button();
            lblIntro = new Label();
            btnDescription = new Button();
            cbxFormat = new ComboBox();
            lblVersions = new Label();

            //
            // btnGenerate
            //
            btnGenerate.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            btnGenerate.Name = "btnGenerate";
            btnGenerate.Size = new Size(101, 34);
            // Placed 15 pixels in from the bottom-right corner of the client area; the
            // Bottom|Right anchor keeps it there when the form is resized.
            btnGenerate.Location = new Point(cs.Width - btnGenerate.Size.Width - 15, cs.Height - btnGenerate.Size.Height - 15);
            btnGenerate.TabIndex = 0;
            btnGenerate.Text = "&Generate";
            btnGenerate.UseVisualStyleBackColor = true;
            btnGenerate.Click += new EventHandler(OnGenerate);

            //
            // lblIntro
            //
            lblIntro.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            lblIntro.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F,
                System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblIntro.Location = new Point(13, 13);
            lblIntro.Name = "lblIntro";
            lblIntro.Size = new Size(496, 106);
            lblIntro.TabIndex = 1;
            lblIntro.Text = "Text";

            //
            // btnDescription
            //
            btnDescription.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            btnDescription.Location = new Point(cs.Width - btnGenerate.Size.Width - btnDescription.Size.Width - 30, cs.Height - btnGenerate.Size.Height - 15);
            btnDescription.Name = "btnDescription";
            btnDescription.Size = new System.Drawing.Size(83, 34);
            btnDescription.TabIndex = 2;
            btnDescription.Text = "&Description";
            btnDescription.UseVisualStyleBackColor = true;
            btnDescription.Click += new EventHandler(OnViewDescription);

            cbxFormat.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left);
            cbxFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            cbxFormat.FormattingEnabled = true;
            // The item order must match the case numbers in the switch in OnGenerate: index 0 is
            // Doc, 1 is Docx, and so on up to 7 for Html. Reordering or adding items without
            // updating that switch saves in the wrong format.
            cbxFormat.Items.AddRange(new object[] {
            "Word Doc",
            "Word Docx",
            "Word ML",
            "RTF",
            "MS Text format",
            "E-book format",
            "DLS based Xml file format",
            "Html"});
            cbxFormat.Name = "cbxFormat";
            cbxFormat.Size = new Size(149, 21);
            cbxFormat.Location = new Point(78, cs.Height - cbxFormat.Size.Height - 15 - 5);
            cbxFormat.TabIndex = 3;

            lblVersions.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left);
            lblVersions.AutoSize = true;
            lblVersions.Name = "lblVersion";
            lblVersions.Size = new Size(42, 13);
            lblVersions.Location = new Point(16, cs.Height - cbxFormat.Size.Height - 13 - 5);
            lblVersions.TabIndex = 4;
            lblVersions.Text = "Version";

            //
            // MainForm
            //
            this.Controls.Add(lblIntro);
            this.Controls.Add(lblVersions);
            this.Controls.Add(cbxFormat);
            this.Controls.Add(btnDescription);
            this.Controls.Add(btnGenerate);

            // Index 1 preselects Word Docx, so Generate produces a .docx file unless the user
            // picks another format.
            cbxFormat.SelectedIndex = 1;

            // set title and description
            if (IsValid)
            {
                // This runs only when the common data folder was found. Otherwise _example was
                // never created and the label keeps its placeholder text.
                lblIntro.Text = _example.Intro + "\r\n\r\n" + ActionText;
                this.Text = _example.Title;
                // Hides the Description button when the example has no description, so the user is
                // never offered an empty page.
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
            // _example is null when MainFormBase found no common data folder.
            if (_example == null)
                return;
            HtmlViewer v = new HtmlViewer(_example.Descripiton);
            v.Text = _example.Title;
            v.ShowDialog();
        }

        protected string _outputFile;

        protected virtual void OnGenerate(object sender, EventArgs e)
        {
            // The cast yields null when _example is null, and the check below catches that case.
            WordExampleBase w = (WordExampleBase)_example;
            if (w == null)
                return;
            // The list holds only indexes 0 to 7, and the DropDownList style keeps the selection
            // to one of these cases.
            switch (cbxFormat.SelectedIndex)
            {
                case 0: w.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Doc; break;
                case 1: w.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Docx; break;
                case 2: w.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.DocML; break;
                case 3: w.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Rtf; break;
                case 4: w.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Text; break;
                case 5: w.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Epub; break;
                case 6: w.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.DML; break;
                case 7: w.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Html; break;
            }
            try
            {
                // Any exception from Execute or from opening the file is reported in an error box
                // instead of ending the application.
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

        string _exampleName;
        bool _exampleNameSet;
        
        protected override string ExampleName
        {
            get
            {
                // remove version part
                if (!_exampleNameSet)
                {
                    // FullName has the form "Name, Version=..., Culture=..., PublicKeyToken=...",
                    // so the text before the first comma is the simple name.
                    string str = System.Reflection.Assembly.GetExecutingAssembly().FullName;
                    int index = str.IndexOf(',');
                    _exampleNameSet = true;
                    // For an assembly named Hyperlink this gives HyperlinkExample. The value is
                    // computed once and cached through _exampleNameSet. That caching also works
                    // when the MainFormBase constructor calls this override before the MainForm
                    // constructor body has run.
                    _exampleName = str.Substring(0, index) + "Example";
                }
                return _exampleName;
            }
        }
    }
}
