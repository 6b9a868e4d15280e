using System;
using System.IO;
using System.Linq;
using ComponentPro.Net;
using ComponentPro.Tests;
using Xunit;

namespace ComponentPro.Ftp.Tests
{
    // Multi-part downloads against the proftpd host (tests/hosts/proftpd), 127.0.0.1:12021, user ftptest/ftptest.
    public class FtpPartRulesTests
    {
        const string Host = "127.0.0.1";

        static Net.Ftp Open()
        {
            CommonLicence.Accept();
            Net.Ftp ftp = new Net.Ftp();
            ftp.Timeout = 20000;
            ftp.Connect(Host, 12021, SslSecurityMode.None);
            ftp.Authenticate("ftptest", "ftptest");
            return ftp;
        }

        [Fact]
        public void MultiPartDownloadReportsAPartWhoseDataEndsEarly()
        {
            Net.Ftp ftp = Open();
            string dir = "job" + Guid.NewGuid().ToString("N").Substring(0, 8);
            ftp.CreateDirectory(dir);
            ftp.SetCurrentDirectory(dir);
            string remote = ftp.GetCurrentDirectory() + "/s.bin";
            ftp.UploadFile(new MemoryStream(new byte[300000]), remote);
            // Once the size (300000) is known, another client replaces the file with a shorter one, so the second
            // of two parts (150000 bytes from 150000) ends after 50000 bytes.
            bool replaced = false;
            ftp.CommandResponse += (s, e) =>
            {
                if (replaced || e.Response == null || !e.Response.StartsWith("213", StringComparison.Ordinal))
                    return;
                replaced = true;
                Net.Ftp other = Open();
                other.UploadFile(new MemoryStream(new byte[200000]), remote);
                other.Disconnect();
            };
            string local = Path.GetTempFileName();
            MultiPartDownloadResult result = ftp.MultiPartDownload(remote, local, 2, e => { }, r => { });
            Assert.True(replaced);
            Assert.NotNull(result.Exceptions);
            Assert.Null(result.Exceptions[0]);
            Assert.IsType<EndOfStreamException>(result.Exceptions[1]);
            ftp.Disconnect();
        }
    }
}
