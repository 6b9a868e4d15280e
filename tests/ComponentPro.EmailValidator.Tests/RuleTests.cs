using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ComponentPro.Collections.EmailValidator;
using ComponentPro.Net;
using Xunit;
using static ComponentPro.EmailValidator.Tests.ValidatorHost;

namespace ComponentPro.EmailValidator.Tests
{
    /// <summary>
    /// The rules the jobs rest on: the address syntax, the black and white list matching, and the SMTP replies that
    /// tell an accepted mailbox from a refused one.
    /// </summary>
    public class RuleTests
    {
        [Theory]
        [InlineData("john.doe@ev.zz", true)]
        [InlineData(" \tgood@ev.zz\r\n", true)]
        [InlineData("\"john doe\"@ev.zz", false)]
        [InlineData("john@[127.0.0.1]", false)]
        [InlineData("john@ev.abcd", false)]
        [InlineData("john@ev.z", false)]
        [InlineData("@ev.zz", false)]
        [InlineData("john@zz", false)]
        public void DefaultSyntaxAcceptsDotAtomAddressesWithAShortTopLevelDomainOnly(string address, bool valid)
        {
            ComponentPro.Net.EmailValidator validator = Create(ValidationLevel.Syntax);

            Assert.Equal(valid ? ValidationLevel.Success : ValidationLevel.Syntax, Validate(validator, address).ValidatedLevel);
        }

        [Fact]
        public void SyntaxPatternIsTheCallersAndABadOneIsReported()
        {
            ComponentPro.Net.EmailValidator validator = Create(ValidationLevel.Syntax);
            validator.EmailSyntaxPattern = "^(\"[^\"]+\"|[\\w.-]+)@([\\w-]+\\.)+\\w{2,}$";
            Assert.Equal(ValidationLevel.Success, Validate(validator, "\"john doe\"@ev.test").ValidatedLevel);

            validator.EmailSyntaxPattern = "([";
            EmailValidatedEventArgs result = Validate(validator, Accepted);
            Assert.Equal(ValidationLevel.Syntax, result.ValidatedLevel);
            Assert.Equal(EmailValidatorExceptionStatus.InvalidEmailSyntax, Assert.IsType<EmailValidatorException>(result.Error).Status);
        }

        [Fact]
        public void WildcardListsMatchTheFirstPatternIgnoringCase()
        {
            UltimateStringCollection list = new UltimateStringCollection();
            list.Add("*@spam.zz");
            list.Add("b?b@*");
            list.Add("exact@ev.zz");

            Assert.Equal(0, list.CheckWildcards("Someone@SPAM.zz"));
            Assert.Equal(1, list.CheckWildcards("bob@ev.zz"));
            Assert.Equal(-1, list.CheckWildcards("boob@ev.zz"));
            Assert.Equal(2, list.CheckWildcards("EXACT@ev.zz"));
            Assert.Equal(-1, list.CheckWildcards("EXACT@ev.zz", false));
            Assert.Equal(-1, list.CheckWildcards("exact@ev.zz.org"));
        }

        [Fact]
        public void WhiteListDoesNotRestrictAddressesOutsideTheBlackList()
        {
            ComponentPro.Net.EmailValidator validator = Create(ValidationLevel.Lists);
            validator.BlackList.Add("*@spam.zz");
            validator.WhiteList.Add("boss@*");

            Assert.Equal(ValidationLevel.Success, Validate(validator, "someone@ev.zz").ValidatedLevel);
        }

        [Theory]
        [InlineData("250 2.1.5 OK", true)]
        [InlineData("250", true)]
        [InlineData("250 2.1.0", true)]
        [InlineData("354 End data with <CR><LF>.<CR><LF>", true)]
        [InlineData("550 5.1.1 <nobody@ev.zz>: Recipient address rejected", false)]
        [InlineData("452 4.2.2 Mailbox full", false)]
        public void SmtpRepliesOfClassTwoAndThreeArePositive(string reply, bool positive)
        {
            Assert.Equal(positive, new SmtpResponse(reply).IsPositive);
        }

        [Theory]
        [InlineData("OK. 250", EmailValidatorExceptionStatus.InvalidSmtpCode)]
        [InlineData("600 too high", EmailValidatorExceptionStatus.InvalidSmtpResponse)]
        public void MalformedSmtpRepliesThrow(string reply, EmailValidatorExceptionStatus status)
        {
            Assert.Equal(status, Assert.Throws<EmailValidatorException>(() => new SmtpResponse(reply)).Status);
        }

