/*
 * Converts a URL or an HTML file to an image from command-line arguments, either synchronously or
 * asynchronously, and prints the size of the file produced. Main works out where the positional
 * arguments sit, fills an HtmlToImageBasicExample with them and with defaults, and attaches a
 * console progress handler. It then runs the conversion. The exit code is 0 when the output file
 * exists, 1 when it does not, and 2 for a usage error.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using ComponentPro.Licensing.HtmlToPdf;

namespace ComponentPro.Samples
{
    /// <summary>
    /// The shortest start of the sample (its form is not in the part): runs HtmlToImageBasicExample on the command line.
    ///   HtmlToImageBasic [--async] (url URL | html FILE BASEURL|-) OUTDIR [WIDTH HEIGHT FORMAT QUALITY DELAY TIMEOUT [X,Y,W,H]]
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            LicenseManager.SetLicenseKey(LicenseKey.Key);
            // a is 1 when "--async" comes first, so every positional index below is shifted by a.
            int a = args.Length > 0 && args[0] == "--async" ? 1 : 0;
            bool url = args.Length > a && args[a] == "url";
            // rest is the count of required arguments, so args[rest - 1] is OUTDIR; e.g. "--async
            // url U out" gives a=1, rest=4 and args[3]="out". Anything other than "url" is taken
            // as the html form, which has one more argument.
            int rest = a + (url ? 3 : 4);
            if (args.Length < rest)
            {
                Console.Error.WriteLine("usage: HtmlToImageBasic [--async] (url URL | html FILE BASEURL|-) OUTDIR [WIDTH HEIGHT FORMAT QUALITY DELAY TIMEOUT [X,Y,W,H]]");
                return 2;
            }
            // The optional arguments default to 1024x768, png, quality 100, a delay of 2000 and a
            // timeout of 60000. The same rest offset indexes each of them in turn.
            HtmlToImageBasicExample example = new HtmlToImageBasicExample(null, args[rest - 1])
            {
                ConvertUrl = url,
                Url = url ? args[a + 1] : null,
                HtmlString = url ? null : File.ReadAllText(args[a + 1]),
                HtmlStringBaseUrl = url || args[a + 2] == "-" ? null : args[a + 2],
                Width = args.Length > rest ? int.Parse(args[rest]) : 1024,
                Height = args.Length > rest + 1 ? int.Parse(args[rest + 1]) : 768,
                ImageFormat = args.Length > rest + 2 ? args[rest + 2] : "png",
                Quality = args.Length > rest + 3 ? int.Parse(args[rest + 3]) : 100,
                ConversionDelay = args.Length > rest + 4 ? int.Parse(args[rest + 4]) : 2000,
                Timeout = args.Length > rest + 5 ? int.Parse(args[rest + 5]) : 60000,
            };
            if (args.Length > rest + 6)
            {
                // The crop argument is "X,Y,W,H". The four comma-separated integers are taken in
                // that order.
                int[] c = Array.ConvertAll(args[rest + 6].Split(','), int.Parse);
                example.Crop = new Rectangle(c[0], c[1], c[2], c[3]);
            }
            example.Progress = (sender, e) => Console.WriteLine("progress {0}%", e.Progress);
            string output = null;
            if (a == 0)
                output = example.Execute();
            else
            {
                // Both the success and the error callbacks set done, so WaitOne returns either
                // way. After an error, output stays null and the exit code is 1.
                ManualResetEvent done = new ManualResetEvent(false);
                example.ExecuteAsync(path => { output = path; done.Set(); },
                    error => { example.ShowError(error.Message); done.Set(); });
                done.WaitOne();
            }
            // The check on File.Exists covers both a null path and a path that was never written.
            if (output == null || !File.Exists(output))
                return 1;
            Console.WriteLine("{0}: {1} bytes", output, new FileInfo(output).Length);
            return 0;
        }
    }
}
