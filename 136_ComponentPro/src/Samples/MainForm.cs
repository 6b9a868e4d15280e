/*
 * Builds the sample's main window on top of MainFormBase. It names the example to load, lays out
 * the intro label and two buttons, and runs the example on a click. A derived constructor must
 * call CreateControls after the base constructor has created the example. A click runs Execute,
 * keeps the returned path and opens that file, and any exception is shown as an error message.
 */
using System;
using System.Windows.Forms;

namespace ComponentPro.Samples
{
    public class MainForm : MainFormBase
    {
		protected const string FilesFilter = "PDF files (*.pdf)|*.pdf|All files (*.*)|*.*";

        string _exampleName;
        bool _exampleNameSet;
		string _outputFile;

        protected Button btnGenerate;
		protected Label lblIntro;
		protected Button btnDescription;

		/// <summary>
		/// Constructor
		/// </summary>
        public MainForm()
        {
			StartPosition = FormStartPosition.CenterScreen;
		}

        protected void CreateControls()
        {
            // Positions come from the client size at call time. The bottom-right anchors keep the
            // buttons at that distance from the corner when the caller later sets ClientSize.
            System.Drawing.Size cs = ClientSize;

            this.btnGenerate = new Button();
			this.lblIntro = new Label();
			this.btnDescription = new Button();
			//
			// btnGenerate
			//
			this.btnGenerate.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnGenerate.Name = "btnGenerate";
			this.btnGenerate.Size = new System.Drawing.Size(101, 34);
			// Places the button 15 pixels in from the bottom-right corner, so with a 300 by 300
			// client area it lands at (184, 251).
			this.btnGenerate.Location = new System.Drawing.Point(cs.Width - btnGenerate.Size.Width - 15, cs.Height - btnGenerate.Size.Height - 15);
			this.btnGenerate.TabIndex = 0;
			this.btnGenerate.Text = this.ActionTitle;
			this.btnGenerate.UseVisualStyleBackColor = true;
			this.btnGenerate.Click += new System.EventHandler(this.OnGenerate);
			//
			// lblIntro
			//
			this.lblIntro.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lblIntro.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblIntro.Location = new System.Drawing.Point(13, 13);
			this.lblIntro.Name = "lblIntro";
			this.lblIntro.Size = new System.Drawing.Size(496, 106);
			this.lblIntro.TabIndex = 1;
			this.lblIntro.Text = "Text";
			//
			// btnDescription
			//
			this.btnDescription.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnDescription.Location = new System.Drawing.Point(cs.Width - btnGenerate.Size.Width - btnDescription.Size.Width - 50, cs.Height - btnGenerate.Size.Height - 15);
			this.btnDescription.Name = "btnDescription";
			this.btnDescription.Size = new System.Drawing.Size(101, 34);
			this.btnDescription.TabIndex = 2;
			this.btnDescription.Text = "&About";
			this.btnDescription.UseVisualStyleBackColor = true;
			this.btnDescription.Click += new System.EventHandler(this.OnViewDescription);
			//
			// this
			//
			this.Controls.Add(this.lblIntro);
			this.Controls.Add(this.btnDescription);
			this.Controls.Add(this.btnGenerate);

            // Without a data folder no example exists, so the label keeps its placeholder text and
            // the window keeps its title.
            if (IsValid)
            {
                lblIntro.Text = this._example.Intro + "\r\n\r\n" + this.ActionText;
                this.Text = this._example.Title;
				this.btnDescription.Visible = !string.IsNullOrEmpty(this._example.Descripiton);
            }
        }

		protected void OnViewDescription(object sender, EventArgs e)
		{
			if (_example == null)
				return;
			HtmlViewer form = new HtmlViewer(_example.Descripiton);
			form.Text = this._example.Title;
			form.ShowDialog();
		}

        protected virtual void OnGenerate(object sender, EventArgs e)
        {
            ExampleBase example = this._example;
			if (example == null)
				return;
			try
			{
				// Execute returns null when it stops early, and AskAndOpen then opens nothing.
				_outputFile = example.Execute();
				AskAndOpen(_outputFile);
			}
			catch (Exception ex)
			{
				example.ShowError(ex.Message);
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
                // Computed once and cached. It keeps the part of the assembly's full name before
                // its first comma and appends Example, so an assembly named StampAndWatermark
                // gives StampAndWatermarkExample.
                if (!this._exampleNameSet)
                {
                    string fullName = System.Reflection.Assembly.GetExecutingAssembly().FullName;
                    int pos = fullName.IndexOf(',');
                    this._exampleNameSet = true;
                    this._exampleName = fullName.Substring(0, pos) + "Example";
                }

                return this._exampleName;
            }
        }
    }
}
