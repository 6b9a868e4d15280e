using System;
using System.IO;
using System.Text;
using ComponentPro.IO;
using ComponentPro.Net;
using Xunit;

namespace ComponentPro.Sftp.Tests
{
    /// <summary>The SFTP wire family: attribute and name parsing, status replies, writing; and the client's path rules.</summary>
    public class SftpWireTests
    {
        static byte[] Packet(Action<SftpPacketWriter> write)
        {
            SftpPacketWriter writer = new SftpPacketWriter();
            write(writer);
            return writer.ToArray();
        }

        // SSH_FILEXFER_ATTR_SIZE | UIDGID | PERMISSIONS | ACMODTIME (version 3 layout)
        static void WriteAttributes(SftpPacketWriter w, long size, uint permissions, uint mtime)
        {
            SftpPacket.Write(w, 0x0Fu);
            SftpPacket.Write(w, size);
            SftpPacket.Write(w, 1000u);
            SftpPacket.Write(w, 1000u);
            SftpPacket.Write(w, permissions);
            SftpPacket.Write(w, mtime - 60);
            SftpPacket.Write(w, mtime);
        }

        [Fact]
        public void ParsesVersion3AttributesAndWritesThemBack()
        {
            uint mtime = 1700000000;
            byte[] data = Packet(w => WriteAttributes(w, 123456789012L, 0x81A4, mtime));
            SftpFileAttributes attributes = new SftpFileAttributes(new SftpPacketReader(data, 0, data.Length, Encoding.UTF8), 3);
            Assert.Equal(123456789012L, attributes.Size);
            Assert.Equal(1000, attributes.UserId);
            Assert.Equal(new DateTime(1970, 1, 1).AddSeconds(mtime).ToLocalTime(), attributes.LastWriteTime);
            Assert.Equal(0x81A4u, attributes.RawPermissions);
            byte[] version = { 2, 0, 0, 0, 3 };
            byte[] written = Packet(w => attributes.Write(w, new SftpVersionResponse(version, 0, 5, Encoding.UTF8)));
            Assert.Equal(data, written);
        }

        [Fact]
        public void ParsesANameReplyIntoItemsUnderItsFolder()
        {
            SftpHost.AcceptLicence();
            ComponentPro.Net.Sftp client = new ComponentPro.Net.Sftp();
            byte[] data = Packet(w =>
            {
                SftpPacket.Write(w, (byte)104);
                SftpPacket.Write(w, 7u);
                SftpPacket.Write(w, 2u);
                SftpPacket.Write(w, "notes.txt");
                SftpPacket.Write(w, "-rw-r--r--    1 u  g   42 Jan  1 00:00 notes.txt");
                WriteAttributes(w, 42, 0x81A4, 1700000000);
                SftpPacket.Write(w, "sub");
                SftpPacket.Write(w, "drwxr-xr-x    2 u  g 4096 Jan  1 00:00 sub");
                WriteAttributes(w, 4096, 0x41ED, 1700000000);
            });
            FxpSftpPacketName name = new FxpSftpPacketName(client, "/home/u", data, 0, data.Length, Encoding.UTF8, 3, false);
            Assert.Equal(7u, name.RequestId);
            Assert.Equal(2, name.Items.Length);
            Assert.Equal("notes.txt", name.Items[0].Name);
            Assert.Equal("/home/u/notes.txt", name.Items[0].FullName);
            Assert.True(name.Items[0].IsFile);
            Assert.Equal(42, name.Items[0].Length);
            Assert.True(name.Items[1].IsDirectory);
            Assert.StartsWith("drwxr-xr-x", name.Items[1].GetListingLine(DateTime.Now));
        }

        [Fact]
        public void ReadsAStatusWithAndWithoutItsMessageAndMapsTheCode()
        {
            byte[] full = Packet(w => { SftpPacket.Write(w, (byte)101); SftpPacket.Write(w, 9u); SftpPacket.Write(w, 2u); SftpPacket.Write(w, "No such file"); });
            SftpStatusResponse status = new SftpStatusResponse(full, 0, full.Length, Encoding.UTF8);
            Assert.Equal(2u, status.Code);
            Assert.Equal("No such file", status.Message);
            Assert.Equal(SftpErrorCode.NoSuchFile, new SftpException(status).Code);
            byte[] bare = Packet(w => { SftpPacket.Write(w, (byte)101); SftpPacket.Write(w, 9u); SftpPacket.Write(w, 3u); });
            Assert.Equal("", new SftpStatusResponse(bare, 0, bare.Length, Encoding.UTF8).Message);
            Assert.Throws<InvalidOperationException>(() => new SftpStatusResponse(new byte[] { 103, 0, 0, 0, 9 }, 0, 5, Encoding.UTF8));
        }

        [Fact]
        public void ReaderRefusesDataPastTheEnd()
        {
            byte[] data = Packet(w => { SftpPacket.Write(w, 5u); w.WriteRaw(new byte[] { 1, 2 }, 0, 2); });
            SftpPacketReader reader = new SftpPacketReader(data, 0, data.Length, Encoding.UTF8);
            Assert.Throws<InvalidOperationException>(() => reader.ReadBinary());
        }

        [Theory]
        [InlineData("/home/u", "a.txt", "/home/u/a.txt")]
        [InlineData("/home/u/", "sub/../b.txt", "/home/u/b.txt")]
        [InlineData("/home/u", "/etc/./x", "/etc/x")]
        [InlineData("/", "../..", "/")]
        [InlineData("/home/u", "sub/", "/home/u/sub/")]
        public void ResolvesPathsAgainstTheCurrentFolder(string current, string path, string expected)
        {
            SftpHost.AcceptLicence();
            ComponentPro.Net.Sftp client = new ComponentPro.Net.Sftp();
            Assert.Equal(expected, client.ResolvePath(current, path, true));
        }
    }
}
