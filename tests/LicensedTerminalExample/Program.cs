// Test helper: runs examples/Terminal's Main in a process of its own behind the terminal's licence check, for the
// tests that need such a process (a preloaded library, an X display). As the tests begin, its own code puts the
// licence manager into its licensed state by reflection, then it hands the example its arguments in the same
// AppDomain.
using System.Reflection;
using ComponentPro.Licensing.Ssh;

namespace ComponentPro.Terminal.Tests
{
    internal static class LicensedTerminalExample
    {
        private static int Main(string[] args)
        {
            typeof(UltimateLicenseManager).GetField("licenseState", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 1);
            return (int)Assembly.Load("TerminalExample").EntryPoint.Invoke(null, new object[] { args });
        }
    }
}
