/*
 * Converts a URL or an HTML file to a PDF or an image through HtmlToPdfConverter, according to
 * command-line arguments. Main reads the job form and positional arguments, then parses the
 * options into converter settings and local flags. It then picks exactly one conversion path:
 * asynchronous, to bytes, to a stream, or straight to a file. Errors, with AggregateException
 * unwrapped, exit with 1, usage errors with 2, and success with 0 after the output size is
 * printed.
 */
using System;
using System.Drawing;
using System.IO;
using ComponentPro;
using ComponentPro.HtmlToPdf;
using ComponentPro.Licensing.HtmlToPdf;

namespace HtmlToPdfExample
{
    /// <summary>
    /// Runs the HtmlToPdfConverter jobs named on the command line:
    ///   HtmlToPdfExample pdf|image url output [options]
    ///   HtmlToPdfExample pdf-string|image-string file.html baseUrl|- output [options]
    /// options: --to file|stream|bytes, --async (with progress), --page A4|Letter|...|WxH (points), --margins l,t,r,b (points),
    ///          --landscape, --single-page, --viewport WxH, --format png|jpeg|webp, --quality n, --crop x,y,w,h,
    ///          --delay ms, --timeout ms
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            LicenseManager.SetLicenseKey(LicenseKey.Key);
            // The "-string" forms read HTML from a file and take an extra base URL argument, so
            // options start at index 4 instead of 3.
            bool fromString = args.Length > 0 && args[0].EndsWith("-string");
            int first = fromString ? 4 : 3;
            if (args.Length < first)
            {
                Console.Error.WriteLine("usage: HtmlToPdfExample (pdf|image) url output [options] | (pdf-string|image-string) file.html baseUrl|- output [options]");
                return 2;
            }
            bool image = args[0].StartsWith("image");
            // source holds either the HTML text or the URL, depending on the form.
            string source = fromString ? File.ReadAllText(args[1]) : args[1];
            // "-" means no base URL is passed.
            string baseUrl = fromString && args[2] != "-" ? args[2] : null;
            string output = args[first - 1];
            string to = "file";
            bool async = false;
            // png is set before the options are parsed, so --format can override it.
            HtmlToPdfConverter converter = new HtmlToPdfConverter { ImageFormat = "png" };
            for (int i = first; i < args.Length; i++)
            {
                // value is the next argument, or null when the option is the last one. Options
                // that use it advance i past it.
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    // Any --to value other than "bytes" or "stream" ends in the plain file
                    // conversion.
                    case "--to": to = value; i++; break;
                    case "--async": async = true; break;
                    case "--landscape": converter.Portrait = false; break;
                    case "--single-page": converter.SinglePage = true; break;
                    case "--format": converter.ImageFormat = value; i++; break;
                    case "--quality": converter.ImageQuality = int.Parse(value); i++; break;
                    case "--delay": converter.Delay = int.Parse(value); i++; break;
                    case "--timeout": converter.Timeout = int.Parse(value); i++; break;
                    case "--page":
                        // "595x842" splits into two parts and becomes a custom size in points. Any
                        // other value, such as "A4", is looked up by reflection as a public static
                        // field of PageSize.
                        string[] wh = value.Split('x');
                        converter.PageSize = wh.Length == 2 ? new PageSize(float.Parse(wh[0]), float.Parse(wh[1]))
                            : (PageSize)typeof(PageSize).GetField(value).GetValue(null);
                        i++;
                        break;
                    case "--margins":
                        float[] m = Array.ConvertAll(value.Split(','), float.Parse);
                        // The four margin values are left, top, right and bottom, in that order.
                        converter.PageMargin = new PageMargins(m[0], m[1], m[2], m[3]);
                        i++;
                        break;
                    case "--viewport":
                        string[] v = value.Split('x');
                        converter.ViewportWidth = int.Parse(v[0]);
                        converter.ViewportHeight = int.Parse(v[1]);
                        i++;
                        break;
                    case "--crop":
                        int[] c = Array.ConvertAll(value.Split(','), int.Parse);
                        converter.ImageCrop = new Rectangle(c[0], c[1], c[2], c[3]);
                        i++;
                        break;
                    default:
                        Console.Error.WriteLine("unknown option: " + args[i]);
                        return 2;
                }
            }
            converter.Progress += (sender, e) => Console.WriteLine("progress {0}%", e.Progress);
            try
            {
                // --async takes precedence over --to, and the async methods always write to the
                // output path.
                if (async)
                {
                    // The async methods write a file and report through the task and the completion callback.
                    System.Threading.Tasks.Task task = image
                        ? (fromString ? converter.ConvertStringToImageAsync(source, baseUrl, output) : converter.ConvertToImageAsync(source, output))
                        : (fromString ? converter.ConvertStringAsync(source, baseUrl, output) : converter.ConvertAsync(source, output));
                    // Wait wraps a failure in an AggregateException, which the catch below
                    // unwraps.
                    task.Wait();
                }
                else if (to == "bytes")
                {
                    // The conversion is done in memory and the bytes are written in one call.
                    byte[] bytes = image
                        ? (fromString ? converter.ConvertStringToImage(source, baseUrl) : converter.ConvertToImage(source))
                        : (fromString ? converter.ConvertString(source, baseUrl) : converter.Convert(source));
                    File.WriteAllBytes(output, bytes);
                }
                else if (to == "stream")
                {
                    // File.Create truncates or creates the output, and the using block closes it
                    // after the converter has written to it.
                    using (FileStream stream = File.Create(output))
                    {
                        if (image && fromString) converter.ConvertStringToImage(source, baseUrl, stream);
                        else if (image) converter.ConvertToImage(source, stream);
                        else if (fromString) converter.ConvertString(source, baseUrl, stream);
                        else converter.Convert(source, stream);
                    }
                }
                else if (image)
                {
                    if (fromString) converter.ConvertStringToImage(source, baseUrl, output);
                    else converter.ConvertToImage(source, output);
                }
                else if (fromString)
                    converter.ConvertString(source, baseUrl, output);
                else
                    converter.Convert(source, output);
            }
            catch (Exception ex)
            {
                // Only the first inner exception of an AggregateException is reported.
                Exception inner = ex is AggregateException ? ex.InnerException : ex;
                Console.Error.WriteLine("{0}: {1}", inner.GetType().Name, inner.Message);
                return 1;
            }
            Console.WriteLine("{0}: {1} bytes", output, new FileInfo(output).Length);
            return 0;
        }
    }
}
