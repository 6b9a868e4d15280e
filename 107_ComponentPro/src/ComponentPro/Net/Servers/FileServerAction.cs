namespace ComponentPro.Net.Servers
{
	/// <summary>
	/// The FileServerAction enumeration specifies an action requested on the file server.
	/// </summary>	
	public enum FileServerAction
	{
		/// <summary>
		/// Values start at 1, so 0 is not a valid action.
		/// </summary>
		OpenDirectory = 1,
		CreateDirectory,
		DeleteDirectory,
		OpenFile,
		DeleteFile,
		GetItemInfo,
		SetItemInfo
	}
}
