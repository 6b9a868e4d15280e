using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Security;
using System.Threading.Tasks;
using ComponentPro.HtmlToPdf;

namespace ComponentPro.HtmlToPdf
{
  /// <summary>
  /// Converts a URL or an HTML string to a PDF or an image through a native converter. Settings are
  /// copied into a fresh native converter on every call, so changing a property affects only
  /// conversions started afterwards, and setters that call EnsureNotBusy refuse changes while any
  /// conversion on this instance is in progress.
  /// </summary>
  public class HtmlToPdfConverter : AsyncAwareIComponent, AsyncEventOwner
  {
    /// <summary>
    /// Number of conversions currently running on this instance. It is changed only inside
    /// conversionLockObject and read by EnsureNotBusy.
    /// </summary>
    private int conversionCount;

    /// <summary>
    /// Set by the native crash callback during a conversion and checked after it, so a crash
    /// reported by the engine becomes an HtmlToPdfException even when the result code is zero.
    /// </summary>
    private string conversionErrorMessage;

    /// <summary>
    /// Shared by all instances, so native logging is set up at most once per application domain.
    /// </summary>
    private static bool isLoggingEnabled;

    /// <summary>
    /// The default of int.MaxValue for width and height leaves the capture unclipped unless a crop
    /// is set.
    /// </summary>
    private Rectangle imageCrop = new Rectangle(0, 0, int.MaxValue, int.MaxValue);

    private bool transparentImageBackground;

    private string imageFormat;

    /// <summary>
    /// -1 is passed to the native image options unchanged when no quality has been set.
    /// </summary>
    private int imageQuality = -1;

    private bool portraitOrientation = true;

    private string htmlEncoding;

    /// <summary>
    /// Always sent to the native converter, so this default of 60000, which is 60 seconds, applies
    /// even when the property is never set.
    /// </summary>
    private int timeoutMilliseconds = 60000;

    private bool javaScriptEnabled = true;

    private int viewportWidth = 1024;

    private int viewportHeight = 768;

    private float imageWidthFactor = 1f;

    private bool webGLEnabled = true;

    private bool elementBackgroundRendered = true;

    private bool singlePage;

    /// <summary>
    /// The default here is 2000, but the wait mode is only sent when the delay differs from 3000.
    /// With the default of 2000 it is sent, and the native side receives WaitMode, the OR flag and
    /// 2000.
    /// </summary>
    private int delayMilliseconds = 2000;

    private WebPageWaitMode webPageWaitMode = WebPageWaitMode.Delay;

    private PageSize pageSize;

    private PageMargins pageMargin;

    private bool invokeFromCurrentThread;

    private bool localStorageEnabled;

    private bool extensionsEnabled;

    private string mediaType;

    private bool accelerated2dCanvasEnabled;

    private bool useOrOperatorInWaitMode;

    private static string logFile;

    /// <summary>
    /// One lock for all instances. It serializes native converter creation, configuration and
    /// destruction, and logging setup, but not the convert call itself.
    /// </summary>
    private static object conversionLockObject = new object();

    private static EventHandler domainUnloadEventHandler;

    /// <summary>
    /// A converter is created only behind the product's licence check.
    /// </summary>
    public HtmlToPdfConverter()
    {
      ComponentPro.Licensing.HtmlToPdf.LicenseManager.CheckLicensing(ProductInfo.ProductName);
    }


