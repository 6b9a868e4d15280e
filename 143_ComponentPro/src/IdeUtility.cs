/// <summary>
/// Where the Visual Studio help tools stand and how they are run. Help Viewer 1.0 (Visual Studio
/// 2010) installs under the native Program Files folder, the later Help Viewers under the 32-bit
/// one.
/// </summary>
class IdeUtility
{
	public static string ToolVSFolder
	{
		get { return ProcessUtil.ProgramFiles64; }
	}

	public static string ToolVS2012AndAfterFolder
	{
		get { return ProcessUtil.ProgramFiles32; }
	}

	public static bool ExecuteArgs(string fileName, string arguments)
	{
		return ProcessUtil.Run(fileName, arguments);
	}
}
