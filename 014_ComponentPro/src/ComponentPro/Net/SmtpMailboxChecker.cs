/*
 * Tests whether a mailbox exists by holding a short SMTP dialogue through a ProxySocket built from
 * the validator's proxy settings. Connect opens the socket, reads the greeting and returns the
 * socket only when that reply is 2xx or 3xx, closing it otherwise; CheckMailbox then runs on the
 * returned socket, sending HELO, MAIL FROM, RCPT TO and optionally DATA, and stops at the first
 * negative reply. Each command passes through SendCommand, which polls the asynchronous send and
 * receive with WaitForCompletion so that the validator's AbortRequested flag and SmtpTimeout are
 * honoured. Each command and reply is passed to the caller's log callback.
 */
using System;
using System.Net.Sockets;
using System.ComponentModel;
using System.Threading;
using ComponentPro.Net.Dns;
using ComponentPro.Net.Mail;

namespace ComponentPro.Net
{
	/// <summary>
	/// Runs one SMTP dialogue on a ProxySocket to test whether a mailbox exists.
	/// </summary>
	internal class SmtpMailboxChecker
	{
		/// <summary>
		/// Applied to the socket's Timeout in Connect; the per-command waits use the validator's
		/// SmtpTimeout instead.
		/// </summary>
		private readonly int _socketTimeout;
		private string _fromAddress;
		private string _heloDomain;
		/// <summary>
		/// When true, CheckMailbox also sends DATA and needs a positive reply to it as well.
		/// </summary>
		private bool _sendData;

		readonly int _port;
		readonly EmailValidator _validator;
		/// <summary>
		/// ASCII both encodes outgoing commands and decodes replies.
		/// </summary>
		System.Text.Encoding _encoding = System.Text.Encoding.ASCII;

		#region Constructor and destructor
		public SmtpMailboxChecker(EmailValidator validator, string heloDomain, string fromAddress, int port, int socketTimeout, bool sendData)
		{
			// The assignments below replace both defaults, so a null heloDomain or fromAddress
			// stays null rather than empty; a null helo yields the command "HELO ".
			Initialize();

			_validator = validator;
			_heloDomain = heloDomain;
			_fromAddress = fromAddress;
			_port = port;
			_socketTimeout = socketTimeout;
			_sendData = sendData;
		}

		private void Initialize()
		{
			_heloDomain = "";
			_fromAddress = "";
		}

		/// <summary>
		/// Treats a missing reply, which SendCommand returns as null, as negative, so callers need
		/// only one check.
		/// </summary>
		private static bool IsPositiveResponse(SmtpResponse response)
		{
			return response != null && response.IsPositive;
		}

		/// <summary>
		/// Connects to the SMTP server.
		/// </summary>
		public ProxySocket Connect(int threadIndex, string host, ValidatorLogCallback log, AsyncOperation asyncOperation)
		{
			// check for abort
			if (_validator.AbortRequested)
				throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);

			// create a socket
			ProxySocket socket = new ProxySocket(_validator.ProxyType, _validator.ProxyHttpConnectAuthMethodMethod, _validator.ProxyHost, _validator.ProxyPort, _validator.ProxyUserName, _validator.ProxyPassword, _validator.ProxyDomain);
			socket.Timeout = _socketTimeout;

			// Set only on a positive greeting; the finally block closes the socket on every other
			// exit, including exceptions from Connect or Receive.
			bool greeted = false;
			try
			{
			// connect to the SMTP server
			socket.Connect(host, _port);

			// The greeting is read into a fixed 2000-byte buffer, and each read is limited to the
			// space left. Reading continues while socket.Available is above zero and the buffer
			// is not full.
			byte[] bytes = new byte[2000];
			int count = 0;

			do
			{
				// Reads into the unused tail of the buffer; after 1200 bytes, for example, the
				// next call asks for at most 800.
				int read = socket.Receive(bytes, count, 2000 - count, SocketFlags.None);

				if (read > 0)
					count += read;

			} while (socket.Available > 0 && count < 2000);

			// The last two bytes are dropped as the CRLF, so "220 ready\r\n" (11 bytes) is parsed
			// as the 9 characters "220 ready".
			if (count > 2)
			{
				SmtpResponse response = new SmtpResponse(_encoding.GetString(bytes, 0, count - 2));
				log(threadIndex, response.Raw, false, asyncOperation);
                if (IsPositiveResponse(response))
				{
					greeted = true;
					return socket;
				}
			}

			// Null tells the caller the greeting was missing or negative; the finally block has
			// already closed the socket.
			return null;
			}
			finally
			{
				if (!greeted)
					socket.Close();
			}
		}

