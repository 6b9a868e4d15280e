/*
 * Runs the FtpSamples console client through reflection, with standard input replaced by a script.
 * It checks that an empty line and a line of blanks are passed over before quit ends the loop with
 * its farewell text. Both console streams are restored in finally, even if Main throws.
 */
using System;
using System.IO;
using System.Reflection;
using ComponentPro.Tests;
using Xunit;

namespace ComponentPro.Ftp.Tests
{
    // Program 120 (FtpSamples), its command loop typed into through the console.
    public class FtpSamplesTests
    {
        [Fact]
        public void AnEmptyCommandLineDoesNothing()
        {
            CommonLicence.Accept();
            MethodInfo main = Assembly.Load("FtpSamples").GetType("FtpSamples.FtpConsoleClient").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            TextReader input = Console.In;
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetIn(new StringReader("\n  \nquit\n"));
            Console.SetOut(output);
            try
            {
                main.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(console);
            }
            Assert.Contains("Thanks for using", output.ToString());
        }
    }
}
