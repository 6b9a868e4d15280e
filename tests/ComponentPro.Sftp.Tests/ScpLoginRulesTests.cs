using System.IO;
using ComponentPro.Net;
using Xunit;

namespace ComponentPro.Sftp.Tests
{
    /// <summary>Scp's login against the openssh host: what IsAuthenticated tells, and the async password login.</summary>
    [Collection("sftp host")]
    public class ScpLoginRulesTests
    {
        [Fact]
        public void ScpIsNotAuthenticatedUntilItLogsIn()
        {
            SftpHost.AcceptLicence();
            using (Scp scp = new Scp())
            {
                scp.Connect(SftpHost.Host, SftpHost.Port);
                Assert.False(scp.IsAuthenticated);
                scp.Authenticate(SftpHost.User, SftpHost.Password);
                Assert.True(scp.IsAuthenticated);
                scp.Disconnect();
            }
        }

        [Fact]
        public void ScpAsyncLoginWithAPasswordAndNoKeyFileLogsIn()
        {
            string dir = SftpHost.NewFolder("scp-async-login-test");
            File.WriteAllText(Path.Combine(dir, "a.txt"), "async");
            SftpHost.AcceptLicence();
            using (Scp scp = new Scp())
            {
                scp.Connect(SftpHost.Host, SftpHost.Port);
                scp.AuthenticateAsync(SftpHost.User, SftpHost.Password, (string)null, (string)null).Wait();
                string back = Path.GetTempFileName();
                scp.DownloadFile(dir + "/a.txt", back);
                Assert.Equal("async", File.ReadAllText(back));
                scp.Disconnect();
            }
        }
    }
}
