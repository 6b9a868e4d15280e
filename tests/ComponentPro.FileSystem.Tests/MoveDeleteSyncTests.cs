using System;
using System.IO;
using System.Reflection;
using System.Text;
using ComponentPro.IO;
using Xunit;

namespace ComponentPro.FileSystem.Tests
{
    /// <summary>
    /// Moves, deletes, renames and resumes that must keep what the caller did not ask to touch.
    /// </summary>
    public class MoveDeleteSyncTests : IDisposable
    {
        readonly string root;
        readonly DiskFileSystem disk;

        public MoveDeleteSyncTests()
        {
            ComponentPro.Tests.CommonLicence.Accept();
            root = Path.Combine(Path.GetTempPath(), "fs-mds-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "src", "sub"));
            File.WriteAllText(Path.Combine(root, "src", "a.txt"), "top");
            File.WriteAllText(Path.Combine(root, "src", "b.log"), "log");
            File.WriteAllText(Path.Combine(root, "src", "sub", "a.txt"), "nested");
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

        [Fact]
        public void MoveWithNameConditionLeavesOtherFiles()
        {
            Directory.CreateDirectory(P("dst"));
            disk.Move(P("src") + Path.DirectorySeparatorChar, P("dst"), new NameSearchCondition("*.txt"));
            Assert.True(File.Exists(P("src", "b.log")));
            Assert.Equal("top", File.ReadAllText(P("dst", "src", "a.txt")));
        }

        [Fact]
        public void DeleteDirectoryAsyncNonRecursiveKeepsSubdirectories()
        {
            Record.Exception(() => disk.DeleteDirectoryAsync(P("src"), false).Wait());
            Assert.Equal("nested", File.ReadAllText(P("src", "sub", "a.txt")));
        }

        [Fact]
        public void RenameModeNamesTheCopyWithOneDot()
        {
            Directory.CreateDirectory(P("dst"));
            File.WriteAllText(P("dst", "b.log"), "old");
            TransferOptions options = new TransferOptions(new NameSearchCondition("b.log"), FileOverwriteMode.Rename);
            ComponentPro.IO.FileSystem.TransferFiles(disk, P("src"), false, null, disk, P("dst"), options);
            Assert.Equal("log", File.ReadAllText(P("dst", "b(1).log")));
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
