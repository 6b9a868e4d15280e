using System;
using System.Net.Sockets;
using System.Threading;
using System.Text;

namespace ComponentPro.Net
{
	#region SmtpValidator Class
	// this class is for internal use only. i.e. it is not visible to the developer.
	class SmtpValidator
	{
        /// <summary>
        /// The port and timeout are fixed per instance. The probe host and user are the values used
        /// in HELO and MAIL FROM.
        /// </summary>
        private readonly int m_SmtpPort;
		private string m_ProbeUser;
		private string m_ProbeHost;
		private bool m_Data;
        private readonly int m_Timeout;
        private readonly Encoding m_Encoding = Encoding.ASCII;

		readonly EmailValidator Owner;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">The owning EmailValidator</param>
		///<param name="probeHost">The probe host.</param>
		///<param name="probeUser">The probe user.</param>
		///<param name="smtpPort">The smtp port.</param>
		///<param name="timeout">The timeout.</param>
		///<param name="data">if set to <c>true</c>, the DATA command is sent too.</param>
        public SmtpValidator(EmailValidator owner, string probeHost, string probeUser, int smtpPort, int timeout, bool data)
        {
			// This runs first so that the fields start as empty strings; the caller's arguments
			// then overwrite them, even when those arguments are null.
			InitializeFields();
            Owner = owner;
			this.m_ProbeHost = probeHost;
			this.m_ProbeUser = probeUser;
			this.m_SmtpPort = smtpPort;
			this.m_Timeout = timeout;
			this.m_Data = data;
        }

		private void InitializeFields()
		{
			m_ProbeHost    = "";
			m_ProbeUser    = "";
		}



        /// <summary>
        /// A null response counts as failure. The overload that rejects an argument returns null,
        /// so that case needs no separate check.
        /// </summary>
        private static bool IsSuccess(SmtpValidatorResponse response)
        {
            return response != null && response.Success;
        }

		/// <summary>
		/// Internal use, connects to a mail exchange host and reads its greeting.
		/// </summary>
		/// <param name="threadId">The thread id.</param>
		/// <param name="host">The mail exchange host.</param>
		/// <param name="smtpTranscript">The smtp transcript delegate.</param>
		/// <param name="asyncOp">AsyncOperation</param>
		/// <returns>Returns the connected socket in case of success, otherwise null.</returns>
        public ComponentPro.Net.Mail.ProxySocket Connect(int threadId, string host, ComponentPro.Net.SmtpTranscriptCallback smtpTranscript, ComponentPro.AsyncOperation asyncOp)
        {
			// check if the validation process is aborted
			if (Owner.Aborted)
				throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);

			SmtpValidatorResponse response;
            // Every connection goes through the owner's proxy settings, even when no proxy type is
            // set.
            ComponentPro.Net.Mail.ProxySocket socket = new ComponentPro.Net.Mail.ProxySocket(Owner.ProxyType , Owner.ProxyHttpConnectAuthMethodMethod , Owner.ProxyHost , Owner.ProxyPort , Owner.ProxyUserName , Owner.ProxyPassword , Owner.ProxyDomain);

 			// set general socket properties
			socket.Timeout = m_Timeout;
			
			bool greeted = false;
			try
			{
			// connect to the host
			socket.Connect(host, m_SmtpPort);

			// read the response from the server
			byte[] responseBuffer = new byte[2000];
			// The greeting may arrive in pieces. Reading continues while more bytes are queued, up
			// to the 2000-byte buffer.
			int numberOfBytesReceived = 0;
			do
			{
				// Each read asks only for the space left, so the total can never exceed 2000. Once
				// the buffer is full, reading stops.
				int count = socket.Receive(responseBuffer, numberOfBytesReceived, 2000 - numberOfBytesReceived, SocketFlags.None);
				if (count > 0)
					numberOfBytesReceived += count;
			}
			while (socket.Available > 0 && numberOfBytesReceived < 2000);

			// interpret the received string if any data was received from the server
			if (numberOfBytesReceived > 2)
			{
				// get the smtp server's ack response
                response = new SmtpValidatorResponse(m_Encoding.GetString(responseBuffer, 0, numberOfBytesReceived - 2));

				// fire the SmtpTranscript event
                smtpTranscript(threadId, response.Text, false, asyncOp);

                // The greeting's final 2 bytes (CRLF) are dropped above, and the reply must be 3
                // bytes or longer. On failure, null is returned and the socket is closed.
                if (IsSuccess(response))
				{
					greeted = true;
					return socket;
				}
            }
			return null;
			}
			finally
			{
				if (!greeted)
					socket.Close();
			}
		}


