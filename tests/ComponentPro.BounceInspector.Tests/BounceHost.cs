using System;
using System.IO;
using System.Reflection;
using BounceLicence = ComponentPro.Licensing.BounceInspector.UltimateLicenseManager;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ComponentPro.BounceInspector.Tests
{
    /// <summary>
    /// The tests' own licence state (set by reflection, behind the check) and their hand-made messages in Data/.
    /// </summary>
    static class BounceHost
    {
        public static void Licensed()
        {
            typeof(BounceLicence).GetField("licenseState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1);
        }

        public static string Data(string name)
        {
            return Path.Combine(Path.GetDirectoryName(new Uri(typeof(BounceHost).Assembly.CodeBase).LocalPath), "Data", name);
        }

        /// <summary>Runs the example with the given arguments and returns its exit code and its output.</summary>
        public static string Run(out int code, params string[] args)
        {
            TextWriter saved = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                code = BounceInspectorExample.Program.Main(args);
            }
            finally
            {
                Console.SetOut(saved);
            }
            return output.ToString();
        }
    }
}
