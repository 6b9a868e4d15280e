using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace ComponentPro.Mail.Tests
{
    /// <summary>
    /// Runs a program's form on an STA thread under an X display (an Xvfb of its own when DISPLAY is not set) and
    /// reaches its private controls and handlers by reflection, as a user would through the window.
    /// </summary>
    static class FormDriver
    {
        static Process xvfb;

        public static void EnsureDisplay()
        {
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                return;
            int display = 90 + new Random().Next(100);
            xvfb = Process.Start(new ProcessStartInfo("Xvfb", ":" + display + " -nolisten tcp") { UseShellExecute = false });
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { xvfb.Kill(); } catch (InvalidOperationException) { } };
            Thread.Sleep(1500);
            Environment.SetEnvironmentVariable("DISPLAY", ":" + display);
        }

        public static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static void SetField(object form, string name, object value)
        {
            form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, value);
        }

        public static void Click(object form, string handler)
        {
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        /// <summary>Pumps the form's messages until the condition holds; false after the timeout.</summary>
        public static bool PumpUntil(Func<bool> condition, int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                    return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        static readonly System.Collections.Concurrent.BlockingCollection<Action> work = new System.Collections.Concurrent.BlockingCollection<Action>();
        static Thread uiThread;

        /// <summary>
        /// Runs the body on the one STA thread of the tests (Mono's WinForms marshals to the first UI thread of a
        /// process); a body still running after the timeout fails the test.
        /// </summary>
        public static void RunSta(Action body, int milliseconds)
        {
            EnsureDisplay();
            lock (work)
            {
                if (uiThread == null)
                {
                    uiThread = new Thread(() =>
                    {
                        foreach (Action action in work.GetConsumingEnumerable())
                            action();
                    });
                    uiThread.SetApartmentState(ApartmentState.STA);
                    uiThread.IsBackground = true;
                    uiThread.Start();
                }
            }
            Exception error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            work.Add(() =>
            {
                try
                {
                    body();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                done.Set();
            });
            if (!done.WaitOne(milliseconds))
                throw new TimeoutException("The form did not finish (a message box may be open).");
            if (error != null)
                throw new Exception(error.Message, error);
        }
    }
}
