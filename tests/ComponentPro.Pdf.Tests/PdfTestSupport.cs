using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using ComponentPro.Licensing.Pdf;
using Xunit;

namespace ComponentPro.Pdf.Tests
{
    /// <summary>
    /// The tests begin behind the PDF licence check: they put its manager into the state they need
    /// themselves, by reflection on its private fields. They also find the tree's folders and check
    /// the written files with qpdf.
    /// </summary>
    static class PdfTestSupport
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

        /// <summary>
        /// A folder of the tree (e.g. "build/SampleFramework/PdfCommonData"), found from the test's
        /// own folder upwards.
        /// </summary>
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
            string folder = Path.Combine(Path.GetTempPath(), "pdf-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Runs a tool and returns its output; fails the test when it exits with an error (qpdf
        /// exits with 3 for warnings, which fail too).
        /// </summary>
        public static string Run(string tool, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo(tool, string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, tool + " failed: " + output);
                return output;
            }
        }

        /// <summary>
        /// Creates an example of a sample program (its classes are internal) as its form does.
        /// </summary>
        public static object CreateExample(string assemblyName, string outputDir)
        {
            Type type = Assembly.Load(assemblyName).GetType("ComponentPro.Samples." + assemblyName + "Example", true);
            return Activator.CreateInstance(type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { TreePath("build/SampleFramework/PdfCommonData"), outputDir, "ComponentPro.Samples." + assemblyName + "Example.xml" }, null);
        }

        public static object Call(object target, string method)
        {
            return target.GetType().GetMethod(method).Invoke(target, null);
        }

        public static void Set(object target, string property, object value)
        {
            target.GetType().GetProperty(property).SetValue(target, value);
        }
    }
}
