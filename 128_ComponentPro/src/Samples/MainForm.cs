/*
 * Main window for a single Word sample. OnLoad builds the controls in code and positions them
 * against the client size. It then fills the intro label and title from the example that
 * MainFormBase created. Generate maps the chosen list entry to a WordDocumentFormat, runs the
 * example's Execute and opens the returned file. Description shows the example's HTML description
 * in a modal HtmlViewer. ExampleName derives the example class name from the assembly name and
 * caches it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ComponentPro.Word;
using System.Reflection;

namespace ComponentPro.Samples
{
	public class MainForm : MainFormBase
	{
		protected const string FileFilters = "Word 2007 or above Documents (*.docx)|*.docx|" +
			"Word Documents (*.doc)|*.doc|" +
			"Word 2007 or above Document Template (*.dotx)|*.dotx|" +
			"Word 2003 Document Template (*.dot)|*.dot";

		private string _exampleName;
		/// <summary>
		/// Set once ExampleName has been computed, so the assembly name is parsed only on the first
		/// read.
		/// </summary>
		private bool _exampleNameSet;
		private string _outputFile;
		protected Button btnGenerate;
		protected Label lblIntro;
		protected Button btnDescription;
		protected ComboBox cbxFormat;
		protected Label lblVersions;
		/// <summary>
		/// Appended below the example's intro, after a blank line.
		/// </summary>
		protected string ActionText = "Click on the Generate button to see the output.";

		public MainForm()
		{
            StartPosition = FormStartPosition.CenterScreen;
		}

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The size is set before CreateControls, which reads ClientSize to place the
            // bottom-anchored controls.
            this.Size = new System.Drawing.Size(521, 243);
            CreateControls();
        }

        protected void CreateControls()
        {
            Size size = this.ClientSize;
            btnGenerate = new Button();
            lblIntro = new Label();
            btnDescription = new Button();
            cbxFormat = new ComboBox();
            lblVersions = new Label();

            //generate button
            btnGenerate.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            btnGenerate.Name = "btnGenerate";
            btnGenerate.Size = new Size(101, 34);
            // Sits 15 pixels in from the bottom-right corner. For example, with a client width W,
            // x = W - 101 - 15.
            btnGenerate.Location = new Point(size.Width - btnGenerate.Size.Width - 15, size.Height - btnGenerate.Size.Height - 15);
            btnGenerate.TabIndex = 0;
            btnGenerate.Text = "&Generate";
            btnGenerate.UseVisualStyleBackColor = true;
            btnGenerate.Click += new EventHandler(OnGenerate);

            //intro label
            lblIntro.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom)
                            | AnchorStyles.Left)
                            | AnchorStyles.Right);
            lblIntro.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblIntro.Location = new System.Drawing.Point(13, 13);
            lblIntro.Name = "lblIntro";
            lblIntro.Size = new System.Drawing.Size(496, 106);
            lblIntro.TabIndex = 1;
            lblIntro.Text = "Text";

            //description button
            btnDescription.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            // Placed left of Generate, using the Description button's size as it stands at this
            // point plus two 15-pixel gaps. It shares Generate's vertical position.
            btnDescription.Location = new System.Drawing.Point(size.Width - btnGenerate.Size.Width - btnDescription.Size.Width - 30, size.Height - btnGenerate.Size.Height - 15);
            btnDescription.Name = "btnDescription";
            btnDescription.Size = new System.Drawing.Size(83, 34);
            btnDescription.TabIndex = 2;
            btnDescription.Text = "&Description";
            btnDescription.UseVisualStyleBackColor = true;
            btnDescription.Click += new EventHandler(OnViewDescription);

            //version combobox
            cbxFormat.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            cbxFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            cbxFormat.FormattingEnabled = true;
            // The order of these entries matters, because OnGenerate maps each SelectedIndex from
            // 0 to 7 to a WordDocumentFormat.
            cbxFormat.Items.AddRange(new object[] { "Word Doc", "Word Docx", "Word ML",
                                        "RTF", "MS Text format", "E-book format", "DLS based Xml file format", "Html"});
            cbxFormat.Name = "cbxFormat";
            cbxFormat.Size = new System.Drawing.Size(149, 21);
            cbxFormat.Location = new System.Drawing.Point(78, size.Height - cbxFormat.Size.Height - 15 - 5);
            cbxFormat.TabIndex = 3;

            //version label
            lblVersions.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            lblVersions.AutoSize = true;
            lblVersions.Name = "lblVersion";
            lblVersions.Size = new System.Drawing.Size(42, 13);
            lblVersions.Location = new System.Drawing.Point(16, size.Height - cbxFormat.Size.Height - 13 - 5);
            lblVersions.TabIndex = 4;
            lblVersions.Text = "Version";

            this.Controls.Add(lblIntro);
            this.Controls.Add(lblVersions);
            this.Controls.Add(cbxFormat);
            this.Controls.Add(btnDescription);
            this.Controls.Add(btnGenerate);

            // Index 1 selects "Word Docx" by default, so Generate always has a format to map.
            cbxFormat.SelectedIndex = 1;

			// IsValid is false when no WordCommonData folder was found. In that case the intro
			// label keeps its placeholder text.
			if (IsValid)
			{
				lblIntro.Text = _example.Intro + "\r\n\r\n" + ActionText;
				this.Text = _example.Title;
				// The Description button is hidden when the example has no description text.
				btnDescription.Visible = !string.IsNullOrEmpty(_example.Descripiton);
			}
		}

        /// <summary>
        /// Shows or hides the format list and its label together.
        /// </summary>
        protected void ShowVersions(bool show)
        {
            cbxFormat.Visible = show;
            lblVersions.Visible = show;
        }

        protected void OnViewDescription(object sender, EventArgs e)
        {
            // _example is null when the data folder was not found, and then there is nothing to
            // show.
            if (_example == null)
                return;
            HtmlViewer form = new HtmlViewer(_example.Descripiton);
            form.Text = _example.Title;
            form.ShowDialog();
        }

        protected virtual void OnGenerate(object sender, EventArgs e)
        {
            // A null _example passes the cast and returns below. A non-null example that is not a
            // WordExampleBase makes the cast throw.
            WordExampleBase exp = (WordExampleBase)_example;
            if (exp == null)
                return;

			// Each case matches the position of an entry in cbxFormat. For example, index 5
			// ("E-book format") gives EPUB. An index with no case leaves SaveAsFormat as it was.
			switch (cbxFormat.SelectedIndex)
			{
				case 0:
					exp.SaveAsFormat = WordDocumentFormat.DOC;
					break;

				case 1:
					exp.SaveAsFormat = WordDocumentFormat.DOCX;
					break;

				case 2:
					exp.SaveAsFormat = WordDocumentFormat.WordML;
					break;

				case 3:
					exp.SaveAsFormat = WordDocumentFormat.RTF;
					break;

                case 4:
                    exp.SaveAsFormat = WordDocumentFormat.TXT;
                    break;

                case 5:
                    exp.SaveAsFormat = WordDocumentFormat.EPUB;
                    break;

                case 6:
                    exp.SaveAsFormat = WordDocumentFormat.XmlFile;
                    break;

				case 7:
					exp.SaveAsFormat = WordDocumentFormat.HTML;
					break;
			}

			// Any exception from Execute or from opening the output is shown in an error box
			// instead of ending the application.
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
			get { return _outputFile; }
		}

		/// <summary>
		/// Read from the MainFormBase constructor before this class's constructor body runs, so it
		/// depends only on the assembly name. For example, an assembly named "Foo" gives
		/// "FooExample".
		/// </summary>
		protected override string ExampleName
		{
			get
			{
				if (!_exampleNameSet)
				{
					string fullName = Assembly.GetExecutingAssembly().FullName;
					// An assembly's full name puts a comma after its simple name, so the text
					// before the first comma is that simple name.
					int commaPos = fullName.IndexOf(',');
					_exampleNameSet = true;
					_exampleName = fullName.Substring(0, commaPos) + "Example";
				}

				return _exampleName;
			}
		}
    }
}
