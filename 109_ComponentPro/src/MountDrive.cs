using System.Collections.Generic;
using System.IO.FileSystem\u0031.Adapters.Contracts;
using System.IO.FileSystem\u0031.Contracts;
using System.IO.FileSystem\u0031.Shared;

namespace System.Buffers\u0031
{
	internal partial class MountDrive : DelegationFileSystemAdapter
	{
		private readonly string uncHostName;
		private readonly string basePath;
		private readonly IPathProcessor pathProcessor;
		private readonly IPathProcessor basePathProcessor;
		private readonly IFileSystem baseFileSystem;

		public MountDrive (string pBase, IFileSystem pBaseSystem)
		{
			baseFileSystem = pBaseSystem;

			pathProcessor = pBaseSystem.get_Processor();
			// The virtual side always uses '/' separators, independent of the underlying file
			// system's processor.
			basePathProcessor = ProcessorUnit (pathProcessor);
			
			// Interpret the UNC path if the base path is an UNC one
			if (pBase.StartsWith ("\\\\"))
			{
				// Searching from index 2 skips the leading two backslashes, so for a path of the
				// form two backslashes, host, backslash, share this finds the backslash after the
				// host.
				int separatorPos = pBase.IndexOf ('\\', 2);
				if (separatorPos < 0)
				{
					// error - there's just \\host in the UNC path - no shared resource name
					throw new ArgumentException ("Invalid UNC path.", "basePath");
				}

				// looks like proper UNC - store UNC host name separately and set the base path string
				// to the remainder
				this.uncHostName = pBase.Substring (0, separatorPos);
				
				// The remainder keeps its leading backslash, so the base becomes the share path
				// starting at the separator.
				pBase = pBase.Substring (separatorPos);
				
				if (uncHostName == string.Empty
				    || uncHostName == "?"
				    || pBase == string.Empty)
				{
					throw new ArgumentException ("Invalid UNC path.", "basePath");
				}
			}
			else
			{
				// not UNC path specified - simply clear the host name field
				this.uncHostName = string.Empty;
			}
			
			// Note that we don't perform existence check of the base path - because virtual file systems might not
			// necessarily hold the files on the physical disk all the time - for example it could require to download
			// them from the Network first. 
			this.basePath = pathProcessor.GetFullPath (pBase).TrimEnd(pathProcessor.DirectorySeparatorChar);
		}
		
		public MountedPath GetMountPath (string pPath)
		{
			return new MountedPath(pPath, basePath, pathProcessor);
		}
		
		public IPathProcessor GetPathProcessor ()
		{
			return pathProcessor;
		}

		private static IPathProcessor ProcessorUnit (IPathProcessor pPathProcessor)
		{
			// Characters reported as invalid in file names are treated as invalid here, except
			// '/', '?' and '*', which are left usable as separator and wildcards.
			const char directorySeparatorChar = '/';
			char directorySeparatorCharInVolumeDirectorySeparatorCharSeparator = '/';
			var volumeDirectorySeparatorChars = pPathProcessor.VolumeSeparatorChars();
			var invalidFileNameExcludingColon = new List<char> ();

			foreach (var item in System.IO.Path.GetInvalidFileNameChars ())
			{
				if (item == directorySeparatorChar || item == '?'
					|| item == '*') continue;
				
				// A backslash that is not a volume separator becomes the alternate separator
				// instead of an invalid character.
				if (item == '\\' && Array.IndexOf (volumeDirectorySeparatorChars, item) < 0)
				{
					directorySeparatorCharInVolumeDirectorySeparatorCharSeparator = item;
				}
				else
				{
					invalidFileNameExcludingColon.Add (item);
				}
			}

			return new PathProcessor (
				directorySeparatorChar, 
				directorySeparatorCharInVolumeDirectorySeparatorCharSeparator, 
				directorySeparatorChar, 
				true,
				invalidFileNameExcludingColon.ToArray ()
				);
		}

		public override void DeleteDirectory (string pPath)
		{
			pPath = this.WrrapMnt (pPath, true);
			baseFileSystem.DeleteDirectory (pPath);
		}
		
		public override IPathProcessor get_Processor ()
		{
			return basePathProcessor;
		}

		public override void DeleteFile (string pPath)
		{
			pPath = this.WrrapMnt (pPath, true);
			baseFileSystem.DeleteFile (pPath);
		}

		public override void CreateDirectory (string pPath)
		{
			pPath = this.WrrapMnt (pPath, true);
			baseFileSystem.CreateDirectory (pPath);
		}

		public override EntryData? EnteroperableEntryProvider (string pPath)
		{
			// Passing false lets mapping fail with null, which is reported as no entry rather than
			// an exception.
			var mountedPath = this.WrrapMnt (pPath, false);
			if (mountedPath is null) return null;

			var entry = baseFileSystem.EnteroperableEntryProvider (mountedPath);
			// The mount root maps onto the base folder, whose own name would otherwise appear; it
			// is reported as "." instead.
			if (entry != null && pPath == "/")
			{
				entry.SeldaniaString1 = ".";
			}
			return entry;
		}

		public override DirectoryHandle OpenDirectoryHandle (string pPath, string pPattern)
		{
			pPath = this.WrrapMnt (pPath, true);
			return baseFileSystem.OpenDirectoryHandle (pPath, pPattern);
		}

		public override FileHandle OpenFileHandle (string pPath, FileOpeningMode pMode, FileOpeningAccess pAccess)
		{
			pPath = this.WrrapMnt (pPath, true);
			return baseFileSystem.OpenFileHandle (pPath, pMode, pAccess);
		}

		public override void SetEntryData (string pPath, EntryData pData)
		{
			pPath = this.WrrapMnt (pPath, true);
			baseFileSystem.SetEntryData (pPath, pData);
		}
	}
}
