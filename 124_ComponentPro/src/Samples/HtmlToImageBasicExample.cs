/*
 * Converts either a URL or an HTML string into a single image file under OutputDir, with size,
 * crop, quality, delay and timeout settings taken from its properties. Execute converts
 * synchronously and returns the output path. ExecuteAsync starts the conversion and reports back
 * through callbacks: it stores the callbacks and the output path in fields, and
 * OnConversionComplete reads them when the converter finishes. Both paths delete any existing
 * output file first and attach Progress to the converter when it is set.
 */
using ComponentPro.HtmlToPdf;
using System;
using System.Drawing;
using System.IO;
using System.ComponentModel;

namespace ComponentPro.Samples
{
    /// <summary>
    /// Converts an HTML file or string to EMF or image (BMP, JPEG, PNG, GIF, or TIFF).
    /// </summary>
    class HtmlToImageBasicExample : ExampleBase
    {
        /// <summary>
        /// When true the conversion reads Url; when false it reads HtmlString together with
        /// HtmlStringBaseUrl.
        /// </summary>
        public bool ConvertUrl { get; set; }

        public string Url { get; set; }

        public string HtmlString { get; set; }

        /// <summary>
        /// Passed to the converter alongside HtmlString without any check, so it may be null or
        /// empty.
        /// </summary>
        public string HtmlStringBaseUrl { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public Rectangle Crop { get; set; }

        public string ImageFormat { get; set; }

        /// <summary>
        /// ExecuteAsync accepts only values from 1 to 100 inclusive.
        /// </summary>
        public int Quality { get; set; }

        public int ConversionDelay { get; set; }

        public int Timeout { get; set; }

        /// <summary>
        /// Passes null for both the data path and the output directory to the base class.
        /// </summary>
        public HtmlToImageBasicExample()
            : base(null, null)
        {
        }

        public HtmlToImageBasicExample(string commonDataPath, string outputDir)
            : base(commonDataPath, outputDir)
        {
        }

        public HtmlToImageBasicExample(string commonDataPath, string outputDir, string xmlFile)
            : base(commonDataPath, outputDir, xmlFile)
        {
        }

        /// <summary>
        /// Handler for notifying about the progress of conversion.
        /// </summary>
        public EventHandler<ConverterProgressEventArgs> Progress;

        /// <summary>
        /// This field and the two below are written by ExecuteAsync and read by
        /// OnConversionComplete once the asynchronous conversion ends.
        /// </summary>
        private Action<string> onComplete;

        private Action<Exception> onError;

        private string outputPath;

        /// <summary>
        /// Executes the example asynchronously.
        /// </summary>
        public void ExecuteAsync(Action<string> onComplete, Action<Exception> onError)
        {
            // A failed check is reported through ShowError and onComplete(null), never through
            // onError, so callers see a null path rather than an exception.
            if (Width <= 0 || Height <= 0)
            {
                ShowError("Invalid Width or Height");
                onComplete(null);
                return;
            }

            if (ConversionDelay < 0)
            {
                ShowError("Invalid conversion delay");
                onComplete(null);
                return;
            }

            if (Quality <= 0 || Quality > 100)
            {
                ShowError("Invalid quality");
                onComplete(null);
                return;
            }

            // The file name is the runtime class name plus the lowercased format, e.g. ImageFormat
            // "PNG" gives "HtmlToImageBasicExample.png" inside OutputDir.
            outputPath = Path.Combine(OutputDir, GetType().Name + "." + ImageFormat.ToLower());
            // Any file left by an earlier run at this path is removed before the conversion writes
            // it.
            if (File.Exists(outputPath))
            {
                File.Delete(outputPath);
            }

            var c = new HtmlToPdfConverter()
            {
                ViewportWidth = Width,
                ViewportHeight = Height,
                ImageFormat = ImageFormat,
                ImageCrop = Crop,
                ImageQuality = Quality,
                Delay = ConversionDelay,
                Timeout = Timeout
            };

            // The caller's handler is attached only when one is set, so progress events reach it
            // during conversion.
            if (Progress != null)
            {
                c.Progress += Progress;
            }

            // These are stored before either conversion starts because OnConversionComplete
            // depends on them.
            this.onComplete = onComplete;
            this.onError = onError;

            // Convert the source to an image.
            if (ConvertUrl)
            {
                // An empty source is detected only after the converter has been built; that
                // converter is then left unused.
                if (string.IsNullOrWhiteSpace(Url))
                {
                    ShowError("Please specify the URL to convert.");
                    onComplete(null);
                    return;
                }

                c.ConvertToImageAsync(Url, outputPath, OnConversionComplete, null);
            }
            else
            {
                if (string.IsNullOrWhiteSpace(HtmlString))
                {
                    ShowError("Please specify the HTML string to convert.");
                    onComplete(null);
                    return;
                }

                c.ConvertStringToImageAsync(HtmlString, HtmlStringBaseUrl, outputPath, OnConversionComplete, null);
            }
        }

        /// <summary>
        /// Occurs when the conversion is completed.
        /// </summary>
        private void OnConversionComplete(object sender, AsyncCompletedEventArgs e)
        {
            // On failure only onError runs; onComplete receives the path only when no error was
            // reported.
            if (e.Error != null)
            {
                onError(e.Error);
                return;
            }

            onComplete(outputPath);
        }

        /// <summary>
        /// Executes the example.
        /// </summary>
        public override string Execute()
        {
            // Execute signals every validation failure by showing the message and returning null.
            if (Width <= 0 || Height < 0)
            {
                ShowError("Invalid Width or Height");
                return null;
            }

            if (ConversionDelay < 0)
            {
                ShowError("Invalid conversion delay");
                return null;
            }

            // Unlike ExecuteAsync, the extension uses ImageFormat exactly as given, with no
            // lowercasing.
            string outputPath = Path.Combine(OutputDir, GetType().Name + "." + ImageFormat);
            if (File.Exists(outputPath))
            {
                File.Delete(outputPath);
            }

            // Convert the source to an image.
            var c = new HtmlToPdfConverter()
            {
                ViewportWidth = Width,
                ViewportHeight = Height,
                ImageFormat = ImageFormat,
                ImageCrop = Crop,
                ImageQuality = Quality,
                Delay = ConversionDelay,
                Timeout = Timeout
            };

            if (Progress != null)
            {
                c.Progress += Progress;
            }

            // Conversion exceptions are caught and shown, after which outputPath is still returned
            // to the caller.
            try
            {
                if (ConvertUrl)
                {
                    if (string.IsNullOrWhiteSpace(Url))
                    {
                        ShowError("Please specify the URL to convert.");
                        return null;
                    }

                    c.ConvertToImage(Url, outputPath);
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(HtmlString))
                    {
                        ShowError("Please specify the HTML string to convert.");
                        return null;
                    }

                    c.ConvertStringToImage(HtmlString, HtmlStringBaseUrl, outputPath);
                }
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }

            return outputPath;
        }
    }
}
