using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using LicenseManager = ComponentPro.Licensing.HtmlToPdf.LicenseManager;
using UltimateLicenseException = ComponentPro.Licensing.HtmlToPdf.UltimateLicenseException;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComponentPro.HtmlToPdf.Tests
{
    public class HtmlToPdfTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "htmltopdf-tests-" + Guid.NewGuid().ToString("N"));

        // The tests begin behind the licence check: they put the manager's cached result into the state they need.
        static void SetLicenceChecked(int state)
        {
            typeof(LicenseManager).GetField("fLicenseChecked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, state);
        }

        public HtmlToPdfTests()
        {
            SetLicenceChecked(1);
            TestPages.Start();
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        // The async methods complete their AsyncOperation only when they are given a callback, and xunit's
        // synchronization context waits for every operation begun in a test.
        static void Completed(object sender, AsyncCompletedEventArgs e)
        {
        }

        static HtmlToPdfConverter NewConverter()
        {
            return new HtmlToPdfConverter { Delay = 0, Timeout = 20000, ImageFormat = "png" };
        }

        string Out(string name)
        {
            return Path.Combine(dir, name);
        }

        static string Text(string pdf)
        {
            return TestPages.Run("pdftotext", "\"" + pdf + "\" -");
        }

        static string Info(string pdf, string key)
        {
            return Regex.Match(TestPages.Run("pdfinfo", "\"" + pdf + "\""), key + @":\s*(.*)").Groups[1].Value.Trim();
        }

        static Size ImageSize(byte[] image)
        {
            using (Image picture = Image.FromStream(new MemoryStream(image)))
                return picture.Size;
        }

        [Fact]
        public void UrlToPdfFile()
        {
            NewConverter().Convert(TestPages.Root, Out("url.pdf"));
            string text = Text(Out("url.pdf"));
            Assert.Contains("Served heading", text);
            Assert.Contains("Served paragraph", text);
        }

        [Fact]
        public void HtmlStringWithBaseUrlToPdfBytesAndStream()
        {
            string html = "<html><body><p>String paragraph</p><img src=\"pictures/base.png\"></body></html>";
            byte[] bytes = NewConverter().ConvertString(html, TestPages.Root);
            File.WriteAllBytes(Out("string.pdf"), bytes);
            Assert.Contains("String paragraph", Text(Out("string.pdf")));
            lock (TestPages.Requested)
                Assert.Contains("/pictures/base.png", TestPages.Requested);

            using (FileStream stream = File.Create(Out("stream.pdf")))
            {
                stream.WriteByte((byte)'#');
                NewConverter().ConvertString(html, null, stream);
            }
            byte[] written = File.ReadAllBytes(Out("stream.pdf"));
            Assert.Equal("#%PDF", System.Text.Encoding.ASCII.GetString(written, 0, 5));
        }

        [Fact]
        public void UrlToPdfStreamAndBytes()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                NewConverter().Convert(TestPages.Root, stream);
                File.WriteAllBytes(Out("url-stream.pdf"), stream.ToArray());
            }
            Assert.Contains("Served heading", Text(Out("url-stream.pdf")));
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(NewConverter().Convert(TestPages.Root), 0, 4));
        }

        [Fact]
        public void PageSizeMarginsAndOrientation()
        {
            HtmlToPdfConverter converter = NewConverter();
            converter.PageSize = PageSize.A5;
            converter.PageMargin = new PageMargins(2, 1, 1, 1, PageSizeUnit.Inch);
            converter.Portrait = false;
            converter.Convert(TestPages.Root, Out("a5.pdf"));
            // A5 is 420 x 595 points; landscape puts the long side across.
            Assert.Matches(@"^59[56](\.\d+)? x 420", Info(Out("a5.pdf"), "Page size"));
            // The two-inch left margin: no word starts left of 144 points.
            string bbox = TestPages.Run("pdftotext", "-bbox \"" + Out("a5.pdf") + "\" -");
            MatchCollection words = Regex.Matches(bbox, "xMin=\"([0-9.]+)\"");
            Assert.NotEmpty(words);
            foreach (Match word in words)
                Assert.True(double.Parse(word.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) >= 143, bbox);

            converter.PageSize = new PageSize(100, 150, PageSizeUnit.Millimeter);
            converter.Portrait = true;
            converter.Convert(TestPages.Root, Out("mm.pdf"));
            // 100 x 150 mm is 283.5 x 425.2 points.
            Assert.Matches(@"^28[34](\.\d+)? x 42[4-7]", Info(Out("mm.pdf"), "Page size"));
        }

        [Fact]
        public void SinglePagePrintsTheWholePageOnOne()
        {
            HtmlToPdfConverter converter = NewConverter();
            converter.Convert(TestPages.Root + "long", Out("pages.pdf"));
            Assert.NotEqual("1", Info(Out("pages.pdf"), "Pages"));
            converter.SinglePage = true;
            converter.Convert(TestPages.Root + "long", Out("single.pdf"));
            Assert.Equal("1", Info(Out("single.pdf"), "Pages"));
        }

        [Fact]
        public void UrlToImageWithFormatQualityAndCrop()
        {
            HtmlToPdfConverter converter = NewConverter();
            converter.ImageFormat = "JPEG";
            converter.ImageCrop = new Rectangle(10, 20, 300, 200);
            converter.ImageQuality = 95;
            byte[] fine = converter.ConvertToImage(TestPages.Root);
            Assert.Equal(new Size(300, 200), ImageSize(fine));
            Assert.Equal(0xD8FF, BitConverter.ToUInt16(fine, 0));
            converter.ImageQuality = 5;
            byte[] coarse = converter.ConvertToImage(TestPages.Root);
            Assert.True(coarse.Length < fine.Length, coarse.Length + " >= " + fine.Length);
        }

        [Fact]
        public void HtmlStringToImageFileAndStreamAtViewportSize()
        {
            HtmlToPdfConverter converter = NewConverter();
            converter.ViewportWidth = 640;
            converter.ViewportHeight = 360;
            converter.ConvertStringToImage("<p>Image text</p>", null, Out("string.png"));
            Assert.Equal(new Size(640, 360), ImageSize(File.ReadAllBytes(Out("string.png"))));
            using (MemoryStream stream = new MemoryStream())
            {
                converter.ConvertToImage(TestPages.Root, stream);
                Assert.Equal(new Size(640, 360), ImageSize(stream.ToArray()));
            }
        }

        [Fact]
        public void AsyncConversionsReportProgressAndComplete()
        {
            HtmlToPdfConverter converter = NewConverter();
            List<int> progress = new List<int>();
            bool asyncCall = false;
            converter.Progress += (sender, e) => { lock (progress) progress.Add(e.Progress); asyncCall = e.AsyncCall; };
            AsyncCompletedEventArgs completed = null;
            ManualResetEvent done = new ManualResetEvent(false);
            Task task = converter.ConvertAsync(TestPages.Root, Out("async.pdf"), (sender, e) => { completed = e; done.Set(); }, "state");
            Assert.True(task.Wait(30000));
            Assert.True(done.WaitOne(5000));
            Assert.Null(completed.Error);
            Assert.Equal("state", completed.UserState);
            // Progress is posted to the context that started the conversion.
            Assert.True(SpinWait.SpinUntil(() => { lock (progress) return progress.Contains(100); }, 5000));
            Assert.True(asyncCall);
            Assert.Contains("Served heading", Text(Out("async.pdf")));

            Assert.True(converter.ConvertStringToImageAsync("<p>Async image</p>", TestPages.Root, Out("async.png"), Completed).Wait(30000));
            Assert.Equal(new Size(1024, 768), ImageSize(File.ReadAllBytes(Out("async.png"))));
        }

        [Fact]
        public void TimeoutIsReportedAndLeavesNoFile()
        {
            HtmlToPdfConverter converter = NewConverter();
            converter.Timeout = 1500;
            HtmlToPdfException ex = Assert.Throws<HtmlToPdfException>(() => converter.Convert(TestPages.Root + "slow", Out("slow.pdf")));
            Assert.Equal("The operation has timed out.", ex.Message);
            Assert.False(File.Exists(Out("slow.pdf")));
        }

        [Fact]
        public void BadUrlIsReported()
        {
            HtmlToPdfException ex = Assert.Throws<HtmlToPdfException>(() => NewConverter().Convert(TestPages.Refused, Out("bad.pdf")));
            Assert.Contains("ERR_CONNECTION_REFUSED", ex.Message);

            Task task = NewConverter().ConvertToImageAsync(TestPages.Refused, Out("bad.png"), Completed);
            AggregateException failed = Assert.Throws<AggregateException>(() => task.Wait(30000));
            Assert.IsType<HtmlToPdfException>(failed.InnerException);
        }

        [Fact]
        public void WaitModesAndScriptSwitch()
        {
            HtmlToPdfConverter converter = NewConverter();
            converter.Convert(TestPages.Root + "ready", Out("early.pdf"));
            Assert.DoesNotContain("Late text", Text(Out("early.pdf")));
            converter.WaitMode = WebPageWaitMode.DocumentReady;
            converter.Convert(TestPages.Root + "ready", Out("ready.pdf"));
            Assert.Contains("Late text", Text(Out("ready.pdf")));

            converter.WaitMode = WebPageWaitMode.Delay;
            Assert.Contains("Script text", Text(ConvertTo(converter, "script")));
            converter.JavaScriptEnabled = false;
            string text = Text(ConvertTo(converter, "script"));
            Assert.Contains("Static text", text);
            Assert.DoesNotContain("Script text", text);
        }

        string ConvertTo(HtmlToPdfConverter converter, string page)
        {
            string file = Out(page + Guid.NewGuid().ToString("N") + ".pdf");
            converter.Convert(TestPages.Root + page, file);
            return file;
        }

        [Fact]
        public void SettingsAreRefusedWhileBusyAndArgumentsChecked()
        {
            HtmlToPdfConverter converter = NewConverter();
            converter.Delay = 3000;
            Task task = converter.ConvertAsync(TestPages.Root, Out("busy.pdf"), Completed);
            Thread.Sleep(500);
            Assert.Throws<InvalidOperationException>(() => converter.Timeout = 1000);
            Assert.Throws<InvalidOperationException>(() => converter.PageSize = PageSize.A4);
            Assert.True(task.Wait(30000));
            converter.Timeout = 1000;

            Assert.IsType<ArgumentNullException>(Record.Exception(new Action(() => converter.ConvertAsync(null, Out("x.pdf")))));
            Assert.Throws<ArgumentNullException>(() => converter.ConvertStringToImage(null, null, Out("x.png")));
            Assert.Throws<ArgumentNullException>(() => converter.Convert(TestPages.Root, (Stream)null));
        }

        [Fact]
        public void ConverterIsMadeOnlyBehindTheLicence()
        {
            SetLicenceChecked(0);
            try
            {
                UltimateLicenseException ex = Assert.Throws<UltimateLicenseException>(() => new HtmlToPdfConverter());
                Assert.Contains("expired", ex.Message);
            }
            finally
            {
                SetLicenceChecked(1);
            }
        }

        [Fact]
        public void UnitConversionsAndPageSizes()
        {
            // The display stand-in reports 96 dpi.
            Assert.Equal(96f, UnitConverter.HorizontalResolution);
            UnitConverter units = new UnitConverter();
            Assert.Equal(72f, units.ConvertUnit(1, MeasurementUnit.Inch, MeasurementUnit.Point), 3);
            Assert.Equal(96f, units.ToPixels(25.4f, MeasurementUnit.Millimeter), 3);
            Assert.Equal(0.75f, units.ConvertUnit(1, MeasurementUnit.Pixel, MeasurementUnit.Point), 4);
            Assert.Equal(12f, units.ConvertUnit(1, MeasurementUnit.Pica, MeasurementUnit.Point), 3);
            Assert.Equal(2f, new UnitConverter(300).FromPixels(600, MeasurementUnit.Inch), 4);
            Assert.Equal(72f, new Units().Convert(1, DeviceUnit.Inch, DeviceUnit.Point), 3);
            Assert.Equal(96f, Units.xdpi);

            Assert.Equal(new SizeF(595, 842), new SizeF(PageSize.A4.Width, PageSize.A4.Height));
            Assert.Equal(new SizeF(612, 792), new SizeF(PageSize.Letter.Width, PageSize.Letter.Height));
            Assert.Equal(PageSizeUnit.Point, PageSize.Legal.Unit);
            Assert.Equal(PageSizeUnit.Point, new PageMargins(1, 2, 3, 4).Unit);
        }

        [Fact]
        public void SampleHtmlToImageBasicConvertsUrlAndString()
        {
            string exe = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(HtmlToPdfTests).Assembly.Location),
                "../../../../../build/HtmlToImageBasic/bin/Debug/net48/HtmlToImageBasic.exe"));
            TestPages.Run("mono", "\"" + exe + "\" url " + TestPages.Root + " \"" + dir + "\" 500 400 png 90 0 20000");
            Assert.Equal(new Size(500, 400), ImageSize(File.ReadAllBytes(Out("HtmlToImageBasicExample.png"))));

            File.WriteAllText(Out("page.html"), "<p>Sample text</p>");
            TestPages.Run("mono", "\"" + exe + "\" --async html \"" + Out("page.html") + "\" - \"" + dir + "\" 800 600 jpeg 80 0 20000 0,0,120,90");
            Assert.Equal(new Size(120, 90), ImageSize(File.ReadAllBytes(Out("HtmlToImageBasicExample.jpeg"))));
        }
    }
}
