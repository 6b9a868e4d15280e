using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Agilent.Instrumentation.Framework.UI.Tests
{
    /// <summary>
    /// Runs examples/InstrumentUI on an X display of its own: it builds the controls, drives them, prints the broker events it
    /// receives, then serves remote commands on 127.0.0.1 until a remote "app:quit" (or its hold time) ends it.
    /// </summary>
    public sealed class InstrumentUIExample : IDisposable
    {
        public const int Port = 16230;

        /// <summary>
        /// The tests that make controls in this process share one collection with the program: its display is set before
        /// the first control opens this process's X connection, which the screen pictures are taken through.
        /// </summary>
        public const string Collection = "InstrumentUI";

        private readonly Process process;
        private readonly Process xvfb;
        private readonly List<string> lines = new List<string>();
        private readonly List<string> errors = new List<string>();

        public InstrumentUIExample()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "ComponentPro.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            string exeDir = Path.Combine(dir, "examples", "InstrumentUI", "bin", "Debug", "net48");
            // The tests click with the pointer and take pictures of the screen: the program gets an X display of its
            // own, where no other test's window covers it (Xvfb writes the number it took once it listens).
            xvfb = new Process { StartInfo = new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp -noreset") { UseShellExecute = false, RedirectStandardOutput = true } };
            xvfb.Start();
            Environment.SetEnvironmentVariable("DISPLAY", ":" + xvfb.StandardOutput.ReadLine());
            ProcessStartInfo start = new ProcessStartInfo("mono", "InstrumentUI.exe --port " + Port + " --hold 120");
            start.WorkingDirectory = exeDir;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            process = new Process { StartInfo = start };
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) { lines.Add(e.Data); Monitor.PulseAll(lines); } };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (lines) errors.Add(e.Data); };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            WaitFor(l => l == "driven", 90);
            string[] window = Xdo("search --name \"^Instrument UI$\" getwindowgeometry --shell").Split('\n');
            Form = new Point(int.Parse(window.First(l => l.StartsWith("X=")).Substring(2)), int.Parse(window.First(l => l.StartsWith("Y=")).Substring(2)));
        }

        /// <summary>The screen point of the form's top left corner (the controls' layout places are from it).</summary>
        public Point Form { get; }

        /// <summary>Runs xdotool and gives what it prints.</summary>
        public string Xdo(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process xdo = Process.Start(info))
            {
                string output = xdo.StandardOutput.ReadToEnd();
                xdo.WaitForExit();
                return output;
            }
        }

        /// <summary>A picture of a part of the form, as it shows on the display.</summary>
        public Bitmap Picture(Rectangle onForm)
        {
            Bitmap picture = new Bitmap(onForm.Width, onForm.Height);
            using (Graphics g = Graphics.FromImage(picture))
                g.CopyFromScreen(Form.X + onForm.X, Form.Y + onForm.Y, 0, 0, onForm.Size);
            return picture;
        }

        public string[] Lines
        {
            get { lock (lines) return lines.ToArray(); }
        }

        /// <summary>Waits until a printed line matches.</summary>
        public string WaitFor(Func<string, bool> match, int seconds)
        {
            DateTime until = DateTime.UtcNow.AddSeconds(seconds);
            lock (lines)
            {
                while (true)
                {
                    string found = lines.FirstOrDefault(match);
                    if (found != null)
                        return found;
                    TimeSpan left = until - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || process.HasExited && !Monitor.Wait(lines, 500))
                        throw new TimeoutException("no such line; output:\n" + string.Join("\n", lines) + "\nerrors:\n" + string.Join("\n", errors));
                    Monitor.Wait(lines, left < TimeSpan.FromSeconds(1) ? left : TimeSpan.FromSeconds(1));
                }
            }
        }

        public int Count(string line)
        {
            return Lines.Count(l => l == line);
        }

        public void Dispose()
        {
            try
            {
                using (var client = new RemoteInterface.Tests.RemoteClient(Port))
                    client.Send("pc:1:app:quit");
            }
            catch (Exception) { }
            if (!process.WaitForExit(30000))
                process.Kill();
            process.Dispose();
            xvfb.Kill();
            xvfb.Dispose();
        }
    }

    [CollectionDefinition(InstrumentUIExample.Collection)]
    public class InstrumentUICollection : ICollectionFixture<InstrumentUIExample>
    {
    }
}
