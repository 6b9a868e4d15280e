namespace ComponentPro.Word
{
	/// <summary>
	/// Specifies Save Options.
	/// </summary>
	public class SaveOptions
	{
		/// <summary>
		/// Left uninitialised, so this holds the enum's zero value until set.
		/// </summary>
		private StyleSheetLocation cssStyleSheetType;
		private string cssStyleSheetFileName;
		/// <summary>
		/// Defaults: headers and footers exported, form fields not exported as text, images folder
		/// empty rather than null.
		/// </summary>
		private bool exportHeadersFooters = true;
		private bool exportTextInputFormFieldAsText = false;
		private string imagesFolder = string.Empty;
		/// <summary>
		/// Internal split level, 3 unless changed.
		/// </summary>
		private int splitLevel = 3;
		/// <summary>
		/// Null until set, so readers must allow for no embedded font list.
		/// </summary>
		string[] embeddedFontNames;

		internal string[] EmbeddedFontNames
		{
			get
			{
				return embeddedFontNames;
			}
			set
			{
				embeddedFontNames = value;
			}
		}

		/// <summary>
		/// Gets or sets export font
		/// </summary>
		public bool EPubExportFont
		{
			get
			{
				return ePubExportFont;
			}
			set
			{
				ePubExportFont = value;
			}
		}

		bool ePubExportFont;

		internal int SplitLevel
		{
			get
			{
				return splitLevel;
			}
			set
			{
				splitLevel = value;
			}
		}

		/// <summary>
		/// Gets or sets the css style sheet type to place the css at when exporting to html. Default StyleSheetLocation.Linked
		/// </summary>
		public StyleSheetLocation HtmlExportCssStyleSheetType
		{
			get
			{
				return cssStyleSheetType;
			}
			set
			{
				cssStyleSheetType = value;
			}
		}

		/// <summary>
		/// Gets or sets the css style sheet filename to place then css in the exported document.
		/// Must be set if HtmlExportCssStyleSheetType is StyleSheetLocation.Linked.
		/// </summary>
		public string HtmlExportCssStyleSheetFileName
		{
			get
			{
				return cssStyleSheetFileName;
			}
			set
			{
				cssStyleSheetFileName = value;
			}
		}

		/// <summary>
		/// Gets or sets the flag how to export headers and footers. 
		/// If it is true  the headers and footers are printed at the defined place in the html-page. 
		/// If it is false  the headers and footers will not be exported, defaults to true
		/// </summary>
		public bool HtmlExportHeadersFooters
		{
			get
			{
				return exportHeadersFooters;
			}
			set
			{
				exportHeadersFooters = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether export text input form fields as text. Default is <see langword="false"/>
		/// </summary>
		/// <value>
		/// 	<c>true</c> if <see cref="HtmlExportTextInputFormFieldAsText"/>; otherwise, <c>false</c>.
		/// </value>
		public bool HtmlExportTextInputFormFieldAsText
		{
			get
			{
				return exportTextInputFormFieldAsText;
			}
			set
			{
				exportTextInputFormFieldAsText = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the images folder in which images are placed when documents are exported to HTML files
		/// </summary>
		/// <value>The name of the images folder in which images are placed when documents are exported to HTML files</value>
		public string HtmlExportImagesFolder
		{
			get
			{
				return imagesFolder;
			}
			set
			{
				imagesFolder = value;
			}
		}
	}
}
