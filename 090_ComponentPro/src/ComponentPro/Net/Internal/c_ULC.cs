/*
 * Static helpers that turn FTP reply text into values and build data-connection commands. Several
 * go through c_Y0C, which takes the first reply line after its four-character code prefix. Parse
 * failures are mostly raised as FtpException with InvalidResponse, while the quoted-path and
 * one-time-password parsers return null instead.
 */
#pragma warning disable 675
#region Using directives
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

#endregion


namespace ComponentPro.Net.Internal
{
	internal sealed class c_ULC
    {
		private c_ULC()
		{
		}

		/// <summary>
		/// Takes the name after "FILE:", else after the last " for ", else after the last space,
		/// then trims dots and spaces; "150 Opening data connection for a.txt." gives "a.txt".
		/// Without " for ", a reply ending in "Transfer starting." gives null.
		/// </summary>
		public static string c_FPC(string response)
		{
			if (response.StartsWith("FILE:", StringComparison.Ordinal))
			{
				return response.Substring(5).Trim();
			}

			int start = response.LastIndexOf(" for ", StringComparison.Ordinal);
			if (start > 0)
			{
				start += 5;
			}
			else
			{
				if (response.EndsWith("Transfer starting.", StringComparison.Ordinal))
				{
					return null;
				}

				start = response.LastIndexOf(' ');
				if (start > 0)
				{
					start++;
				}
			}
			
			if (start > 0)
			{
				return response.Substring(start).Trim('.', ' ');
			}

			throw new FtpException(string.Format("Unable to parse server response to {0} command.", "STOU"), FtpExceptionStatus.InvalidResponse);
		}

		public static string c_TOC(string response)
		{
			string remainder;
			return c_TOC(response, out remainder);
		}

		/// <summary>
		/// Returns the text between the first and last double quote of the first line, with doubled
		/// quotes collapsed. For 257 "/x ""y""" is current, the path is /x "y" and the remainder is
		/// " is current". Returns null when fewer than two quotes are found.
		/// </summary>
		public static string c_TOC(string response, out string remainder)
		{
			remainder = string.Empty;
			response = c_Y0C(response);

			if (response.Length < 2)
			{
				return null;
			}

			int firstQuote = response.IndexOf('"');
			int lastQuote = response.LastIndexOf('"');

			if (lastQuote <= firstQuote)
			{
				return null;
			}

			if (lastQuote + 1 < response.Length)
			{
				remainder = response.Substring(lastQuote + 1);
			}

			string directory = response.Substring(firstQuote + 1, lastQuote - firstQuote - 1);
			directory = directory.Replace("\"\"", "\"");
			return directory;
		}

		/// <summary>
		/// Needs a CR or LF somewhere and a first line at least four characters long; "213
		/// 1024\r\n" gives "1024".
		/// </summary>
		public static string c_Y0C(string response)
		{
			string result = response;

			int n;
			if (0 > (n = result.IndexOfAny(new char[] { '\n', '\r' })))
			{
				throw new FtpException(string.Format("Invalid FTP response ({0}).", "C"), FtpExceptionStatus.InvalidResponse);
			}
			return response.Substring(4, n - 4).Trim();
		}

		/// <summary>
		/// For "213 1024 bytes.\r\n" the text becomes "1024 bytes.", then "1024 bytes", then
		/// "1024", giving 1024. Any failure, including in c_Y0C, becomes the SIZE parse error.
		/// </summary>
		public static long c_SNC(string response)
		{
			string result;

			long size = 0;
			try
			{
				result = c_Y0C(response);
				result = result.TrimEnd(new char[] {'.'});
				if (result.EndsWith("bytes"))
				{
					result = result.Substring(0, result.Length - 5).TrimEnd(new char[] {' '});
				}
				size = long.Parse(result);
			}
			catch
			{
				throw new FtpException(string.Format("Unable to parse server response to {0} command.", "SIZE"), FtpExceptionStatus.InvalidResponse);
			}
			return size;
		}

