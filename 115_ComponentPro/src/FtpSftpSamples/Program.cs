using System;
using System.Windows.Forms;

using ComponentPro.Licensing;
using ComponentPro.IO;

namespace FtpSftpSamples
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Must be called before any library object is created.
			ComponentPro.Licensing.Common.LicenseManager.SetLicenseKey("{TrialLicenseKey}");

			CustomMemoryFileSystem memoryFileSystem = new CustomMemoryFileSystem();
			TransferOptions transferOptions = new TransferOptions();

			// Copying files from the disk file system to the memory file system
			FileSystem.TransferFiles(DiskFileSystem.Default, "", memoryFileSystem, "/", transferOptions);
			
			//You can almost use methods just like on disk file systems, since memory file system inherits from file system class.
			Console.WriteLine("Files in the custom file system:");
			// Lists only the top level of the memory file system, not the files inside copied
			// subfolders.
			FileInfoCollection fileInfoCollection = memoryFileSystem.ListDirectory("/");
			foreach (FileInfoBase fileInfo in fileInfoCollection)
				Console.WriteLine(fileInfo.FullName);

			memoryFileSystem.Dispose();
		}
	}
}
