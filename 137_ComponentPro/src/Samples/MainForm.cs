using System;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
	/// <summary>
	/// Represents an example form, with the 'Generate' and 'About' buttons.
	/// </summary>
	public class MainForm : MainFormBase
	{
		/// <summary>
		/// The OpenFileDialog filter for PDF files
		/// </summary>
		protected const string FilesFilter = "PDF files (*.pdf)|*.pdf|All files (*.*)|*.*";

		private string _exampleName; 

		private bool _exampleNameSet;

		private string _outputFile;

		protected System.Windows.Forms.Button btnGenerate;

		protected System.Windows.Forms.Label lblIntro;

		protected System.Windows.Forms.Button btnDescription;

		/// <summary>
		/// Default constructor. Initializes an empty form.
		/// </summary>
		public MainForm()
		{
			StartPosition = FormStartPosition.CenterScreen;
		}

		/// <summary>
		/// Initializes the 'Generate' and 'About' buttons and the intro label.
		/// </summary>
		protected void CreateControls()
		{
			Size s = ClientSize;
			btnGenerate = new System.Windows.Forms.Button();
			lblIntro = new System.Windows.Forms.Label();
			btnDescription = new System.Windows.Forms.Button();

			btnGenerate.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnGenerate.Name = "btnGenerate";
			btnGenerate.Size = new System.Drawing.Size(101, 34);
			// The button sits 15 pixels from the bottom-right corner; with a 101x34 button on a
			// 520x160 client area it lands at (404, 111).
			btnGenerate.Location = new System.Drawing.Point(s.Width - btnGenerate.Size.Width - 15, s.Height - btnGenerate.Size.Height - 15);
			btnGenerate.TabIndex = 0;
			btnGenerate.Text = ActionTitle;
			btnGenerate.UseVisualStyleBackColor = true;
			btnGenerate.Click += new EventHandler(OnGenerate);

			lblIntro.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lblIntro.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			lblIntro.Location = new System.Drawing.Point(13, 13);
			lblIntro.Name = "lblIntro";
			lblIntro.Size = new System.Drawing.Size(496, 106);
			lblIntro.TabIndex = 1;
			lblIntro.Text = "Text";

			btnDescription.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			// btnDescription.Size is still the Button default here because its Size is set two
			// lines later, so this offset uses the default width, not 101.
			btnDescription.Location = new System.Drawing.Point(s.Width - btnGenerate.Size.Width - btnDescription.Size.Width - 50, s.Height - btnGenerate.Size.Height - 15);
			btnDescription.Name = "btnDescription";
			btnDescription.Size = new System.Drawing.Size(101, 34);
			btnDescription.TabIndex = 2;
			btnDescription.Text = "&About";
			btnDescription.UseVisualStyleBackColor = true;
			btnDescription.Click += new EventHandler(OnViewDescription);

			Controls.Add(lblIntro);
			Controls.Add(btnDescription);
			Controls.Add(btnGenerate);

			// IsValid is false when no PdfCommonData folder was found; then _example is null and
			// the label keeps its placeholder text.
			if (IsValid)
			{
				lblIntro.Text = _example.Intro + "\r\n" +
								"\r\n" +
								ActionText;
				Text = _example.Title;
				// The About button is hidden when the description is empty, since
				// OnViewDescription would show a blank page.
				btnDescription.Visible = !string.IsNullOrEmpty(_example.Descripiton);
			}

		}

		/// <summary>
		/// Shows the HtmlViewer window to display the example description.
		/// </summary>
		protected void OnViewDescription(object sender, EventArgs e)
		{
			if (_example == null)
				return;
			HtmlViewer hv = new HtmlViewer(_example.Descripiton);
			hv.Text = _example.Title;
			hv.ShowDialog();
		}


		/// <summary>
		/// Executes the example code
		/// </summary>
		protected virtual void OnGenerate(object sender, EventArgs e)
		{
			ExampleBase example = _example;
			try
			{
				// Execute may return null after showing its own error; AskAndOpen then does
				// nothing.
				_outputFile = _example.Execute();
				AskAndOpen(_outputFile, null);
			}
			catch (Exception ex)
			{
				_example.ShowError(ex.Message);
				return;
			}
		}

		/// <summary>
		/// Gets the output PDF file.
		/// </summary>
		protected string OutputFile { get { return _outputFile; } }

		/// <summary>
		/// Gets the example name, default form the assembly name.
		/// </summary>
		protected override string ExampleName
		{
			get
			{
				if (!_exampleNameSet)
				{
					// FullName starts with the simple name followed by a comma, so the substring
					// before the first comma is the assembly name; "Demo, Version=..." gives
					// "DemoExample".
					string asm = System.Reflection.Assembly.GetExecutingAssembly().FullName;
					int i = asm.IndexOf(',');
					// The flag caches the result so the reflection lookup runs once.
					_exampleNameSet = true;
					_exampleName = asm.Substring(0, i) + "Example";
				}
				return _exampleName;
			}
		}
	}
}