        [Theory]
        [InlineData("451 4.3.0 Try again later", ValidationLevel.Mailbox)]
        [InlineData("250 OK", ValidationLevel.Success)]
        public void MailboxResultFollowsTheRcptReply(string rcptReply, ValidationLevel expected)
        {
            // A server of the test's own answers the greeting, HELO and MAIL FROM with success and RCPT TO with the
            // given reply; it listens where the MX of ev.zz (localhost) points.
            TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            Task server = Task.Run(() => Serve(listener, rcptReply));
            try
            {
                ComponentPro.Net.EmailValidator validator = Create(ValidationLevel.Mailbox);
                validator.SmtpPort = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;

                Assert.Equal(expected, Validate(validator, "someone@ev.zz").ValidatedLevel);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void ServerClosingAfterOneByteFailsTheMailboxCheck()
        {
            // A server of the test's own greets, then answers HELO with one byte and hangs up.
            TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            Task server = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    byte[] greeting = System.Text.Encoding.ASCII.GetBytes("220 test ESMTP\r\n");
                    stream.Write(greeting, 0, greeting.Length);
                    stream.Read(new byte[64], 0, 64);
                    stream.Write(new byte[] { (byte)'4' }, 0, 1);
                }
            });
            try
            {
                ComponentPro.Net.EmailValidator validator = Create(ValidationLevel.Mailbox);
                validator.SmtpPort = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;

                EmailValidatedEventArgs result = Validate(validator, "someone@ev.zz");
                Assert.Equal(ValidationLevel.Mailbox, result.ValidatedLevel);
                Assert.Null(result.Error);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void ConnectionWithANegativeGreetingIsClosed()
        {
            // A server of the test's own greets with 554: the validator hangs up rather than leave the connection open.
            TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            Task<int> server = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    byte[] greeting = System.Text.Encoding.ASCII.GetBytes("554 5.3.2 No service\r\n");
                    stream.Write(greeting, 0, greeting.Length);
                    stream.ReadTimeout = 3000;
                    try { return stream.Read(new byte[16], 0, 16); }
                    catch (System.IO.IOException) { return -1; }
                }
            });
            try
            {
                ComponentPro.Net.EmailValidator validator = Create(ValidationLevel.SmtpConnection);
                validator.SmtpPort = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;

                Assert.Equal(ValidationLevel.SmtpConnection, Validate(validator, "someone@ev.zz").ValidatedLevel);
                Assert.Equal(0, server.Result);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void ConnectionToAProxyThatRefusesIsClosed()
        {
            // A SOCKS5 proxy of the test's own accepts none of the offered methods: the validator hangs up on it.
            TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            Task<int> proxy = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    stream.Read(new byte[16], 0, 16);
                    stream.Write(new byte[] { 5, 0xFF }, 0, 2);
                    stream.ReadTimeout = 3000;
                    try { return stream.Read(new byte[16], 0, 16); }
                    catch (System.IO.IOException) { return -1; }
                }
            });
            try
            {
                ComponentPro.Net.EmailValidator validator = Create(ValidationLevel.SmtpConnection);
                validator.ProxyType = ComponentPro.Net.Mail.ProxyType.Socks5;
                validator.ProxyHost = "127.0.0.1";
                validator.ProxyPort = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;

                Assert.Equal(ValidationLevel.SmtpConnection, Validate(validator, "someone@ev.zz").ValidatedLevel);
                Assert.Equal(0, proxy.Result);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void GreetingLongerThanTheBufferIsRead()
        {
            // A server of the test's own greets with one line of 2100 bytes, more than the 2000 the greeting is read into.
            TcpListener listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            Task server = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    byte[] greeting = System.Text.Encoding.ASCII.GetBytes("220 " + new string('x', 2094) + "\r\n");
                    stream.Write(greeting, 0, greeting.Length);
                    stream.ReadTimeout = 5000;
                    try { stream.Read(new byte[16], 0, 16); } catch (System.IO.IOException) { }
                }
            });
            try
            {
                ComponentPro.Net.EmailValidator validator = Create(ValidationLevel.SmtpConnection);
                validator.SmtpPort = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;

                Task<EmailValidatedEventArgs> validation = Task.Run(() => Validate(validator, "someone@ev.zz"));
                Assert.True(validation.Wait(10000));
                Assert.Equal(ValidationLevel.Success, validation.Result.ValidatedLevel);
            }
            finally
            {
                listener.Stop();
            }
        }

        static void Serve(TcpListener listener, string rcptReply)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (var stream = client.GetStream())
            using (var reader = new System.IO.StreamReader(stream))
            using (var writer = new System.IO.StreamWriter(stream) { NewLine = "\r\n", AutoFlush = true })
            {
                writer.WriteLine("220 test ESMTP");
                string line;
                while ((line = reader.ReadLine()) != null)
                    writer.WriteLine(line.StartsWith("RCPT") ? rcptReply : "250 OK");
            }
        }
    }
}