		/// <summary>
		/// Accepts 14 digits, optionally followed by a separator and one to three fraction digits,
		/// so lengths 14, 16, 17 and 18. A 14-character value gets ".0", and all values are padded
		/// to 18 with zeros, so a fraction "5" becomes 500 ms and "05" becomes 50 ms.
		/// </summary>
		public static DateTime c_ROC(string response)
		{
			string result = c_Y0C(response);

			if (result.Length < 14)
			{
				throw new FtpException(string.Format("Unable to parse server response to {0} command.", "MDTM"), FtpExceptionStatus.InvalidResponse);
			}
			
			if (result.Length > 14 + 4)
			{
				throw new FtpException(string.Format("Unable to parse server response to {0} command.", "MDTM"), FtpExceptionStatus.InvalidResponse);
			}

			if (result.Length == 14 + 1)
			{
				throw new FtpException(string.Format("Unable to parse server response to {0} command.", "MDTM"), FtpExceptionStatus.InvalidResponse);
			}
			
			if (result.Length == 14)
			{
				result += ".0";
			}
			result = result.PadRight(14 + 4, '0');

			try
			{
				return new DateTime(int.Parse(result.Substring(0, 4)), // Year
									int.Parse(result.Substring(4, 2)), // month
									int.Parse(result.Substring(6, 2)), // day
									int.Parse(result.Substring(8, 2)), // hour
									int.Parse(result.Substring(10, 2)), // minute
									int.Parse(result.Substring(12, 2)), // second
									int.Parse(result.Substring(15, 3)));// milisecond
			}
			catch
			{
				throw new FtpException(string.Format("Unable to parse server response to {0} command.", "MDTM"), FtpExceptionStatus.InvalidResponse);
			}
		}

		/// <summary>
		/// Returns the first trimmed line not starting with "250", and an empty line throws. If
		/// every line starts with "250" and there are exactly three, the middle one is returned
		/// without "250-" when it contains "type="; otherwise the result is empty.
		/// </summary>
		public static string c_NOC(string response)
		{
			response = response.Replace("\r", "").TrimEnd();
			
			string[] lines = response.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i].Trim();
			
				if (line.Length == 0)
				{
					throw new FtpException(string.Format("Unable to parse server response to {0} command.", "MLST"), FtpExceptionStatus.InvalidResponse);
				}
				
				if (!line.StartsWith("250", StringComparison.Ordinal))
				{
					return line;
				}
			}

			if (lines.Length == 3)
			{
				string factsLine = lines[1].Trim();
				if (factsLine.StartsWith("250-", StringComparison.Ordinal) && 0 <= factsLine.IndexOf("type=", StringComparison.OrdinalIgnoreCase))
				{
					return factsLine.Substring(4);
				}
			}
			
