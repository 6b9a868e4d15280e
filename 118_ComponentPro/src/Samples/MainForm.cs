/*
 * Main window shared by the samples. CreateControls adds the intro label, the format list and two
 * buttons, placing them from the current client size, and fills their texts from the loaded
 * example. Generate maps the chosen list entry to a save format, runs the example and opens the
 * output file through the shell; Description shows the example's HTML description. The example
 * name is derived from the assembly name and cached, which lets the base constructor find the
 * example type.
 */
using ComponentPro.Word;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
    // MainForm base class.
    public class MainForm : MainFormBase
    {
        protected const string FileFilters = "Word 2007 or above Documents (*.docx)|*.docx|Word Documents (*.doc)|*.doc|Word 2007 or above Document Template (*.dotx)|*.dotx|Word 2003 Document Template (*.dot)|*.dot";
        /// <summary>
        /// Appended below the intro text in the label.
        /// </summary>
        protected string ActionText = "Click on the Generate button to see the output.";
        private string _exampleName;
        private bool _exampleNameSet;
        /// <summary>
        /// Path from the last successful Execute; it keeps its old value when Execute throws.
        /// </summary>
        private string _outputFile;
        protected System.Windows.Forms.Button btnGenerate;
        protected System.Windows.Forms.Label lblIntro;
        protected System.Windows.Forms.Button btnDescription;
        protected System.Windows.Forms.ComboBox cbxFormat;
        protected System.Windows.Forms.Label lblVersions;

        public MainForm()
        {
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// Positions come from ClientSize at the time of the call, so a subclass must set its final
        /// size first; MyMainForm does this in InitializeComponent and calls here from OnLoad.
        /// </summary>
        protected void CreateControls()
        {
            Size clientSize = this.ClientSize;
            this.btnGenerate = new System.Windows.Forms.Button();
            this.lblIntro = new System.Windows.Forms.Label();
            this.btnDescription = new System.Windows.Forms.Button();
            this.cbxFormat = new System.Windows.Forms.ComboBox();
            this.lblVersions = new System.Windows.Forms.Label();

            // 
            // btnGenerate
            // 
            this.btnGenerate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnGenerate.Name = "btnGenerate";
            this.btnGenerate.Size = new System.Drawing.Size(101, 34);
            // With MyMainForm's 521 by 194 client area: x = 521 - 101 - 15 = 405 and y = 194 - 34
            // - 15 = 145, which leaves a 15-unit gap to the bottom-right corner.
            btnGenerate.Location = new Point(clientSize.Width - btnGenerate.Size.Width - 15, clientSize.Height - btnGenerate.Size.Height - 15);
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
            // Same vertical position as Generate (145 in the example above), placed to its left.
            this.btnDescription.Location = new System.Drawing.Point(clientSize.Width - btnGenerate.Size.Width - btnDescription.Size.Width - 30, clientSize.Height - btnGenerate.Size.Height - 15);
            this.btnDescription.Name = "btnDescription";
            this.btnDescription.Size = new System.Drawing.Size(83, 34);
            this.btnDescription.TabIndex = 2;
            this.btnDescription.Text = "&Description";
            this.btnDescription.UseVisualStyleBackColor = true;
            this.btnDescription.Click += new System.EventHandler(this.OnViewDescription);

            this.cbxFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            cbxFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxFormat.FormattingEnabled = true;
            // The entry order must match the case numbers in OnGenerate: index 0 is Doc, 1 Docx,
            // and so on up to 7 Html. Inserting an entry shifts every mapping.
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
            // With a height of 194: 194 - 21 - 15 - 5 = 153.
            this.cbxFormat.Location = new System.Drawing.Point(78, clientSize.Height - cbxFormat.Size.Height - 15 - 5);
            this.cbxFormat.TabIndex = 3;

            this.lblVersions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lblVersions.AutoSize = true;
            this.lblVersions.Name = "lblVersion";
            this.lblVersions.Size = new System.Drawing.Size(42, 13);
            // 194 - 21 - 13 - 5 = 155, two units below the list's top.
            this.lblVersions.Location = new System.Drawing.Point(16, clientSize.Height - cbxFormat.Size.Height - 13 - 5);
            this.lblVersions.TabIndex = 4;
            this.lblVersions.Text = "Version";


            this.Controls.Add(lblIntro);
            this.Controls.Add(lblVersions);
            this.Controls.Add(cbxFormat);
            this.Controls.Add(btnDescription);
            this.Controls.Add(btnGenerate);

            // Docx is preselected.
            cbxFormat.SelectedIndex = 1;

            // Without a WordCommonData folder no example exists, so the label keeps its
            // placeholder text and the Description button stays visible.
            if (IsValid)
            {
                lblIntro.Text = _example.Intro + "\r\n\r\n" + ActionText;
                this.Text = _example.Title;
                // Hidden when the example XML has an empty description.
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
            // Returns quietly when no example was created.
            if (_example == null)
                return;
            // Opens modally; the call returns once the viewer closes.
            HtmlViewer d = new HtmlViewer(_example.Descripiton);
            d.Text = _example.Title;
            d.ShowDialog();
        }

        protected virtual void OnGenerate(object sender, EventArgs e)
        {
            // Expects _example to be a WordExampleBase; an index without a case leaves
            // SaveAsFormat as it was.
            WordExampleBase ex = (WordExampleBase)_example;
            switch (cbxFormat.SelectedIndex)
            {
                case 0: ex.SaveAsFormat = WordDocumentFormat.Doc; break;
                case 1: ex.SaveAsFormat = WordDocumentFormat.Docx; break;
                case 2: ex.SaveAsFormat = WordDocumentFormat.Xml; break;
                case 3: ex.SaveAsFormat = WordDocumentFormat.Rtf; break;
                case 4: ex.SaveAsFormat = WordDocumentFormat.Text; break;
                case 5: ex.SaveAsFormat = WordDocumentFormat.EBook; break;
                case 6: ex.SaveAsFormat = WordDocumentFormat.Xml2007; break;
                case 7: ex.SaveAsFormat = WordDocumentFormat.Html; break;
            }
            // Any exception from Execute, such as an unlisted extension or a missing image, is
            // shown in an error box instead of ending the program, and _outputFile then keeps its
            // earlier value.
            try
            {
                _outputFile = _example.Execute();
                AskAndOpen(_outputFile);
            }
            catch (Exception ex2)
            {
                _example.ShowError(ex2.Message);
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
                if (!_exampleNameSet)
                {
                    // FullName has the form "Name, Version=..., Culture=..., PublicKeyToken=...",
                    // so the text before the first comma is the simple assembly name. The result
                    // is cached after the first read.
                    string n = Assembly.GetExecutingAssembly().FullName;
                    int i = n.IndexOf(',');
                    _exampleNameSet = true;
                    _exampleName = n.Substring(0, i) + "Example";
                }
                return _exampleName;
            }
        }
    }
}
