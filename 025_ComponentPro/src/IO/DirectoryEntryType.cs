/*
 * Six internal directory entry kinds, with Empty first and Root last.
 */
using ComponentPro.Globalization;


using System.IO;


namespace ComponentPro.IO {
	internal enum DirectoryEntryType {
		Empty,
		Storage,
		Stream,
		LockBytes,
		Property,
		Root
	}

}
