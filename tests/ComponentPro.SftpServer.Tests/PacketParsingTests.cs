using System;
using Xunit;

namespace ComponentPro.SftpServer.Tests
{
    // The SSH packets read from and written to the wire buffer, as the transport hands them on.
    public class PacketParsingTests
    {
        private static SshDataBuffer Written(ISshPayload packet)
        {
            SshDataBuffer buffer = new SshDataBuffer();
            packet.WriteTo(buffer);
            return buffer;
        }

        [Fact]
        public void KexInitWrittenByTheServerParsesBackAndNegotiatesInTheClientsOrder()
        {
            KexInitPacket server = new KexInitPacket(
                new[] { "diffie-hellman-group14-sha1", "diffie-hellman-group14-sha256" },
                new[] { "ssh-rsa" }, new[] { "aes128-ctr", "aes256-ctr" }, new[] { "hmac-sha2-256" }, new[] { "none" });
            SshDataBuffer wire = Written(server);
            Assert.Equal(20, wire.ReadByte());
            KexInitPacket parsed = new KexInitPacket(wire);
            Assert.Equal(wire.Count, wire.Index);
            Assert.Equal("diffie-hellman-group14-sha1", parsed.PreferredKeyExchange);

            // A client's list: its first choice that the server holds wins, whatever the server's order.
            SshDataBuffer client = new SshDataBuffer();
            client.Write(new byte[16]);
            foreach (string list in new[] { "curve25519-sha256,diffie-hellman-group14-sha256,diffie-hellman-group14-sha1",
                "rsa-sha2-512,ssh-rsa", "aes256-ctr,aes128-ctr", "aes256-ctr,aes128-ctr", "hmac-sha1", "hmac-sha2-256",
                "none,zlib", "none,zlib", "", "" })
                client.Write(list);
            client.Write(true);
            client.Write(0);
            KexInitPacket clientInit = new KexInitPacket(client);
            Assert.True(clientInit.FirstKexPacketFollows);
            Assert.Equal("diffie-hellman-group14-sha256", server.FindKeyExchangeAlgorithm(clientInit));
            Assert.Equal("ssh-rsa", server.FindServerHostKeyAlgorithm(clientInit));
            Assert.Equal("aes256-ctr", server.FindEncryptionAlgorithmClientToServer(clientInit));
            Assert.Null(server.FindMacAlgorithmClientToServer(clientInit));
            Assert.Equal("hmac-sha2-256", server.FindMacAlgorithmServerToClient(clientInit));
        }

        [Fact]
        public void UserAuthRequestsReadPasswordAndPublicKeyFields()
        {
            SshDataBuffer wire = Written(new UserAuthRequestPacket("test", "ssh-connection", "secret"));
            wire.ReadByte();
            UserAuthRequestPacket password = new UserAuthRequestPacket(wire);
            Assert.Equal("test", password.UserName);
            Assert.Equal("ssh-connection", password.ServiceName);
            Assert.Equal("password", password.MethodName);
            Assert.Equal("secret", password.Password);
            Assert.Null(password.NewPassword);

            // A public key query carries no signature; the signed request does.
            SshDataBuffer query = Written(new UserAuthRequestPacket("test", "ssh-connection", "ssh-rsa", new byte[] { 1, 2, 3 }, null));
            query.ReadByte();
            UserAuthRequestPacket key = new UserAuthRequestPacket(query);
            Assert.Equal("publickey", key.MethodName);
            Assert.Equal(new byte[] { 1, 2, 3 }, key.PublicKey);
            Assert.Null(key.Signature);
            SshDataBuffer signed = Written(new UserAuthRequestPacket("test", "ssh-connection", "ssh-rsa", new byte[] { 1 }, new byte[] { 9, 9 }));
            signed.ReadByte();
            Assert.Equal(new byte[] { 9, 9 }, new UserAuthRequestPacket(signed).Signature);
        }

        [Fact]
        public void ATruncatedPacketIsAProtocolError()
        {
            SshDataBuffer wire = Written(new UserAuthRequestPacket("test", "ssh-connection", "secret"));
            wire.ReadByte();
            wire.Count -= 3;
            SshServerKeyExchangeException error = Assert.Throws<SshServerKeyExchangeException>(() => new UserAuthRequestPacket(wire));
            Assert.Equal(DisconnectReason.ProtocolError, error.Status);
            Assert.Equal(2, (int)DisconnectReason.ProtocolError);
        }

