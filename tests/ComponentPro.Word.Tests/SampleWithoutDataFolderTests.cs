using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ComponentPro.Word.Tests
{
    /// <summary>
    /// A sample program started from a folder with no WordCommonData above it: the form creates no example, and its
    /// Generate (125, Hyperlink) or Description (123, HTMLtoDOC) button then does nothing, where it threw a
    /// NullReferenceException out of the click. The program's files are copied to a new folder and the form runs in an
    /// application domain based there, so that it looks for its data folder from there, as the program does.
    /// </summary>
    public class SampleWithoutDataFolderTests
    {
        private static string BuiltProgram(string name)
        {
            string relative = Path.Combine("build", name, "bin", "Debug", "net48");
            string path = AppDomain.CurrentDomain.BaseDirectory;
            while (path != null && !File.Exists(Path.Combine(path, relative, name + ".exe")))
                path = Path.GetDirectoryName(path.TrimEnd('/'));
            Assert.NotNull(path);
            return Path.Combine(path, relative);
        }

        [Fact]
        public void HyperlinkGenerateWithoutTheDataFolderDoesNothing()
        {
            Assert.Null(ClickWithoutDataFolder("Hyperlink", "MainForm", "btnGenerate"));
        }

        [Fact]
        public void HtmlToDocDescriptionWithoutTheDataFolderDoesNothing()
        {
            Assert.Null(ClickWithoutDataFolder("HTMLtoDOC", "MyMainForm", "btnDescription"));
        }

        private static Exception ClickWithoutDataFolder(string program, string form, string button)
        {
            string folder = Path.Combine(Path.GetTempPath(), "NoData_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(BuiltProgram(program)))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            string tests = typeof(SampleWithoutDataFolderTests).Assembly.Location;
            File.Copy(tests, Path.Combine(folder, Path.GetFileName(tests)), true);
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                AppDomain domain = AppDomain.CreateDomain(program, null, new AppDomainSetup { ApplicationBase = folder });
                try
                {
                    domain.SetData("click", new[] { program, "ComponentPro.Samples." + form, button });
                    domain.DoCallBack(Click);
                    error = (Exception)domain.GetData("error");
                }
                catch (Exception ex) { error = ex; }
                finally { AppDomain.Unload(domain); }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            try
            {
                thread.Start();
                Assert.True(thread.Join(60000), "The form did not finish.");
            }
            finally
            {
                Directory.Delete(folder, true);
            }
            return error;
        }

        private static void Click()
        {
            try
            {
                string[] click = (string[])AppDomain.CurrentDomain.GetData("click");
                Form form = (Form)Activator.CreateInstance(Assembly.Load(click[0]).GetType(click[1]));
                using (form)
                {
                    form.Show();
                    Application.DoEvents();
                    if (form.GetType().GetProperty("CommonDataPath").GetValue(form) != null)
                        throw new InvalidOperationException("A WordCommonData folder was found above " + AppDomain.CurrentDomain.BaseDirectory);
                    ((Button)form.GetType().GetField(click[2], BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).PerformClick();
                    form.Close();
                }
            }
            catch (Exception ex)
            {
                AppDomain.CurrentDomain.SetData("error", new Exception(ex.GetType().Name + ": " + ex.Message));
            }
        }
    }
}
