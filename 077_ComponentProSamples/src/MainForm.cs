/*
 * The shared sample window. CreateControls builds the intro label, format picker and
 * Generate/Description buttons, and fills them from the example that MainFormBase loaded. Generate
 * maps the picked format to the example's SaveAsFormat, runs Execute and passes the returned path
 * to AskAndOpen. Any exception is shown through the example's error box. ExampleName derives the
 * example's type name from the assembly name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using System.Reflection;

namespace ComponentPro.Samples
{
	public class MainForm : MainFormBase
	{
		/// <summary>
		/// Open-dialog filter made of label|pattern pairs, giving four file choices.
		/// </summary>
		protected const string FileFilters = "Word 2007 or above Documents (*.docx)|*.docx|Word Documents (*.doc)|*.doc|Word 2007 or above Document Template (*.dotx)|*.dotx|Word 2003 Document Template (*.dot)|*.dot";
		protected Button btnGenerate;
		protected Label lblIntro;
		protected Button btnDescription;
		protected ComboBox cbxFormat;
		protected Label lblVersions;

		string _exampleName;
		/// <summary>
		/// Lets ExampleName compute its value once and then reuse the cached result.
		/// </summary>
		bool _exampleNameSet;
		string _outputFile;
		protected string ActionText = "Click on the Generate button to see the output.";

		public MainForm()
		{
			StartPosition = FormStartPosition.CenterScreen;
		}

		/// <summary>
		/// Must run once ClientSize is final, since the controls are placed from the bottom and
		/// right edges; MyMainForm calls it from OnLoad.
		/// </summary>
		protected void CreateControls()
		{
			Size clientSize = ClientSize;
			this.btnGenerate = new System.Windows.Forms.Button();
			this.lblIntro = new System.Windows.Forms.Label();
			this.btnDescription = new System.Windows.Forms.Button();
			this.cbxFormat = new System.Windows.Forms.ComboBox();
			this.lblVersions = new System.Windows.Forms.Label();
			//
			// btnGenerate
			//
			this.btnGenerate.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnGenerate.Name = "btnGenerate";
			this.btnGenerate.Size = new System.Drawing.Size(101, 34);
			// Places the button 15 pixels in from the bottom-right corner; for a 521x253 client
			// area that is (405, 204).
			this.btnGenerate.Location = new Point(clientSize.Width - this.btnGenerate.Size.Width - 15, clientSize.Height - this.btnGenerate.Size.Height - 15);
			this.btnGenerate.TabIndex = 0;
			this.btnGenerate.Text = "&Generate";
			this.btnGenerate.UseVisualStyleBackColor = true;
			this.btnGenerate.Click += new System.EventHandler(this.OnGenerate);
			//
			// lblIntro
			//
			this.lblIntro.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
					| System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right);
			this.lblIntro.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblIntro.Location = new System.Drawing.Point(13, 13);
			this.lblIntro.Name = "lblIntro";
			this.lblIntro.Size = new System.Drawing.Size(496, 106);
			this.lblIntro.TabIndex = 1;
			this.lblIntro.Text = "Text";
			//
			// btnDescription
			//
			this.btnDescription.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnDescription.Location = new System.Drawing.Point(clientSize.Width - this.btnGenerate.Size.Width - this.btnDescription.Size.Width - 30, clientSize.Height - this.btnGenerate.Size.Height - 15);
			this.btnDescription.Name = "btnDescription";
			this.btnDescription.Size = new System.Drawing.Size(83, 34);
			this.btnDescription.TabIndex = 2;
			this.btnDescription.Text = "&Description";
			this.btnDescription.UseVisualStyleBackColor = true;
			this.btnDescription.Click += new System.EventHandler(this.OnViewDescription);
			//
			// cbxFormat
			//
			this.cbxFormat.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.cbxFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxFormat.FormattingEnabled = true;
			// The item order must match the case numbers in OnGenerate, which map each index to a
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
			// The x of 78 leaves room for the version label at x 16; for a 253-pixel-high client
			// area the box sits at y 212 (253 - 21 - 15 - 5).
			this.cbxFormat.Location = new Point(78, clientSize.Height - this.cbxFormat.Size.Height - 15 - 5);
			this.cbxFormat.TabIndex = 3;
			//
			// lblVersions
			//
			this.lblVersions.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.lblVersions.AutoSize = true;
			this.lblVersions.Name = "lblVersion";
			this.lblVersions.Size = new System.Drawing.Size(42, 13);
			this.lblVersions.Location = new Point(16, clientSize.Height - this.cbxFormat.Size.Height - 13 - 5);
			this.lblVersions.TabIndex = 4;
			this.lblVersions.Text = "Version";
			this.Controls.Add(this.lblIntro);
			this.Controls.Add(this.lblVersions);
			this.Controls.Add(this.cbxFormat);
			this.Controls.Add(this.btnDescription);
			this.Controls.Add(this.btnGenerate);

			// Index 1 makes Word Docx the default output format.
			cbxFormat.SelectedIndex = 1;

			// When no data folder was found there is no example, so the label keeps its
			// placeholder text and the title stays unchanged.
			if (IsValid)
			{
				// A blank line separates the example's intro from the Generate prompt.
				lblIntro.Text = _example.Intro + "\r\n\r\n" + ActionText;
				Text = _example.Title;
				// The Description button is hidden when the example has no description text.
				btnDescription.Visible = !String.IsNullOrEmpty(_example.Descripiton);
			}
		}


		/// <summary>
		/// Shows or hides the format picker together with its label.
		/// </summary>
		protected void ShowVersions(bool show)
		{
			cbxFormat.Visible = show;
			lblVersions.Visible = show;
		}

		protected void OnViewDescription(object sender, EventArgs e)
		{
			if (_example == null)
				return;
			var form = new HtmlViewer(_example.Descripiton);
			form.Text = _example.Title;
			form.ShowDialog();
		}

		protected virtual void OnGenerate(object sender, EventArgs e)
		{
			// The cast gives access to SaveAsFormat; a null _example, which happens when no data
			// folder was found, ends the handler.
			WordExampleBase example = (WordExampleBase)_example;
			if (example == null)
				return;
			// An index with no case, such as -1 with nothing selected, leaves SaveAsFormat as it
			// was.
			switch (cbxFormat.SelectedIndex)
			{
			case 0:
				example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Doc;
				break;
			case 1:
				example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Docx;
				break;
			case 2:
				example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.WordML;
				break;
			case 3:
				example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Rtf;
				break;
			case 4:
				example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Txt;
				break;
			case 5:
				example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Epub;
				break;
			case 6:
				example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Xml;
				break;
			case 7:
				example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Html;
				break;
			}

			// Exceptions from Execute, such as load or save failures, are shown in an error box
			// instead of escaping the click handler; a null result opens nothing.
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
		/// Takes the assembly's simple name (the text before the first comma of FullName) and adds
		/// "Example". For example, a FullName beginning "AppendDocument, Version=" gives
		/// AppendDocumentExample, which MainFormBase resolves in the ComponentPro.Samples
		/// namespace.
		/// </summary>
		protected override string ExampleName
		{
			get
			{
				if (!_exampleNameSet)
				{
					string fullName = Assembly.GetExecutingAssembly().FullName;
					int separatorPos = fullName.IndexOf(',');
					_exampleNameSet = true;
					_exampleName = fullName.Substring(0, separatorPos) + "Example";
				}
				return _exampleName;
			}
		}
	}
}
