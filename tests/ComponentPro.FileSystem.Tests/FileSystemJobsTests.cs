using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using ComponentPro.IO;
using Xunit;

namespace ComponentPro.FileSystem.Tests
{
    /// <summary>
    /// The file system jobs on a temporary disk folder and in memory.
    /// </summary>
    public class FileSystemJobsTests : IDisposable
    {
        readonly string root;
        readonly DiskFileSystem disk;

        public FileSystemJobsTests()
        {
            ComponentPro.Tests.CommonLicence.Accept();
            root = Path.Combine(Path.GetTempPath(), "fs-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "src", "sub"));
            File.WriteAllText(Path.Combine(root, "src", "a.txt"), "hello");
            File.WriteAllText(Path.Combine(root, "src", "b.log"), "0123456789");
            File.WriteAllText(Path.Combine(root, "src", "sub", "c.txt"), "deep file");
            disk = new DiskFileSystem();
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        string P(params string[] parts)
        {
            return Path.Combine(root, Path.Combine(parts));
        }

        static List<string> Names(IEnumerable<FileInfoBase> items)
        {
            List<string> names = new List<string>();
            foreach (FileInfoBase f in items) names.Add(f.Name);
            names.Sort(StringComparer.Ordinal);
            return names;
        }

        [Fact]
        public void ListAndSearchOnDiskWithSearchCondition()
        {
            FileInfoCollection listed = disk.ListDirectory(P("src"), new NameSearchCondition("*.txt"));
            Assert.Equal(new[] { "a.txt" }, Names(listed));

            FileInfoCollection found = disk.Search(P("src"), true, SearchConditionFileTypes.File, new NameSearchCondition("*.txt"));
            Assert.Equal(new[] { "a.txt", "c.txt" }, Names(found));

            FileInfoCollection big = disk.Search(P("src"), true, SearchConditionFileTypes.File, new SizeSearchCondition(6, 100));
            Assert.Equal(new[] { "b.log", "c.txt" }, Names(big));
        }

        [Fact]
        public void CreateRenameMoveDeleteAndExists()
        {
            disk.CreateDirectory(P("made"));
            Assert.True(disk.DirectoryExists(P("made")));
            disk.Rename(P("src", "a.txt"), P("src", "renamed.txt"));
            Assert.True(disk.FileExists(P("src", "renamed.txt")));
            Assert.False(disk.FileExists(P("src", "a.txt")));
            disk.Move(P("src", "sub"), P("made"));
            Assert.True(File.Exists(P("made", "c.txt")));
            Assert.False(File.Exists(P("src", "sub", "c.txt")));
            disk.DeleteFile(P("made", "c.txt"));
            Assert.False(disk.FileExists(P("made", "c.txt")));
            disk.DeleteDirectory(P("src"), true);
            Assert.False(Directory.Exists(P("src")));
        }

        [Fact]
        public void DirectorySize()
        {
            Assert.Equal(15L, disk.GetDirectorySize(P("src"), false));
            Assert.Equal(24L, disk.GetDirectorySize(P("src"), true));
        }

        [Fact]
        public void CopyDiskToMemoryAndBackWithProgress()
        {
            MemoryFileSystem memory = new MemoryFileSystem();
            List<TransferState> states = new List<TransferState>();
            memory.Progress += (s, e) => states.Add(e.State);
            FileSystemTransferStatistics stats = ComponentPro.IO.FileSystem.TransferFiles(disk, P("src"), memory, "/", new TransferOptions());
            Assert.Equal(3, stats.FilesProcessed);
            Assert.True(memory.FileExists("/sub/c.txt"));
            Assert.Contains(TransferState.FileUploaded, states);

            memory.CopyTo("/a.txt", disk, P("back.txt"));
            Assert.Equal("hello", File.ReadAllText(P("back.txt")));
        }

        [Fact]
        public void FileListOfAFinishedTransferClears()
        {
            FileSystemTransferStatistics stats = ComponentPro.IO.FileSystem.TransferFiles(disk, P("src"), new MemoryFileSystem(), "/", new TransferOptions());
            stats.FileList.Clear();
            Assert.Equal(0, stats.FileList.Count);
        }

        [Fact]
        public void FileListRemovesAnItemWithoutSourceFileInfo()
        {
            ProgressFileList list = new FileSystemTransferStatistics().FileList;
            ProgressFileItem item = new ProgressFileItem(null, null);
            ProgressFileItem removed = null;
            list.ItemRemoved += i => removed = i;
            list.Add(item);
            Assert.True(list.Remove(item));
            Assert.Same(item, removed);
        }

        [Fact]
        public void CopyToRelativeDestinationResolvesOnceAgainstCurrentDirectory()
        {
            MemoryFileSystem memory = new MemoryFileSystem();
            ComponentPro.IO.FileSystem.TransferFiles(disk, P("src"), memory, "/", new TransferOptions());
            string saved = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(root);
            try
            {
                ComponentPro.IO.FileSystem.TransferFiles(memory, "/", new DiskFileSystem(), Path.Combine("ex", "out"), new TransferOptions());
            }
            finally
            {
                Directory.SetCurrentDirectory(saved);
            }
            Assert.Equal("deep file", File.ReadAllText(P("ex", "out", "sub", "c.txt")));
            Assert.False(Directory.Exists(P("ex", "out", "ex")));
        }

        [Fact]
        public void OverwriteConfirmationAndResume()
        {
            MemoryFileSystem memory = new MemoryFileSystem();
            memory.CopyFrom(new MemoryStream(Encoding.ASCII.GetBytes("01234")), "/b.log");
            TransferOptions options = new TransferOptions();
            options.FileOverwriteMode = FileOverwriteMode.Confirm;
            List<TransferConfirmReason> reasons = new List<TransferConfirmReason>();
            disk.TransferConfirm += (s, e) =>
            {
                reasons.Add(e.ConfirmReason);
                if (e.ConfirmReason == TransferConfirmReason.FileAlreadyExists)
                    e.NextAction = TransferConfirmNextActions.ResumeFileTransfer;
            };
            ComponentPro.IO.FileSystem.TransferFiles(disk, P("src"), false, new[] { "b.log" }, memory, "/", options, 0, false);
            Assert.Contains(TransferConfirmReason.FileAlreadyExists, reasons);
            using (Stream s = ((MemoryFileInfo)memory.GetItemInfo("/b.log")).OpenRead(FileShare.Read))
                Assert.Equal("0123456789", new StreamReader(s).ReadToEnd());
        }

        [Fact]
        public void FolderCreationFailureAsksWithTheCreationReason()
        {
            Directory.CreateDirectory(P("dst"));
            File.WriteAllText(P("dst", "sub"), "a file where the folder goes");
            List<TransferConfirmReason> reasons = new List<TransferConfirmReason>();
            disk.TransferConfirm += (s, e) =>
            {
                reasons.Add(e.ConfirmReason);
                e.NextAction = TransferConfirmNextActions.Skip;
            };
            ComponentPro.IO.FileSystem.TransferFiles(disk, P("src"), disk, P("dst"), new TransferOptions());
            Assert.Contains(TransferConfirmReason.DirectoryCreationFailed, reasons);
            Assert.DoesNotContain(TransferConfirmReason.EmptyDirectoryDeletionFailed, reasons);
        }

        // A source that hands out three bytes a read, as a network stream may, and that may not know its length.
        class Trickle : MemoryStream
        {
            readonly bool seekable;
            public Trickle(string text, bool seekable) : base(Encoding.ASCII.GetBytes(text)) { this.seekable = seekable; }
            public override bool CanSeek { get { return seekable; } }
            public override long Length { get { if (!seekable) throw new NotSupportedException(); return base.Length; } }
            public override int Read(byte[] buffer, int offset, int count) { return base.Read(buffer, offset, Math.Min(count, 3)); }
        }

        [Fact]
        public void CopyFromStreamsWithShortReadsAndUnknownLengths()
        {
            MemoryFileSystem memory = new MemoryFileSystem();
            Assert.Equal(10L, memory.CopyFrom(new Trickle("0123456789", true), "/known.log"));
            Assert.Equal(10L, memory.CopyFrom(new Trickle("0123456789", false), "/unknown.log"));
            using (Stream s = ((MemoryFileInfo)memory.GetItemInfo("/unknown.log")).OpenRead(FileShare.Read))
                Assert.Equal("0123456789", new StreamReader(s).ReadToEnd());
        }

        [Fact]
        public void Checksum()
        {
            Checksum crc = disk.GetFileChecksum(FileChecksumType.Crc, P("src", "a.txt"));
            Checksum md5 = disk.GetFileChecksum(FileChecksumType.MD5, P("src", "a.txt"));
            Assert.Equal("3610a686", crc.ToString().ToLowerInvariant());
            Assert.Equal("5d41402abc4b2a76b9719d911017c592", md5.ToString().ToLowerInvariant());
            Assert.True(md5 == new Checksum(FileChecksumType.MD5, "5D41402ABC4B2A76B9719D911017C592"));
        }

        [Fact]
        public void MoveRemovesTheEmptiedSourceFolders()
        {
            Directory.CreateDirectory(P("src", "sub", "deep"));
            File.WriteAllText(P("src", "sub", "deep", "d.txt"), "deeper");
            Directory.CreateDirectory(P("dst"));
            disk.Move(P("src"), P("dst"));
            Assert.Equal("deeper", File.ReadAllText(P("dst", "sub", "deep", "d.txt")));
            Assert.Empty(Directory.GetFileSystemEntries(P("src")));
        }

        [Fact]
        public void ExampleChecksumTakesTheTypeByName()
        {
            StringWriter output = new StringWriter();
            TextWriter saved = Console.Out;
            Console.SetOut(output);
            try
            {
                Assembly.Load("FileSystemExample").EntryPoint.Invoke(null, new object[] { new[] { "checksum", P("src", "a.txt"), "MD5" } });
            }
            finally
            {
                Console.SetOut(saved);
            }
            Assert.Equal("5d41402abc4b2a76b9719d911017c592", output.ToString().Trim().ToLowerInvariant());
        }

        [Fact]
        public void QuickSynchronizeTwoFolders()
        {
            Directory.CreateDirectory(P("dst"));
            File.WriteAllText(P("dst", "extra.txt"), "x");
            QuickSyncOptions options = new QuickSyncOptions();
            options.AllowDeletion = true;
            options.Recursive = true;
            disk.QuickSynchronize(disk, P("src"), P("dst"), true, options);
            Assert.True(File.Exists(P("dst", "a.txt")));
            Assert.True(File.Exists(P("dst", "sub", "c.txt")));
            Assert.False(File.Exists(P("dst", "extra.txt")));
        }

        [Fact]
        public void MoveWithNameConditionLeavesOtherFiles()
        {
            Directory.CreateDirectory(P("dst"));
            disk.Move(P("src") + Path.DirectorySeparatorChar, P("dst"), new NameSearchCondition("*.txt"));
            Assert.True(File.Exists(P("src", "b.log")));
            Assert.Equal("hello", File.ReadAllText(P("dst", "src", "a.txt")));
        }

        [Fact]
        public void DeleteDirectoryAsyncNonRecursiveKeepsSubdirectories()
        {
            Record.Exception(() => disk.DeleteDirectoryAsync(P("src"), false).Wait());
            Assert.Equal("deep file", File.ReadAllText(P("src", "sub", "c.txt")));
        }

        [Fact]
        public void RenameModeNamesTheCopyWithOneDot()
        {
            Directory.CreateDirectory(P("dst"));
            File.WriteAllText(P("dst", "b.log"), "old");
            TransferOptions options = new TransferOptions(new NameSearchCondition("b.log"), FileOverwriteMode.Rename);
            ComponentPro.IO.FileSystem.TransferFiles(disk, P("src"), false, null, disk, P("dst"), options);
            Assert.Equal("0123456789", File.ReadAllText(P("dst", "b(1).log")));
        }

        [Fact]
        public void ResumeUploadAppendsOnlyTheMissingTail()
        {
            MemoryFileSystem memory = new MemoryFileSystem();
            memory.CopyFrom(new MemoryStream(Encoding.ASCII.GetBytes("01234")), "/r.log");
            MethodInfo resume = typeof(ComponentPro.IO.FileSystem).GetMethod("ResumeCopyFromStream", BindingFlags.NonPublic | BindingFlags.Static);
            resume.Invoke(null, new object[] { new MemoryStream(Encoding.ASCII.GetBytes("0123456789")), memory, "/r.log", null });
            using (Stream s = ((MemoryFileInfo)memory.GetItemInfo("/r.log")).OpenRead(FileShare.Read))
                Assert.Equal("0123456789", new StreamReader(s).ReadToEnd());
        }
    }
}
