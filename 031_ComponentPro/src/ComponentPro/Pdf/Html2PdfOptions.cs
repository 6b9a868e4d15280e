using ComponentPro.HtmlConverter;

namespace ComponentPro.Pdf
{
	/// <summary>
	/// Represents the custom options of the Html2Pdf component.
	/// </summary>
	public class Html2PdfOptions
	{

		/// <summary>
		/// Width and Height both start at -1, and their setters store any value without checking
		/// it.
		/// </summary>
		private int c_BNG = -1;

		private int c_W1O = -1;

		/// <summary>
		/// The defaults are metafile page images, quality 100 and keeping the width consistent
		/// across pages.
		/// </summary>
		private ImageType c_X1O = ImageType.Metafile;

		/// <summary>
		/// The setter stores any int without checking its range.
		/// </summary>
		private int c_Y1O = 100;

		private AspectRatio c_Z1O = AspectRatio.KeepWidth;

		/// <summary>
		/// This stays null until it is assigned, because no default pre-render layout is created
		/// here.
		/// </summary>
		private Html2PdfPreRender c_V1O;

		/// <summary>
		/// By default scripts are off, hyperlinks are kept, page-break detection is off and text
		/// lines are split.
		/// </summary>
		private bool c_A2O = false;

		private bool c_B2O = true;

		private bool c_C2O = false;

		private bool c_D2O = true;

		/// <summary>
		/// Specifies a custom pre-rendering HTML layout to be used for converting HTML to PDF.
		/// </summary>
		public Html2PdfPreRender PreRender
		{
			get
			{
				return c_V1O;
			}
			set
			{
				c_V1O = value;
			}
		}

		/// <summary>
		/// Specifies the width of the pre-rendered HTML layout.
		/// </summary>
		public int Width
		{
			get
			{
				return c_BNG;
			}
			set
			{
				c_BNG = value;
			}
		}

		/// <summary>
		/// Specifies the height of the pre-rendered HTML layout.
		/// </summary>
		public int Height
		{
			get
			{
				return c_W1O;
			}
			set
			{
				c_W1O = value;
			}
		}

		/// <summary>
		/// Specifies the pages images type to be used during the Html to Pdf conversion.
		/// </summary>
		public ImageType ImageType
		{
			get
			{
				return c_X1O;
			}
			set
			{
				c_X1O = value;
			}
		}

		/// <summary>
		/// Specifies the pages images quality.
		/// </summary>
		public int ImageQuality
		{
			get
			{
				return c_Y1O;
			}
			set
			{
				c_Y1O = value;
			}
		}

		/// <summary>
		/// Specifies whether the width or the height of the PDF page should be consistent over the
		/// different pages.
		/// </summary>
		public AspectRatio AspectRatio
		{
			get
			{
				return c_Z1O;
			}
			set
			{
				c_Z1O = value;
			}
		}

		/// <summary>
		/// Specifies whether the html java script will be processed or omitted during the Html to Pdf
		/// conversion.
		/// </summary>
		public bool EnableJavaScript
		{
			get
			{
				return c_A2O;
			}
			set
			{
				c_A2O = value;
			}
		}

		/// <summary>
		/// Specifies whether the html hyperlinks will be preserved during the Html to Pdf conversion.
		/// </summary>
		public bool EnableHyperlinks
		{
			get
			{
				return c_B2O;
			}
			set
			{
				c_B2O = value;
			}
		}

		/// <summary>
		/// Specifies whether the Html to Pdf conversion will detect and convert html Page-break properties
		/// into PDF pages.
		/// </summary>
		public bool AutoDetectPageBreak
		{
			get
			{
				return c_C2O;
			}
			set
			{
				c_C2O = value;
			}
		}

		/// <summary>
		/// Specifies whether the Html to Pdf converion will split or crop text lines if text data
		/// was splitted over two pages.
		/// </summary>
		public bool SplitTextLines
		{
			get
			{
				return c_D2O;
			}
			set
			{
				c_D2O = value;
			}
		}
	}
}