        /// <summary>
        /// Expects a socket returned by Connect; the result is true only when every reply in the
        /// sequence is 2xx or 3xx.
        /// </summary>
        public bool CheckMailbox(AsyncOperation asyncOperation, ProxySocket socket, string emailAddress, ValidatorLogCallback log, int threadIndex)
		{
			if (!IsPositiveResponse(SendCommand(asyncOperation, threadIndex, _encoding, socket, log, "HELO " + _heloDomain)))
				return false;

			if (!IsPositiveResponse(SendCommand(asyncOperation, threadIndex, _encoding, socket, log, "MAIL FROM: <{0}>", _fromAddress)))
				return false;

			if (!IsPositiveResponse(SendCommand(asyncOperation, threadIndex, _encoding, socket, log, "RCPT TO: <{0}>", emailAddress)))
				return false;

			if (_sendData)
			{
				if (!IsPositiveResponse(SendCommand(asyncOperation, threadIndex, _encoding, socket, log, "DATA")))
					return false;
			}

            return true;
		}

		private SmtpResponse SendCommand(AsyncOperation asyncOperation, int threadIndex, System.Text.Encoding encoding, ProxySocket socket, ValidatorLogCallback log, string command)
		{
			if (_validator.AbortRequested)
				throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);

			// The command is logged before sending, so it appears in the log even when the send
			// then times out.
			log(threadIndex, command, false, asyncOperation);
			byte[] bytes = encoding.GetBytes(command + "\r\n");

			// send request
			IAsyncResult result = socket.BeginSend(bytes, 0, bytes.Length, 0, null, null);
			bool completed;

			// A timeout throws instead of returning null, so callers see OperationTimeout rather
			// than a negative result.
			completed = WaitForCompletion(result, _validator.SmtpTimeout);

			if (!completed)
			{
				throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationTimeout);
			}

			socket.EndSend(result);

			// prepare for receive
			bytes = new byte[2000];
			// A single receive of up to 2000 bytes is taken as the reply text.
			result = socket.BeginReceive(bytes, 0, 2000, 0, null, null);
			completed = WaitForCompletion(result, _validator.SmtpTimeout);

			if (!completed)
			{
				throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationTimeout);
			}

			int received = socket.EndReceive(result);
			// A closed connection (0 bytes) or a reply shorter than the CRLF counts as a failure.
			if (received < 2)
				return null;

			// Drops the trailing CRLF, so "250 OK\r\n" (8 bytes) becomes the 6 characters "250
			// OK".
			SmtpResponse response = new SmtpResponse(encoding.GetString(bytes, 0, received - 2));

			log(threadIndex, response.Raw, false, asyncOperation);

			return response;
		}

		private SmtpResponse SendCommand(AsyncOperation asyncOperation, int threadIndex, System.Text.Encoding encoding, ProxySocket socket, ValidatorLogCallback log, string command, params string[] args)
		{
			command = string.Format(command, args);

			return SendCommand(asyncOperation, threadIndex, encoding, socket, log, command);
		}

		/// <summary>
		/// Empty loop which waits for the specified event to be completed
		/// </summary>
        public bool WaitForCompletion(IAsyncResult result, int timeout)
        {
            // TickCount counts milliseconds, so the timeout is in milliseconds; unchecked int
            // subtraction keeps the elapsed time correct across the counter's wrap-around.
            int start = Environment.TickCount;

            while (!result.IsCompleted)
            {
                if (_validator.AbortRequested)
                    throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);

                // A timeout of zero or less sets no limit, leaving only completion or an abort to
                // end the loop.
                if (timeout > 0)
                {
                    if (Environment.TickCount - start > timeout)
                        return false;
                }

                // Sleeps 1 ms between polls so the loop yields the CPU while still noticing an
                // abort quickly.
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }
		#endregion
	}
}