        /// <summary>
        /// Sends HELO, MAIL FROM, RCPT TO and, optionally, DATA in order. The first failure stops
        /// the sequence and returns false, with the socket left open for the caller.
        /// </summary>
        public bool ValidateMailbox(ComponentPro.AsyncOperation asyncOp, ComponentPro.Net.Mail.ProxySocket socket, string emailAddress, ComponentPro.Net.SmtpTranscriptCallback smtpTranscript, int threadId)
        {
			// send helo command
            if (!IsSuccess(SendCommand(asyncOp, threadId, m_Encoding, socket, smtpTranscript, "HELO " + m_ProbeHost)))
			{
				return false;
			}
               
            // The probe user goes through argument checking, so a line break in it yields false
            // without anything being sent.
            if (!IsSuccess(SendCommand(asyncOp, threadId, m_Encoding, socket, smtpTranscript, "MAIL FROM: <{0}>", m_ProbeUser)))
			{
				return false;
			}
			
            // The RCPT reply decides whether the mailbox is accepted.
            if (!IsSuccess(SendCommand(asyncOp, threadId, m_Encoding, socket, smtpTranscript, "RCPT TO: <{0}>", emailAddress)))
			{
				return false;
			}
			
            // DATA is sent only when enabled. Its reply is tested for success like every other
            // reply.
            if(m_Data && !IsSuccess(SendCommand(asyncOp, threadId, m_Encoding, socket, smtpTranscript, "DATA")))
			{
				return false;
			}

			return true;
		}


        private SmtpValidatorResponse SendCommand(ComponentPro.AsyncOperation asyncOp, int threadId, Encoding encoding, ComponentPro.Net.Mail.ProxySocket socket, ComponentPro.Net.SmtpTranscriptCallback smtpTranscript, string command)
        {
			// check if the validation process is aborted
			if (Owner.Aborted)
				throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);

			// fire the SmtpTranscript event
            smtpTranscript(threadId, command, false, asyncOp);

			// send a command to server
            byte[] buffer = encoding.GetBytes(command + "\r\n");

			// begin send data
			IAsyncResult asyncResult = socket.BeginSend(buffer, 0, buffer.Length, SocketFlags.None, null, null);

			// wait for send to complete
			bool completed = WaitForCompletion(asyncResult, Owner.SmtpTimeout);
			if (!completed)
				throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationTimeout);
			// EndSend is called only after completion is seen. On timeout, an exception leaves the
			// send pending.
			socket.EndSend(asyncResult);

			// read the received smtp server response
			buffer = new byte[2000];
			// A single receive of up to 2000 bytes. A multi-line reply split across packets is
			// read only in part.
			asyncResult = socket.BeginReceive(buffer, 0, 2000, SocketFlags.None, null, null);

			// wait for receive to complete
			completed = WaitForCompletion(asyncResult, Owner.SmtpTimeout);
			if (!completed)
				throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationTimeout);
			// If the server closes the connection, this is 0. A reply shorter than the CRLF
			// counts as a failure.
			int received = socket.EndReceive(asyncResult);
			if (received < 2)
				return null;

			// get the smtp server's ack response
            SmtpValidatorResponse response = new SmtpValidatorResponse(encoding.GetString(buffer, 0, received - 2));	// remove crlf

			// fire the SmtpTranscript event
            smtpTranscript(threadId, response.Text, false, asyncOp);


			return response;
		}

        /// <summary>
        /// Inserts the arguments into a format such as "RCPT TO: &lt;{0}&gt;". An argument
        /// containing CR or LF causes a null return and nothing is sent.
        /// </summary>
        private SmtpValidatorResponse SendCommand(ComponentPro.AsyncOperation asyncOp, int threadId, Encoding encoding, ComponentPro.Net.Mail.ProxySocket socket, ComponentPro.Net.SmtpTranscriptCallback smtpTranscript, string command, params string[] args)
        {
			foreach (string arg in args)
			{
				// a line break inside an argument would end the command line early
				if (arg != null && arg.IndexOfAny(new char[] { '\r', '\n' }) >= 0)
					return null;
			}
			command = String.Format(null, command, args);
            return SendCommand(asyncOp, threadId, encoding, socket, smtpTranscript, command);

        }



        /// <summary>
        /// Polls every millisecond until the operation completes, the owner aborts, or the timeout
        /// passes. An abort throws instead of returning false.
        /// </summary>
        public bool WaitForCompletion(IAsyncResult asyncResult, int timeout)
        {
            int start = Environment.TickCount;
            while (!asyncResult.IsCompleted)
            {
				// check if the validation process is aborted
				if (Owner.Aborted)
					throw new EmailValidatorException(EmailValidatorExceptionStatus.OperationAborted);

				// A timeout of zero or below means wait with no limit. Subtracting tick counts
				// still works when Environment.TickCount wraps around.
				if (timeout > 0 && Environment.TickCount - start > timeout)
				{
					return false;
				}
				Thread.Sleep(1);
            }
            return true;
        }

	}
	#endregion //SmtpValidator Class
}