			return "";
		}

		/// <summary>
		/// An IPv4 endpoint gives PORT with the port split into high and low bytes, so port 5001
		/// ends in 19,137. An IPv6 one gives EPRT with protocol 2, the scope suffix after '%'
		/// removed and letters uppercased. Any other address length gives four zero octets.
		/// </summary>
		public static string c_VLC(EndPoint localEndPoint)
		{
			IPEndPoint svrLocalAddress = localEndPoint as IPEndPoint;
			if (svrLocalAddress == null)
			{
				throw new FtpException("Cannot transfer data with the FTP control channel running over a non-TCP socket.", FtpExceptionStatus.OperationFailed);
			}

			int svrLocalPort = svrLocalAddress.Port;
			byte[] bytes = svrLocalAddress.Address.GetAddressBytes();
			if (bytes.Length != 4)
			{
				if (svrLocalAddress.AddressFamily == AddressFamily.InterNetworkV6)
				{
					String address = svrLocalAddress.Address.ToString();
					int scopeIndex = address.IndexOf('%');
					if (0 <= scopeIndex)
					{
						address = address.Substring(0, scopeIndex);
					}
					return string.Format("EPRT |2|{0}|{1}|", address.ToUpper(CultureInfo.InvariantCulture), svrLocalPort);
				}
				bytes = new byte[4];
			}

			return string.Format("PORT {0},{1},{2},{3},{4},{5}", bytes[0], bytes[1], bytes[2], bytes[3], svrLocalPort >> 8 & 0xFF, svrLocalPort & 0xFF);
		}

		public static IPEndPoint c_WLC(EndPoint remoteEndPoint, string command, string response)
		{
			string result = c_Y0C(response);

			// Keeps digits, turns commas and dots into dots, and keeps single spaces once
			// something has been kept, dropping all else. Each space-separated candidate of 11 to
			// 23 characters with six byte-sized fields is tried. The first four fields are packed
			// lowest byte first, as IPEndPoint's integer form expects, and fields 19 and 137 give
			// port 19*256+137 = 5001.
			if (command == "PASV")
			{
				string text = "";
				for (int i = 0; i < result.Length; i++)
				{
					char ch = result[i];
					
					if ((ch != ' ') || (text.Length != 0 && text[text.Length - 1] != ' '))
					{
						if (ch >= '0' && ch <= '9')
						{
							text += ch;
						}
						else if (ch == '.' || ch == ',')
						{
							text += '.';
						}
						else if (ch == ' ')
						{
							text += ' ';
						}
					}
				}

				text = text.Trim(' ', '.');
				string[] addressOptions = text.Split(' ');
				foreach (string rawData in addressOptions)
				{
					text = rawData.Trim(' ', '.');
					
					if (text.Length < 11 || text.Length > 23)
					{
						continue;
					}
					
					string[] octets = text.Split('.');
					if (octets.Length != 6)
					{
						continue;
					}

					try
					{
						uint address = byte.Parse(octets[0]) + ((uint)byte.Parse(octets[1]) << 8) + ((uint)byte.Parse(octets[2]) << 16) + ((uint)byte.Parse(octets[3]) << 24);
						int port = (byte.Parse(octets[4]) << 8) + byte.Parse(octets[5]);
						return new IPEndPoint(address, port);
					}
					catch
					{
						continue;
					}
				}
			}
			else
			{
				// Otherwise the port is the digits between the last "||" and the final "|)", so
				// "(|||6446|)" gives 6446, and the host is the control connection's remote
				// address.
				int n1 = result.LastIndexOf("|)", StringComparison.Ordinal);
				if (n1 >= 0)
				{
					int n2 = result.LastIndexOf("||", n1, StringComparison.Ordinal);
					if (n2 >= 0)
					{
						int n3 = n1 - n2 - 2;
						if (n3 > 0)
						{
							string temp = result.Substring(n2 + 2, n3);
							try
							{
                                int port = ushort.Parse(temp);
								IPEndPoint remoteIpEndPoint = remoteEndPoint as IPEndPoint;
                                
								if (remoteIpEndPoint == null)
								{
									throw new FtpException("Cannot transfer data with the FTP control channel running over a non-TCP socket.", FtpExceptionStatus.OperationFailed);
								}
								return new IPEndPoint(remoteIpEndPoint.Address, port);
							}
							catch
							{
								// Falls through.
							}
						}
					}
				}
			}                

			throw new FtpException(string.Format("Unable to parse server response to {0} command.", command), FtpExceptionStatus.InvalidResponse);
		}


        /// <summary>
        /// Parses the whole string as hexadecimal into 32 bits, so "1A2B" gives 6699; any failure
        /// becomes the XCRC parse error.
        /// </summary>
        public static long c_K1C(string response)
        {
            try
            {
                return Convert.ToUInt32(response, 16);
            }
            catch
            {
                throw new FtpException(string.Format("Unable to parse server response to {0} command.", "XCRC"), FtpExceptionStatus.InvalidResponse);
            }
        }

        /// <summary>
        /// Reads a 331 reply whose text starts "Response to otp-", lowercased and split on spaces
        /// into "md4" or "md5", a 16-bit sequence and a seed. "Response to otp-md5 499 ab12 ext"
        /// yields the md5 variant, 499 and "ab12". Any mismatch returns null, though hash may
        /// already be set when the sequence fails to parse.
        /// </summary>
        public static string c_M1C(FtpResponse response, out c_E1 hash, out int sequence)
        {
            hash = null; sequence = 0;
            string prefix = "Response to otp-";
            if (response.Code != 331 
                || !response.Description.StartsWith(prefix, StringComparison.Ordinal))
            {
                return null;
            }

            string[] parts = response.Description.Substring(prefix.Length).ToLower(CultureInfo.InvariantCulture).Split(' ');
            if (parts.Length < 3)
            {
                return null;
            }

            switch (parts[0])
            {
                case "md4":
                    hash = new c_E1(c_H1.c_G1);
                    break;

                case "md5":
                    hash = new c_E1(c_H1.c_F1);
                    break;
                                                     
                default:
                    return null;
            }

            try
            {
                sequence = Convert.ToInt16(parts[1]);
            }
            catch
            {
                return null;
            }
            
            return parts[2];
        }

        // Returns null when the response holds no raw text.
        public static string c_AOC(FtpResponse response)
        {
            if (response.RawResponse == null)
            {
                return null;
            }

            // Removes each line's "code-" or "code " prefix, its leading spaces, and trailing
            // spaces, tabs and CR, so "211-Features:\r\n MDTM\r\n211 End" becomes
            // "Features:\nMDTM\nEnd".
            string regex = string.Format(CultureInfo.InvariantCulture, @"(?:^{0}(?:-{1}| )|^\x20*|[ \t\r]*$)", response.Code, "");
            Regex pattern = new Regex(regex, RegexOptions.Multiline);
            string text = pattern.Replace(response.RawResponse, "");
        
            return text;
        }
	}
}
