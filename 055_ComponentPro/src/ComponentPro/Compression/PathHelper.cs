namespace ComponentPro.Compression
{
	/// <summary>
	/// Cleans the item names read from a ZIP central directory or from tar headers.
	/// </summary>
	internal static class PathHelper
	{
		/// <summary>
		/// Returns the stored name with '/' separators. Names written on MS-DOS (0), OS/2 HPFS (6), Windows NTFS (10)
		/// and VFAT (14) hosts may use '\' as their separator.
		/// </summary>
		public static string CleanPath(string name, int hostSystem)
		{
			if (hostSystem == 0 || hostSystem == 6 || hostSystem == 10 || hostSystem == 14)
				return name.Replace('\\', '/');
			return name;
		}

		/// <summary>
		/// Returns a stored name relative to the archive root: '/' separators, without the leading "./" and "/" that
		/// tar writes ("./dir/file"). The archive root itself ("./") gives an empty name.
		/// </summary>
		public static string NormalizeName(string name, int hostSystem)
		{
			name = CleanPath(name, hostSystem).TrimStart('/');
			while (name.StartsWith("./", System.StringComparison.Ordinal))
				name = name.Substring(2).TrimStart('/');
			return name == "." ? string.Empty : name;
		}
	}
}
