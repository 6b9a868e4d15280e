#region

using System;
using System.ComponentModel;
using System.Net.Sockets;
using System.Text;
using System.Threading;

#endregion

namespace ComponentPro.Net {
    /// <summary>
    ///     Talks to an SMTP server to check whether it accepts a recipient.
    /// </summary>
    class SmtpHelper {
        #region Methods and Properties Account Helpers

        /// <summary>
        ///     Bytes allocated for receiving messages. -buffer size-
        /// </summary>
        const int c_bufferSize = 2000;

        /// <summary>
        ///     Ending for line - request to server.
        /// </summary>
        const string c_lineEnd = "\r\n";

        /// <summary>
        ///     Characters that end a command line.
        /// </summary>
        static readonly char[] s_lineBreakChars = { '\r', '\n' };

        /// <summary>
        ///     The connect timeout.
        /// </summary>
        readonly int _connectTimeout;

        /// <summary>
        ///     The address sent with MAIL FROM.
        /// </summary>
        string _clientDomain;

        /// <summary>
        ///     Whether DATA is sent after the recipient was accepted.
        /// </summary>
        bool _mailboxValidate;

        /// <summary>
        ///     Encoding
        /// </summary>
        Encoding _encoding = Encoding.ASCII;

        /// <summary>
        ///     The domain sent with HELO.
        /// </summary>
        string _mailDomain;

        /// <summary>
        ///     Server port.
        /// </summary>
        readonly int _port;

        /// <summary>
        ///     The validator that owns this helper.
        /// </summary>
        readonly EmailValidator _validator;

        /// <summary>
        ///     Initializes a new instance of the SmtpHelper class.
        /// </summary>
        /// <param name="validator"> The validator. </param>
        /// <param name="mailDomain">   The mail domain. </param>
        /// <param name="clientDomain">   The address sent with MAIL FROM. </param>
        /// <param name="port">   The port. </param>
        /// <param name="connectTimeout">   The connect timeout. </param>
        /// <param name="mailboxValidate"> If true then DATA is sent after RCPT TO. </param>
        public SmtpHelper(EmailValidator validator, string mailDomain, string clientDomain, int port, int connectTimeout,
                                        bool mailboxValidate) {
            _clientDomain = String.Empty;
            _mailDomain = String.Empty;

            _validator = validator;
            _mailDomain = mailDomain;
            _clientDomain = clientDomain;
            _port = port;
            _connectTimeout = connectTimeout;
            _mailboxValidate = mailboxValidate;
        }

        #endregion

        #region General Methods

        /// <summary>
        ///     Check the "virtual" Smtp section, see {RFC 2821} - [4.1.1.1 EHLO or HELO command].
        /// </summary>
        /// <returns> </returns>
        /// <param name="asyncOp"></param>
        /// <param name="socket"> Connected to Smtp Server. </param>
        /// <param name="email"> Email address as a string. </param>
        /// <param name="reportMethod">   The report Method. </param>
        /// <param name="status">   The status reported with each command. </param>
        public bool CheckSmtpSection(AsyncOperation asyncOp, ProxySocket socket, String email, SmtpResponseMethod reportMethod, int status) {
            // The commands go in SMTP order: HELO, MAIL FROM, RCPT TO. Each is sent only if the
            // one before got a 2xx or 3xx reply, because later commands are rejected without it.
            if (!IsSuccess(Command(asyncOp, status, _encoding, socket, reportMethod, "HELO " + _mailDomain))) {
                return false;
            }
            if (!IsSuccess(Command(asyncOp, status, _encoding, socket, reportMethod, "MAIL FROM: <{0}>",
                                                        _clientDomain))) {
                return false;
            }

            // check the email address
            if (!IsSuccess(Command(asyncOp, status, _encoding, socket, reportMethod, "RCPT TO: <{0}>",
                                                        email))) {
                return false;
            }

            // DATA is only sent when asked for. A 354 reply falls in group 3 and counts as
            // success.
            if (_mailboxValidate && !IsSuccess(Command(asyncOp, status, _encoding, socket, reportMethod, "DATA"))) {
                return false;
            }

            return true;
        }

        /// <summary>
        ///     Sends the data, waiting at most the SMTP timeout.
        /// </summary>
        /// <param name="socket">   The socket. </param>
        /// <param name="data">   The data. </param>
        void Send(ProxySocket socket, byte[] data) {
            // Asynchronous send plus polling lets the abort flag and SmtpTimeout interrupt a
            // stalled send.
            IAsyncResult resultSend = socket.BeginSend(data, 0, data.Length, SocketFlags.None, null, null);
            bool messageSent = WaitOne(resultSend, _validator.SmtpTimeout);
            if (!messageSent) {
                throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationTimeout);
            }

            socket.EndSend(resultSend);
        }

