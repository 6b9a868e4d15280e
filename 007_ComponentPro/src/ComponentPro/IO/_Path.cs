/*
 * Lists the directory separator and its alternate, which CmnFileInfo uses to trim trailing
 * separators.
 */
using Windows.Storage;

namespace ComponentPro.IO
{
	partial class _Path
	{
		internal static readonly char[] dirSeps = new[] { DirectorySeparatorChar, AltDirectorySeparatorChar };
	}
}
