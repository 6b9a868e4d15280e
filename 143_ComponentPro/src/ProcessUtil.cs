/*
 * Runs external programs synchronously and resolves the Program Files directories. Run starts a
 * process without the shell and captures its standard output. It counts a zero exit code as
 * success, and returns and prints the output only on failure. Both Program Files paths are looked
 * up once and cached in static fields, and the 32-bit path is derived from the 64-bit one.
 */
using System;
using System.Diagnostics;

class ProcessUtil
{
	static string programfiles;
	static string programfiles64;

	public static bool Run(string fileName, string arguments)
	{
		string output;
		int ret;
		return Run(fileName, arguments, out output, out ret);
	}

	public static bool Run(string fileName, string arguments, out string output, out int exitCode)
	{
		System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(fileName);
		info.Arguments = arguments;
		info.RedirectStandardOutput = true;
		info.WindowStyle = ProcessWindowStyle.Normal;
		info.UseShellExecute = false;
		
		// On success, output stays null, so callers get text only from a failing run.
		output = null;

		Process p = Process.Start(info);
		System.IO.StreamReader stdOut = p.StandardOutput;

		// Standard output is read to the end before waiting, so the child cannot stall on a full
		// pipe buffer.
		string stdOutText = stdOut.ReadToEnd();
		p.WaitForExit();
		if (p.HasExited)
		{
			exitCode = p.ExitCode;
			if (p.ExitCode != 0)
			{
				output = stdOutText;
				System.Console.WriteLine(output);
				return false;
			}
		}
		else
		{
			exitCode = -1;
		}

		return true;
	}

	public static string ProgramFiles32
	{
		get
		{
			if (programfiles==null)
			{
				// For example, if the base is C:\Program Files and C:\Program Files (x86) exists,
				// the result is the (x86) folder; otherwise it equals ProgramFiles64.
				programfiles = ProgramFiles64;

				if (System.IO.Directory.Exists(programfiles+" (x86)"))
				{
					programfiles +=" (x86)";
				}
			}

			return programfiles;
		}
	}

	public static string ProgramFiles64
	{
		get
		{
			if (programfiles64==null)
			{
				// An unset variable yields null, which is not cached, so the lookup repeats on the
				// next call.
				programfiles64 = Environment.GetEnvironmentVariable("programfiles");
			}

			return programfiles64;
		}
	}
}
