using System;
using System.IO;
using Xunit;

namespace ComponentPro.SftpServer.Tests
{
    // A user's paths stand under the user's root folder and never leave it.
    public class PathRootingTests
    {
        private static readonly PathRules Local = new PathRules(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar, Path.VolumeSeparatorChar, false, Path.GetInvalidPathChars());

        private static string Physical(string path, string root)
        {
            return new RootedPath(path, root, Local).FullPath;
        }

        [Fact]
        public void AVirtualPathMapsUnderTheUsersRoot()
        {
            string root = Path.Combine(Path.GetTempPath(), "sftproot");
            Assert.Equal(Path.Combine(root, "a/b.txt"), Physical("/a/b.txt", root));
            Assert.Equal(Path.Combine(root, "a/../c"), Physical("a/../c", root));
            Assert.Equal(root, Physical("/", root));
        }

        [Fact]
        public void APathAboveTheRootIsRefused()
        {
            string root = Path.Combine(Path.GetTempPath(), "sftproot");
            Assert.Throws<UnauthorizedAccessException>(() => Physical("/../etc/passwd", root));
            Assert.Throws<UnauthorizedAccessException>(() => Physical("a/../../sftproot2/x", root));
            Assert.Throws<UnauthorizedAccessException>(() => Physical("/a/../..", root));
        }

        [Fact]
        public void TheShellsCurrentDirectoryStopsAtTheVirtualRoot()
        {
            Assert.Equal("/home/docs", Local.CombinePath("/home", "docs/./"));
            Assert.Equal("/", Local.CombinePath("/home", "../../.."));
            Assert.Equal("/etc", Local.CombinePath("/home/docs", "/tmp/../etc"));
        }

        [Fact]
        public void APathAccessCheckGrantsOnlyOperationsAllowedAndNoneDenied()
        {
            Func<ComponentPro.Net.Servers.FileSystemOperation, ComponentPro.Net.Servers.PathAccessAuthorizationEventArgs> request = operations =>
                new ComponentPro.Net.Servers.PathAccessAuthorizationEventArgs(null, null, new RootedPath("/a", "/tmp", Local), operations,
                    ComponentPro.Net.Servers.FileServerAction.OpenFile);
            var readWrite = request(ComponentPro.Net.Servers.FileSystemOperation.Read | ComponentPro.Net.Servers.FileSystemOperation.Write);
            Assert.True(readWrite.IsAllowed);
            readWrite.Allow(ComponentPro.Net.Servers.FileSystemOperation.Read);
            Assert.False(readWrite.IsAllowed);
            var read = request(ComponentPro.Net.Servers.FileSystemOperation.Read);
            read.Deny(ComponentPro.Net.Servers.FileSystemOperation.Write);
            Assert.True(read.IsAllowed);
            read.Deny(ComponentPro.Net.Servers.FileSystemOperation.Read | ComponentPro.Net.Servers.FileSystemOperation.Delete);
            Assert.False(read.IsAllowed);
        }
    }
}
