namespace ComponentPro.Net
{
	/// <summary>
	/// Specifies whether an execute, read, and/or write permission of an FTP file or folder is available.
	/// </summary>
	/// <remarks>You can combine multiple <see cref="FtpFilePermissions"/> constatns by using binary or operator (|).</remarks>
	public enum FtpFilePermissions
	{
		/// <summary>
		/// Prohibit any of the permissions below for all groups.
		/// </summary>
		None = 0,
		/// <summary>
		/// Allow global execution of the file for 'other/all user' group.
		/// </summary>
		ExecuteGlobal = 1,
		/// <summary>
		/// Allow global write permission of the file for 'other/all user' group.
		/// </summary>
		WriteGlobal = 2,
		/// <summary>
		/// Allow global read permission of the file for 'other/all user' group.
		/// </summary>
		ReadGlobal = 4,
		/// <summary>
		/// Allow execution of the file for the file/folder's user group.
		/// </summary>
		ExecuteSelf = 8,
		/// <summary>
		/// Allow write permission of the file for the file/folder's user group.
		/// </summary>
		WriteSelf = 16,
		/// <summary>
		/// Allow read permission of the file for the file/folder's user group.
		/// </summary>
		ReadSelf = 32,
		/// <summary>
		/// Allow execution of the file for the file/folder's primary user group.
		/// </summary>
		ExecuteGroup = 64,
		/// <summary>
		/// Allow write permission of the file for the file/folder's primary user group.
		/// </summary>
		WriteGroup = 128,
		/// <summary>
		/// Allow read permission of the file for the file/folder's primary user group.
		/// </summary>
		ReadGroup = 256,
		/// <summary>
		/// Allow the combination of all permissions.
		/// </summary>
		All = ExecuteGlobal | WriteGlobal | ReadGlobal | ExecuteSelf | WriteSelf | ReadSelf | ExecuteGroup | WriteGroup | ReadGroup 
	};
}
