/*
 * Adds the shared sample controls to the main window: a Generate button, a Description button, an
 * intro label and an output-format list, all placed from the current client size. Generate maps
 * the chosen list entry to a save format, runs the sample and opens the file it returns, and any
 * error goes to a message box. The example name, which the base class uses to find the sample
 * type, is derived once from the assembly name and cached.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ComponentPro.Samples
{
	public class MainForm : MainFormBase
	{
		protected const string FileFilters = 
	@"Word 2007 or above Documents (*.docx)|*.docx|" +
	@"Word Documents (*.doc)|*.doc|" +
	@"Word 2007 or above Document Template (*.dotx)|*.dotx|" +
	@"Word 2003 Document Template (*.dot)|*.dot";

		/// <summary>
		/// This flag separates "not computed yet" from a computed value, so the assembly lookup
		/// runs only once.
		/// </summary>
		string _exampleName;
		bool _exampleNameSet;
		string _outputFile;

		protected Button btnGenerate;
		protected Label lblIntro;
		protected Button btnDescription;
		protected ComboBox cbxFormat;
		protected Label lblVersions;
		/// <summary>
		/// Subclasses may change this text before CreateControls runs, which appends it to the
		/// intro label.
		/// </summary>
		protected string ActionText = "Click on the Generate button to see the output.";

		public MainForm( )
		{
			StartPosition = FormStartPosition.CenterScreen;
		}

		/// <summary>
		/// This must run after the form's final ClientSize is set, because positions are computed
		/// from it and then held by anchors; with a 521x319 client area, Generate lands at
		/// (521-101-15, 319-34-15) = (405, 270).
		/// </summary>
		protected void CreateControls( )
		{
			Size size = ClientSize;

			this.btnGenerate = new System.Windows.Forms.Button( );
			this.lblIntro = new System.Windows.Forms.Label( );
			this.btnDescription = new System.Windows.Forms.Button( );
			this.cbxFormat = new System.Windows.Forms.ComboBox( );
			this.lblVersions = new System.Windows.Forms.Label( );


			// Anchoring to the bottom-right keeps the button in that corner when the form resizes.
			this.btnGenerate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnGenerate.Name = "btnGenerate";
			this.btnGenerate.Size = new System.Drawing.Size( 101, 34 );
			this.btnGenerate.Location = new System.Drawing.Point( size.Width - this.btnGenerate.Size.Width - 15, size.Height - this.btnGenerate.Size.Height - 15 );
			this.btnGenerate.TabIndex = 0;
			this.btnGenerate.Text = "&Generate";
			this.btnGenerate.UseVisualStyleBackColor = true;
			this.btnGenerate.Click += new System.EventHandler(OnGenerate);
			// 
			// lblIntro
			// 
			this.lblIntro.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right));
			this.lblIntro.Font = new System.Drawing.Font( "Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.lblIntro.Location = new System.Drawing.Point( 13, 13 );
			this.lblIntro.Name = "lblIntro";
			this.lblIntro.Size = new System.Drawing.Size( 496, 106 );
			this.lblIntro.TabIndex = 1;
			this.lblIntro.Text = "Text";
			this.btnDescription.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
			// Places Description to the left of Generate with a 15-pixel gap, sharing its top
			// edge.
			this.btnDescription.Location = new System.Drawing.Point( size.Width - this.btnGenerate.Size.Width - this.btnDescription.Size.Width - 30, size.Height - this.btnGenerate.Size.Height - 15 );
			this.btnDescription.Name = "btnDescription";
			this.btnDescription.Size = new System.Drawing.Size( 83, 34 );
			this.btnDescription.TabIndex = 2;
			this.btnDescription.Text = "&Description";
			this.btnDescription.UseVisualStyleBackColor = true;
			this.btnDescription.Click += new System.EventHandler( OnViewDescription );
			// 
			// cbxFormat
			// 
			this.cbxFormat.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) ) );
			this.cbxFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxFormat.FormattingEnabled = true;
			// The order of these entries must match the switch in OnGenerate, where index 0 is Doc
			// and index 7 is Html.
			this.cbxFormat.Items.AddRange( new object[] {
            "Word Doc",
            "Word Docx",
			"Word ML",
			"RTF",
			"MS Text format",
			"E-book format",
			"DLS based Xml file format",
			"Html"});

			this.cbxFormat.Name = "cbxFormat";
			this.cbxFormat.Size = new System.Drawing.Size( 149, 21 );
			// The list's top sits 20 pixels above its bottom edge; with a height of 319 that is
			// 319 - 21 - 20 = 278.
			this.cbxFormat.Location = new System.Drawing.Point( 78, size.Height - this.cbxFormat.Size.Height - 15 - 5 );
			this.cbxFormat.TabIndex = 3;
			// 
			// lblVersion
			// 
			this.lblVersions.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left ) ) );
			this.lblVersions.AutoSize = true;
			this.lblVersions.Name = "lblVersion";
			this.lblVersions.Size = new System.Drawing.Size( 42, 13 );
			this.lblVersions.Location = new System.Drawing.Point( 16, size.Height - this.cbxFormat.Size.Height - 13 - 5 );
			this.lblVersions.TabIndex = 4;
			this.lblVersions.Text = "Version";
			// 
			// ExampleForm
			// 
			this.Controls.Add( this.lblIntro );
			this.Controls.Add( this.lblVersions );
			this.Controls.Add( this.cbxFormat );
			this.Controls.Add( this.btnDescription );
			this.Controls.Add( this.btnGenerate );
			// The preselected index is the numeric value of Docx minus one, so which entry starts
			// selected depends on how the library numbers that enum.
			this.cbxFormat.SelectedIndex = (int)ComponentPro.Word.WordDocumentFormat.Docx-1;
			// IsValid is false when no WordCommonData folder was found; _example is then null and
			// the label keeps its placeholder text.
			if ( IsValid )
			{
				lblIntro.Text = _example.Intro + "\r\n\r\n" + ActionText;
				Text = _example.Title;
				// Hides the Description button when the sample has no description text to show.
				btnDescription.Visible = (string.IsNullOrEmpty( _example.Descripiton ) ? false : true);
			}
		}

		/// <summary>
		/// Shows or hides the format list and its label together.
		/// </summary>
		protected void ShowVersions( bool show )
		{
			cbxFormat.Visible = show;
			lblVersions.Visible = show;
		}

		protected void OnViewDescription( object sender, EventArgs e )
		{
			// _example is null when the base class found no data folder.
			if ( _example == null )
				return;
			HtmlViewer viewer = new HtmlViewer( _example.Descripiton );
			viewer.Text = _example.Title;
			viewer.ShowDialog( );
		}

		protected virtual void OnGenerate( object sender, System.EventArgs e )
		{
			// Casting a null _example yields null, so the handler returns before running anything.
			WordExampleBase example = (WordExampleBase)_example;
			if ( example == null )
				return;

			switch ( cbxFormat.SelectedIndex )
			{
				case 0:
					example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Doc;
					break;
				case 1:
					example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Docx;
					break;
				case 2:
					example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.WordDocWordML;
					break;
				case 3:
					example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Rtf;
					break;
				case 4:
					example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Text;
					break;
				case 5:
					example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.EPub;
					break;
				case 6:
					example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Xml;
					break;
				case 7:
					example.SaveAsFormat = ComponentPro.Word.WordDocumentFormat.Html;
					break;
				// Any other index leaves SaveAsFormat at its previous value.
				default:
					break;
			}

			try
			{
				// Execute may return null, for example when no row is selected, and AskAndOpen
				// then does nothing. An exception from the sample or from opening the file is
				// shown in an error box rather than escaping the click handler.
				_outputFile = _example.Execute( );
				AskAndOpen( _outputFile );
			}
			catch ( Exception ex )
			{
				_example.ShowError( ex.Message );
			}
		}

		protected string OutputFile { get { return _outputFile; } }

		/// <summary>
		/// The MainFormBase constructor calls this before this class's constructor body runs. For
		/// an assembly whose simple name is MapFields, it yields MapFieldsExample.
		/// </summary>
		protected override string ExampleName
		{
			get
			{
				if ( _exampleNameSet == false )
				{
					string assemblyName = System.Reflection.Assembly.GetExecutingAssembly( ).FullName;
					// FullName has the form "Name, Version=..., Culture=..., PublicKeyToken=...",
					// so the text before the first comma is the simple name.
					int commaAt = assemblyName.IndexOf( ',' );

					_exampleNameSet = true;
					_exampleName = assemblyName.Substring( 0, commaAt ) + "Example";
				}

				return _exampleName;
			}
		}
	}
}
