using mshtml;

namespace ComponentPro.HtmlConverter
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using ComponentPro.Pdf.Graphics;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Windows.Forms;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Text.RegularExpressions;
	using HtmlToPdfResult = ComponentPro.Pdf.HtmlToPdf.HtmlToPdfResult;
	using System.Threading;

	#region BrowserControl
	[ToolboxItem(false)]
	public class HtmlConverter : UserControl, IDocHostUIHandler, IOleClientSite, IOleServiceProvider, IAuthenticate, IInternetSecurityManager
	{
		//private constant values
		const int SleepInterval = 50;		//sleep for timer
		
		// Utility constants
		private const string BlankUrl = "about:blank";
		const int DispIdAmbientDlControl = -5512;
		const DOCHOSTUIFLAG HostUiFlags = DOCHOSTUIFLAG.NO3DBORDER | DOCHOSTUIFLAG.SCROLL_NO | DOCHOSTUIFLAG.DISABLE_SCRIPT_INACTIVE;
		const int SetFeatureOnProcess = 2;
		
		// COM HRESULT constants
		const int INET_E_DEFAULT_ACTION = unchecked((int)0x800C0011);
		
		// Misc constants
		private const string UrlPattern = @"(([a-zA-Z][0-9a-zA-Z+\\-\\.]*:)?/{0,2}[0-9a-zA-Z;/?:@&=+$\\.\\-_!~*'()%]+)?(#[0-9a-zA-Z;/?:@&=+$\\.\\-_!~*'()%]+)?";
		private const string HeadTagPattern = @"(?<HEAD_TAG_GROUP>\<\s*HEAD\s*[^\>]*\>)";

		/// <summary>
		/// Navigation flags
		/// </summary>
		[Flags]
		private enum NavigateFlags : int
		{
			OpenInNewWindow = 1,
			NoHistory = 2,
			NoReadFromCache = 4,
			NoWriteToCache = 8,
			AllowAutosearch = 16,
			BrowserBar = 32,
			Hyperlink = 64,
		}
		//private Fields
		private string _username; 
		private string _password;
		private bool _enableJavaScript;
		private bool _enableActiveXContents;
		private bool _enableBinaryBehaviors;
		private bool _autoDetectPageBreak;
		private bool _enableHyperlinks;
		
		private int _additionalDelay;
		
		//Converter Fields
		private Size m_desiredSize;
		private float m_pixelsPerPointWidth;
		private float m_pixelsPerPointHeight;
		private event EventHandler<NavigateCompleteEventArgs> m_navigateComplete;
		private event EventHandler<NavigateCompleteEventArgs> m_navigateError;
		private bool m_documentCompleted = false;
		private string m_url;
		private ImageType imgType;
		private bool m_hasWebError;
		private string m_pdfModeHtml = null;
		private Size m_pdfSize;
		private AspectRatio m_aspectRatio;
		private bool m_isWrappedLink;
		private System.ComponentModel.Container components = null;
		private AxWebBrowser m_axWebBrowser1;
		#region Events and properties
		internal event ProcessUrlActionEventHandler ProcessUrlAction;

		/// <summary>
		/// Occurs when the navigation to a new URL has completed.
		/// </summary>
		public event EventHandler<NavigateCompleteEventArgs> NavigateComplete
		{
			add
			{
				m_navigateComplete += value;
			}
			
			remove
			{
				m_navigateComplete -= value;
			}
		}
		
		/// <summary>
		/// Occurs when the navigation to a URL has failed.
		/// </summary>
		public event EventHandler<NavigateCompleteEventArgs> NavigateError
		{
			add
			{
				m_navigateError += value;
			}
			
			remove
			{
				m_navigateError -= value;
			}
		}
		
		/// <summary>
		/// Gets or sets the username.
		/// </summary>
		/// <value>The username.</value>
		public string Username
		{
			get
			{
				return _username;
			}
			
			set
			{
				_username = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the password.
		/// </summary>
		/// <value>The password.</value>
		public string Password
		{
			get
			{
				return _password;
			}
			
			set
			{
				_password = value;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether [enable java script].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [enable java script]; otherwise, <c>false</c>.
		/// </value>
		public bool EnableJavaScript
		{
			get
			{
				return _enableJavaScript;
			}
			
			set
			{
				_enableJavaScript = value;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether [enable active X contents].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [enable active X contents]; otherwise, <c>false</c>.
		/// </value>
		public bool EnableActiveXContents
		{
			get
			{
				return _enableActiveXContents;
			}
			
			set
			{
				_enableActiveXContents = value;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether [enable binary behaviors].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [enable binary behaviors]; otherwise, <c>false</c>.
		/// </value>
		public bool EnableBinaryBehaviors
		{
			get
			{
				return _enableBinaryBehaviors;
			}
			
			set
			{
				_enableBinaryBehaviors = value;
				// CoInternetSetFeatureEnabled with SET_FEATURE_ON_PROCESS (2) affects every
				// browser control in the process, not just this one.
				if (value)
				{
					UnsafeNativeMethods.CoInternetSetFeatureEnabled(INTERNETFEATURELIST.FEATURE_BEHAVIORS,
																	 SetFeatureOnProcess, true);
				}
				else
				{
					UnsafeNativeMethods.CoInternetSetFeatureEnabled(INTERNETFEATURELIST.FEATURE_BEHAVIORS,
																	 SetFeatureOnProcess, false);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether [auto detect page break].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [auto detect page break]; otherwise, <c>false</c>.
		/// </value>
		public bool AutoDetectPageBreak
		{
			get
			{
				return _autoDetectPageBreak;
			}
			
			set
			{
				_autoDetectPageBreak = value;
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether [enable hyperlinks].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [enable hyperlinks]; otherwise, <c>false</c>.
		/// </value>
		public bool EnableHyperlinks
		{
			get
			{
				return _enableHyperlinks;
			}
			
			set
			{
				_enableHyperlinks = value;
			}
		}
		

		/// <summary>
		/// AdditionalDelay - number miliseconds to wait before returning HTML document after the document is "loaded". 
		/// This may be useful if for specific reasond the document did not fully rendered when returned by defult. 
		/// This property needs to be defined before the actual call to Convert() function to be effective. 
		/// </summary>
		/// <value>Number of miliseconds.</value>
		public int AdditionalDelay
		{
			get
			{
				return _additionalDelay;
			}

			set
			{
				_additionalDelay = value;
			}
		}

		#endregion
		private ProcessUrlActionEventArgs m_urlActionEventArgs = new ProcessUrlActionEventArgs();
		#region Constructor and destructor
		/// <summary>
		///		Initializes a new instance of the <see cref="HtmlConverter"/> class.
		/// </summary>
		public HtmlConverter()
		{
			// The embedded browser is created inside BeginInit and EndInit. Its initial size is
			// captured as the default that each Convert call restores.
			m_axWebBrowser1 = new AxWebBrowser();
			m_axWebBrowser1.BeginInit();
			this.SuspendLayout();
			//
			// m_axWebBrowser1
			//
			this.m_axWebBrowser1.Enabled = true;
			this.m_axWebBrowser1.Location = new System.Drawing.Point(0, 0);
			Size tmpSize = this.m_axWebBrowser1.Size;
			this.m_axWebBrowser1.DocumentComplete += new DWebBrowserEvents2_DocumentCompleteEventHandler(this.OnDocumentComplete);
			this.m_axWebBrowser1.NewWindow2 += new DWebBrowserEvents2_NewWindow2EventHandler(this.OnNewWindow2);
			this.m_axWebBrowser1.NavigateError += new DWebBrowserEvents2_NavigateErrorEventHandler(this.OnNavigateError);
			this.m_axWebBrowser1.NavigateComplete2 += new DWebBrowserEvents2_NavigateComplete2EventHandler(this.OnNavigateComplete2);
			this.Controls.Add(this.m_axWebBrowser1);
			this.Size = m_axWebBrowser1.Size;
			this.VScroll = true;
			this.HScroll = true;
			this.m_axWebBrowser1.EndInit();
			m_axWebBrowser1.Size = tmpSize;
			m_desiredSize = tmpSize;
			this.ResumeLayout(false);

			// The UI handler is registered at once. Every load path registers it again, because
			// the document object can change.
			AttachUIHandler();
			// Goes through the property so the process-wide binary-behaviors feature is switched
			// off from the start. Every instance does this for the whole process.
			EnableBinaryBehaviors = false;
		}

		void OnNavigateComplete2(object sender, DWebBrowserEvents2_NavigateComplete2Event e)
		{
			if (m_navigateComplete != null)
			{
				NavigateCompleteEventArgs args = new NavigateCompleteEventArgs((string)e.uRL);
				m_navigateComplete(this, args);
			}
		}

		/// <summary>
		/// Releases the unmanaged resources used by the
		/// <see cref="T:System.Windows.Forms.Control"/>
		/// and its child controls and optionally releases
		/// the managed resources.
		/// </summary>
		/// <param name="disposing">
		/// true to release both managed and unmanaged
		/// resources; false to release only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{ 
			if(disposing && this.components != null)
			{
				components.Dispose(); 
				components = null;
			} 

			// Event handlers are detached and the browser disposed inside a catch-all, so a COM
			// failure cannot stop base.Dispose.
			if (this.m_axWebBrowser1 != null && !this.m_axWebBrowser1.IsDisposed)
			{
				try
				{
					if (m_axWebBrowser1.Busy)
					{
						m_axWebBrowser1.Stop();
					}
					this.m_axWebBrowser1.DocumentComplete -= new DWebBrowserEvents2_DocumentCompleteEventHandler(this.OnDocumentComplete);
					this.m_axWebBrowser1.NewWindow2 -= new DWebBrowserEvents2_NewWindow2EventHandler(this.OnNewWindow2);
					this.m_axWebBrowser1.NavigateError -= new DWebBrowserEvents2_NavigateErrorEventHandler(this.OnNavigateError);
					IntPtr pUnknown = IntPtr.Zero;
					pUnknown = Marshal.GetIUnknownForObject(m_axWebBrowser1);

					if (pUnknown != IntPtr.Zero)
					{
						Marshal.Release(pUnknown);
					}
					
					m_axWebBrowser1.Dispose();
					m_axWebBrowser1 = null;
					// Set to true so any wait loop still pumping messages ends instead of spinning
					// on a disposed browser.
					m_documentCompleted = true;
				}
				catch
				{
				}
			}
			
			base.Dispose(disposing);
		}		
		#endregion

		#region public actions
		/// <summary>
		/// Converts to image.
		/// </summary>
		/// <param name="url">The URL.</param>
		/// <param name="type">The imageType.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="aspectRatio">The aspect ratio.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image ConvertToImage(string url,ImageType type,int width,int height, AspectRatio aspectRatio)
		{
			m_aspectRatio = aspectRatio;
			return Convert(url, type, width, height, aspectRatio).RenderedImage;
		}
		
		/// <summary>
		/// Converts to image.
		/// </summary>
		/// <param name="url">The URL.</param>
		/// <param name="type">ImageType.</param>
		/// <param name="width">Width of the requested image.</param>
		/// <param name="height">Height os the requested image.</param>
		/// <param name="aspectRatio">The aspect ratio.</param>
		/// <param name="username">The username.</param>
		/// <param name="password">The password.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image ConvertToImage(string url, ImageType type, int width, int height, AspectRatio aspectRatio, string username, string password)
		{
			m_aspectRatio = aspectRatio;
			_username = username;
			_password = password;
			return ConvertToImage(url, type, width, height);
		}
		
		/// <summary>
		/// Converts to image.
		/// </summary>
		/// <param name="url">Url.</param>
		/// <param name="type">ImageType.</param>
		/// <param name="width">Width of the requested image.</param>
		/// <param name="height">Height os the requested image.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image ConvertToImage(string url,ImageType type,int width,int height)
		{
			SetHeight(height);
			return ConvertToImage(url,type,width);
		}
		
		/// <summary>
		/// Converts to image.
		/// </summary>
		/// <param name="url">Url.</param>
		/// <param name="type">ImageType.</param>
		/// <param name="width">Width os the requested image.</param>
		/// <param name="height">Height os the requested image.</param>
		/// <param name="username">The username.</param>
		/// <param name="password">The password.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image ConvertToImage(string url, ImageType type, int width, int height, string username, string password)
		{
			SetHeight(height);
			_username = username;
			_password = password;
			return ConvertToImage(url, type, width);
		}
		
		/// <summary>
		/// Converts to image.
		/// </summary>
		/// <param name="url">The URL.</param>
		/// <param name="type">ImageType.</param>
		/// <param name="width">The width.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image ConvertToImage(string url,ImageType type,int width)
		{
			SetWidth(width);
			return ConvertToImage(url,type);
		}
		
		/// <summary>
		/// Converts to image.
		/// </summary>
		/// <param name="url">The URL.</param>
		/// <param name="type">ImageType.</param>
		/// <param name="width">The width.</param>
		/// <param name="username">The username.</param>
		/// <param name="password">The password.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image ConvertToImage(string url, ImageType type, int width, string username, string password)
		{
			SetWidth(width);
			_username = username;
			_password = password;
			return ConvertToImage(url, type);
		}
		
		/// <summary>
		/// Converts to image.
		/// </summary>
		/// <param name="url">The URL.</param>
		/// <param name="type">ImageType.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image ConvertToImage(string url,ImageType type)
		{
			if (url == null)
				throw new ArgumentNullException("url");
			
			if (url.Length == 0)
				throw new ArgumentException("url - string can not be empty");
			m_url = url;
			imgType = type;
			m_documentCompleted = false;
			m_hasWebError = false;
			m_pdfModeHtml = null;
			return RenderBrowser();
		}

		/// <summary>
		/// Calculates the positions of each snapshot section of the given size.
		/// </summary>
		/// <param name="pixelSizeOrig">The original size.</param>
		/// <returns>
		/// Returns an array of coordinates.
		/// </returns>
		private List<Int32[]> CalculateSectionPositions(Size pixelSizeOrig)
		{
			// 32767 (0x7FFF) is the largest height one section may have. Taller pages are cut into
			// slices of at most this height. For example, a height of 70000 gives {0,32767},
			// {32767,32767} and {65534,4466}.
			int maxSectionSize = 32767;
			int heightRemaining = pixelSizeOrig.Height;
			int positionY = 0;
			List<Int32[]> sectionPositionsCoordinates = new List<Int32[]>();
			if (pixelSizeOrig.Height < maxSectionSize)
			{
				// Each entry is {top offset, section height} in pixels, measured from the top of
				// the page.
				sectionPositionsCoordinates.Add(new Int32[] { 0, pixelSizeOrig.Height });
			}
			else
			{
				sectionPositionsCoordinates.Add(new Int32[] { 0, maxSectionSize });
				// Every slice after the first starts exactly where the previous one ended, so the
				// slices cover the page with no gap or overlap.
				do
				{
					heightRemaining = heightRemaining - maxSectionSize;
					positionY = positionY + maxSectionSize;
					sectionPositionsCoordinates.Add(new Int32[] { positionY, heightRemaining > maxSectionSize ? maxSectionSize : heightRemaining });
				}
				while (heightRemaining > maxSectionSize);
			}
			return sectionPositionsCoordinates;
		}

		/// <summary>
		/// Convert an URL into multiple images.
		/// </summary>
		/// <param name="url">URL</param>
		/// <param name="type">Image Type </param>
		/// <returns>Array of rendered web page sections as images</returns>
		internal Image[] ConvertToImages(string url, ImageType type)
		{
			if (url == null)
				throw new ArgumentNullException("url");
			
			if (url.Length == 0)
				throw new ArgumentException("url - string can not be empty");

			List<Image> images = new List<Image>();
			m_url = url;
			imgType = type;
			m_documentCompleted = false;
			m_hasWebError = false;
			m_pdfModeHtml = null;

			//navigate 
			Navigate();

			//Get html size and section details.
			Size pixelSize = GetPageContentSize();
			// The section list is built from the content size measured once, before any section is
			// rendered. Resizing the browser per section below does not change it.
			List<Int32[]> coordinates = CalculateSectionPositions(pixelSize);
			
			//Render each section and add it to the list
			foreach (Int32[] coordinate in coordinates)
			{
				// The browser is shrunk to the section height and scrolled to the section top, so
				// the draw call below captures only that slice.
				m_axWebBrowser1.Height = coordinate[1];
				(m_axWebBrowser1.Document as IHTMLDocument2).parentWindow.scrollTo(0, coordinate[0]);
				Image img = RenderBrowser(new Size(pixelSize.Width, coordinate[1]));
				images.Add(img);
				// After each section except the last, the page is loaded again so the next slice
				// starts from a fresh layout. The last section keeps the current document for
				// convert2 to read.
				if (coordinates.IndexOf(coordinate) != coordinates.Count - 1)
				{
					Navigate();
				}
			}
			return images.ToArray();
		}

		/// <summary>
		/// Converts to image.
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="type">ImageType.</param>
		/// <param name="username">The username.</param>
		/// <param name="password">The password.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image ConvertToImage(string url, ImageType type, string username, string password)
		{
			if (url == null)
				throw new ArgumentNullException("url");
			
			if (url.Length == 0)
				throw new ArgumentException("url - string can not be empty");
			
			m_url = url;
			imgType = type;
			m_documentCompleted = false;
			m_hasWebError = false;
			m_pdfModeHtml = null;
			_username = username;
			_password = password;

			return RenderBrowser();
		}
		
		#region needs url

		/// <summary>
		/// Converts to image.
		/// </summary>
		/// <param name="stream">Stream.</param>
		/// <param name="encoding">The encoding.</param>
		/// <param name="type">ImageType.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="aspectRatio">The aspect ratio.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image ConvertToImage(Stream stream, System.Text.Encoding encoding, ImageType type, int width, int height, AspectRatio aspectRatio)
		{
			m_aspectRatio = aspectRatio;
			return ConvertToImage(stream, encoding, type, width, height);
		}

		/// <summary>
		/// Converts to image.
		/// </summary>
		/// <param name="stream">Stream.</param>
		/// <param name="encoding">The encoding.</param>
		/// <param name="type">ImageType.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image ConvertToImage(
					Stream stream,
					System.Text.Encoding encoding,
					ImageType type,
					int width,
					int height)
		{
			SetHeight(height);
			return ConvertToImage(stream, encoding, type, width);
		}

		/// <summary>
		/// Converts to image.
		/// </summary>
		/// <param name="stream">Stream.</param>
		/// <param name="encoding">The encoding.</param>
		/// <param name="type">ImageType.</param>
		/// <param name="width">The width.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image ConvertToImage(
						Stream stream,
						System.Text.Encoding encoding,
						ImageType type,
						int width)
		{
			SetWidth(width);
			return ConvertToImage(stream, encoding, type);
		}

		/// <summary>
		/// Converts to image.
		/// </summary>
		/// <param name="stream">Stream.</param>
		/// <param name="encoding">The encoding.</param>
		/// <param name="type">ImageType.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image ConvertToImage(
						Stream stream,
						System.Text.Encoding encoding,
						ImageType type)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			if (encoding == null)
			{
				throw new ArgumentNullException("encoding");
			}

			// The caller's stream position is restored in finally whatever happens. A seekable
			// stream is read from its start, and a non-seekable one from its current position to
			// the end.
			long temp = stream.Position;
			Image retVal = null;

			try
			{
				// try to convert the stream into a string

				if (stream.CanSeek)
				{
					stream.Position = 0;
				}

				long length = stream.Length - stream.Position; // calculate the remainder length

				byte[] arr = new byte[length];

				stream.Read(arr, 0, arr.Length);

				string html = encoding.GetString(arr);

				retVal = FromHtmlString(html, type);
			}
			finally
			{
				if (stream.CanSeek)
				{
					stream.Position = temp;
				}
			}

			return retVal;

		}

		/// <summary>
		/// Converts to image.
		/// </summary>
		/// <param name="html">HTML string.</param>
		/// <param name="baseUrl">Base url.</param>
		/// <param name="type">ImageType.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="aspectRatio">The aspect ratio.</param>
		/// <param name="username">The username.</param>
		/// <param name="password">The password.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image FromString(string html, string baseUrl, ImageType type, int width, int height, AspectRatio aspectRatio, string username, string password)
		{
			m_aspectRatio = aspectRatio;
			_username = username;
			_password = password;
			return FromString(html, baseUrl, type, width, height);
		}
		
		/// <summary>
		/// Converts to image.
		/// </summary>
		/// <param name="html">HTML string.</param>
		/// <param name="baseUrl">Base url.</param>
		/// <param name="type">ImageType.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="aspectRatio">The aspect ratio.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image FromString(string html, string baseUrl, ImageType type, int width, int height, AspectRatio aspectRatio)
		{
			m_aspectRatio = aspectRatio;
			return FromString(html, baseUrl, type, width, height);
		}
		
		/// <summary>
		/// Converts to image.
		/// </summary>
		/// <param name="html">HTML string.</param>
		/// <param name="baseUrl">Base url.</param>
		/// <param name="type">ImageType.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image FromString(string html, string baseUrl, ImageType type, int width, int height)
		{
			SetHeight(height);
			return FromString(html, baseUrl, type, width);
		}
		
		/// <summary>
		/// Converts to image.
		/// </summary>
		/// <param name="html">HTML string.</param>
		/// <param name="baseUrl">Base url.</param>
		/// <param name="type">ImageType.</param>
		/// <param name="width">The width.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image FromString(string html, string baseUrl, ImageType type, int width)
		{
			SetWidth(width);
			return FromString(html, baseUrl, type);
		}
		
		/// <summary>
		/// Converts to image.
		/// </summary>
		/// <param name="html">HTML string.</param>
		/// <param name="baseUrl">Base url.</param>
		/// <param name="type">ImageType.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image FromString(string html, string baseUrl, ImageType type)
		{
			if (m_axWebBrowser1 == null)
			{
				return null;
			}

			if (html.Length == 0) return null;

			// A base URL that does not match the pattern is replaced by about:blank.
			if (!System.Text.RegularExpressions.Regex.IsMatch(baseUrl, UrlPattern))
			{
				baseUrl = BlankUrl;
			}

			Match match = Regex.Match(html, HeadTagPattern, RegexOptions.IgnoreCase);

            // Update the HTML to fix the baseUrl attribute.
            if (match != null)
            {
                Group headTagGroup = match.Groups["HEAD_TAG_GROUP"];
                // A BASE tag is inserted right after the opening HEAD tag, so relative links and
                // images in the string resolve against baseUrl.
                html = html.Insert(headTagGroup.Index + headTagGroup.Length, string.Format("<BASE HREF=\"{0}\">", baseUrl));
            }

            // Reset the conversion state.
			m_url = BlankUrl;
			imgType = type;
			m_documentCompleted = false;
			m_hasWebError = false;
			m_pdfModeHtml = html;

            // Ensure the browser is created.
			if (!this.Created) this.CreateControl();
			while (!m_axWebBrowser1.Created)
			{
				m_axWebBrowser1.CreateControl();
				Application.DoEvents();
			}

	        // Keep the browser silent.
			if (!m_axWebBrowser1.Silent)
			{
				m_axWebBrowser1.Silent = true;
			}

			object ax = m_axWebBrowser1.GetOcx();
			ICustomDoc axa = ax as ICustomDoc;
			axa.SetUIHandler(this);
			object arg1 = NavigateFlags.NoHistory | NavigateFlags.NoReadFromCache | NavigateFlags.NoWriteToCache;
			object arg2 = null;
			object arg3 = null;
			object arg4 = null;

            // Load the blank page.
			m_axWebBrowser1.Navigate(m_url, ref arg1, ref arg2, ref arg3, ref arg4);

			while (!m_hasWebError && !m_documentCompleted)
			{
				Thread.Sleep(SleepInterval);
				Application.DoEvents();
			}

			if (this.IsDisposed || m_hasWebError)
			{
				return null;
			}

			// WebBrowser is not ready if body is null.
			while (GetBodyElement() == null)
			{
				Thread.Sleep(SleepInterval);
				Application.DoEvents();
			}

			// Update the content of the document and the layout.
			if (m_url == BlankUrl && m_pdfModeHtml != null)
			{
				IHTMLDocument2 doc = GetHTMLDoc();
				doc.write(new object[] { m_pdfModeHtml });
			}

			if (m_axWebBrowser1.Busy)
			{
				m_axWebBrowser1.Stop();
			}

			Image retVal = null;
			// GetTempFileName creates a .tmp file. It is renamed to .html so the browser loads it
			// as HTML. If the rename fails, the temp file is deleted.
			string outFile = Path.GetTempFileName();
			// Rename the temp file from *.tmp to *.html
			string outFileHtml = outFile + ".html";
			try
			{
				File.Move(outFile, outFileHtml);
			}
			catch (Exception) 
			{ 
				// The rename failed, so remove the temp file
				File.Delete(outFile);
				throw new Exception("Conversion Failed.");
			}

			try
			{
				// The HTML is written as UTF-8, and the temp file is deleted in finally whether
				// conversion succeeds or not.
				using (StreamWriter sw = new StreamWriter(outFileHtml, false, Encoding.UTF8))
				{
					sw.Write(html);
				}

				retVal = ConvertToImage(outFileHtml, imgType, m_pdfSize.Width, m_pdfSize.Height, m_aspectRatio);
			}
			catch (Exception)
			{
				throw new Exception("Conversion Failed.");
			}
			finally
			{
				File.Delete(outFileHtml);
			}

			return retVal;
		}


		/// <summary>
		/// Converts from string to multiple images.
		/// </summary>
		/// <param name="html">HTML string.</param>
		/// <param name="baseUrl">Base url.</param>
		/// <param name="type">ImageType.</param>
		/// <returns>
		/// Returns Image Collection
		/// </returns>
		public System.Drawing.Image[] GetImagesFromString(string html, string baseUrl, ImageType type)
		{
			if (m_axWebBrowser1 == null)
			{
				return null;
			}

			if (html.Length == 0) return null;

			if (!System.Text.RegularExpressions.Regex.IsMatch(baseUrl, UrlPattern))
			{
				baseUrl = BlankUrl;
			}

			Match match = Regex.Match(html, HeadTagPattern, RegexOptions.IgnoreCase);

            // Update the HTML to fix the baseUrl attribute.
			if (match != null)
			{
				Group headTagGroup = match.Groups["HEAD_TAG_GROUP"];
				html = html.Insert(headTagGroup.Index + headTagGroup.Length, string.Format("<BASE HREF=\"{0}\">", baseUrl));
			}

            // Reset the conversion state.
			m_url = BlankUrl;
			imgType = type;
			m_documentCompleted = false;
			m_hasWebError = false;
			m_pdfModeHtml = html;

            // Ensure the browser is created.
			if (!this.Created) this.CreateControl();
			while (!m_axWebBrowser1.Created)
			{
				m_axWebBrowser1.CreateControl();
				Application.DoEvents();
			}

            // Keep the browser silent.
			if (!m_axWebBrowser1.Silent)
			{
				m_axWebBrowser1.Silent = true;
			}

			object ax = m_axWebBrowser1.GetOcx();
			ICustomDoc axa = ax as ICustomDoc;
			axa.SetUIHandler(this);
			object arg1 = NavigateFlags.NoHistory | NavigateFlags.NoReadFromCache | NavigateFlags.NoWriteToCache;
			object arg2 = null;
			object arg3 = null;
			object arg4 = null;

            // Load the blank page.
			m_axWebBrowser1.Navigate(m_url, ref arg1, ref arg2, ref arg3, ref arg4);

			while (!m_hasWebError && !m_documentCompleted)
			{
				Thread.Sleep(SleepInterval);
				Application.DoEvents();
			}

			if (this.IsDisposed || m_hasWebError)
			{
				return null; 
			}

			// WebBrowser is not ready if body is null.
			while (GetBodyElement() == null)
			{
				Thread.Sleep(SleepInterval);
				Application.DoEvents();
			}

			// Update the content of the document and the layout.
			if (m_url == BlankUrl && m_pdfModeHtml != null)
			{
				IHTMLDocument2 doc = GetHTMLDoc();
				doc.write(new object[] { m_pdfModeHtml });
			}

			if (m_axWebBrowser1.Busy)
			{
				m_axWebBrowser1.Stop();
			}

			string outFile = Path.GetTempFileName();
			// Rename the temp file from *.tmp to *.html
			string outFileHtml = outFile + ".html";
			try
			{
				File.Move(outFile, outFileHtml);
			}
			catch (Exception)
			{
				// The rename failed, so remove the temp file
				File.Delete(outFile);
				throw new Exception("Conversion Failed.");
			}

			try
			{
				using (StreamWriter sw = new StreamWriter(outFileHtml, false, Encoding.UTF8))
				{
					sw.Write(html);
				}
                // The temp HTML file is converted as a URL, which also applies the stored PDF size
                // and aspect ratio.
                return Convert(outFileHtml, imgType, m_pdfSize.Width, m_pdfSize.Height, m_aspectRatio).Images;
            }
			catch (Exception)
			{
				throw new Exception("Conversion Failed.");
			}
			finally
			{
				File.Delete(outFileHtml);
			}
		}
		
		
		/// <summary>
		/// Converts from sting to image.
		/// </summary>
		/// <param name="html">HTML string.</param>
		/// <param name="type">ImageType.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image FromString(
						string html,
						ImageType type,
						int width,
						int height)
		{
			SetHeight(height);
			return FromString(html, type, width);
		}

		/// <summary>
		/// Converts from sting to image.
		/// </summary>
		/// <param name="html">HTML string.</param>
		/// <param name="type">ImageType.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="aspectRatio">The aspect ratio.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image FromString(string html, ImageType type, int width, int height, AspectRatio aspectRatio)
		{
			m_aspectRatio = aspectRatio;
			return FromString(html, type, width, height);
		}
		
		/// <summary>
		/// Converts from sting to image.
		/// </summary>
		/// <param name="html">HTML string.</param>
		/// <param name="type">ImageType.</param>
		/// <param name="width">The width.</param>
		/// <returns>Returns the rendered web page as an image</returns>
		public Image FromString(string html, ImageType type,int width)
		{
			SetWidth(width);
			return FromHtmlString(html, type);
		}

		/// <summary>
		/// Converts from sting to image.
		/// </summary>
		/// <param name="html">HTML string.</param>
		/// <param name="type">ImageType.</param>
		/// <returns>Returns the first rendered image, or null.</returns>
		private Image FromHtmlString(string html, ImageType type)
		{
			if (html == null)
			{
				throw new ArgumentNullException("html");
			}

			m_url = BlankUrl;
			imgType = type;
			m_documentCompleted = false;
			m_hasWebError = false;
			m_pdfModeHtml = html;
			
			// Renders through the multi-section path and returns only the first section. Pages
			// taller than one section are therefore cut off here.
			Image[] temp = GetImagesFromString(html, "",type);

			if (temp != null && temp.Length > 0)
				return temp[0];
			else
				return null;
		}
		#endregion

		/// <summary>
		/// Waits for the browser and renders the page in the requested format.
		/// </summary>
		/// <returns>Image.</returns>
		private Image RenderImage()
		{
            Image retVal = null;
            while (m_axWebBrowser1.ReadyState != tagREADYSTATE.READYSTATE_COMPLETE)
            {
				Thread.Sleep(SleepInterval);
				Application.DoEvents();
			}

            if (imgType == ImageType.Metafile)
            {
            	retVal = RenderMetafile();
            }
            else
            {
            	retVal = RenderBitmap();
            }
            return retVal;
		}

		#endregion

		#region Methods for HtmlToPdfConverter

		/// <summary>
		/// Convert.
		/// </summary>
		/// <param name="url">Url.</param>
		/// <param name="type">Image Type.</param>
		/// <param name="width">Image Width.</param>
		/// <param name="height">Image Height.</param>
		/// <param name="aspectRatio">Image Aspect Ratio.</param>
		/// <param name="username">The username.</param>
		/// <param name="password">The password.</param>
		/// <returns>Returns HTML to PDF Result</returns>
		public HtmlToPdfResult Convert(string url, ImageType type, int width, int height, AspectRatio aspectRatio,string username,string password)
		{
            // The size is stored before SetHeight and SetWidth. Because those ignore non-positive
            // values, a 0 passed here stays in m_pdfSize.
            m_url = url;
			m_pdfSize = new Size(width, height);
            _username = username;
            _password = password;
			m_aspectRatio = aspectRatio;
			// The browser returns to the size from construction, so a previous conversion's resize
			// does not carry over.
			m_axWebBrowser1.Size = m_desiredSize;
			SetHeight(height);
			SetWidth(width);
			Image[] images = ConvertToImages(url, type);
			return convert2(images);
		}

		/// <summary>
		/// Convert.
		/// </summary>
		/// <param name="url">Url.</param>
		/// <param name="type">Image Type.</param>
		/// <param name="width">Image Width.</param>
		/// <param name="height">Image Height.</param>
		/// <param name="aspectRatio">Image Aspect Ratio.</param>
		/// <returns>Returns HTML to PDF Result</returns>
		public HtmlToPdfResult Convert(string url, ImageType type, int width, int height, AspectRatio aspectRatio)
		{
            m_url = url;
			m_pdfSize = new Size(width, height);
			m_aspectRatio = aspectRatio;
			m_axWebBrowser1.Size = m_desiredSize;
			SetHeight(height);
			SetWidth(width);
			Image[] images = ConvertToImages(url, type);
			return convert2(images);
		}

		/// <summary>
		/// Convert.
		/// </summary>
		/// <param name="html">HTML.</param>
		/// <param name="baseurl">Base URL.</param>
		/// <param name="type">Image Type.</param>
		/// <param name="width">Image Width.</param>
		/// <param name="height">Image Height.</param>
		/// <param name="aspectRatio">Image Aspect Ratio.</param>
		/// <returns>Returns HTML to PDF Result</returns>
		public HtmlToPdfResult Convert(string html, string baseurl, ImageType type, int width, int height, AspectRatio aspectRatio)
		{
			m_pdfSize = new Size(width, height);
			m_aspectRatio = aspectRatio;
			m_axWebBrowser1.Size = m_desiredSize;
			SetHeight(height);
			SetWidth(width);
			Image[] images = GetImagesFromString(html, baseurl, type);
			return convert2(images);
		}

		/// <summary>
		/// Waits for the browser to finish, then packs the section images with page-break heights
		/// and link rectangles taken from the document still loaded. Those positions must come from
		/// the same layout that produced the images, so nothing may navigate between rendering and
		/// this call.
		/// </summary>
		private HtmlToPdfResult convert2(Image[] val)
		{
			#region Wait for rendering section to complete
			// A section render or a re-navigation can leave the browser loading. Page-break and
			// link positions read before READYSTATE_COMPLETE would describe a half-built layout.
			while (m_axWebBrowser1.ReadyState != tagREADYSTATE.READYSTATE_COMPLETE)
			{
				System.Threading.Thread.Sleep(SleepInterval);
				Application.DoEvents();
			}
			#endregion

			ArrayList pbs = GetPageBreaks();
			// Link extraction rewrites anchor text in the live document (see GetLinkCoordinates),
			// so it runs only when hyperlinks are wanted and after the images are already
			// captured.
			ArrayList lb = EnableHyperlinks ? GetLinkCoordinates() : new ArrayList();

			HtmlToPdfResult output = new HtmlToPdfResult(val, pbs, lb);
			return output;
		}

		/// <summary>
		/// Renders the current view of the page in the requested format.
		/// </summary>
		/// <param name="pixelSizeOrig">The pixel size orig.</param>
		/// <returns>Image.</returns>
		private Image RenderBrowser(Size pixelSizeOrig)
		{
			Image retVal;
			MemoryStream ms = new MemoryStream();

			try
			{
				// The screen-compatible DC is only the reference device for the metafile. The
				// drawing itself goes to the image's own DC.
				IntPtr hdc = UnsafeNativeMethods.CreateCompatibleDC(IntPtr.Zero);

				Rectangle rc = new Rectangle(Point.Empty, ApproximateScaleFactor(pixelSizeOrig));
				COMRECT r = new COMRECT(rc.X, rc.Y, rc.Width, rc.Height);

				if (imgType == ImageType.Metafile)
				{
					retVal = new Metafile(ms, hdc, rc, System.Drawing.Imaging.MetafileFrameUnit.Pixel, EmfType.EmfOnly);
				}
				else
				{
					retVal = new Bitmap(rc.Width, rc.Height);
				}

				Graphics g = Graphics.FromImage(retVal);

				IntPtr gtoHdc = g.GetHdc();
				//  DVASPECT_CONTENT
				IViewObject tv = (IViewObject)m_axWebBrowser1.GetOcx();
				// The view is drawn with DVASPECT_CONTENT (1) into the target rectangle at the
				// scaled size. For a bitmap the browser image is scaled onto it, and for a
				// metafile the drawing calls are recorded.
				tv.Draw(1, -1, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, gtoHdc, ref r, ref r, IntPtr.Zero, 0);
				tv = null;


				g.ReleaseHdc(gtoHdc);
				g.Dispose();
				UnsafeNativeMethods.DeleteDC(hdc);
				// The completion flags are cleared so the next navigation waits for its own
				// DocumentComplete.
				ResetState();
			}

			catch (Exception)
			{
				throw;
			}
			finally
			{

				ms.Close();

			}
			return retVal;
		}

		/// <summary>
		/// Renders the METAFILE View of the page.
		/// </summary>
		/// <returns>Renders html to metafile</returns>
		private System.Drawing.Imaging.Metafile RenderMetafile()
		{
			System.Drawing.Imaging.Metafile mf;
			MemoryStream ms = new MemoryStream();
			try
			{
				Navigate();
				Size pixelSizeOrig = GetBodySize();

				IntPtr hdc = UnsafeNativeMethods.CreateCompatibleDC(IntPtr.Zero);

				Rectangle rc = new Rectangle(Point.Empty, ApproximateScaleFactor(pixelSizeOrig));

				mf = new System.Drawing.Imaging.Metafile(ms, hdc, rc, System.Drawing.Imaging.MetafileFrameUnit.Pixel, EmfType.EmfOnly);

				Graphics g = Graphics.FromImage(mf);

				IntPtr gtoHdc = g.GetHdc();
				
				//  DVASPECT_CONTENT
				UnsafeNativeMethods.OleDraw(m_axWebBrowser1.GetOcx(), 1, gtoHdc, ref rc);

				g.ReleaseHdc(gtoHdc);
				g.Dispose();
				UnsafeNativeMethods.DeleteDC(hdc);
			}

			catch (Exception)
			{
				throw;
			}
			finally
			{
				ms.Close();
			}
			return mf;
		}
		
		/// <summary>
		/// Renders the BITMAP View of the browser.
		/// </summary>
		/// <returns>Renders the BITMAP View of the browser.</returns>
		private System.Drawing.Bitmap RenderBitmap()
		{
			System.Drawing.Bitmap retVal;
			try
			{
				Navigate();
				Size pixelSizeOrig = GetBodySize();


				Rectangle rc = new Rectangle(Point.Empty, ApproximateScaleFactor(pixelSizeOrig));

				Bitmap returnStore = new Bitmap(rc.Width, rc.Height);

				Graphics g = Graphics.FromImage(returnStore);

				IntPtr gtoHdc = g.GetHdc();

				// The draw goes into a GDI bitmap selected into the DC. FromHbitmap then copies it
				// into a new managed bitmap, so the GDI handle can be deleted straight afterwards.
				IntPtr pic = returnStore.GetHbitmap();
				UnsafeNativeMethods.SelectObject(gtoHdc, pic);

				//  DVASPECT_CONTENT
				UnsafeNativeMethods.OleDraw(m_axWebBrowser1.GetOcx(), 1, gtoHdc, ref rc);

				retVal = Bitmap.FromHbitmap(pic);
				UnsafeNativeMethods.DeleteObject(pic);
				
				g.ReleaseHdc(gtoHdc);
				g.Dispose();
				returnStore.Dispose();

			}
			catch (Exception)
			{
				throw;
			}
			return retVal;
		}

		/// <summary>Supplies the stored credentials to the browser.</summary>
		/// <param name="phwnd">The parent window handle.</param>
		/// <param name="pszUsername">Receives the username.</param>
		/// <param name="pszPassword">Receives the password.</param>
		/// <returns>Returns 0.</returns>
		public int Authenticate(ref IntPtr phwnd, ref IntPtr pszUsername, ref IntPtr pszPassword)
		{
			IntPtr user;
			IntPtr pass;

			// The strings are allocated with CoTaskMem, because under the IAuthenticate contract
			// the browser frees them. The same credentials are supplied for every challenge.
			user = Marshal.StringToCoTaskMemAuto(_username);
			pass = Marshal.StringToCoTaskMemAuto(_password);

			pszUsername = user;
			pszPassword = pass;
			return 0x0;
		}
		#endregion


		#region used by HtmlToPdfConverter
		/// <summary>
		/// Querys the service.
		/// </summary>
		/// <param name="guidService">The service.</param>
		/// <param name="riid">The riid.</param>
		/// <param name="ppvObject">The pp value object.</param>
		/// <returns></returns>
		public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
		{
			// Only a request for the IAuthenticate service with the IAuthenticate interface is
			// answered, with this object. Every other service is sent back to the browser's
			// default handling.
			int i = guidService.CompareTo(IID_IAuthenticate);

			if (i == 0)
			{
				i = riid.CompareTo(IID_IAuthenticate);

				if (i == 0)
				{
					ppvObject = System.Runtime.InteropServices.Marshal.GetComInterfaceForObject(this, typeof(IAuthenticate));
					return 0;
				}
			}

			ppvObject = new IntPtr();
			return INET_E_DEFAULT_ACTION;
		}
		
		/// <summary>
		/// Renders the browser.
		/// </summary>
		/// <returns>Image.</returns>
		private Image RenderBrowser()
		{
			// State is reset after every single-image render, so a reused control waits afresh on
			// its next navigation.
			Image retVal = RenderImage();
			ResetState();
			return retVal;
		}

		#endregion

		#region functions to navigate and wait for page to load

		/// <summary>
		/// Navigates to the current URL and waits for the page to load.
		/// </summary>
		private void Navigate()
		{
			// The ActiveX browser needs a window handle before it can navigate. Messages are
			// pumped until creation finishes.
			if (!this.Created) this.CreateControl();
			while (!m_axWebBrowser1.Created)
			{
				m_axWebBrowser1.CreateControl();
				Application.DoEvents();
			}

			// Silent mode suppresses the browser's own dialogs, which would otherwise block an
			// unattended conversion.
			if (!m_axWebBrowser1.Silent)
			{
				m_axWebBrowser1.Silent = true;
			}

			// An earlier load still in progress is stopped, so its completion cannot be taken as
			// completion of this navigation.
			if (m_axWebBrowser1.Busy)
			{
				m_axWebBrowser1.Stop();
			}

			if (_username != null || _username != string.Empty)
			{
				object obj1 = null;
				//navigate to blank page
				m_axWebBrowser1.Navigate(BlankUrl, ref obj1, ref obj1, ref obj1, ref obj1);

				// The UI handler is set again after the blank page loads, because the document
				// hosting object can change on navigation.
				object x = m_axWebBrowser1.GetOcx();
				ICustomDoc tmpOle = x as ICustomDoc;
				tmpOle.SetUIHandler(this);
			}

			// History and both cache directions are bypassed so each conversion fetches fresh
			// content.
			object flags = (NavigateFlags.NoHistory | NavigateFlags.NoReadFromCache | NavigateFlags.NoWriteToCache);
			object target = null;
			object headers = null;
			object postData = null;
			m_axWebBrowser1.Navigate(m_url, ref flags, ref target, ref headers, ref postData);

			// Browser events are raised on this thread, so the wait loop must pump messages.
			// Without DoEvents, m_documentCompleted and m_hasWebError would never change. The
			// calling thread must be a UI (STA) thread.
			while (!m_hasWebError && !m_documentCompleted)
			{
				System.Threading.Thread.Sleep(SleepInterval);
				Application.DoEvents();
			}

			if (this.IsDisposed || m_hasWebError) return;

			// WebBrowser might not be ready yet if body is null.
			while (GetBodyElement() == null)
			{
				System.Threading.Thread.Sleep(SleepInterval);
				Application.DoEvents();
			}

			//if html was submitted write it to the doc
			if (m_url == BlankUrl && m_pdfModeHtml != null)
			{
				IHTMLDocument2 doc = GetHTMLDoc();
				doc.write(new object[] { m_pdfModeHtml });
			}

			// wait for embedded controls to finish loading
			if (_enableActiveXContents)
			{
				HTMLDocumentClass document = m_axWebBrowser1.Document as HTMLDocumentClass;
				if (document != null)
				{
					IHTMLElementCollection all = document.body.all as IHTMLElementCollection;
					IHTMLElementCollection objects = all.tags("object") as IHTMLElementCollection;
					foreach (IHTMLObjectElement element in objects)
					{
						Natives.IXcpControl2 control = element.@object as Natives.IXcpControl2;
						if (control != null)
						{
							while (!control.IsLoaded)
							{
								System.Threading.Thread.Sleep(SleepInterval);
								Application.DoEvents();
							}
						}
					}
				}
			}

			// The extra delay blocks without pumping messages, so the page only gets time for work
			// that does not need this thread.
			if (_additionalDelay > 0)
			{
				System.Threading.Thread.Sleep(_additionalDelay);
			}
		}

		/// <summary>
		/// Gets the body element.
		/// </summary>
		/// <returns>IHTMLElement2.</returns>
		private IHTMLElement2 GetBodyElement()
		{
			IHTMLDocument2 doc = GetHTMLDoc();
			return doc == null ? null : (IHTMLElement2)doc.body;
		}

		/// <summary>
		/// Gets the HTML doc.
		/// </summary>
		/// <returns>IHTMLDocument2.</returns>
		private IHTMLDocument2 GetHTMLDoc()
		{
			IOleObject v = (IOleObject)this.m_axWebBrowser1.GetOcx();

			IHTMLDocument2 doc = m_axWebBrowser1.Document as IHTMLDocument2;
			return doc;
		}
		
		/// <summary>
		/// Gets the size of the body and fits the browser to it.
		/// </summary>
		/// <returns>Size.</returns>
		private Size GetBodySize()
		{
			// Resizes both this control and the browser to the full scroll size of the body, so a
			// single draw captures the whole page. The height never drops below the current
			// browser height.
			IHTMLElement2 handyElement = this.GetBodyElement();
			Size sz = new Size(m_axWebBrowser1.Width, m_axWebBrowser1.Height);
			
			if (handyElement != null)
			{
				int width = handyElement.scrollWidth;
				int height = Math.Max(handyElement.scrollHeight, m_axWebBrowser1.Height);

				this.Width = width;
				this.Height = height;
				m_axWebBrowser1.Width = width;
				m_axWebBrowser1.Height = height;
				sz = new Size(width, height);
				// When hyperlinks are on and the page fits in one section (under 0x7FFF), the
				// browser is sized to the requested PDF size in pixels instead. This keeps link
				// positions aligned with the page.
				if (EnableHyperlinks && sz.Height < 0x7FFF)
				{
					PdfUnitConvertor converter = new PdfUnitConvertor();
					Size s;
					s = converter.ConvertToPixels((SizeF)m_pdfSize, PdfGraphicsUnit.Point).ToSize();
					// A PDF width wider than the control is clamped, and m_pdfSize is rewritten in
					// points. Later scaling then uses the clamped width.
					if (s.Width > this.Width) //cut it at control width.
					{
						s.Width = this.Width;
						m_pdfSize = converter.ConvertFromPixels((SizeF)s, PdfGraphicsUnit.Point).ToSize();
					}
					// A zero or negative requested dimension falls back to the measured body
					// dimension.
					m_axWebBrowser1.Width = s.Width <= 0 ? width : s.Width;
					m_axWebBrowser1.Height = s.Height <= 0 ? height : s.Height;
					sz = new Size(m_axWebBrowser1.Width, m_axWebBrowser1.Height);
				}
			}
			return sz;
		}


		/// <summary>
		/// Gets the size of the page content.
		/// </summary>
		/// <returns>Size of the page content.</returns>
		private Size GetPageContentSize()
		{
			IHTMLElement2 handyElement = this.GetBodyElement();
			Size sz = new Size(m_axWebBrowser1.Width, m_axWebBrowser1.Height);
			if (handyElement != null)
			{
				sz = GetDesiredControlSize();
				// Only resizes when a body exists. Otherwise the current browser size is returned
				// unchanged.
				m_axWebBrowser1.ClientSize = sz;
			}
			return sz;
		}

		/// <summary>
		/// Gets the desired size of the control.
		/// </summary>
		/// <returns>Desired size.</returns>
		private Size GetDesiredControlSize()
		{
			IHTMLElement2 handyElement = this.GetBodyElement();
			int width = handyElement.scrollWidth;
			int height = Math.Max(handyElement.scrollHeight, m_axWebBrowser1.Height);

			// Adds the scrollbar size and 2 pixels for the border, so the client area is large
			// enough to show the whole scroll area. For example, a width of 800 with a 17-pixel
			// scrollbar gives 819.
			int w = SystemInformation.VerticalScrollBarWidth + width + 2;
			int h = SystemInformation.HorizontalScrollBarHeight + height + 2;
			if (m_axWebBrowser1.Height != h)
			{
				m_axWebBrowser1.Height = h;
			}
			if (m_axWebBrowser1.Width != w)
			{
				m_axWebBrowser1.Width = w;
			}
			// Returns the content size, not the enlarged control size, because section positions
			// are computed from the content.
			return new Size(width, height);
		}

		/// <summary>
		/// Disables the scroller.
		/// </summary>
		private void DisableScroller()
		{
			// Removes the body border and scrollbar so that neither appears in the captured image.
			// Called on every completed top-level document.
			IHTMLElement2 handyElement = this.GetBodyElement();
			if (handyElement != null)
			{
				IHTMLElement e = (IHTMLElement)handyElement;
				IHTMLBodyElement b = (IHTMLBodyElement)e;
				e.style.borderStyle = "none";
				b.scroll = "no";
			}
		}

		/// <summary>
		/// Sets the width.
		/// </summary>
		/// <param name="width">The width.</param>
		private void SetWidth(int width)
		{
			//desired width
			if (width > 0)
			{
				Size size = m_axWebBrowser1.ClientSize;
				size.Width = width;
				m_axWebBrowser1.ClientSize = size;

				m_pdfSize.Width = width;
			}
		}
		
		/// <summary>
		/// Sets the height.
		/// </summary>
		/// <param name="height">The height.</param>
		private void SetHeight(int height)
		{
			//desired height
			if (height > 0)
			{
				Size size = m_axWebBrowser1.ClientSize;
				size.Height = height;
				m_axWebBrowser1.ClientSize = size;

				m_pdfSize.Height = height;
			}
		}

		/// <summary>
		/// Resets the navigation state.
		/// </summary>
		private void ResetState()
		{
			m_documentCompleted = false;
			m_hasWebError = false;
		}
		#endregion

		#region scaling, links and page breaks

		/// <summary>
		/// Calculates the scale factors for the requested size and returns the scaled size.
		/// </summary>
		/// <param name="pixelSize">The size in pixels.</param>
		/// <returns>The scaled size.</returns>
		private Size ApproximateScaleFactor(Size pixelSize)
		{
			// Scale factors are PDF size divided by pixel size. For example, a PDF width of 600
			// over a page width of 1200 gives 0.5. With KeepWidth, a 1200x3000 page then becomes
			// 600x1500.
			SizeF size = pixelSize;
			// These fields are shared state. ScaleLinkBounds and AddPageBreak read whatever the
			// most recent render stored here.
			m_pixelsPerPointWidth = (float)m_pdfSize.Width / (float)pixelSize.Width;
			m_pixelsPerPointHeight = (float)m_pdfSize.Height / (float)pixelSize.Height;
			// A negative factor (from a negative PDF size) falls back to 1, leaving the size
			// unscaled.
			if (m_pixelsPerPointWidth < 0f)
			{
				m_pixelsPerPointWidth = 1f;
			}
			if (m_pixelsPerPointHeight < 0f)
			{
				m_pixelsPerPointHeight = 1f;
			}

			// Any aspect-ratio value other than KeepWidth or KeepHeight returns the pixel size
			// unchanged. The factors are still stored, because link and page-break scaling reuse
			// them.
			switch (m_aspectRatio)
			{
				case AspectRatio.KeepWidth:
					size.Width *= m_pixelsPerPointWidth;
					size.Height *= m_pixelsPerPointWidth;
					break;
				case AspectRatio.KeepHeight:
					size.Width *= m_pixelsPerPointHeight;
					size.Height *= m_pixelsPerPointHeight;
					break;
			}
			// Ceiling rounds fractional pixels up so the target rectangle never cuts off the last
			// row or column.
			return Size.Ceiling(size);
		}

		/// <summary>
		/// Gets the bounds of an element relative to the document.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="inPoints">if set to <c>true</c> the bounds are converted to points.</param>
		/// <returns>The element bounds.</returns>
		private RectangleF GetElementBounds(IHTMLElement element, bool inPoints)
		{
			// Bounds come from offset values in pixels. For a wrapped link, left is fixed at 10
			// and top is moved one line down, to describe the continuation line.
			float left;
			float width;
			float height;
			float top;
			if (!m_isWrappedLink)
			{
				left = element.offsetLeft;
				width = element.offsetWidth;
				height = element.offsetHeight;
				top = element.offsetTop;
			}
			else
			{
				left = 10f;
				width = element.offsetWidth;
				top = element.offsetTop + element.offsetHeight;
				height = element.offsetHeight;
			}

			PdfUnitConvertor converter = new PdfUnitConvertor();
			// Offsets are relative to the offset parent, so the parent chain is summed to get
			// coordinates relative to the document.
			for (IHTMLElement parent = element.offsetParent; parent != null; parent = parent.offsetParent)
			{
				left += parent.offsetLeft;
				top += parent.offsetTop;
			}

			// The conversion to points happens after the offsets are summed, so parent offsets are
			// converted too.
			if (inPoints)
			{
				return converter.ConvertFromPixels(new RectangleF(left, top, width, height), PdfGraphicsUnit.Point);
			}
			return new RectangleF(left, top, width, height);
		}

		/// <summary>
		/// Applies the aspect ratio scaling to link bounds.
		/// </summary>
		/// <param name="bounds">The link bounds.</param>
		/// <param name="width">The link width to scale.</param>
		/// <returns>The scaled bounds.</returns>
		private RectangleF ScaleLinkBounds(RectangleF bounds, float width)
		{
			// Link rectangles use the same factor as the image for the chosen aspect ratio. The
			// width is passed separately, because a wrapped link's width is summed word by word.
			if (m_aspectRatio == AspectRatio.KeepWidth)
			{
				return new RectangleF(bounds.X * m_pixelsPerPointWidth, bounds.Y * m_pixelsPerPointWidth,
					width * m_pixelsPerPointWidth, bounds.Height * m_pixelsPerPointWidth);
			}
			if (m_aspectRatio == AspectRatio.KeepHeight)
			{
				return new RectangleF(bounds.X * m_pixelsPerPointHeight, bounds.Y * m_pixelsPerPointHeight,
					width * m_pixelsPerPointHeight, bounds.Height * m_pixelsPerPointHeight);
			}
			return bounds;
		}

		/// <summary>
		/// Gets the coordinates of the hyperlinks in the document.
		/// </summary>
		/// <returns>List of link coordinates.</returns>
		private ArrayList GetLinkCoordinates()
		{
			ArrayList links = new ArrayList();
			IHTMLDocument2 doc = m_axWebBrowser1.Document as IHTMLDocument2;
			if (doc != null)
			{
				// doc.links can include area elements as well as anchors. Only anchor elements are
				// measured, and the rest are skipped.
				IHTMLElementCollection anchors = doc.links;
				for (int i = 0; i < anchors.length; i++)
				{
					// A failure on one link is swallowed so the remaining links are still
					// collected.
					try
					{
						// Reset for each link, because GetElementBounds reads this flag to choose
						// between normal and wrapped-line geometry.
						m_isWrappedLink = false;
						object item = anchors.item(i, i);
						IHTMLAnchorElement anchor = item as IHTMLAnchorElement;
						if (anchor == null)
						{
							continue;
						}

						IHTMLElement element = item as IHTMLElement;
						string href = anchor.href;
						RectangleF bounds = GetElementBounds(element, false);

						// A link that extends past the PDF page width is treated as wrapped and
						// split into a first-line rectangle and a continuation rectangle.
						if (m_pdfSize.Width < bounds.X + bounds.Width)
						{
							// The link runs past the page width: find where it wraps, word by word.
							string[] words = element.innerText.Split(' ');
							RectangleF previous = RectangleF.Empty;
							// This rewrites the anchor text in the live document one word at a
							// time to find the word where the text crosses the page width. It
							// therefore must run after the images have been captured.
							element.innerText = "";
							for (int w = 0; w < words.Length; w++)
							{
								previous = bounds;
								string textBefore = element.innerText;
								element.innerText = element.innerText + words[w] + " ";
								bounds = GetElementBounds(element, false);
								float right = bounds.X + bounds.Width;
								// The first word that pushes the right edge past the page width
								// ends the first line. The rectangle measured before that word is
								// recorded as the first part of the link.
								if ((int)right > m_pdfSize.Width && !m_isWrappedLink)
								{
									links.Add(new LinkCoordinate(previous, href));
									// The first-line text is removed, so only the words that
									// wrapped remain for measuring the continuation.
									element.innerText = element.innerText.Replace(textBefore, "");
									m_isWrappedLink = true;
								}
							}

							// Measure the wrapped remainder of the link.
							string[] parts = element.innerText.TrimEnd(' ').Split(' ');
							float totalWidth = 0f;
							for (int p = 0; p < parts.Length; p++)
							{
								element.innerText = parts[p] + " ";
								bounds = GetElementBounds(element, false);
								// The continuation width is the sum of the individual word widths.
								// Only the last word's bounds supply the position.
								totalWidth += element.offsetWidth;
								if (p == parts.Length - 1)
								{
									links.Add(new LinkCoordinate(ScaleLinkBounds(bounds, totalWidth), href));
								}
							}
						}
						else
						{
							links.Add(new LinkCoordinate(ScaleLinkBounds(bounds, bounds.Width), href));
						}
					}
					catch (Exception)
					{
					}
				}
			}
			return links;
		}

		/// <summary>
		/// Determines whether a page-break style value forces a break.
		/// </summary>
		/// <param name="value">The style value.</param>
		/// <returns><c>true</c> if the value is "always".</returns>
		private static bool IsAlwaysBreak(string value)
		{
			// Only the CSS value "always" counts as a break. The test ignores case and surrounding
			// spaces, and null never counts.
			return value != null && value.Trim().ToLower() == "always";
		}

		/// <summary>
		/// Adds a page break at the given position and returns the scaled page height.
		/// </summary>
		/// <param name="pageBreaks">The page break list.</param>
		/// <param name="position">The break position in points.</param>
		/// <param name="lastPosition">The position of the previous break.</param>
		/// <returns>The scaled page height that was added.</returns>
		private float AddPageBreak(ArrayList pageBreaks, float position, ref float lastPosition)
		{
			// The height of each page is the distance from the previous break. For example, breaks
			// at 700 and 1500 points give pages of 700 and 800 before scaling.
			float pageHeight = position - lastPosition;
			// lastPosition is advanced by the unscaled height, so later breaks keep measuring in
			// document points.
			lastPosition += pageHeight;
			// The page height is scaled the same way as the rendered image, so it matches the
			// image the PDF pages are cut from.
			if (m_aspectRatio == AspectRatio.KeepWidth)
			{
				pageHeight *= m_pixelsPerPointWidth;
			}
			else if (m_aspectRatio == AspectRatio.KeepHeight)
			{
				pageHeight *= m_pixelsPerPointHeight;
			}
			pageBreaks.Add(pageHeight);
			return pageHeight;
		}

		/// <summary>
		/// Gets the page heights defined by the document's page breaks.
		/// </summary>
		/// <returns>List of page heights in points.</returns>
		private ArrayList GetPageBreaks()
		{
			// The returned list holds page heights, not absolute positions. Without auto-detection
			// it holds a single entry covering the whole browser height.
			ArrayList pageBreaks = new ArrayList();
			float totalHeight = 0f;
			float lastPosition = 0f;
			PdfUnitConvertor converter = new PdfUnitConvertor();

			if (!AutoDetectPageBreak)
			{
				pageBreaks.Add(converter.ConvertFromPixels((float)m_axWebBrowser1.Height, PdfGraphicsUnit.Point));
				return pageBreaks;
			}

			IHTMLDocument2 doc = m_axWebBrowser1.Document as IHTMLDocument2;
			if (doc != null)
			{
				// Every element is checked for a forced break before and after it. Elements whose
				// style cannot be read are skipped by the empty catch, so one bad element does not
				// lose the other breaks.
				for (int i = 0; i < doc.all.length; i++)
				{
					try
					{
						IHTMLElement element = (IHTMLElement)doc.all.item(i, i);
						IHTMLElement2 element2 = element as IHTMLElement2;
						if (element2 != null)
						{
							if (IsAlwaysBreak(element2.currentStyle.pageBreakBefore))
							{
								RectangleF bounds = GetElementBounds(element, false);
								totalHeight += AddPageBreak(pageBreaks, converter.ConvertFromPixels(bounds.Top, PdfGraphicsUnit.Point), ref lastPosition);
							}

							if (IsAlwaysBreak(element2.currentStyle.pageBreakAfter))
							{
								RectangleF bounds = GetElementBounds(element, false);
								totalHeight += AddPageBreak(pageBreaks, converter.ConvertFromPixels(bounds.Bottom, PdfGraphicsUnit.Point), ref lastPosition);
							}
						}
					}
					catch
					{
					}
				}

				// If no element forces a break, the whole browser height becomes one page, the
				// same result as with auto-detection off.
				if (pageBreaks.Count == 0)
				{
					pageBreaks.Add(converter.ConvertFromPixels((float)m_axWebBrowser1.Height, PdfGraphicsUnit.Point));
					return pageBreaks;
				}

				// The final entry covers what follows the last break. It is 0 when content remains
				// and the negative overshoot otherwise. Consumers must treat that last entry
				// specially.
				float remaining = converter.ConvertFromPixels((float)m_axWebBrowser1.Height, PdfGraphicsUnit.Point) - totalHeight;
				if (remaining > 0f)
				{
					pageBreaks.Add(0f);
				}
				else
				{
					pageBreaks.Add(remaining);
				}
			}
			return pageBreaks;
		}
		#endregion

		#region browser events

		/// <summary>
		/// Only a completion for the top frame counts. Frames raise their own DocumentComplete with
		/// a different pDisp.
		/// </summary>
		private void OnDocumentComplete(object sender, DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			string url = e.uRL.ToString();
			// An empty URL never counts. A completion of about:blank counts only when about:blank
			// is the URL actually requested, so the intermediate blank page loaded before a real
			// URL is ignored.
			bool isExpectedUrl = (url != BlankUrl || url == m_url) && url.Length > 0;
			bool isTopFrame = e.pDisp == m_axWebBrowser1.GetOcx();
			if (isExpectedUrl && isTopFrame)
			{
				m_documentCompleted = true;
				DisableScroller();
			}
		}

		/// <summary>
		/// Pop-up windows are cancelled so script cannot open visible browser windows from the
		/// hidden control.
		/// </summary>
		private void OnNewWindow2(object sender, DWebBrowserEvents2_NewWindow2Event e)
		{
			e.cancel = true;
		}

		/// <summary>
		/// Errors in sub-frames are ignored. Only a top-frame failure ends the wait loops and
		/// suppresses the browser's error page.
		/// </summary>
		private void OnNavigateError(object sender, DWebBrowserEvents2_NavigateErrorEvent e)
		{
			if (e.pDisp == m_axWebBrowser1.GetOcx())
			{
				e.cancel = true;
				m_hasWebError = true;
				if (m_navigateError != null)
				{
					NavigateCompleteEventArgs args = new NavigateCompleteEventArgs((string)e.uRL);
					args.ErrorCode = e.statusCode;
					m_navigateError(this, args);
				}
			}
		}

		/// <summary>
		/// Registers this control as the UI handler of the browser.
		/// </summary>
		private void AttachUIHandler()
		{
			try
			{
				object x = m_axWebBrowser1.GetOcx();
				ICustomDoc tmpOle = x as ICustomDoc;
				tmpOle.SetUIHandler(this);
			}
			catch (Exception)
			{
			}
		}
		#endregion

		#region interfaces

		/// <summary>
		/// Supplies the download control flags to the browser.
		/// </summary>
		/// <returns>The download control flags.</returns>
		[DispId(DispIdAmbientDlControl)]
		public int CustomizeDownload()
		{
			DLCTL flags = DLCTL.DLIMAGES | DLCTL.VIDEOS | DLCTL.NO_BEHAVIORS | DLCTL.SILENT;
			if (!_enableJavaScript)
			{
				flags |= DLCTL.NO_SCRIPTS;
			}
			if (!_enableActiveXContents)
			{
				flags |= DLCTL.NO_RUNACTIVEXCTLS | DLCTL.NO_DLACTIVEXCTLS;
			}
			return (int)flags;
		}

		/// <summary>
		/// Returning a non-zero value lets the browser handle the context menu itself.
		/// </summary>
		int IDocHostUIHandler.ShowContextMenu(uint dwID, ref POINT ppt, object pcmdtReserved, object pdispReserved)
		{
			return 1;
		}

		/// <summary>
		/// Adds the no-border, no-scrollbar and script-inactive flags to whatever the browser
		/// already set. cbSize is refreshed to the managed struct size.
		/// </summary>
		int IDocHostUIHandler.GetHostInfo(ref Natives.DOCHOSTUIINFO info)
		{
			info.dwFlags = info.dwFlags | (uint)HostUiFlags;
			info.dwDoubleClick = 0;
			info.cbSize = (uint)Marshal.SizeOf((object)info);
			return 0;
		}

		int IDocHostUIHandler.ShowUI(uint dwID, IntPtr activeObject, IntPtr commandTarget, IntPtr frame, IntPtr doc)
		{
			return 1;
		}

		int IDocHostUIHandler.HideUI()
		{
			return 0;
		}

		int IDocHostUIHandler.UpdateUI()
		{
			return 0;
		}

		int IDocHostUIHandler.EnableModeless(int fEnable)
		{
			return 0;
		}

		int IDocHostUIHandler.OnDocWindowActivate(int fActivate)
		{
			return 0;
		}

		int IDocHostUIHandler.OnFrameWindowActivate(int fActivate)
		{
			return 0;
		}

		int IDocHostUIHandler.ResizeBorder(ref RECT prcBorder, IntPtr pUIWindow, int fFrameWindow)
		{
			return 0;
		}

		int IDocHostUIHandler.TranslateAccelerator(ref Natives.tagMSG lpMsg, ref Guid pguidCmdGroup, uint nCmdID)
		{
			return 0;
		}

		int IDocHostUIHandler.GetOptionKeyPath(ref string pchKey, uint dw)
		{
			return 0;
		}

		void IDocHostUIHandler.GetDropTarget(IntPtr pDropTarget, out IntPtr ppDropTarget)
		{
			ppDropTarget = IntPtr.Zero;
		}

		int IDocHostUIHandler.GetExternal(ref object ppDispatch)
		{
			ppDispatch = null;
			return 0;
		}

		int IDocHostUIHandler.TranslateUrl(uint dwTranslate, ref ushort pchURLIn, IntPtr ppchURLOut)
		{
			return 0;
		}

		int IDocHostUIHandler.FilterDataObject(IDataObject pDO, ref IDataObject ppDORet)
		{
			return 1;
		}

		int IOleClientSite.SaveObject()
		{
			return 0;
		}

		int IOleClientSite.GetMoniker(uint dwAssign, uint dwWhichMoniker, out object ppmk)
		{
			ppmk = null;
			return 0;
		}

		int IOleClientSite.GetContainer(out object ppContainer)
		{
			ppContainer = this;
			return 0;
		}

		int IOleClientSite.ShowObject()
		{
			return 0;
		}

		int IOleClientSite.OnShowWindow(bool fShow)
		{
			return 0;
		}

		int IOleClientSite.RequestNewObjectLayout()
		{
			return 0;
		}

		int IInternetSecurityManager.SetSecuritySite(IntPtr pSite)
		{
			return INET_E_DEFAULT_ACTION;
		}

		int IInternetSecurityManager.GetSecuritySite(out IntPtr pSite)
		{
			pSite = IntPtr.Zero;
			return INET_E_DEFAULT_ACTION;
		}

		int IInternetSecurityManager.MapUrlToZone(string pwszUrl, out uint pdwZone, uint dwFlags)
		{
			pdwZone = 0;
			return INET_E_DEFAULT_ACTION;
		}

		int IInternetSecurityManager.GetSecurityId(string pwszUrl, IntPtr pbSecurityId, ref uint pcbSecurityId, ref uint dwReserved)
		{
			return INET_E_DEFAULT_ACTION;
		}

		/// <summary>
		/// With no subscriber, the browser applies its own zone policy. Otherwise the URL action,
		/// policy and context are passed to the handler.
		/// </summary>
		int IInternetSecurityManager.ProcessUrlAction(string pwszUrl, uint dwAction, IntPtr pPolicy, uint cbPolicy, IntPtr pContext, uint cbContext, uint dwFlags, uint dwReserved)
		{
			if (ProcessUrlAction == null)
			{
				return INET_E_DEFAULT_ACTION;
			}

			try
			{
				UrlAction action = (UrlAction)dwAction;
				UrlActionFlags flags = (UrlActionFlags)dwFlags;
				// The policy is read only if the buffer holds at least an int, and the context
				// only if it holds a full GUID, so short buffers are never read past their end.
				bool hasPolicy = cbPolicy >= (uint)Marshal.SizeOf(typeof(int));
				int policyValue = hasPolicy ? Marshal.ReadInt32(pPolicy) : 0;
				UrlPolicy policy = (UrlPolicy)(uint)policyValue;
				bool hasContext = cbContext >= (uint)Marshal.SizeOf(typeof(Guid));
				Guid context = hasContext ? (Guid)Marshal.PtrToStructure(pContext, typeof(Guid)) : Guid.Empty;

				m_urlActionEventArgs.Initialize(pwszUrl, action, policy, context, flags, hasContext);
				ProcessUrlAction(this, m_urlActionEventArgs);

				// The handler's policy is written back only when it handled the action and a
				// policy buffer exists. Cancel returns 1, otherwise 0.
				if (m_urlActionEventArgs.Handled && hasPolicy)
				{
					Marshal.WriteInt32(pPolicy, (int)(uint)m_urlActionEventArgs.Policy);
					return m_urlActionEventArgs.Cancel ? 1 : 0;
				}
			}
			finally
			{
				// A single args instance is reused for every call, so it is reset even when the
				// handler throws. State from one URL action must not leak into the next.
				m_urlActionEventArgs.Reset();
			}

			return INET_E_DEFAULT_ACTION;
		}

		int IInternetSecurityManager.QueryCustomPolicy(string pwszUrl, ref Guid guidKey, out IntPtr ppPolicy, out uint pcbPolicy, IntPtr pContext, uint cbContext, uint dwReserved)
		{
			ppPolicy = IntPtr.Zero;
			pcbPolicy = 0;
			return INET_E_DEFAULT_ACTION;
		}

		int IInternetSecurityManager.SetZoneMapping(uint dwZone, string lpszPattern, uint dwFlags)
		{
			return INET_E_DEFAULT_ACTION;
		}

		int IInternetSecurityManager.GetZoneMappings(uint dwZone, out System.Runtime.InteropServices.ComTypes.IEnumString ppenumString, uint dwFlags)
		{
			ppenumString = null;
			return INET_E_DEFAULT_ACTION;
		}

		private static Guid IID_IAuthenticate = new Guid("79eac9d0-baf9-11ce-8c82-00aa004ba90b");
		#endregion
	}

	#endregion
}