        /// <summary>
        ///     Receives data, waiting at most the SMTP timeout.
        /// </summary>
        /// <param name="socket">   The socket. </param>
        /// <param name="buffer">   The buffer. </param>
        /// <returns> The number of bytes received. </returns>
        int Receive(ProxySocket socket, byte[] buffer) {
            // Reads at most 2000 bytes at once. A reply longer than that, or one split across
            // packets, arrives only in part.
            IAsyncResult resultReceive = socket.BeginReceive(buffer, 0, c_bufferSize, SocketFlags.None, null, null);
            bool messageRecieved = WaitOne(resultReceive, _validator.SmtpTimeout);
            if (!messageRecieved) {
                throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationTimeout);
            }
            return socket.EndReceive(resultReceive);
        }

        /// <summary>
        ///     The command.
        /// </summary>
        /// <param name="asyncOp">   The async Op. </param>
        /// <param name="number">   The number. </param>
        /// <param name="encoding">   The encoding.</param>
        /// <param name="socket">   The socket. </param>
        /// <param name="report">   The report. </param>
        /// <param name="text">   The text. </param>
        /// <returns> </returns>
        SmtpResponse Command(AsyncOperation asyncOp, int number, Encoding encoding, ProxySocket socket, SmtpResponseMethod report, string text) {
            // Checked before each command so an abort stops the dialogue between steps.
            if (_validator._aborted) {
                throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
            }

            report(number, text, false, asyncOp);
            var sended = encoding.GetBytes(text + c_lineEnd);
            Send(socket, sended);

            var received = new byte[c_bufferSize];
            var length = Receive(socket, received);
            // Drops the last two bytes, assumed to be CRLF. A closed connection (0 bytes) or a
            // reply shorter than two bytes counts as a failure.
            if (length < 2) return null;
            var response = new SmtpResponse(encoding.GetString(received, 0, length - 2));
            report(number, response.Raw, false, asyncOp);
            return response;
        }

        /// <summary>
        ///     The command with format parameters.
        /// </summary>
        /// <param name="asyncOp">   The async Op. </param>
        /// <param name="number">   The number. </param>
        /// <param name="encoding">   The encoding.</param>
        /// <param name="socket">   The socket. </param>
        /// <param name="report">   The report. </param>
        /// <param name="text">   The text. </param>
        /// <param name="parameters">   The parameters. </param>
        /// <returns> </returns>
        SmtpResponse Command(AsyncOperation asyncOp, int number, Encoding encoding, ProxySocket socket, SmtpResponseMethod report, string text, params string[] parameters) {
            if (parameters != null) {
                foreach (var parameter in parameters) {
                    // A CR or LF inside an address would end the command line early and add
                    // another SMTP command, so such input is rejected as bad syntax.
                    if (parameter != null && parameter.IndexOfAny(s_lineBreakChars) >= 0) {
                        throw new EmailValidatorException(EmailValidatorExceptionStatus.InvalidEmailSyntax, parameter);
                    }
                }
            }
            // The parameters are checked above before being formatted into the command line.
            text = String.Format(null, text, parameters);
            return Command(asyncOp, number, encoding, socket, report, text);
        }

        /// <summary>
        ///     Check Send Data and Receive data - returns true if success.
        /// </summary>
        /// <param name="response">   The response.</param>
        /// <returns> </returns>
        static bool IsSuccess(SmtpResponse response) {
            return response != null && response.Success;
        }

        /// <summary>
        ///     The open connection.
        /// </summary>
        /// <param name="status">   The status.</param>
        /// <param name="host">   The host.</param>
        /// <param name="report">   The report.</param>
        /// <param name="asyncOp">   The async Op.</param>
        /// <returns> </returns>
        /// <exception cref="EmailValidatorException"></exception>
        public ProxySocket OpenConnection(int status, string host, SmtpResponseMethod report, AsyncOperation asyncOp) {
            if (_validator._aborted) {
                throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
            }

            var eValidator = _validator;
            var socket = new ProxySocket(eValidator.ProxyType
                ,eValidator.ProxyHttpConnectAuthMethodMethod
                , eValidator.ProxyHost
                , eValidator.ProxyPort
                , eValidator.ProxyUserName
                , eValidator.ProxyPassword
                , eValidator.ProxyDomain);

            socket.Timeout = _connectTimeout;
            var greeted = false;
            try {
            // The connect timeout applies only to this step; later sends and receives use
            // SmtpTimeout.
            socket.Connect(host, _port);

            var tempBuffer = new byte[c_bufferSize];
            var lengthTemp = 0;
            // Reads the greeting until no more bytes are buffered. A greeting longer than 2000
            // bytes fills the buffer, and reading then stops.
            do {
                int length = socket.Receive(tempBuffer, lengthTemp, c_bufferSize - lengthTemp, SocketFlags.None);
                if (length > 0) lengthTemp += length;
            } while (socket.Available > 0 && lengthTemp < c_bufferSize);
            // A greeting of two bytes or fewer is treated as a failure and null is returned; so is
            // a non-success reply. The socket is then closed.
            if (lengthTemp > 2) {
                var response = new SmtpResponse(_encoding.GetString(tempBuffer, 0, lengthTemp - 2));

                report(status, response.Raw, false, asyncOp);
                if (IsSuccess(response)) { greeted = true; return socket; }
            }

            return null;
            } finally {
                if (!greeted) socket.Close();
            }
        }
        public bool WaitOne(IAsyncResult msg, int timoutMs)
        {
            // TickCount wraps, but subtracting in int still gives the right elapsed time for spans
            // under about 24 days.
            var start = Environment.TickCount;
            while (!msg.IsCompleted)
            {
                if (_validator._aborted)
                {
                    throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);
                }
                // A timeout of zero or less means wait with no limit, checking only the abort
                // flag.
                if (timoutMs > 0 && Environment.TickCount - start > timoutMs)
                    return false;//not read yet
                // Sleeping 1 ms keeps the polling loop from using a full core.
                Thread.Sleep(1);
            }
            return true;// already have data.
        }
        #endregion
    }
}
