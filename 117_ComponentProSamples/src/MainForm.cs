/*
 * Builds the sample's main window. CreateControls lays out the intro label, a format picker, and
 * the Generate and Description buttons relative to the current client size, then fills their texts
 * from the example that MainFormBase created. Generate maps the picked format onto the example's
 * SaveAsFormat, runs Execute, and passes the returned path to AskAndOpen; any exception is shown
 * in an error box. ExampleName derives the example type name from the assembly name and caches it,
 * and MainFormBase uses that name to find and create the example.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using ComponentPro.Licensing.Word;
using ComponentPro.Word;

namespace ComponentPro.Samples
{
    using System.Drawing;

    public class MainForm : MainFormBase
    {
        /// <summary>
        /// Open-file dialog filter made of four description|pattern pairs; the browse button in
        /// MyMainForm uses it.
        /// </summary>
        protected const string FileFilters = "Word 2007 or above Documents (*.docx)|*.docx|Word Documents (*.doc)|*.doc|Word 2007 or above Document Template (*.dotx)|*.dotx|Word 2003 Document Template (*.dot)|*.dot";

        /// <summary>
        /// Computed once on first access to ExampleName; _exampleNameSet records that the lookup
        /// has already run.
        /// </summary>
        private string _exampleName;
        private bool _exampleNameSet;
        /// <summary>
        /// Path returned by the last Execute run, which is null if that run returned null.
        /// </summary>
        private string _outputFile;
        protected Button btnGenerate;
        protected Label lblIntro;
        protected Button btnDescription;
        protected ComboBox cbxFormat;
        protected Label lblVersions;
 
        /// <summary>
        /// Appended below the example intro in lblIntro, separated by a blank line.
        /// </summary>
        protected string ActionText = "Click on the Generate button to see the output.";

        public MainForm()
        {
            this.StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// Must run after the form has its final ClientSize, which is why MyMainForm calls it from
        /// OnLoad. The buttons, combo box and version label are positioned from that size and then
        /// anchored to the bottom edges.
        /// </summary>
        protected void CreateControls()
        {
            Size size = this.ClientSize;

            // btnGenerate
            this.btnGenerate = new Button();
            this.btnGenerate.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnGenerate.Name = "btnGenerate";
            this.btnGenerate.Size = new System.Drawing.Size(101, 34);
            // Example: with MyMainForm's 521x172 client area, this gives (521-101-15, 172-34-15) =
            // (405, 123), placing the button 15 pixels in from the bottom-right corner.
            this.btnGenerate.Location = new System.Drawing.Point(size.Width - this.btnGenerate.Size.Width - 15, size.Height - this.btnGenerate.Size.Height - 15); 
            this.btnGenerate.TabIndex = 0;
            this.btnGenerate.Text = "&Generate";
            this.btnGenerate.UseVisualStyleBackColor = true;
            this.btnGenerate.Click += this.OnGenerate;


            // lblIntro
            this.lblIntro = new Label();
            this.lblIntro.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lblIntro.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIntro.Location = new System.Drawing.Point(13, 13);
            this.lblIntro.Name = "lblIntro";
            this.lblIntro.Size = new System.Drawing.Size(496, 106);
            this.lblIntro.TabIndex = 1;
            this.lblIntro.Text = "Text";

            // btnDescription
            this.btnDescription = new Button();
            this.btnDescription.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnDescription.Location = new System.Drawing.Point(size.Width - this.btnGenerate.Size.Width - this.btnDescription.Size.Width - 30, size.Height - this.btnGenerate.Size.Height - 15);
            this.btnDescription.Name = "btnDescription";
            this.btnDescription.Size = new System.Drawing.Size(83, 34);
            this.btnDescription.TabIndex = 2;
            this.btnDescription.Text = "&Description";
            this.btnDescription.UseVisualStyleBackColor = true;
            this.btnDescription.Click += this.OnViewDescription;

            // cbxFormat
            this.cbxFormat = new ComboBox();
            this.cbxFormat.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cbxFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxFormat.FormattingEnabled = true;
            // The position of each entry is the index that OnGenerate switches on, so adding or
            // reordering an item requires the switch to change to match.
            this.cbxFormat.Items.AddRange(new object[] { "Word Doc", "Word Docx", "Word ML", "RTF", "MS Text format", "E-book format", "DLS based Xml file format", "Html"});
            this.cbxFormat.Name = "cbxFormat";
            this.cbxFormat.Size = new System.Drawing.Size(149, 21);
            this.cbxFormat.Location = new Point(78, size.Height - this.cbxFormat.Size.Height - 15 - 5);
            this.cbxFormat.TabIndex = 3;

            // lblVersions
            this.lblVersions = new Label();
            this.lblVersions.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblVersions.AutoSize = true;
            this.lblVersions.Name = "lblVersion";
            this.lblVersions.Size = new System.Drawing.Size(42, 13);
            this.lblVersions.Location = new Point(16, size.Height - this.cbxFormat.Size.Height - 13 - 5);
            this.lblVersions.TabIndex = 4;
            this.lblVersions.Text = "Version";


            // Adding Controls
            this.Controls.Add(this.lblIntro);
            this.Controls.Add(this.lblVersions);
            this.Controls.Add(this.cbxFormat);
            this.Controls.Add(this.btnDescription);
            this.Controls.Add(this.btnGenerate);

            // Update comboBoxFormat
            cbxFormat.SelectedIndex = 1;

            // Update text
            if (IsValid)
            {
                this.lblIntro.Text = this._example.Intro + "\r\n\r\n" + ActionText;
                this.Text = this._example.Title;
                // The Description button is hidden when the example XML supplied an empty
                // description.
                btnDescription.Visible = !string.IsNullOrEmpty(_example.Descripiton);
            }
		}
        protected void ShowVersions(bool show)
        {
            this.cbxFormat.Visible = show;
            this.lblVersions.Visible = show;
        }
        #region Events
        /// <summary>
        /// Opens the example's HTML description as a modal window titled with the example title.
        /// </summary>
        protected void OnViewDescription(object sender, EventArgs e)
        {
            if (_example == null)
                return;
            HtmlViewer html = new HtmlViewer(this._example.Descripiton);
            html.Text = this._example.Title;
            html.ShowDialog();
        }

        /// <summary>
        /// MyMainForm overrides this to copy its input into the example first, then calls this base
        /// version.
        /// </summary>
        protected virtual void OnGenerate(object sender, EventArgs e)
        {
            // set save as format
            var example = (WordExampleBase)this._example;
            if (example == null)
                return;

            // An index outside 0 to 7, such as -1 when nothing is selected, leaves SaveAsFormat
            // unchanged.
            switch (cbxFormat.SelectedIndex)
            {
                case 0: example.SaveAsFormat = WordDocumentFormat.Word97; break;
                case 1: example.SaveAsFormat = WordDocumentFormat.Word2007; break; 
                case 2: example.SaveAsFormat = WordDocumentFormat.Xml; break;
                case 3: example.SaveAsFormat = WordDocumentFormat.Rtf; break;
                case 4: example.SaveAsFormat = WordDocumentFormat.Txt; break;
                case 5: example.SaveAsFormat = WordDocumentFormat.Epub; break;
                case 6: example.SaveAsFormat = WordDocumentFormat.Dls; break;
                case 7: example.SaveAsFormat = WordDocumentFormat.HTML; break;
                default: break;
            }
            // Errors from Execute and from opening the result are caught and shown in the
            // example's error box instead of ending the program.
            try
            {
                _outputFile = _example.Execute();

                // A null result, for example when FitTabletoPageWidthExample rejects an empty file
                // name, makes AskAndOpen return without opening anything.
                AskAndOpen(_outputFile);
            }
            catch (Exception ex)
            {
                _example.ShowError(ex.Message);
            }
        }
        #endregion

        protected string OutputFile
		{
			get
			{
				return _outputFile;
			}
		}

		/// <summary>
		/// Example: an assembly full name starting "Foo, Version=..." gives "FooExample".
		/// MainFormBase's constructor reads this virtual property before MainForm's constructor
		/// body runs, so it may rely only on its own lazily set fields.
		/// </summary>
		protected override string ExampleName
		{
			get
			{
				if (!_exampleNameSet)
				{
					string asmName = Assembly.GetExecutingAssembly().FullName;
					int cmIdx = asmName.IndexOf(',');
					_exampleNameSet = true;
					_exampleName = asmName.Substring(0, cmIdx) + "Example";
				}

				return _exampleName;
			}
		}
    }
}
