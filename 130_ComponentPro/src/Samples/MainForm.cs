/*
 * Main window of the sample. On load it creates its controls in code and shows the example's intro
 * and title. On Generate it maps the chosen Excel version onto the example's SaveAsFormat, runs
 * Execute and opens the returned file. The ExampleName override derives the example class name
 * from the assembly name; the base constructor reads it and creates the example before any of
 * these controls exist.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
	public class MainForm : MainFormBase
	{
		protected const string FileFilters =
		  "Word 2007 or above Documents (*.docx)|*.docx|" +
		  "Word Documents (*.doc)|*.doc|" +
		  "Word 2007 or above Document Template (*.dotx)|*.dotx|" +
		  "Word 2003 Document Template (*.dot)|*.dot";

		string _exampleName;
		bool _exampleNameSet;
		int _heightDelta;
		string _outputFile;

		protected Button btnGenerate;
		protected Label lblIntro;
		protected Button btnDescription;
		protected ComboBox cbxFormat;
		protected Label lblVersions;

		protected string ActionText = "Click on the Generate button to see the output.";

		public MainForm()
		{
			this.StartPosition = FormStartPosition.CenterScreen;
		}

		/// <summary>
		/// The size is set before CreateControls because every control position is computed from
		/// ClientSize; the anchors then keep the controls in place when the form is resized.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			this.Size = new Size(521, 243);
			CreateControls();
		}

		protected void CreateControls()
		{
			var clientSize = this.ClientSize;
			this.btnGenerate = new Button();
			this.lblIntro = new Label();
			this.btnDescription = new Button();
			this.cbxFormat = new ComboBox();
			this.lblVersions = new Label();
			btnGenerate.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
			btnGenerate.Name = "btnGenerate";
			btnGenerate.Size = new Size(101, 34);
			// Placed 15 pixels from the bottom-right corner: with a client area 500 wide and 200
			// high it lands at (384, 151).
			btnGenerate.Location = new Point(clientSize.Width - btnGenerate.Size.Width - 15, clientSize.Height - btnGenerate.Size.Height - 15);
			btnGenerate.TabIndex = 0;
			btnGenerate.Text = "&Generate";
			btnGenerate.UseVisualStyleBackColor = true;
			btnGenerate.Click += OnGenerate;
			lblIntro.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
			lblIntro.Font = new Font("Microsoft Sans Serif", 9.75f);
			lblIntro.Location = new Point(13, 13);
			lblIntro.Name = "lblIntro";
			lblIntro.Size = new Size(496, 106);
			lblIntro.TabIndex = 1;
			lblIntro.Text = "Text";
			btnDescription.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
			btnDescription.Location = new Point(clientSize.Width - btnGenerate.Size.Width - btnDescription.Size.Width - 30, clientSize.Height - btnGenerate.Size.Height - 15);
			btnDescription.Name = "btnDescription";
			btnDescription.Size = new Size(83, 34);
			btnDescription.TabIndex = 2;
			btnDescription.Text = "&Description";
			btnDescription.UseVisualStyleBackColor = true;
			btnDescription.Click += OnViewDescription;
			cbxFormat.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
			cbxFormat.DropDownStyle = ComboBoxStyle.DropDownList;
			cbxFormat.FormattingEnabled = true;
			// Item order matters, because OnGenerate maps SelectedIndex 0 to 4 onto these versions
			// in this order.
			cbxFormat.Items.AddRange(new object[] { "Excel 97-2003", "Excel 2007", "Excel 2010", "Excel 2013", "Excel 2016", });
			cbxFormat.Name = "cbxFormat";
			cbxFormat.Size = new Size(149, 21);
			cbxFormat.Location = new Point(78, clientSize.Height - cbxFormat.Size.Height - 15 - 5);
			cbxFormat.TabIndex = 3;
			lblVersions.Anchor = AnchorStyles.Left | AnchorStyles.Bottom;
			lblVersions.AutoSize = true;
			lblVersions.Name = "lblVersion";
			lblVersions.Size = new Size(42, 13);
			lblVersions.Location = new Point(16, clientSize.Height - cbxFormat.Size.Height - 13 - 5);
			lblVersions.TabIndex = 4;
			lblVersions.Text = "Version";
			this.Controls.Add(lblIntro);
			this.Controls.Add(lblVersions);
			this.Controls.Add(cbxFormat);
			this.Controls.Add(btnDescription);
			this.Controls.Add(btnGenerate);
			// Index 1 picks Excel 2007, matching the SaveAsFormat default; it must follow the
			// AddRange call or the index would be out of range.
			cbxFormat.SelectedIndex = 1;

			// IsValid is false when no ExcelCommonData folder was found; then no example exists
			// and the placeholder text stays.
			if (IsValid)
			{
				this.lblIntro.Text = _example.Intro + "\r\n\r\n" + ActionText;
				this.Text = _example.Title;
				this.btnDescription.Visible = !string.IsNullOrEmpty(_example.Descripiton);
			}
		}

		protected void ShowVersions(bool show)
		{
			this.cbxFormat.Visible = show;
			this.lblVersions.Visible = show;
		}

		protected void OnViewDescription(object sender, EventArgs e)
		{
			if (_example == null)
				return;
			var viewer = new HtmlViewer(_example.Descripiton);
			viewer.Text = _example.Title;
			viewer.ShowDialog();
		}

		protected virtual void OnGenerate(object sender, EventArgs e)
		{
			// The cast needs the example to derive from ExcelExampleBase; a null example casts to
			// null and the method returns.
			var ex = (ExcelExampleBase)_example;
			if (ex == null)
				return;

			// Any other index, such as -1 with nothing selected, leaves the previous SaveAsFormat
			// unchanged.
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

			// Exceptions from Execute or from opening the file are shown in an error box instead
			// of ending the program.
			try
			{
				_outputFile = _example.Execute();
				AskAndOpen(_outputFile);
			}
			catch (Exception ex1)
			{
				_example.ShowError(ex1.Message);
			}
		}

		protected string OutputFile { get { return _outputFile; } }

		protected override string ExampleName
		{
			get
			{
				// Computed once and cached. For an assembly full name starting "Foo, Version=..."
				// the text before the first comma gives "FooExample". It reads only its own
				// fields, so it works when called from the base constructor.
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
