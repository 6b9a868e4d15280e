using System;
using System.IO;
using System.Reflection;
using ComponentPro.IO;
using ComponentPro.Licensing.Common;

namespace ComponentPro.FileSync.Tests
{
    /// <summary>
    /// Temporary folders on disk for one test, with the common licence manager put into its
    /// accepted state by the test's own reflection (DiskFileSystem checks the licence).
    /// </summary>
    sealed class Folders : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "FileSyncTests-" + Guid.NewGuid().ToString("N"));
        public readonly DiskFileSystem Disk;

        public Folders()
        {
            ComponentPro.Tests.CommonLicence.Accept();
            Directory.CreateDirectory(Root);
            Disk = new DiskFileSystem();
            Disk.RestoreFileProperties = true;
        }

        /// <summary>Writes a file (creating its folder) with the given write time.</summary>
        public string Write(string relativePath, string text, DateTime lastWrite)
        {
            string path = Path.Combine(Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            File.SetLastWriteTime(path, lastWrite);
            return path;
        }

        public string Read(string relativePath)
        {
            return File.ReadAllText(Path.Combine(Root, relativePath));
        }

        /// <summary>The info of an existing folder (created if needed).</summary>
        public FileInfoBase Folder(string relativePath)
        {
            string path = Path.Combine(Root, relativePath);
            Directory.CreateDirectory(path);
            return Disk.GetItemInfo(path);
        }

        /// <summary>The info of a file, existing or not.</summary>
        public FileInfoBase File_(string relativePath)
        {
            return Disk.CreateFileInfo(Path.Combine(Root, relativePath), true);
        }

        public void Dispose()
        {
            Disk.Dispose();
            Directory.Delete(Root, true);
        }
    }
}
