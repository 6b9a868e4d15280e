using System;
using System.IO;
using System.Reflection;
using System.Threading;
using ComponentPro.Licensing.Excel;
using NPOI.SS.UserModel;
using Xunit;

namespace ComponentPro.Excel.Tests
{
    /// <summary>
    /// The tests begin behind the Excel licence check (they set its manager's state by reflection), create the
    /// samples' examples as their forms do, and read the written workbooks back: .xlsx with ClosedXML, .xls with NPOI.
    /// </summary>
    static class ExcelTestSupport
    {
        public static void SetLicence(string key, int isValid)
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            typeof(LicenseManager).GetField("licenseKey", flags).SetValue(null, key);
            typeof(LicenseManager).GetField("isValid", flags).SetValue(null, isValid);
        }

        public static void Accept()
        {
            SetLicence("test", 1);
        }

        /// <summary>A folder of the tree, found from the test's own folder upwards.</summary>
        public static string TreePath(string relative)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory;
            while (path != null && !Directory.Exists(Path.Combine(path, relative)) && !File.Exists(Path.Combine(path, relative)))
            {
                path = Path.GetDirectoryName(path.TrimEnd('/'));
            }
            Assert.NotNull(path);
            return Path.Combine(path, relative);
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "excel-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Creates a sample program's example (its classes are internal) as its form does.</summary>
        public static object CreateExample(string assemblyName, string outputDir)
        {
            Type type = Assembly.Load(assemblyName).GetType("ComponentPro.Samples." + assemblyName + "Example", true);
            return Activator.CreateInstance(type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { TreePath("build/SampleFramework/ExcelCommonData"), outputDir, "ComponentPro.Samples." + assemblyName + "Example.xml" }, null);
        }

        /// <summary>Runs the example with the version its form's list would set; returns the written file.</summary>
        public static string Execute(object example, ExcelVersion version)
        {
            example.GetType().GetProperty("SaveAsFormat").SetValue(example, version);
            string file = (string)example.GetType().GetMethod("Execute").Invoke(example, null);
            return file == null ? null : Local(file);
        }

        /// <summary>The samples join paths with a backslash, as Windows does; this system reads it as a name's part.</summary>
        public static string Local(string path)
        {
            return File.Exists(path) ? path : path.Replace('\\', '/');
        }

        public static IWorkbook ReadXls(string file)
        {
            using (var stream = File.OpenRead(file))
            {
                return new NPOI.HSSF.UserModel.HSSFWorkbook(stream);
            }
        }

        public static IWorkbook ReadXlsx(string file)
        {
            using (var stream = File.OpenRead(file))
            {
                return new NPOI.XSSF.UserModel.XSSFWorkbook(stream);
            }
        }

        /// <summary>A part of a .xlsx package, as text.</summary>
        public static string Part(string file, string name)
        {
            using (var zip = System.IO.Compression.ZipFile.OpenRead(file))
            using (var reader = new StreamReader(zip.GetEntry(name).Open()))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Creates an example page on a UI thread and presses its Generate button once for each step (a step may
        /// first set the page's controls, e.g. <see cref="Check{T}"/>); returns the page, whose OutputFile is in a
        /// new folder.
        /// </summary>
        public static T Generate<T>(int version, params Action<T>[] steps) where T : ExcelExampleExplorer.ExampleControlBase, new()
        {
            T page = null;
            string folder = NewFolder();
            OnUiThread(() =>
            {
                page = new T { ExcelVersion = version };
                page.OutputFile = Path.Combine(folder, typeof(T).Name);
                foreach (var step in steps.Length == 0 ? new Action<T>[] { null } : steps)
                {
                    if (step != null) step(page);
                    page.GenerateButton_Click(null, EventArgs.Empty);
                }
            });
            return page;
        }

        public static object Field(object page, string name)
        {
            return page.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
        }

        /// <summary>Checks one of the page's radio buttons.</summary>
        public static Action<T> Check<T>(string radioButton)
        {
            return page => ((System.Windows.Forms.RadioButton)Field(page, radioButton)).Checked = true;
        }

        private static readonly System.Collections.Concurrent.BlockingCollection<Action> Work = new System.Collections.Concurrent.BlockingCollection<Action>();
        private static Thread _uiThread;
        private static System.Diagnostics.Process _xvfb;

        /// <summary>
        /// Runs the code on the tests' one single-threaded UI thread (the pages are WinForms controls, and Mono's
        /// WinForms keeps to the first UI thread of a process), under an X display: an Xvfb of its own when DISPLAY
        /// is not set.
        /// </summary>
        public static void OnUiThread(Action action)
        {
            lock (Work)
            {
                if (_uiThread == null)
                {
                    if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                    {
                        int display = 190 + new Random().Next(100);
                        _xvfb = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("Xvfb", ":" + display + " -nolisten tcp") { UseShellExecute = false });
                        AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { _xvfb.Kill(); } catch (InvalidOperationException) { } };
                        Thread.Sleep(1500);
                        Environment.SetEnvironmentVariable("DISPLAY", ":" + display);
                    }
                    _uiThread = new Thread(() =>
                    {
                        foreach (Action work in Work.GetConsumingEnumerable()) work();
                    });
                    _uiThread.SetApartmentState(ApartmentState.STA);
                    _uiThread.IsBackground = true;
                    _uiThread.Start();
                }
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                Assert.True(done.Wait(120000), "the UI thread did not finish in time");
            }
            if (error != null) throw new Exception(error.Message, error);
        }
    }
}
