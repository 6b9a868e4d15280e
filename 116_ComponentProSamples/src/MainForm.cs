/*
 * Shared demo form that builds the Generate and Description buttons, the intro label and an
 * output-format picker around the example created by MainFormBase. CreateControls places
 * everything against the current client size and fills the intro, title and description visibility
 * from the example. OnGenerate turns the picked list index into a WordDocumentFormat, runs the
 * example and opens the file it returns, showing any exception in an error box. ExampleName works
 * out which example class to create from the assembly name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using System.Reflection;
using ComponentPro;

namespace ComponentPro.Samples {
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public class MainForm : MainFormBase {
        /// <summary>
        /// Open-dialog filter of four description|pattern pairs, used by the browse buttons in
        /// MyMainForm.
        /// </summary>
        protected const string FileFilters = "Word 2007 or above Documents (*.docx)|*.docx|Word Documents (*.doc)|*.doc|Word 2007 or above Document Template (*.dotx)|*.dotx|Word 2003 Document Template (*.dot)|*.dot";
        
        /// <summary>
        /// Cached result of ExampleName. _exampleNameSet records that it has been computed.
        /// </summary>
        private string _exampleName;
        private bool _exampleNameSet;
        private string _outputFile;

        protected Button btnGenerate;
        protected Label lblIntro;
        protected Button btnDescription;
        protected ComboBox cbxFormat;
        protected Label lblVersions;

        protected string ActionText = "Click on the Generate button to see the output.";
        
        public MainForm() {
        
            this.StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// Positions come from the current ClientSize, so this must run after the form has its
        /// final size; MyMainForm calls it from OnLoad. With the 521x275 client area, btnGenerate
        /// lands at (521-101-15, 275-34-15) = (405, 226), and its anchors keep it in the
        /// bottom-right corner on resize.
        /// </summary>
        protected void CreateControls() {
            Size size = ClientSize;
            btnGenerate = new Button();
            lblIntro = new Label();
            btnDescription = new Button();
            cbxFormat = new ComboBox();
            lblVersions = new Label();

            this.btnGenerate.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnGenerate.Name = "btnGenerate";
            this.btnGenerate.Size = new Size(101, 34);
            this.btnGenerate.Location = new Point(size.Width - this.btnGenerate.Size.Width - 15, size.Height - this.btnGenerate.Size.Height - 15);
            this.btnGenerate.TabIndex = 0;
            this.btnGenerate.Text = "&Generate";
            this.btnGenerate.UseVisualStyleBackColor = true;
            this.btnGenerate.Click += new EventHandler(OnGenerate);
            this.lblIntro.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lblIntro.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblIntro.Location = new Point(13, 13);
            this.lblIntro.Name = "lblIntro";
            this.lblIntro.Size = new Size(496, 106);
            this.lblIntro.TabIndex = 1;
            this.lblIntro.Text = "Text";
            this.btnDescription.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnDescription.Location = new Point(size.Width - this.btnGenerate.Size.Width - this.btnDescription.Size.Width - 30, size.Height - this.btnGenerate.Size.Height - 15);
            this.btnDescription.Name = "btnDescription";
            this.btnDescription.Size = new Size(83, 34);
            this.btnDescription.TabIndex = 2;
            this.btnDescription.Text = "&Description";
            this.btnDescription.UseVisualStyleBackColor = true;
            this.btnDescription.Click += new EventHandler(this.OnViewDescription);
            this.cbxFormat.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left));

            this.cbxFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxFormat.FormattingEnabled = true;
            // OnGenerate maps these items by index, so adding or reordering entries needs the
            // matching change in its switch.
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
            this.cbxFormat.Size = new Size(149, 21);
            //the y coordinate of the upper left corner is calculated based on the size of window and combobox and its distance from the lower border of window
            this.cbxFormat.Location = new Point(78, size.Height - this.cbxFormat.Size.Height - 15 - 5);
            this.cbxFormat.TabIndex = 3;
            this.lblVersions.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left));
            this.lblVersions.AutoSize = true;
            this.lblVersions.Name = "lblVersion";
            this.lblVersions.Size = new Size(42, 13);
            // Uses the combo box height so the label shares the combo's bottom band: y =
            // 275-21-13-5 = 236, against the combo's 234.
            this.lblVersions.Location = new Point(16, size.Height - this.cbxFormat.Size.Height - 13 - 5);
            this.lblVersions.TabIndex = 4;
            this.lblVersions.Text = "Version";
            

            this.Controls.Add(this.lblIntro);
            this.Controls.Add(lblVersions);
            this.Controls.Add(cbxFormat);
            this.Controls.Add(btnDescription);
            this.Controls.Add(btnGenerate);

            // Index 1 makes Word Docx the default format.
            cbxFormat.SelectedIndex = 1;
            // _example exists only when the common data folder was found. Otherwise the intro
            // keeps its placeholder text and the title is not set.
            if (this.IsValid)
            {
                this.lblIntro.Text = _example.Intro + "\r\n\r\n" + ActionText;
                Text = _example.Title;
                btnDescription.Visible = !string.IsNullOrEmpty(_example.Descripiton);
            }

            
            
        }

       
        protected void ShowVersions(bool show)
        {
            cbxFormat.Visible = show;
            lblVersions.Visible = show;
        }

        /// <summary>
        /// Does nothing when no example was created. Otherwise it shows the description HTML in a
        /// modal viewer.
        /// </summary>
        protected void OnViewDescription(object sender, EventArgs e) {
            if (_example == null)
                return;
            HtmlViewer htmlViewer = new HtmlViewer(_example.Descripiton);
            htmlViewer.Text = _example.Title;
            htmlViewer.ShowDialog();
        }

        /// <summary>
        /// The example must derive from WordExampleBase, because only that class carries
        /// SaveAsFormat.
        /// </summary>
        protected virtual void OnGenerate(object sender, EventArgs e) {         
            WordExampleBase example = (WordExampleBase)_example;
            if (example == null)
                return;
       
            // An index with no case, such as -1, leaves SaveAsFormat at its previous value.
            switch (cbxFormat.SelectedIndex)
            {
                case 0: // word doc
                    example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.WordDoc;
                    break;
                case 1:   // word docx
                    example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.WordDocx;
                    break;
                case 2: // wordML
                    example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.WordML;
                    break;
                case 3:    // rtf
                    example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Rtf;
                    break;
                case 4: // txt
                    example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Txt;
                    break;
                case 5: // e-book
                    example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Epub;
                    break;
			
				case 6: // DLS
                    example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Dls;
                    break;
                case 7: // HTML
                    example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Html;
                    break;
            }

			
            // An exception from Execute, including load and save failures, becomes an error box
            // rather than ending the app. A null result from failed validation opens nothing.
            try
            {
                _outputFile = _example.Execute();
                MainFormBase.AskAndOpen(_outputFile);
            }
            catch (Exception ex)
            {
                _example.ShowError(ex.Message);
            }

        }

        protected string OutputFile {
			get { return _outputFile; }
		}

		/// <summary>
		/// Called from MainFormBase's constructor before this class's constructor body runs, and
		/// computed on first use. The assembly full name has the simple name before the first
		/// comma, so "Abc, Version=..." yields "AbcExample", the class that MainFormBase
		/// instantiates.
		/// </summary>
		protected override string ExampleName 
		{
			get
			{
				if (!this._exampleNameSet)
				{
					string fullName = Assembly.GetExecutingAssembly().FullName;
					int pos = fullName.IndexOf(',');
                    this._exampleNameSet = true;
                    this._exampleName = fullName.Substring(0, pos) + "Example";
				}

                return this._exampleName;
			}
		}	
	}
}
