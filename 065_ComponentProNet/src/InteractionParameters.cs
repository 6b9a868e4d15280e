/*
 * Runs one SMTP dialogue through a ProxySocket built from the owning EmailValidator's proxy
 * settings. Connect reads the greeting and returns the socket only when the greeting succeeds;
 * otherwise it closes the socket and returns null. Interact then sends HELO, MAIL FROM, RCPT TO
 * and, when enabled, DATA on that socket, and stops at the first reply outside 2xx and 3xx. The
 * validator's cancelation flag is checked before each step and during waits, and a set flag aborts
 * with OperationAborted.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.ComponentModel;
using ComponentPro.Net;
using ComponentPro.Net.Dns;


namespace ComponentPro.Net
{
    internal class InteractionParameters
    {
        private int timeout;
        private string hostname = "";
        private string from = "";
        /// <summary>
        /// When true, Interact also sends DATA after a successful RCPT TO.
        /// </summary>
        private bool Dot;
        private readonly int port;

        private readonly Encoding ASCII = Encoding.ASCII;
        private readonly EmailValidator activeEmailValidatorInstance;

        public InteractionParameters(EmailValidator enclosingInstance, string hostname, string from, int port, int timeout, bool dot)
        {
            this.activeEmailValidatorInstance = enclosingInstance;
            this.hostname = hostname;
            this.from = from;
            this.port = port;
            this.timeout = timeout;
            this.Dot = dot;
        }

        public ProxySocket Connect(int id, string host, SendAsyncOperationProgressChangedEventHandler asyncOp, AsyncOperation asyncOperation)
        {
            if (this.activeEmailValidatorInstance.cancelation)
                throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);

            // Create the socket object
            ProxySocket st = new ProxySocket(this.activeEmailValidatorInstance.ProxyType, this.activeEmailValidatorInstance.ProxyHttpConnectAuthMethodMethod, activeEmailValidatorInstance.ProxyHost, this.activeEmailValidatorInstance.ProxyPort, this.activeEmailValidatorInstance.ProxyUserName, this.activeEmailValidatorInstance.ProxyPassword, this.activeEmailValidatorInstance.ProxyDomain);

            // Set the socket timeout
            st.Timeout = this.timeout;

            // Stays false on every path except a successful greeting, so the finally block closes
            // the socket on a bad greeting or on any exception.
            bool greeted = false;
            try
            {
            // Connect the socket
            st.Connect(host, this.port);

            byte[] bytes;
            bytes = new byte[2000];
            int bytesRead = 0;
            do
            {
                #region Receive the welcome message
                // Reads at offset bytesRead into the remaining room, so chunks append: after 120
                // bytes, the next read fills at most 1880 bytes starting at index 120.
                int chunkBytesRead = st.Receive(bytes, bytesRead, 2000 - bytesRead, System.Net.Sockets.SocketFlags.None);
                if (chunkBytesRead > 0)
                    bytesRead += chunkBytesRead;
                #endregion Receive the welcome message
            } while (st.Available > 0 && bytesRead < 2000);

            // The reply needs more than its two trailing CRLF bytes, which are cut off: the 14
            // bytes of "220 mx ready" plus CRLF become a 12-character response.
            if (bytesRead > 2)
            {
                // A non-numeric code makes ResponseObject throw InvalidSmtpCode, and a code
                // outside 100-599 makes it throw InvalidSmtpResponse; the finally block still
                // closes the socket.
                ResponseObject receivedResponse = new ResponseObject(ASCII.GetString(bytes, 0, bytesRead - 2));
                asyncOp(id, receivedResponse.Raw, false, asyncOperation);
                if (receivedResponse.Success)
                {
                    greeted = true;
                    return st;
                }
            }
            return null;
            }
            finally
            {
                if (!greeted)
                    st.Close();
            }
        }

        /// <summary>
        /// Dialogue with the remote host, determining whether the recipient is recognised or not
        /// </summary>
        public bool Interact(AsyncOperation asyncOp, ProxySocket st, string to, SendAsyncOperationProgressChangedEventHandler asyncOpProgress, int id)
        {
            // This overload takes no parameters, so the hostname is stripped of line breaks here,
            // before concatenation.
            if (!this.HandleCommand(asyncOp, id, ASCII, st, asyncOpProgress, "HELO " + StripLineBreaks(this.hostname)).Success)
            {
                return false;
            }
            if (!this.HandleCommand(asyncOp, id, ASCII, st, asyncOpProgress, "MAIL FROM: <{0}>", from).Success)
            {
                return false;
            }
            if (!this.HandleCommand(asyncOp, id, ASCII, st, asyncOpProgress, "RCPT TO: <{0}>", to).Success)
            {
                return false;
            }
            // Short-circuit: DATA is sent only when Dot is set, and a 354 reply is in group 3, so
            // it counts as success.
            if (this.Dot && !this.HandleCommand(asyncOp, id, ASCII, st, asyncOpProgress, "DATA").Success)
            {
                return false;
            }

            // Reached only when every command sent got a 2xx or 3xx reply; a 550 reply to RCPT TO
            // returns false before DATA.
            return true;
        }

        private void Send(ProxySocket s, byte[] buf)
        {
            IAsyncResult each = s.BeginSend(buf, 0, buf.Length, System.Net.Sockets.SocketFlags.None, null, null);
            // WaitForCompletion returns true when the send has finished and false when SmtpTimeout
            // has elapsed.
            bool timerExpired = this.WaitForCompletion(each, activeEmailValidatorInstance.SmtpTimeout);
            if (!timerExpired)
                throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationTimeout);
            s.EndSend(each);
        }

        private int Receive(ProxySocket st, byte[] buffer)
        {
            // Asks for up to 2000 bytes in one read, so the buffer must hold at least 2000 bytes;
            // the read returns whatever has arrived so far.
            IAsyncResult each = st.BeginReceive(buffer, 0, 2000, System.Net.Sockets.SocketFlags.None, null, null);
            bool timerExpired = this.WaitForCompletion(each, activeEmailValidatorInstance.SmtpTimeout);
            if (!timerExpired)
                throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationTimeout);
            return  st.EndReceive(each);
        }

        /// <summary>
        /// One round trip: check cancelation, report the command, send it with CRLF, read once,
        /// then report the reply.
        /// </summary>
        private ResponseObject HandleCommand(AsyncOperation asyncOp, int id, Encoding ascii, ProxySocket st, SendAsyncOperationProgressChangedEventHandler asyncOpProgress, string commandArgs)
        {
            if (this.activeEmailValidatorInstance.cancelation)
                throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);

            asyncOpProgress(id, commandArgs, false, asyncOp);
            byte[] bytes = ascii.GetBytes(commandArgs + "\r\n");
            Send(st, bytes);
            bytes = new byte[2000];
            int Count = Receive(st, bytes);
            // A closed connection (0 bytes) or a reply shorter than the CRLF gives an empty
            // response, which is not a success.
            if (Count < 2)
                return new ResponseObject();
            // Count - 2 drops the trailing CRLF; ResponseObject takes the reply code from the
            // first three characters.
            ResponseObject ResponseString = new ResponseObject(ascii.GetString(bytes, 0, Count - 2));
            asyncOpProgress(id, ResponseString.Raw, false, asyncOp);
            return ResponseString;
        }

        private ResponseObject HandleCommand(AsyncOperation asyncOp, int id, Encoding ascii, ProxySocket st, SendAsyncOperationProgressChangedEventHandler asyncOpProgress, string commandArgs, params string[] parameters)
        {
            // Each parameter loses CR and LF before formatting, so an address cannot end the
            // command line early and start another command.
            object[] args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
                args[i] = StripLineBreaks(parameters[i]);
            commandArgs = string.Format(null, commandArgs, args);
            return HandleCommand(asyncOp, id, ascii, st, asyncOpProgress, commandArgs);
        }

        private static string StripLineBreaks(string value)
        {
            // Null stays null; otherwise every CR and LF is removed, so "a" CR LF "b" becomes
            // "ab".
            return value == null ? null : value.Replace("\r", "").Replace("\n", "");
        }

        /// <summary>
        /// Polls the result about once a millisecond; a timeout of zero or less waits without limit
        /// but still honours cancelation.
        /// </summary>
        public bool WaitForCompletion(IAsyncResult result, int timeout)
        {
            int start = Environment.TickCount;
            while (!result.IsCompleted)
            {
                if (this.activeEmailValidatorInstance.cancelation)
                    throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);

                // Int subtraction wraps, so the elapsed time stays correct even when TickCount
                // rolls past int.MaxValue during the wait.
                if (timeout > 0 && Environment.TickCount - start > timeout)
                    return false;
                Thread.Sleep(1);
            }
            return true;
        }
    }
}