        [Fact]
        public void ADirectTcpipOpenCarriesItsTargetAndOtherChannelsDoNot()
        {
            SshDataBuffer wire = new SshDataBuffer();
            wire.Write("direct-tcpip");
            wire.Write(7);
            wire.WriteUInt32(2097152u);
            wire.WriteUInt32(32768u);
            wire.Write("127.0.0.1");
            wire.Write(14022);
            wire.Write("127.0.0.1");
            wire.Write(50000);
            ChannelOpenPacket open = new ChannelOpenPacket(wire);
            Assert.Equal("127.0.0.1", open.TargetHost);
            Assert.Equal(14022, open.TargetPort);
            Assert.Equal(7, open.SenderChannel);

            SshDataBuffer session = Written(new ChannelOpenPacket("session", 3, 65536u));
            Assert.Equal(90, session.ReadByte());
            ChannelOpenPacket sessionOpen = new ChannelOpenPacket(session);
            Assert.Null(sessionOpen.TargetHost);
            Assert.Equal(3, sessionOpen.SenderChannel);
        }

        [Fact]
        public void MultiplePrecisionIntegersStayPositiveAndMinimal()
        {
            SshDataBuffer wire = new SshDataBuffer();
            wire.WriteMpint(new byte[] { 0, 0, 0x80, 1 });
            wire.WriteMpint(new byte[] { 0, 0x7f });
            wire.WriteMpint(new byte[] { 0 });
            Assert.Equal(new byte[] { 0, 0, 0, 3, 0, 0x80, 1, 0, 0, 0, 1, 0x7f, 0, 0, 0, 0 }, wire.GetUnreadBytes());
            Assert.Equal(new byte[] { 0, 0x80, 1 }, wire.ReadMpint());
        }
    }
}

namespace ComponentPro.SftpServer.Tests
{
    // SFTP file attributes and listing entries in the layouts of protocol versions 3 and 6.
    public class SftpAttributeTests
    {
        private static readonly DateTime Written = new DateTime(2020, 3, 19, 10, 20, 30, DateTimeKind.Utc).AddTicks(2500000);

        private static SftpFileAttributes Attributes(int version)
        {
            SftpAttributeFlags flags = SftpAttributeFlags.Size | SftpAttributeFlags.UidGid | SftpAttributeFlags.Permissions | SftpAttributeFlags.AccessTime | SftpAttributeFlags.CreateTime | SftpAttributeFlags.ModifyTime | SftpAttributeFlags.Acl | SftpAttributeFlags.SubsecondTimes;
            return new SftpFileAttributes(version, flags, 1234, 1000, 100, "owner", "group", 0x81a4u, SftpFileType.Regular, Written, Written, Written);
        }

        [Fact]
        public void Version3WritesIdsAndWholeSecondsAndReadsThemBack()
        {
            SshDataBuffer wire = new SshDataBuffer();
            Attributes(3).WriteTo(wire);
            SftpFileAttributes read = new SftpFileAttributes(wire, 3);
            Assert.Equal(wire.Count, wire.Index);
            Assert.Equal(1234, read.GetSize());
            Assert.Equal(1000, read.GetUid());
            Assert.Equal(0x81a4u, read.GetPermissions());
            Assert.Equal(Written.AddTicks(-2500000), read.GetLastWriteTime());
            // The ACL bit is never written.
            Assert.Equal((SftpAttributeFlags)0, read.GetFlags() & SftpAttributeFlags.Acl);
        }

        [Fact]
        public void Version6WritesTheTypeNamesAndSubsecondTimes()
        {
            SshDataBuffer wire = new SshDataBuffer();
            new SftpNameEntry("a.txt", "-rw-r--r-- a.txt", Attributes(6)).WriteTo(wire);
            Assert.Equal("a.txt", wire.ReadString());
            SftpFileAttributes read = new SftpFileAttributes(wire, 6);
            Assert.Equal(wire.Count, wire.Index);
            Assert.Equal(SftpFileType.Regular, read.GetFileType());
            Assert.Equal(Written, read.GetCreationTime());
            Assert.Equal(Written, read.GetLastAccessTime());
        }
    }
}
