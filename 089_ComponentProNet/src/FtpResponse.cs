using System;

namespace ComponentPro.Net
{
	/// <summary>
	/// Represents a response received from an FTP server.
	/// </summary>
	[Serializable]
	public class FtpResponse
	{
		int m_code;
		string m_description;
		string m_rawResponse;

		/// <summary>Gets the exact response the server sent.</summary>
		/// <value>The exact response the server sent.</value>
		public string RawResponse
		{
			get
			{
				// Built lazily when no raw text was stored. Example: code 230 with "Logged in"
				// gives "230 Logged in\r\n".
				if (m_rawResponse == null)
				{
					m_rawResponse = m_code + " " + m_description + "\r\n";
				}
				return m_rawResponse;
			}
		}

		/// <summary>Gets descriptive text response from the server.</summary>
		/// <value>A descriptive text response from the server.</value>
		/// <remarks><para>This is only the descriptive text response and does not include the three
		/// digit response code nor the response separator.</para></remarks>
		public string Description
		{
			get { return m_description; }
		}

		/// <summary>Gets the FTP server response code.</summary>
		/// <value>The FTP server response code.</value>
		public int Code
		{
			get { return m_code; }
		}

		/// <summary>Gets the first numeric digit of the reply code.</summary>
		/// <value>The first numeric digit of the reply code.</value>
		public int Group
		{
			// Example: 550 / 100 = 5, a permanent failure. Code 0, after Clear, gives group 0.
			get { return m_code / 100; }
		}

		internal void SetResponse(string response, int len)
		{
			try
			{
				// Any parse or length failure, including a reply shorter than 4 characters,
				// becomes an InvalidResponse FtpException.
				m_code = int.Parse(response.Substring(0, 3), System.Globalization.CultureInfo.InvariantCulture);
				// assumed rest is the description that comes <- after a space
				m_description = response.Substring(4, len - 4).Trim();
				m_rawResponse = null;
			}
			catch
			{
				throw new FtpException("Invalid FTP code.", FtpExceptionStatus.InvalidResponse);
			}
			// Checked outside the try block so that this message, which includes the reply text,
			// is not swallowed by the catch.
			if (m_code < 100 || m_code >= 600)
			{
				throw new FtpException(string.Format("Invalid FTP response ({0}).", response), FtpExceptionStatus.InvalidResponse);
			}
		}

		internal void SetLastResponse(string response, int offset)
		{
			if (string.IsNullOrEmpty(m_description))
			{
				// Keeps any description already set. Otherwise it skips the 4-character code
				// prefix and 2 trailing characters, presumably CRLF.
				m_description = response.Substring(offset + 4, response.Length - offset - 6);
			}
			m_rawResponse = response;
		}

		internal FtpResponse Clone()
		{
			// 200 is passed only to satisfy the constructor's range check; the object initializer
			// then overwrites it with the real code, even 0.
			return new FtpResponse(200, m_description, m_rawResponse) { m_code = m_code };
		}

		internal FtpResponse()
		{
		}

		internal void Clear()
		{
			m_code = 0;
			m_description = null;
			m_rawResponse = null;
		}

		internal FtpResponse(int code, string description, string rawResponse)
		{
			if (code < 100 || code >= 600)
			{
				throw new ArgumentOutOfRangeException("code", code, "Argument is out of range of valid values.");
			}
			m_code = code;
			m_description = description;
			m_rawResponse = rawResponse;
		}
	}
}