    /// <summary>
    /// Guards setters. A setter called while a conversion runs throws instead of changing a field
    /// that the running call has already copied to the native side.
    /// </summary>
    private void EnsureNotBusy()
    {
      if (this.conversionCount > 0)
        throw new InvalidOperationException("The converter is currently busy.");
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public static string LogFile
    {
      get
      {
        return HtmlToPdfConverter.logFile;
      }
      set
      {
        HtmlToPdfConverter.logFile = value;
      }
    }

    /// <summary>
    /// Configures native logging once, using double-checked locking: a cheap unlocked check first,
    /// then a second check under the lock so two threads cannot both configure it.
    /// </summary>
    [SecuritySafeCritical]
    private static void ConfigureLogging()
    {
      if (HtmlToPdfConverter.isLoggingEnabled)
        return;
      lock (HtmlToPdfConverter.conversionLockObject)
      {
        // Checked again because another thread may have finished the setup while this one waited
        // for the lock.
        if (HtmlToPdfConverter.isLoggingEnabled)
          return;
        NativeMethods.pdfcnvt_Init(HtmlToPdfConverter.LogFile, false, null);
        // The flag is set only after the native call returns, so if configuration throws, the next
        // conversion tries again.
        HtmlToPdfConverter.isLoggingEnabled = true;
        AppDomain currentDomain = AppDomain.CurrentDomain;
        // The handler delegate is created once and reused, so the same instance is attached to the
        // domain's unload event.
        if (HtmlToPdfConverter.domainUnloadEventHandler == null)
          HtmlToPdfConverter.domainUnloadEventHandler = new EventHandler(HtmlToPdfConverter.DomainUnload);
        EventHandler domainUnloadEventHandler = HtmlToPdfConverter.domainUnloadEventHandler;
        currentDomain.DomainUnload += domainUnloadEventHandler;
      }
    }

    private static void DomainUnload(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Called from the native side through a delegate. It only records the message; the conversion
    /// thread turns it into an exception after the native convert call returns.
    /// </summary>
    private void CrashDetectedCallbackHandler(string errorMessage)
    {
      this.conversionErrorMessage = errorMessage;
    }

    /// <summary>
    /// Shared worker for every public conversion. Exactly one of url and htmlString is non-null,
    /// and image chooses image output over PDF output. Configuration and teardown happen under the
    /// shared lock, while the native convert call runs outside it so conversions on different
    /// instances can overlap. On a non-zero result code the output file is deleted before the
    /// exception is thrown.
    /// </summary>
    [SecuritySafeCritical]
    private void ConvertHtmlToPdf(string htmlString, string baseUrl, string url, string outputFile, bool image, AsyncOperation asyncOperation)
    {
      int converter;
      NativeMethods.TJobCompletedCbk progressHandler;
      NativeMethods.TStatusChangedCbk crashHandler = new NativeMethods.TStatusChangedCbk(this.CrashDetectedCallbackHandler);
      HtmlToPdfConverter.ConfigureLogging();
      lock (HtmlToPdfConverter.conversionLockObject)
      {
        // Cleared on each call, so a crash message from an earlier conversion is not reported
        // again.
        this.conversionErrorMessage = (string) null;
        // Progress is raised through AsyncEventMethods with the AsyncOperation, which is null for
        // synchronous calls, so handlers can be marshalled to the caller's context in the
        // asynchronous case.
        progressHandler = progress =>
        {
          if (this.Progress != null)
            AsyncEventMethods.RaiseEvent<ConverterProgressEventArgs>(this.Progress, this, new ConverterProgressEventArgs(progress, asyncOperation));
        };
        // The native side keeps these callbacks only for the converter's lifetime. The lambda and
        // the delegate stay reachable as locals until pdfcnvt_DeleteConverter has run.
        converter = NativeMethods.pdfcnvt_CreateConverter(progressHandler, crashHandler);
        // Counted as busy from this point, so from now until the count is decremented, setters on
        // this instance throw.
        ++this.conversionCount;
        // Zoom is sent only when it differs from 1.0, leaving the native default in place
        // otherwise.
        if ((double) this.imageWidthFactor != 1.0)
          NativeMethods.pdfcnvt_SetZoomFactor(converter, this.imageWidthFactor);
        NativeMethods.pdfcnvt_SetViewportSize(converter, this.viewportWidth, this.viewportHeight);
        if (!string.IsNullOrEmpty(this.htmlEncoding))
          NativeMethods.pdfcnvt_SetDefaultEncoding(converter, this.htmlEncoding);
        if (!this.javaScriptEnabled)
          NativeMethods.pdfcnvt_SetJavascriptEnabled(converter, this.javaScriptEnabled);
        // The comparison is against 3000, not the field default of 2000, so a delay of exactly
        // 3000 skips the call and leaves the wait mode and the OR flag unset as well.
        if (this.delayMilliseconds != 3000)
          NativeMethods.pdfcnvt_SetDelay(converter, (int) this.webPageWaitMode, this.useOrOperatorInWaitMode ? 1 : 0, this.delayMilliseconds);
        // In single-page mode, both size arguments are one pixel expressed in points.
        if (this.singlePage)
        {
          UnitConverter unit1 = new UnitConverter();
          float num = unit1.ConvertUnit(1f, MeasurementUnit.Pixel, MeasurementUnit.Point);
          NativeMethods.pdfcnvt_PrintSinglePage(converter, this.singlePage, num, num);
        }
        if (this.localStorageEnabled)
          NativeMethods.pdfcnvt_SetLocalStorageEnabled(converter, this.localStorageEnabled);
        if (this.extensionsEnabled)
          NativeMethods.pdfcnvt_SetExtensionsEnabled(converter, this.extensionsEnabled);
        if (!string.IsNullOrEmpty(this.mediaType))
          NativeMethods.pdfcnvt_SetMediaType(converter, this.mediaType);
        NativeMethods.pdfcnvt_SetTimeout(converter, this.timeoutMilliseconds);
        // Image output needs ImageFormat. A null format makes ToLower throw here, while still
        // inside the lock and after the count was incremented.
        if (image)
        {
          // A crop width or height of zero or less is sent as 100000, which is treated as no limit
          // on that dimension. The default crop passes int.MaxValue unchanged.
          NativeMethods.pdfcnvt_SetImageSettings(converter, this.imageFormat.ToLower(), this.imageQuality, this.transparentImageBackground, this.imageCrop.Left, this.imageCrop.Top, this.imageCrop.Width <= 0 ? 100000 : this.imageCrop.Width, this.imageCrop.Height <= 0 ? 100000 : this.imageCrop.Height);
        }
        else
        {
          // Orientation is always sent for PDF output. Page size and margins are sent only when
          // set, otherwise the native defaults apply.
          NativeMethods.pdfcnvt_UsePortraitOrientation(converter, this.portraitOrientation);
          if (this.pageSize != null)
            NativeMethods.pdfcnvt_SetPageSize(converter, this.pageSize.Width, this.pageSize.Height, (int) this.pageSize.Unit);
          if (this.pageMargin != null)
            NativeMethods.pdfcnvt_SetPageMargins(converter, this.pageMargin.Left, this.pageMargin.Top, this.pageMargin.Right, this.pageMargin.Bottom, (int) this.pageMargin.Unit);
        }
      }
      // Runs outside the lock, so other instances can create or destroy converters during a long
      // conversion. A non-zero result means failure.
      int resultCode = NativeMethods.pdfcnvt_Convert(converter, url, htmlString, baseUrl, image ? 1 : 0, outputFile);
      lock (HtmlToPdfConverter.conversionLockObject)
      {
        // The converter is destroyed only here, after convert returns. An exception thrown between
        // creation and this point would leave the count raised and the converter alive.
        --this.conversionCount;
        NativeMethods.pdfcnvt_DeleteConverter(converter);
        GC.KeepAlive(progressHandler);
        GC.KeepAlive(crashHandler);
      }
      // A failed conversion must not leave a partial file behind. The delete is best-effort, so an
      // error here never hides the conversion error that is thrown below.
      if (resultCode != 0 && File.Exists(outputFile))
      {
        try
        {
          File.Delete(outputFile);
        }
        catch
        {
        }
      }
      // Known result codes map to messages. Other non-zero codes throw only when a crash message
      // was recorded, so such a code with no message returns without an exception, after the
      // output file has already been deleted.
      switch (resultCode)
      {
        case 2:
          throw new HtmlToPdfException("The operation has timed out.");
        case 3:
          throw new HtmlToPdfException("Can't open the output file: " + outputFile);
        case 4:
          throw new HtmlToPdfException("Can't write to the output file: " + outputFile);
        default:
          if (this.conversionErrorMessage != null)
            throw new HtmlToPdfException(this.conversionErrorMessage);
          break;
      }
    }

    /// <summary>
    /// Gets or sets the cropping rectangle, i.e. the clip region, for the captured
    /// image.
    /// Specify coordinates in pixels, relative to the top-left corner of the
    /// converted web page.
    /// A zero or negative width or height means no limit is enforced on that dimension.
    /// </summary>
    /// <value>
    /// The image clip region.
    /// </value>
    /// <exception cref="InvalidOperationException">
    /// The converter is currently busy.
    /// </exception>
    public Rectangle ImageCrop
    {
      get
      {
        return this.imageCrop;
      }
      set
      {
        this.EnsureNotBusy();
        this.imageCrop = value;
      }
    }

    /// <summary>
    /// Gets or sets a flag to make the generated image have a transparent
    /// background where the original image was not opaque.
    /// </summary>
    /// <value>
    ///   <c>true</c> if background of the generated image should be transparent
    ///   where the original image was not opaque; otherwise, <c>false</c>.
    /// </value>
    /// <exception cref="InvalidOperationException">
    /// The converter is currently busy.
    /// </exception>
    public bool TransparentImageBackground
    {
      get
      {
        return this.transparentImageBackground;
      }
      set
      {
        this.EnsureNotBusy();
        this.transparentImageBackground = value;
      }
    }

    /// <summary>
    /// Gets or sets the image format IANA media type.
    /// </summary>
    /// <value>
    /// The image format IANA media type.
    /// </value>
    /// <exception cref="InvalidOperationException">
    /// The converter is currently busy.
    /// </exception>
    public string ImageFormat
    {
      get
      {
        return this.imageFormat;
      }
      set
      {
        this.EnsureNotBusy();
        this.imageFormat = value;
      }
    }

    /// <summary>
    /// Gets or sets the quality of the output image.
    /// </summary>
    /// <value>
    /// The image quality.
    /// </value>
    /// <exception cref="InvalidOperationException">
    /// The converter is currently busy.
    /// </exception>
    public int ImageQuality
    {
      get
      {
        return this.imageQuality;
      }
      set
      {
        this.EnsureNotBusy();
        this.imageQuality = value;
      }
    }

    /// <summary>
    /// Gets or sets a flag to convert the web page as a single page.
    /// </summary>
    /// <value>
    ///   <c>true</c> to convert the web page as a single page; otherwise, <c>false</c>.
    /// </value>
    /// <exception cref="InvalidOperationException">
    /// The converter is currently busy.
    /// </exception>
    public bool SinglePage
    {
      get
      {
        return this.singlePage;
      }
      set
      {
        this.EnsureNotBusy();
        this.singlePage = value;
      }
    }

    /// <summary>
    /// Gets or sets the PDF page orientation.
    /// </summary>
    /// <value>
    ///   <c>true</c> for portrait PDF pages;
    ///   <c>false</c> for landscape PDF pages.
    /// </value>
    /// <exception cref="InvalidOperationException">
    /// The converter is currently busy.
    /// </exception>
    public bool Portrait
    {
      get
      {
        return this.portraitOrientation;
      }
      set
      {
        this.EnsureNotBusy();
        this.portraitOrientation = value;
      }
    }

    /// <summary>
    /// Gets or sets the PDF page size.
    /// </summary>
    /// <value>
    /// The PDF page size.
    /// </value>
    /// <exception cref="InvalidOperationException">
    /// The converter is currently busy.
    /// </exception>
    public PageSize PageSize
    {
      get
      {
        return this.pageSize;
      }
      set
      {
        this.EnsureNotBusy();
        this.pageSize = value;
      }
    }

    /// <summary>
    /// Gets or sets the PDF page margins.
    /// </summary>
    /// <value>
    /// The PDF page margins.
    /// </value>
    /// <exception cref="InvalidOperationException">
    /// The converter is currently busy.
    /// </exception>
    public PageMargins PageMargin
    {
      get
      {
        return this.pageMargin;
      }
      set
      {
        this.EnsureNotBusy();
        this.pageMargin = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to invoke the events from the current thread.
    /// </summary>
    ///
    /// <value>
    /// <c>true</c> to invoke the events from the current thread; otherwise, <c>false</c>.
    /// </value>
    public bool InvokeFromCurrentThreads
    {
      get
      {
        return this.invokeFromCurrentThread;
      }
      set
      {
        this.invokeFromCurrentThread = value;
      }
    }

    /// <summary>
    /// Dispatch target for AsyncEventMethods. methodId picks one MethodId case and args holds that case's
    /// arguments in call order. The byte-array and stream cases go through a temporary file that is
    /// read and then deleted.
    /// </summary>
    private static object AsyncInvoke_ConvertAsyncPdf(object htmlToPdf, AsyncOperation asyncOperation, int methodId, params object[] args)
    {
      HtmlToPdfConverter toPdfConverter = (HtmlToPdfConverter) htmlToPdf;
      switch ((HtmlToPdfConverter.MethodId) methodId)
      {
        case HtmlToPdfConverter.MethodId.ConvertAsyncPdfReturnFile:
          // GetTempFileName creates an empty file, so the native side writes over an existing
          // file. If the conversion throws, this temporary file is not deleted.
          string temp1 = System.IO.Path.GetTempFileName();
          toPdfConverter.ConvertHtmlToPdf((string) null, (string) null, (string) args[0], temp1, false, asyncOperation);
          byte[] bytes1 = File.ReadAllBytes(temp1);
          File.Delete(temp1);
          return (object) bytes1;
        case HtmlToPdfConverter.MethodId.ConvertAsyncPdfFileFile:
          toPdfConverter.ConvertHtmlToPdf((string) null, (string) null, (string) args[0], (string) args[1], false, asyncOperation);
          return (object) null;
        case HtmlToPdfConverter.MethodId.ConvertAsyncPdfFileStream:
          string temp2 = System.IO.Path.GetTempFileName();
          toPdfConverter.ConvertHtmlToPdf((string) null, (string) null, (string) args[0], temp2, false, asyncOperation);
          // FileShare.ReadWrite lets the copy open the file even if another handle to it is still
          // open. The destination stream is not closed or rewound.
          using (FileStream fileStream = new FileStream(temp2, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            fileStream.CopyTo((Stream) args[1]);
          File.Delete(temp2);
          return (object) null;
        case HtmlToPdfConverter.MethodId.ConvertAsyncPdfStringReturnFile:
          string temp3 = System.IO.Path.GetTempFileName();
          // The string cases that return bytes or write to a stream call ConvertString or
          // ConvertStringToImage directly, so no AsyncOperation is passed and their progress
          // events carry null.
          toPdfConverter.ConvertString((string) args[0], (string) args[1], temp3);
          byte[] bytes2 = File.ReadAllBytes(temp3);
          File.Delete(temp3);
          return (object) bytes2;
        case HtmlToPdfConverter.MethodId.ConvertAsyncPdfStringStream:
          string temp4 = System.IO.Path.GetTempFileName();
          toPdfConverter.ConvertString((string) args[0], (string) args[1], temp4);
          using (FileStream fileStream = new FileStream(temp4, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
          {
            Stream stream = (Stream) args[2];
            fileStream.CopyTo(stream);
          }
          File.Delete(temp4);
          return (object) null;
        case HtmlToPdfConverter.MethodId.ConvertAsyncPdfStringFile:
          toPdfConverter.ConvertHtmlToPdf((string) args[0], (string) args[1], (string) null, (string) args[2], false, asyncOperation);
          return (object) null;
        case HtmlToPdfConverter.MethodId.ConvertAsyncImageReturnFile:
          string temp5 = System.IO.Path.GetTempFileName();
          toPdfConverter.ConvertHtmlToPdf((string) null, (string) null, (string) args[0], temp5, true, asyncOperation);
          byte[] bytes3 = File.ReadAllBytes(temp5);
          File.Delete(temp5);
          return (object) bytes3;
        case HtmlToPdfConverter.MethodId.ConvertAsyncImageFileFile:
          toPdfConverter.ConvertHtmlToPdf((string) null, (string) null, (string) args[0], (string) args[1], true, asyncOperation);
          return (object) null;
        case HtmlToPdfConverter.MethodId.ConvertAsyncImageFileStream:
          string temp6 = System.IO.Path.GetTempFileName();
          toPdfConverter.ConvertHtmlToPdf((string) null, (string) null, (string) args[0], temp6, true, asyncOperation);
          using (FileStream fileStream = new FileStream(temp6, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            fileStream.CopyTo((Stream) args[1]);
          File.Delete(temp6);
          return (object) null;
        case HtmlToPdfConverter.MethodId.ConvertAsyncImageStringReturnFile:
          string temp7 = System.IO.Path.GetTempFileName();
          toPdfConverter.ConvertStringToImage((string) args[0], (string) args[1], temp7);
          byte[] bytes4 = File.ReadAllBytes(temp7);
          File.Delete(temp7);
          return (object) bytes4;
        case HtmlToPdfConverter.MethodId.ConvertAsyncImageStringFile:
          toPdfConverter.ConvertHtmlToPdf((string) args[0], (string) args[1], (string) null, (string) args[2], true, asyncOperation);
          return (object) null;
        case HtmlToPdfConverter.MethodId.ConvertAsyncImageStringStream:
          string temp8 = System.IO.Path.GetTempFileName();
          toPdfConverter.ConvertStringToImage((string) args[0], (string) args[1], temp8);
          using (FileStream fileStream = new FileStream(temp8, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
          {
            Stream stream = (Stream) args[2];
            fileStream.CopyTo(stream);
          }
          File.Delete(temp8);
          return (object) null;
        default:
          // Raised for any id without a case above.
          throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", (object) methodId, (object) "HtmlToPdf"));
      }
    }

    /// <summary>
    /// Starts a URL-to-PDF conversion in the background. Arguments are checked before the task is
    /// created, so a null argument throws at once instead of faulting the task.
    /// </summary>
    [SecuritySafeCritical]
    public Task ConvertAsync(string url, string outputFile, AsyncCompletedEventHandler callback = null, object userState = null)
    {
      if (url == null)
        throw new ArgumentNullException("url");
      if (outputFile == null)
        throw new ArgumentNullException("outputFile");
      return AsyncEventMethods.RunAsync(this, callback, userState, new AsyncEventMethod(HtmlToPdfConverter.AsyncInvoke_ConvertAsyncPdf), (int) HtmlToPdfConverter.MethodId.ConvertAsyncPdfFileFile, new object[] { url, outputFile });
    }

    [SecuritySafeCritical]
    public Task ConvertStringAsync(string htmlString, string baseUrl, string outputFile, AsyncCompletedEventHandler callback = null, object userState = null)
    {
      if (htmlString == null)
        throw new ArgumentNullException("htmlString");
      if (outputFile == null)
        throw new ArgumentNullException("outputFile");
      return AsyncEventMethods.RunAsync(this, callback, userState, new AsyncEventMethod(HtmlToPdfConverter.AsyncInvoke_ConvertAsyncPdf), (int) HtmlToPdfConverter.MethodId.ConvertAsyncPdfStringFile, new object[] { htmlString, baseUrl, outputFile });
    }

    [SecuritySafeCritical]
    public Task ConvertToImageAsync(string url, string outputFile, AsyncCompletedEventHandler callback = null, object userState = null)
    {
      if (url == null)
        throw new ArgumentNullException("url");
      if (outputFile == null)
        throw new ArgumentNullException("outputFile");
      return AsyncEventMethods.RunAsync(this, callback, userState, new AsyncEventMethod(HtmlToPdfConverter.AsyncInvoke_ConvertAsyncPdf), (int) HtmlToPdfConverter.MethodId.ConvertAsyncImageFileFile, new object[] { url, outputFile });
    }

    [SecuritySafeCritical]
    public Task ConvertStringToImageAsync(string htmlString, string baseUrl, string outputFile, AsyncCompletedEventHandler callback = null, object userState = null)
    {
      if (htmlString == null)
        throw new ArgumentNullException("htmlString");
      if (outputFile == null)
        throw new ArgumentNullException("outputFile");
      return AsyncEventMethods.RunAsync(this, callback, userState, new AsyncEventMethod(HtmlToPdfConverter.AsyncInvoke_ConvertAsyncPdf), (int) HtmlToPdfConverter.MethodId.ConvertAsyncImageStringFile, new object[] { htmlString, baseUrl, outputFile });
    }

    /// <summary>
    /// Raised from the native progress callback during a conversion.
    /// </summary>
    public event EventHandler<ConverterProgressEventArgs> Progress;

    /// <summary>
    /// Converts HTML string to PDF and saves the output to a byte array.
    /// </summary>
    /// <param name="htmlString">The HTML string to convert.</param>
    /// <param name="baseUrl">The base URL for the HTML string.</param>
    /// <returns>
    /// The byte array containing the resulting PDF document.
    /// </returns>
    /// 
    /// <remarks>
    /// <para>
    /// The first parameter specifies the the HTML string to convert.
    /// </para>
    /// <para>
    /// The second parameter specifies the URL to use as base to resolve
    /// relative references and links in the input HTML. If the input HTML
    /// does not have such references and links, pass <c>null</c> to this
    /// parameter.
    /// </para>
    /// </remarks>
    public byte[] ConvertString(string htmlString, string baseUrl)
    {
      if (htmlString == null)
        throw new ArgumentNullException("htmlString");
      // The PDF is written to a temporary file first and then read into memory. If the conversion
      // throws, the temporary file is left in place.
      string tempFileName = System.IO.Path.GetTempFileName();
      this.ConvertString(htmlString, baseUrl, tempFileName);
      byte[] buffer = File.ReadAllBytes(tempFileName);
      File.Delete(tempFileName);
      return buffer;
    }

    /// <summary>
    /// Converts HTML string to PDF and saves the output to another <see
    /// cref="Stream"/>.
    /// </summary>
    /// <param name="htmlString">The HTML string to convert.</param>
    /// <param name="baseUrl">The base URL for the HTML string.</param>
    /// <param name="outputStream">The output stream.</param>
    /// <remarks>
    /// <para>
    /// The first parameter specifies the the HTML string to convert.
    /// </para>
    /// <para>
    /// The second parameter specifies the URL to use as base to resolve
    /// relative references and links in the input HTML. If the input HTML
    /// does not have such references and links, pass <c>null</c> to this
    /// parameter.
    /// </para>
    /// <para>
    /// The third parameter specifies the destination output stream to write
    /// the resulting PDF document.
    /// </para>
    /// </remarks>
    public void ConvertString(string htmlString, string baseUrl, Stream outputStream)
    {
      if (htmlString == null)
        throw new ArgumentNullException("htmlString");
      if (outputStream == null)
        throw new ArgumentNullException("outputStream");
      string tempFileName = System.IO.Path.GetTempFileName();
      this.ConvertString(htmlString, baseUrl, tempFileName);
      // Copying starts at the current position of outputStream, and the stream is left open for
      // the caller.
      using (FileStream fileStream = new FileStream(tempFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        fileStream.CopyTo(outputStream);
      File.Delete(tempFileName);
    }

    /// <summary>
    /// Converts HTML string to PDF and saves the output to a PDF document.
    /// </summary>
    /// <param name="htmlString">The HTML string to convert.</param>
    /// <param name="baseUrl">The base URL for the HTML string.</param>
    /// <param name="outputFile">The output file.</param>
    /// <remarks>
    /// <para>
    /// The first parameter specifies the the HTML string to convert.
    /// </para>
    /// <para>
    /// The second parameter specifies the URL to use as base to resolve
    /// relative references and links in the input HTML. If the input HTML
    /// does not have such references and links, pass <c>null</c> to this
    /// parameter.
    /// </para>
    /// <para>
    /// The third parameter specifies the destination output file to save the
    /// resulting PDF document.
    /// </para>
    /// </remarks>
    public void ConvertString(string htmlString, string baseUrl, string outputFile)
    {
      if (htmlString == null)
        throw new ArgumentNullException("htmlString");
      if (outputFile == null)
        throw new ArgumentNullException("outputFile");
      this.ConvertHtmlToPdf(htmlString, baseUrl, (string) null, outputFile, false, (AsyncOperation) null);
    }

    /// <summary>
    /// Converts the specified web page to PDF and saves the output to a
    /// byte array.
    /// </summary>
    ///
    /// <remarks>
    /// This method allows you to specify the PDF page settings, 
    /// and viewport width.
    /// </remarks>
    ///
    /// <param name="url">The web page to convert.</param>
    [SecuritySafeCritical]
    public byte[] Convert(string url)
    {
      if (url == null)
        throw new ArgumentNullException("url");
      string tempFileName = System.IO.Path.GetTempFileName();
      this.Convert(url, tempFileName);
      byte[] buffer = File.ReadAllBytes(tempFileName);
      File.Delete(tempFileName);
      return buffer;
    }

    /// <summary>
    /// Converts the specified web page to PDF and saves the output to
    /// another <see cref="Stream"/>.
    /// </summary>
    ///
    /// <remarks>
    /// This method allows you to specify the PDF page settings, 
    /// and viewport width.
    /// </remarks>
    ///
    /// <param name="url">The web page to convert.</param>
    [SecuritySafeCritical]
    public void Convert(string url, Stream outputStream)
    {
      if (url == null)
        throw new ArgumentNullException("url");
      if (outputStream == null)
        throw new ArgumentNullException("outputStream");
      string tempFileName = System.IO.Path.GetTempFileName();
      this.Convert(url, tempFileName);
      using (FileStream fileStream = new FileStream(tempFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        fileStream.CopyTo(outputStream);
      File.Delete(tempFileName);
    }

    /// <summary>
    /// Converts the specified web page to PDF and saves the output to a PDF
    /// document.
    /// </summary>
    ///
    /// <remarks>
    /// This method allows you to specify the PDF page settings, 
    /// and viewport width.
    /// </remarks>
    ///
    /// <param name="url">The web page to convert.</param>
    /// <param name="outputFile">The output file.</param>
    [SecuritySafeCritical]
    public void Convert(string url, string outputFile)
    {
      if (url == null)
        throw new ArgumentNullException("url");
      if (outputFile == null)
        throw new ArgumentNullException("outputFile");
      this.ConvertHtmlToPdf((string) null, (string) null, url, outputFile, false, (AsyncOperation) null);
    }

    /// <summary>Converts an HTML string to image and saves the output to a byte array.</summary>
    ///
    /// <remarks>
    /// <para>
    /// The first parameter specifies the the HTML string to convert.
    /// </para>
    /// <para>
    /// The second parameter specifies the URL to use as base to resolve
    /// relative references and links in the input HTML. If the input HTML
    /// does not have such references and links, pass <c>null</c> to this
    /// parameter.
    /// </para>
    /// </remarks>
    ///
    /// <param name="htmlString">The HTML string to convert.</param>
    /// <param name="baseUrl">The base URL for the HTML string.</param>
    ///
    /// <returns>The byte array containing the resulting image.</returns>
    public byte[] ConvertStringToImage(string htmlString, string baseUrl)
    {
      if (htmlString == null)
        throw new ArgumentNullException("htmlString");
      string tempFileName = System.IO.Path.GetTempFileName();
      this.ConvertStringToImage(htmlString, baseUrl, tempFileName);
      byte[] buffer = File.ReadAllBytes(tempFileName);
      File.Delete(tempFileName);
      return buffer;
    }

    /// <summary>
    /// Converts HTML string to an image and saves the output to another
    /// <see cref="Stream"/>.
    /// </summary>
    /// <param name="htmlString">The HTML string to convert.</param>
    /// <param name="baseUrl">The base URL for the HTML string.</param>
    /// <param name="outputStream">The output stream.</param>
    /// <remarks>
    /// <para>
    /// The first parameter specifies the the HTML string to convert.
    /// </para>
    /// <para>
    /// The second parameter specifies the URL to use as base to resolve
    /// relative references and links in the input HTML. If the input HTML
    /// does not have such references and links, pass <c>null</c> to this
    /// parameter.
    /// </para>
    /// <para>
    /// The third parameter specifies the destination output stream to write
    /// the resulting image.
    /// </para>
    /// </remarks>
    public void ConvertStringToImage(string htmlString, string baseUrl, Stream outputStream)
    {
      if (htmlString == null)
        throw new ArgumentNullException("htmlString");
      if (outputStream == null)
        throw new ArgumentNullException("outputStream");
      string tempFileName = System.IO.Path.GetTempFileName();
      this.ConvertStringToImage(htmlString, baseUrl, tempFileName);
      using (FileStream fileStream = new FileStream(tempFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        fileStream.CopyTo(outputStream);
      File.Delete(tempFileName);
    }

    /// <summary>
    /// Converts HTML string to an image and saves the output to an image
    /// file.
    /// </summary>
    /// <param name="htmlString">The HTML string to convert.</param>
    /// <param name="baseUrl">The base URL for the HTML string.</param>
    /// <param name="outputFile">The output file.</param>
    /// <remarks>
    /// <para>
    /// The first parameter specifies the the HTML string to convert.
    /// </para>
    /// <para>
    /// The second parameter specifies the URL to use as base to resolve
    /// relative references and links in the input HTML. If the input HTML
    /// does not have such references and links, pass <c>null</c> to this
    /// parameter.
    /// </para>
    /// <para>
    /// The third parameter specifies the destination output file to save
    /// the resulting image.
    /// </para>
    /// </remarks>
    public void ConvertStringToImage(string htmlString, string baseUrl, string outputFile)
    {
      if (htmlString == null)
        throw new ArgumentNullException("htmlString");
      if (outputFile == null)
        throw new ArgumentNullException("outputFile");
      this.ConvertHtmlToPdf(htmlString, baseUrl, (string) null, outputFile, true, (AsyncOperation) null);
    }

    /// <summary>
    /// Converts the specified web page to an image and saves the output to a
    /// byte array.
    /// </summary>
    ///
    /// <remarks>
    /// You can specify the image clip region, viewport width, viewport height,
    /// and image width factor  as needed.
    /// </remarks>
    ///
    /// <param name="url">The web page to convert.</param>
    [SecuritySafeCritical]
    public byte[] ConvertToImage(string url)
    {
      if (url == null)
        throw new ArgumentNullException("url");
      string tempFileName = System.IO.Path.GetTempFileName();
      this.ConvertToImage(url, tempFileName);
      byte[] buffer = File.ReadAllBytes(tempFileName);
      File.Delete(tempFileName);
      return buffer;
    }

    /// <summary>
    /// Converts the specified web page to an image and saves the output to
    /// another <see cref="Stream"/>.
    /// </summary>
    ///
    /// <remarks>
    /// You can specify the image clip region, viewport width, viewport height,
    /// and image width factor  as needed.
    /// </remarks>
    ///
    /// <param name="url">The web page to convert.</param>
    [SecuritySafeCritical]
    public void ConvertToImage(string url, Stream outputStream)
    {
      if (url == null)
        throw new ArgumentNullException("url");
      if (outputStream == null)
        throw new ArgumentNullException("outputStream");
      string tempFileName = System.IO.Path.GetTempFileName();
      this.ConvertToImage(url, tempFileName);
      using (FileStream fileStream = new FileStream(tempFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        fileStream.CopyTo(outputStream);
      File.Delete(tempFileName);
    }

    /// <summary>
    /// Converts the specified web page to an image and saves the output to an
    /// image file.
    /// </summary>
    ///
    /// <remarks>
    /// You can specify the image clip region, viewport width, viewport height,
    /// and image width factor  as needed.
    /// </remarks>
    ///
    /// <param name="url">The web page to convert.</param>
    /// <param name="outputFile">The output file.</param>
    [SecuritySafeCritical]
    public void ConvertToImage(string url, string outputFile)
    {
      if (url == null)
        throw new ArgumentNullException("url");
      if (outputFile == null)
        throw new ArgumentNullException("outputFile");
      this.ConvertHtmlToPdf((string) null, (string) null, url, outputFile, true, (AsyncOperation) null);
    }

    /// <summary>
    /// Gets or sets the assumed encoding for HTML files that don't specify
    /// their encoding.
    /// </summary>
    /// <value>
    /// The default HTML encoding.
    /// </value>
    /// <exception cref="InvalidOperationException">
    /// The converter is currently busy.
    /// </exception>
    public string DefaultHtmlEncoding
    {
      get
      {
        return this.htmlEncoding;
      }
      set
      {
        this.EnsureNotBusy();
        this.htmlEncoding = value;
      }
    }

    /// <summary>
    /// Gets or sets whether the JavaScript should be executed or not.
    /// Note that some web pages don't show up properly unless their content is
    /// generated with JavaScript.
    /// </summary>
    /// <value>
    ///   <c>true</c> to execute the JavaScript; otherwise, <c>false</c>.
    /// </value>
    /// <exception cref="InvalidOperationException">
    /// The converter is currently busy.
    /// </exception>
    public bool JavaScriptEnabled
    {
      get
      {
        return this.javaScriptEnabled;
      }
      set
      {
        this.EnsureNotBusy();
        this.javaScriptEnabled = value;
      }
    }

    /// <summary>
    /// Gets or sets the viewport width in pixels.
    /// </summary>
    /// <value>
    /// The viewport width.
    /// </value>
    /// <exception cref="InvalidOperationException">
    /// The converter is currently busy.
    /// </exception>
    public int ViewportWidth
    {
      get
      {
        return this.viewportWidth;
      }
      set
      {
        this.EnsureNotBusy();
        this.viewportWidth = value;
      }
    }

    /// <summary>
    /// Gets or sets the viewport height in pixels.
    /// </summary>
    /// <value>
    /// The viewport height.
    /// </value>
    /// <exception cref="InvalidOperationException">
    /// The converter is currently busy.
    /// </exception>
    public int ViewportHeight
    {
      get
      {
        return this.viewportHeight;
      }
      set
      {
        this.EnsureNotBusy();
        this.viewportHeight = value;
      }
    }

    /// <summary>
    /// Gets or sets the image width factor.
    /// </summary>
    /// <value>
    /// The image width factor for HTML to image conversion.
    /// </value>
    /// <exception cref="InvalidOperationException">
    /// The converter is currently busy.
    /// </exception>
    public float ViewZoom
    {
      get
      {
        return this.imageWidthFactor;
      }
      set
      {
        this.EnsureNotBusy();
        this.imageWidthFactor = value;
      }
    }

    /// <summary>
    /// Gets or sets a delay in milliseconds to wait after the web page finishes
    /// loading, before performing the conversion. If the web page has scripts
    /// that perform actions on load, an additional delay allows them to
    /// complete before the conversion starts.
    /// </summary>
    /// <value>
    /// The delay in milliseconds, after the web page finishes loading, before
    /// performing the conversion.
    /// </value>
    /// <exception cref="InvalidOperationException">
    /// The converter is currently busy.
    /// </exception>
    public int Delay
    {
      get
      {
        return this.delayMilliseconds;
      }
      set
      {
        this.EnsureNotBusy();
        this.delayMilliseconds = value;
      }
    }

    public WebPageWaitMode WaitMode
    {
      get
      {
        return this.webPageWaitMode;
      }
      set
      {
        this.EnsureNotBusy();
        this.webPageWaitMode = value;
      }
    }

    public bool UseOrOperatorInWaitMode
    {
      get
      {
        return this.useOrOperatorInWaitMode;
      }
      set
      {
        this.EnsureNotBusy();
        this.useOrOperatorInWaitMode = value;
      }
    }

    /// <summary>
    /// Gets or sets the conversion timeout in milliseconds.
    /// </summary>
    /// <value>
    /// The conversion timeout in milliseconds.
    /// </value>
    /// <exception cref="InvalidOperationException">
    /// The converter is currently busy.
    /// </exception>
    public int Timeout
    {
      get
      {
        return this.timeoutMilliseconds;
      }
      set
      {
        this.EnsureNotBusy();
        this.timeoutMilliseconds = value;
      }
    }

    /// <summary>
    /// Gets or sets whether offline/local storage is enabled or not.
    /// </summary>
    /// <value>
    ///   <c>true</c> to enable offline storage; otherwise, <c>false</c>.
    /// </value>
    /// <exception cref="InvalidOperationException">
    /// The converter is currently busy.
    /// </exception>
    public bool LocalStorageEnabled
    {
      get
      {
        return this.localStorageEnabled;
      }
      set
      {
        this.EnsureNotBusy();
        this.localStorageEnabled = value;
      }
    }

    /// <summary>
    /// Gets or sets whether browser extensions are enabled or not.
    /// </summary>
    /// <value>
    ///   <c>true</c> to enable extensions; otherwise, <c>false</c>.
    /// </value>
    /// <exception cref="InvalidOperationException">
    /// The converter is currently busy.
    /// </exception>
    public bool ExtensionsEnabled
    {
      get
      {
        return this.extensionsEnabled;
      }
      set
      {
        this.EnsureNotBusy();
        this.extensionsEnabled = value;
      }
    }

    public bool RenderElementBackgrounds
    {
      get
      {
        return this.elementBackgroundRendered;
      }
      set
      {
        this.EnsureNotBusy();
        this.elementBackgroundRendered = value;
      }
    }

    /// <summary>
    /// Gets or sets whether accelerated 2D canvas is enabled or not.
    /// </summary>
    public bool Accelerated2dCanvasEnabled
    {
      get
      {
        return this.accelerated2dCanvasEnabled;
      }
      set
      {
        this.EnsureNotBusy();
        this.accelerated2dCanvasEnabled = value;
      }
    }

    /// <summary>
    /// Gets or sets whether WebGL is enabled or not.
    /// </summary>
    public bool WebGLEnabled
    {
      get
      {
        return this.webGLEnabled;
      }
      set
      {
        this.EnsureNotBusy();
        this.webGLEnabled = value;
      }
    }

    /// <summary>
    /// Gets or sets the CSS media type used when rendering web page.
    /// </summary>
    /// <value>
    /// The media type.
    /// </value>
    /// <exception cref="InvalidOperationException">
    /// The converter is currently busy.
    /// </exception>
    public string MediaType
    {
      get
      {
        return this.mediaType;
      }
      set
      {
        this.EnsureNotBusy();
        this.mediaType = value;
      }
    }

    /// <summary>
    /// Values are passed as int through AsyncEventMethods and mapped back in AsyncInvoke_ConvertAsyncPdf.
    /// Their order sets the numbers, so inserting or reordering members changes the meaning of any
    /// stored id.
    /// </summary>
    private enum MethodId
    {
      ConvertAsyncPdfReturnFile,
      ConvertAsyncPdfFileStream,
      ConvertAsyncPdfFileFile,
      ConvertAsyncPdfStringReturnFile,
      ConvertAsyncPdfStringStream,
      ConvertAsyncPdfStringFile,
      ConvertAsyncImageReturnFile,
      ConvertAsyncImageFileStream,
      ConvertAsyncImageFileFile,
      ConvertAsyncImageStringReturnFile,
      ConvertAsyncImageStringStream,
      ConvertAsyncImageStringFile,
    }
  }
}
