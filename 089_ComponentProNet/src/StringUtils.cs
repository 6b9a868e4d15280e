/*
 * Turns raw FTP control-channel replies into values: stored file names, quoted paths, sizes, MDTM
 * timestamps, MLST facts, passive-mode endpoints, XCRC checksums and one-time-password challenges,
 * and builds PORT/EPRT text for active mode. Most parsers start from ExtractResponseText, which
 * drops the leading code and separator and keeps only the first line. Several throw FtpException
 * with status InvalidResponse on unparseable input, while the quoted-name and OTP parsers return
 * null instead. No state is shared; every method works only on its arguments.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Net
{
	internal sealed class StringUtils
	{
		/// <summary>
		/// Private constructor keeps the class from being instantiated; all members are static.
		/// </summary>
		private StringUtils()
		{ }

		/// <summary>
		/// Finds the stored file name in an upload reply: a FILE: prefix wins, otherwise the text
		/// after the last " for ", e.g. "Opening data connection for foo.txt." gives "foo.txt" once
		/// trailing dots and spaces are trimmed.
		/// </summary>
		public static string ParseStorSubject(string response)
		{
			if (response.StartsWith("FILE:", StringComparison.Ordinal))
				return response.Substring(5).Trim();
			int i = response.LastIndexOf(" for ", StringComparison.Ordinal);
			// A match at index 0 is treated like no match, so i stays 0 or -1 and falls through.
			if (i > 0)
				i += 5;
			else
			{
				// Replies ending this way carry no name, so null is returned instead of the last
				// word.
				if (response.EndsWith("Transfer starting.", StringComparison.Ordinal))
					return null;
				// Fallback: the last space-separated word is taken as the name.
				i = response.LastIndexOf(' ');
				if (i > 0)
					i++;
			}
			if (i > 0)
				return response.Substring(i).Trim('.', ' ');
			throw new FtpException(String.Format(CultureInfo.CurrentUICulture, "Unable to parse server response to {0} command.", "STOU"), FtpExceptionStatus.InvalidResponse);
		}

		public static string ParseStorUniqueSubject(string response)
		{
			string _; return ParseStorUniqueSubject(response, out _);
		}

		/// <summary>
		/// Returns the text between the first and last double quote, e.g. "/a ""b"" c" created.
		/// gives /a "b" c with subjectTail set to " created.".
		/// </summary>
		public static string ParseStorUniqueSubject(string response, out string subjectTail)
		{
			subjectTail = string.Empty;
			response = ExtractResponseText(response);
			// Fewer than two characters cannot hold an opening and a closing quote.
			if (response.Length < 2)
				return null;
			int indexOfStart = response.IndexOf('"');
			// With no quote both indices are -1, and with one quote they are equal, so both cases
			// reach the null return below.
			int indexOfEnd = response.LastIndexOf('"');
			// In a valid case, last indexOf actual presents bigger value 
			if (indexOfEnd <= indexOfStart)
				return null;
			if (indexOfEnd + 1 < response.Length)
				subjectTail = response.Substring(indexOfEnd + 1);
			string subject = response.Substring(indexOfStart + 1, indexOfEnd - indexOfStart - 1);
			// Some servers use "" to escape the "
			subject = subject.Replace("\"\"", "\"");
			return subject;
		}

		/// <summary>
		/// Assumes a three-digit code plus one separator at positions 0 to 3 and keeps text up to
		/// the first CR or LF, e.g. "213 1024\r\n" gives "1024".
		/// </summary>
		public static string ExtractResponseText(string response)
		{
			int i = response.IndexOfAny(new[] { '\n', '\r' });
			if (i >= 0)
				return response.Substring(4, i - 4).Trim();
			// Reached when the reply has no line break at all.
			throw new FtpException(String.Format(CultureInfo.CurrentUICulture, "Invalid FTP response ({0}).", "C"), FtpExceptionStatus.InvalidResponse);
		}


		/// <summary>
		/// "213 1024 bytes.\r\n" becomes "1024 bytes.", then "1024 bytes", then 1024; the catch
		/// also wraps errors from ExtractResponseText, so callers only see the SIZE message.
		/// </summary>
		public static long ExtractSize(string response)
		{
			try
			{
				string size = ExtractResponseText(response);
				size = size.TrimEnd('.');
				if (size.EndsWith("bytes"))
					size = size.Substring(0, size.Length - 5).TrimEnd(' ');
				return long.Parse(size);
			}
			catch
			{
				throw new FtpException(String.Format(CultureInfo.CurrentUICulture, "Unable to parse server response to {0} command.", "SIZE"), FtpExceptionStatus.InvalidResponse);
			}
		}

		/// <summary>
		/// Accepts YYYYMMDDHHMMSS with an optional fraction of one to three digits; a 14-character
		/// value gets ".0", and anything shorter than 18 is right-padded with zeros, so
		/// YYYYMMDDHHMMSS.5 yields 500 ms.
		/// </summary>
		public static DateTime ExtractTimestamp(string response)
		{
			string timestamp = ExtractResponseText(response);
			if (timestamp.Length < 14)
				throw new FtpException(String.Format(CultureInfo.CurrentUICulture, "Unable to parse server response to {0} command.", "MDTM"), FtpExceptionStatus.InvalidResponse);
			if (timestamp.Length > 18)
				throw new FtpException(String.Format(CultureInfo.CurrentUICulture, "Unable to parse server response to {0} command.", "MDTM"), FtpExceptionStatus.InvalidResponse);
			// Length 15 would be a dot with no fraction digits; the character at index 14 is
			// otherwise assumed to be the dot and is not checked.
			if (timestamp.Length == 15)
				throw new FtpException(String.Format(CultureInfo.CurrentUICulture, "Unable to parse server response to {0} command.", "MDTM"), FtpExceptionStatus.InvalidResponse);
			if (timestamp.Length == 14)
				timestamp = timestamp + ".0";
			timestamp = timestamp.PadRight(18, '0');
			try
			{
				// Fixed offsets: year 0-3, month 4-5, day 6-7, hour 8-9, minute 10-11, second
				// 12-13, milliseconds 15-17; the resulting DateTime has an unspecified Kind.
				return new DateTime(int.Parse(timestamp.Substring(0, 4)), int.Parse(timestamp.Substring(4, 2)), int.Parse(timestamp.Substring(6, 2)), int.Parse(timestamp.Substring(8, 2)), int.Parse(timestamp.Substring(10, 2)), int.Parse(timestamp.Substring(12, 2)),
					int.Parse(timestamp.Substring(15, 3)));
			}
			catch
			{
				throw new FtpException(String.Format(CultureInfo.CurrentUICulture, "Unable to parse server response to {0} command.", "MDTM"), FtpExceptionStatus.InvalidResponse);
			}
		}

		/// <summary>
		/// Returns the first line not starting with 250, so in "250-Listing\n type=file;size=1;
		/// name\n250 End" the trimmed fact line is returned; an empty line met earlier throws.
		/// </summary>
		public static string ExtractMlstResponse(string response)
		{
			response = response.Replace("\r", "").TrimEnd();
			string[] lines = response.Split('\n');
			foreach (var line in lines)
			{
				string trim = line.Trim();
				if (trim.Length == 0)
					throw new FtpException(String.Format(CultureInfo.CurrentUICulture, "Unable to parse server response to {0} command.", "MLST"), FtpExceptionStatus.InvalidResponse);
				if (!trim.StartsWith("250", StringComparison.Ordinal))
					return trim;
			}
			// If every line starts with 250, a three-line reply whose middle line is "250-"
			// followed by facts containing type= yields those facts without the prefix; otherwise
			// the result is empty.
			if (lines.Length == 3)
			{
				string trim = lines[1].Trim();
				if (trim.StartsWith("250-", StringComparison.Ordinal) && trim.IndexOf("type=", StringComparison.OrdinalIgnoreCase) >= 0)
					return trim.Substring(4);
			}
			return "";
		}

		/// <summary>
		/// IPv4 gives PORT with the port split into high and low bytes, e.g. port 5001 becomes
		/// 19,137; IPv6 gives EPRT with protocol 2; other address lengths send 0,0,0,0.
		/// </summary>
		public static string GetActiveCommandIPPortText(EndPoint endPoint)
		{
			IPEndPoint addr = endPoint as IPEndPoint;
			if (addr == null)
				throw new FtpException("Cannot transfer data with the FTP control channel running over a non-TCP socket.", FtpExceptionStatus.OperationFailed);
			int port = addr.Port;
			byte[] bytes = addr.Address.GetAddressBytes();
			if (bytes.Length != 4)
			{
				if (((EndPoint)addr).AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
				{
					string ipString = ((IPAddress)addr.Address).ToString();
					// Cut off any scope property
					int scopeIndex = ipString.IndexOf('%');
					if (scopeIndex >= 0)
						ipString = ipString.Substring(0, scopeIndex);
					return string.Format("EPRT |2|{0}|{1}|", ipString.ToUpper(CultureInfo.InvariantCulture), port);
				}
				bytes = new byte[4];
			}
			return string.Format("PORT {0},{1},{2},{3},{4},{5}", bytes[0], bytes[1], bytes[2], bytes[3], (port >> 8) & 255, port & 255);
		}

		/// <summary>
		/// Any command other than PASV is parsed as an EPSV-style reply and paired with the control
		/// connection's remote address.
		/// </summary>
		public static IPEndPoint ExtractPasvIPPort(EndPoint remote, string command, string rawResponse)
		{
			string s = ExtractResponseText(rawResponse);
			if (command == "PASV")
			{
				string ipPort = "";
				for (int j = 0; j < s.Length; j++)
				{
					char c = s[j];
					// Keeps digits, maps dots and commas to '.', drops other characters, and keeps
					// a space only after a non-space, so runs of spaces collapse and leading
					// spaces vanish.
					if (c != ' ' || ipPort.Length != 0 && ipPort[ipPort.Length - 1] != ' ')
					{
						if (c >= '0' && c <= '9')
							ipPort += c;
						else if (c == '.' || c == ',')
							ipPort += '.';
						else if (c == ' ')
							ipPort += ' ';
					}
				}
				ipPort = ipPort.Trim(' ', '.');
				// IPPort automata
				foreach (var ipPort2 in ipPort.Split(' '))
				{
					ipPort = ipPort2.Trim(' ', '.');
					// Each space-separated token of 11 to 23 characters with six numeric parts is
					// tried in turn; a part above 255 fails byte.Parse and the next token is
					// tried.
					if (ipPort.Length >= 11 && ipPort.Length <= 23)
					{
						string[] bytes = ipPort.Split('.');
						if (bytes.Length == 6)
						{
							uint ip;
							int port;
							try
							{
								// The first octet goes into the lowest byte, the order IPEndPoint
								// expects for a numeric address; the port is p5*256+p6, e.g.
								// 19,137 gives 5001.
								ip = (uint)(byte.Parse(bytes[0]) + (byte.Parse(bytes[1]) << 8) + (byte.Parse(bytes[2]) << 16) + (byte.Parse(bytes[3]) << 24));
								port = (byte.Parse(bytes[4]) << 8) + byte.Parse(bytes[5]);
								return new IPEndPoint(ip, port);
							}
							catch
							{
							}
						}
					}
				}
			}
			else
			{
				// For "(|||6446|)" the last "|)" is at 8, the "||" before it at 2, so the tail is
				// the four characters from index 4, "6446".
				int parenStart = s.LastIndexOf("|)", StringComparison.Ordinal);
				if (parenStart >= 0)
				{
					int sepStart = s.LastIndexOf("||", parenStart, StringComparison.Ordinal);
					if (sepStart >= 0)
					{
						int length = parenStart - sepStart - 2;
						if (length > 0)
						{
							string tail = s.Substring(sepStart + 2, length);
							try
							{
								// ushort.Parse rejects ports above 65535; that error and the
								// non-TCP exception below are both caught, leaving the generic
								// parse error.
								int port = ushort.Parse(tail);
								IPEndPoint addr = remote as IPEndPoint;
								if (addr == null)
									throw new FtpException("Cannot transfer data with the FTP control channel running over a non-TCP socket.", FtpExceptionStatus.OperationFailed);
								return new IPEndPoint(addr.Address, port);
							}
							catch
							{
							}
						}
					}
				}
			}
			throw new FtpException(String.Format(CultureInfo.CurrentUICulture, "Unable to parse server response to {0} command.", command), FtpExceptionStatus.InvalidResponse);
		}

		/// <summary>
		/// Parses the whole string as hexadecimal with no reply code stripped, e.g. "1A2B" gives
		/// 6699; going through UInt32 keeps the result non-negative.
		/// </summary>
		public static long ParseXCrcChecksum(string response)
		{
			try
			{
				return Convert.ToUInt32(response, 16);
			}
			catch
			{
				throw new FtpException(String.Format(CultureInfo.CurrentUICulture, "Unable to parse server response to {0} command.", "XCRC"), FtpExceptionStatus.InvalidResponse);
			}
		}

		/// <summary>
		/// Only a 331 reply starting "Response to otp-" qualifies; "md5 499 seed" gives an MD5
		/// calculator, sequence 499 and returns "seed", lower-cased like the rest.
		/// </summary>
		public static string ParseResponseOneTimePassword(FtpResponse response, out OtpCalculator otpCalculator, out int sequence)
		{
			const string match = "Response to otp-";
			otpCalculator = null;
			sequence = 0;
			if (response.Code != 331 || !response.Description.StartsWith(match, StringComparison.Ordinal))
				return null;
			// Collect hash algorithm, sequence and seed.
			var tail = response.Description.Substring(match.Length).ToLower(CultureInfo.InvariantCulture).Split(' ');
			if (tail.Length < 3)
				return null;
			switch (tail[0])
			{
				case "md4":
					otpCalculator = new OtpCalculator(HashAlgorithmType.MD4);
					break;
				case "md5":
					otpCalculator = new OtpCalculator(HashAlgorithmType.MD5);
					break;
				default:
					return null;
			}
			try
			{
				// Values outside the Int16 range, or an empty part left by doubled spaces, fail
				// here and return null.
				sequence = Convert.ToInt16(tail[1]);
			}
			catch
			{
				return null;
			}
			return tail[2];
		}

		public static string ParseArbitraryFtpResponse(FtpResponse response)
		{
			if (response.RawResponse == null)
				return null;

			// Strips "code-" or "code " at each line start, leading spaces, and trailing spaces,
			// tabs and CRs, so "220-Hello\r\n220 Ready\r\n" becomes "Hello\nReady\n".
			var theRegex = new Regex(string.Format(CultureInfo.InvariantCulture, "(?:^{0}(?:-{1}| )|^\\x20*|[ \t\r]*$)", response.Code, ""), System.Text.RegularExpressions.RegexOptions.Multiline);
			string result = theRegex.Replace(response.RawResponse, "");
			return result;
		}
	}
}
