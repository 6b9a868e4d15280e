using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading;

namespace ComponentPro.HtmlToPdf.Tests
{
    /// <summary>
    /// The test pages, served by the tests themselves on http://127.0.0.1:16080/; the paths asked for are recorded.
    /// </summary>
    static class TestPages
    {
        public const string Root = "http://127.0.0.1:16080/";
        public const string Refused = "http://127.0.0.1:16081/";
        public static readonly List<string> Requested = new List<string>();
        static HttpListener listener;

        static readonly Dictionary<string, string> Pages = new Dictionary<string, string>
        {
            { "/", "<!DOCTYPE html><html><body><h1>Served heading</h1><p>Served paragraph</p></body></html>" },
            { "/long", "<!DOCTYPE html><html><body>" + string.Concat(System.Linq.Enumerable.Repeat("<p style='height:300px'>Long line</p>", 12)) + "</body></html>" },
            { "/script", "<!DOCTYPE html><html><body><p>Static text</p><script>document.write('<p>Script text</p>')</script></body></html>" },
            { "/ready", "<!DOCTYPE html><html><body><script>var globalVariable = { statusFlag: {} };" +
                "setTimeout(function () { document.body.insertAdjacentHTML('beforeend', '<p>Late text</p>'); globalVariable.statusFlag.status = 'done'; }, 1500);</script></body></html>" },
        };

        public static void Start()
        {
            lock (Requested)
            {
                if (listener != null)
                    return;
                listener = new HttpListener();
                listener.Prefixes.Add(Root);
                listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }
        }

        static void Serve()
        {
            for (;;)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        static void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            lock (Requested)
                Requested.Add(path);
            if (path == "/slow")
                Thread.Sleep(8000);
            string page;
            byte[] body = Encoding.UTF8.GetBytes(Pages.TryGetValue(path, out page) ? page : "<html><body><p>Slow page</p></body></html>");
            context.Response.ContentType = "text/html; charset=utf-8";
            context.Response.StatusCode = page != null || path == "/slow" ? 200 : 404;
            try
            {
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The browser gave up on a slow page.
            }
        }

        /// <summary>Runs a poppler tool (pdftotext, pdfinfo) or a program and returns what it printed.</summary>
        public static string Run(string program, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
