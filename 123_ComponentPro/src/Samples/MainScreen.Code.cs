/*
 * Provides the shared sample window: an intro label, a Description button, a Generate button and a
 * save-format list laid out along the bottom of the client area. CreateControls must run after the
 * derived form has set its size, because every position is computed from ClientSize at that
 * moment. Generate maps the list index to a WordDocumentFormat, runs the example and opens any
 * file it returns. The example class name comes from the executing assembly's simple name plus
 * "Example".
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ComponentPro.Word;

namespace ComponentPro.Samples
{
	public class MainForm : MainFormBase
	{
		protected const string FileFilters = "Word 2007 or above Documents (*.docx)|*.docx|Word Documents (*.doc)|*.doc|Word 2007 or above Document Template (*.dotx)|*.dotx|Word 2003 Document Template (*.dot)|*.dot";
        /// <summary>
        /// Filled by ExampleName; the flag, not a null check, marks the cache as set.
        /// </summary>
        private string _exampleName;
        private bool _exampleNameSet;
        /// <summary>
        /// Path returned by the last Execute that completed: null when it showed an error, and left
        /// unchanged when it threw.
        /// </summary>
        private string _outputFile;
        protected Button btnGenerate;
        protected Label lblIntro;
        protected Button btnDescription;
        protected ComboBox cbxFormat;
        protected Label lblVersions;
        /// <summary>
        /// Appended to the intro after a blank line; a derived form can replace it before
        /// CreateControls runs.
        /// </summary>
        protected string ActionText = "Click on the Generate button to see the output.";
		public MainForm()
		{
			StartPosition = FormStartPosition.CenterScreen;
		}

		/// <summary>
		/// Builds the shared controls in code. Bottom-anchored positions are computed once from the
		/// current client size, and the anchors handle any later resizing.
		/// </summary>
		protected void CreateControls()
		{
			Size clientSize = ClientSize;

			btnGenerate = new System.Windows.Forms.Button();
			lblIntro = new System.Windows.Forms.Label();
			btnDescription = new System.Windows.Forms.Button();
			cbxFormat = new System.Windows.Forms.ComboBox();
			lblVersions = new System.Windows.Forms.Label();

			// 
			// btnGenerate
			// 
			this.btnGenerate.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnGenerate.Name = "btnGenerate";
			this.btnGenerate.Size = new System.Drawing.Size(101, 34);
			// 15 px from the bottom-right corner: on a 521x386 client this is 521 - 101 - 15 = 405
			// and 386 - 34 - 15 = 337.
			this.btnGenerate.Location = new Point(clientSize.Width - btnGenerate.Size.Width - 15, clientSize.Height - btnGenerate.Size.Height - 15);
			this.btnGenerate.TabIndex = 0;
			this.btnGenerate.Text = "&Generate";
			this.btnGenerate.UseVisualStyleBackColor = true;
			this.btnGenerate.Click += this.OnGenerate;
			// 
			// lblIntro
			// 
			this.lblIntro.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.lblIntro.Anchor = ((AnchorStyles)(((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
					| System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right))));
			this.lblIntro.Location = new System.Drawing.Point(13, 13);
			this.lblIntro.Name = "lblIntro";
			this.lblIntro.Size = new System.Drawing.Size(496, 106);
			this.lblIntro.TabIndex = 1;
			this.lblIntro.Text = "Text";
			// 
			// btnDescription
			// 
			this.btnDescription.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			// Placed to the left of Generate. Its own Size is assigned only afterwards, so the
			// width read here is the default button width (75): 521 - 101 - 75 - 30 = 315 on a
			// 521x386 client.
			this.btnDescription.Location = new System.Drawing.Point(clientSize.Width - btnGenerate.Size.Width - btnDescription.Size.Width - 30, clientSize.Height - btnGenerate.Size.Height - 15);
			this.btnDescription.Name = "btnDescription";
			this.btnDescription.Size = new System.Drawing.Size(83, 34);
			this.btnDescription.TabIndex = 2;
			this.btnDescription.Text = "&Description";
			this.btnDescription.UseVisualStyleBackColor = true;
			this.btnDescription.Click += this.OnViewDescription;
			// 
			// cbxFormat
			// 
			this.cbxFormat.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left));
			this.cbxFormat.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbxFormat.FormattingEnabled = true;
			// The item order must match the switch in OnGenerate, which maps each position to a
			// WordDocumentFormat.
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
            // 20 px above the bottom edge: 386 - 21 - 20 = 345 on a 521x386 client.
            this.cbxFormat.Location = new Point(78, clientSize.Height - cbxFormat.Size.Height - 15 - 5);
			this.cbxFormat.TabIndex = 3;
			// 
			// lblVersion
			// 
			this.lblVersions.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left));
			this.lblVersions.AutoSize = true;
			this.lblVersions.Name = "lblVersion";
			this.lblVersions.Size = new System.Drawing.Size(42, 13);
			this.lblVersions.Location = new Point(16, clientSize.Height - cbxFormat.Size.Height - 13 - 5);
			this.lblVersions.TabIndex = 4;
			this.lblVersions.Text = "Version";
            
            this.Controls.Add(this.lblIntro);
            this.Controls.Add(this.lblVersions);
            this.Controls.Add(this.cbxFormat);
            this.Controls.Add(this.btnDescription);
            this.Controls.Add(this.btnGenerate);

			// Select Word Docx format by default
			cbxFormat.SelectedIndex = 1;

			// The base constructor creates the example only when the WordCommonData folder was
			// found. Otherwise the intro label keeps its initial text and the Description button
			// stays visible.
			if (IsValid)
			{
				lblIntro.Text = _example.Intro + "\r\n\r\n" + ActionText;
				Text = _example.Title;
				btnDescription.Visible = !string.IsNullOrEmpty(_example.Descripiton);
			}
		}

		/// <summary>
		/// Hiding the list does not change SelectedIndex, so Generate still uses the last selected
		/// format.
		/// </summary>
		protected void ShowVersions(bool show)
		{
			cbxFormat.Visible = show;
			lblVersions.Visible = show;
		}

		#region Events

		protected void OnViewDescription(object sender, EventArgs e)
		{
			if (_example == null)
				return;
			var frm = new HtmlViewer(_example.Descripiton);
			frm.Text = _example.Title;
			frm.ShowDialog();
		}

        /// <summary>
        /// Exceptions thrown by Execute or by opening the result are shown through the example's
        /// error box, and a null result opens nothing.
        /// </summary>
        protected virtual void OnGenerate(object sender, EventArgs e)
        {
            WordExampleBase wordExample = (WordExampleBase)_example;
            // An index outside 0–7 falls through and leaves SaveAsFormat at its previous value.
            switch (cbxFormat.SelectedIndex)
            {
                case 0:
                    wordExample.SaveAsFormat = WordDocumentFormat.Word97;
                    break;
                case 1:
                    wordExample.SaveAsFormat = WordDocumentFormat.Word2007;
                    break;
                case 2:
                    wordExample.SaveAsFormat = WordDocumentFormat.WordMl;
                    break;
                case 3:
                    wordExample.SaveAsFormat = WordDocumentFormat.Rtf;
                    break;
                case 4:
                    wordExample.SaveAsFormat = WordDocumentFormat.Text;
                    break;
                case 5:
                    wordExample.SaveAsFormat = WordDocumentFormat.Epub;
                    break;
                case 6:
                    wordExample.SaveAsFormat = WordDocumentFormat.XmlFileFormat;
                    break;
                case 7:
                    wordExample.SaveAsFormat = WordDocumentFormat.Html;
                    break;
            }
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

		#endregion

		#region Properties

		protected string OutputFile
		{
			get { return _outputFile; }
		}

		#endregion

		#region Methods

        /// <summary>
        /// Takes the part of the assembly's FullName before the first comma and appends "Example".
        /// For instance, an assembly named HTMLtoDOC gives HTMLtoDOCExample. The base constructor
        /// uses this to find the example type and its XML resource, and the result is cached after
        /// the first read.
        /// </summary>
        protected override string ExampleName
        {
            get
            {
                if (!_exampleNameSet)
                {
                    string asm = Assembly.GetExecutingAssembly().FullName;
                    int p = asm.IndexOf(',');
                    _exampleNameSet = true;
                    _exampleName = asm.Substring(0, p) + "Example";
                }
                return _exampleName;
            }
        }

		#endregion
	}
}
