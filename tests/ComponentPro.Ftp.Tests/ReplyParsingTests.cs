using System;
using System.Net;
using ComponentPro.Net;
using Xunit;

namespace ComponentPro.Ftp.Tests
{
    /// <summary>The reply model and the reply parsers the client's commands rest on.</summary>
    public class ReplyParsingTests
    {
        [Fact]
        public void ReplyLineGivesCodeGroupAndDescription()
        {
            var response = new FtpResponse();
            response.Parse("226 Transfer complete\r\n", 23);
            Assert.Equal(226, response.Code);
            Assert.Equal(2, response.Group);
            Assert.Equal("Transfer complete", response.Description);
        }

        [Fact]
        public void MalformedReplyLinesAreRefused()
        {
            var response = new FtpResponse();
            var error = Assert.Throws<FtpException>(() => response.Parse("ok", 2));
            Assert.Equal(FtpExceptionStatus.InvalidResponse, error.Status);
            Assert.Throws<FtpException>(() => response.Parse("099 too low", 11));
            Assert.Throws<ArgumentOutOfRangeException>(() => new FtpResponse(600, "x", null));
        }

        [Fact]
        public void QuotedPathOfPwdAndMkdirReplies()
        {
            Assert.Equal("/home/a \"b\"", FtpResponseParser.ParseQuotedPath("257 \"/home/a \"\"b\"\"\" is current directory.\r\n"));
            // a multi-line reply is read from its last line
            Assert.Equal("/x", FtpResponseParser.ParseQuotedPath("257-note\r\n257 \"/x\" created\r\n"));
            Assert.Null(FtpResponseParser.ParseQuotedPath("257 no quotes\r\n"));
        }

        [Fact]
        public void SizeAndModificationTimeReplies()
        {
            Assert.Equal(1234L, FtpResponseParser.ParseSize("213 1234\r\n"));
            Assert.Equal(77L, FtpResponseParser.ParseSize("213 77 bytes.\r\n"));
            Assert.Throws<FtpException>(() => FtpResponseParser.ParseSize("213 many\r\n"));
            Assert.Equal(new DateTime(2024, 1, 31, 12, 0, 5, 500), FtpResponseParser.ParseModificationTime("213 20240131120005.5\r\n"));
            DateTime? time;
            Assert.False(FtpResponseParser.TryParseTimestamp("213 20241331120000\r\n", out time));
        }

        [Fact]
        public void ActiveAndPassiveDataAddresses()
        {
            Assert.Equal("PORT 127,0,0,1,19,137", FtpResponseParser.GetPortCommand(new IPEndPoint(IPAddress.Loopback, 5001), false));
            Assert.Equal("EPRT |1|127.0.0.1|5001|", FtpResponseParser.GetPortCommand(new IPEndPoint(IPAddress.Loopback, 5001), true));
            var control = new IPEndPoint(IPAddress.Loopback, 12021);
            Assert.Equal(new IPEndPoint(IPAddress.Loopback, 12100),
                FtpResponseParser.ParsePassiveEndPoint(control, "PASV", "227 Entering Passive Mode (127,0,0,1,47,68).\r\n"));
            Assert.Equal(12101, FtpResponseParser.ParsePassiveEndPoint(control, "EPSV", "229 Entering Extended Passive Mode (|||12101|)\r\n").Port);
        }
    }
}

namespace ComponentPro.Ftp.Tests
{
    /// <summary>How a server's error reply and the client's own failures become exceptions and their statuses.</summary>
    public class FtpExceptionTests
    {
        [Fact]
        public void ErrorReplyBecomesProtocolError()
        {
            var error = new FtpException(new FtpResponse(550, "File unavailable.", null));
            Assert.Equal("File unavailable (550).", error.Message);
            Assert.Equal(FtpExceptionStatus.ProtocolError, error.Status);
            Assert.Equal(NetworkExceptionStatus.ProtocolError, ((NetworkException)error).Status);
            Assert.Equal("550", error.ProtocolCode);
        }

        [Fact]
        public void ClientFailuresMapOntoNetworkStatuses()
        {
            // without a server reply, ProtocolError is not kept
            Assert.Equal(FtpExceptionStatus.UnknownError, new FtpException("x", FtpExceptionStatus.ProtocolError).Status);
            Assert.Equal(NetworkExceptionStatus.Timeout, ((NetworkException)new FtpException("x", FtpExceptionStatus.Timeout)).Status);
            Assert.Equal(NetworkExceptionStatus.SocketError, ((NetworkException)new FtpException("x", FtpExceptionStatus.SendFailure)).Status);
            Assert.Equal(NetworkExceptionStatus.ConnectionClosed, ((NetworkException)new FtpException("x", FtpExceptionStatus.ConnectionClosed)).Status);
        }
    }
}
