/*
 * Looks up reflection handles once for a fixed set of public method overloads on Ftp and
 * FtpWebRequest. It also supplies helpers that turn FTP server reply text into values or build
 * data-channel commands. Several parsers first pass the raw reply through GetResponseDescription,
 * which keeps the first line minus the three-digit code and its separator. They then pull out a
 * quoted path, size, timestamp or passive endpoint. Most parse failures raise FtpException with
 * InvalidResponse status naming the command whose reply could not be read, while a few helpers
 * return null instead. No helper keeps state between calls, so they can be called in any order.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Cache;
using System.Net.Mail;
using System.Net.Sockets;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Reflection.Emit;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Net;

namespace ComponentPro.Net {
	/// <summary>
	/// Each field holds one overload looked up by exact parameter types in the static constructor.
	/// The field name tells apart overloads that share a method name, e.g. SetFilePermissions
	/// taking a FtpFilePermissions value, an int mode or a text form.
	/// </summary>
	internal static class FtpMethods {
		public static readonly MethodInfo GetRemoteChecksumMethod;
		public static readonly MethodInfo SetFilePermissionsMethod;
		public static readonly MethodInfo SetFilePermissionsByModeMethod;
		public static readonly MethodInfo SetFilePermissionsByTextMethod;
		public static readonly MethodInfo SetMultipleFilesPermissionsMethod;
		public static readonly MethodInfo SetMultipleFilesPermissionsByModeMethod;
		public static readonly MethodInfo SetMultipleFilesPermissionsByTextMethod;
		public static readonly MethodInfo GetServerTimeDifferenceMethod;
		public static readonly MethodInfo UploadFilesMethod;
		public static readonly MethodInfo UploadFileNamesMethod;
		public static readonly MethodInfo UploadFileInfosMethod;
		public static readonly MethodInfo UploadFilesByPatternMethod;
		public static readonly MethodInfo DownloadFilesMethod;
		public static readonly MethodInfo DownloadFileNamesMethod;
		public static readonly MethodInfo DownloadFileInfosMethod;
		public static readonly MethodInfo DownloadFilesByPatternMethod;
		public static readonly MethodInfo MoveFilesMethod;
		public static readonly MethodInfo MoveFileNamesMethod;
		public static readonly MethodInfo MoveFileInfosMethod;
		public static readonly MethodInfo MoveFilesByPatternMethod;
		public static readonly MethodInfo MoveFilesSimpleMethod;
		public static readonly MethodInfo ResumeUploadStreamMethod;
		public static readonly MethodInfo ResumeUploadFileMethod;
		public static readonly MethodInfo ResumeDownloadFileMethod;
		public static readonly MethodInfo CalculateLocalChecksumMethod;
		public static readonly MethodInfo CalculateLocalChecksumRangeMethod;
		public static readonly MethodInfo CalculateStreamChecksumMethod;
		public static readonly MethodInfo CalculateStreamChecksumRangeMethod;
		public static readonly MethodInfo AppendFileMethod;
		public static readonly MethodInfo AppendStreamMethod;
		public static readonly MethodInfo AppendStreamRangeMethod;
		public static readonly MethodInfo ClearCommandChannelMethod;
		public static readonly MethodInfo ConnectMethod;
		public static readonly MethodInfo ConnectSecureMethod;
		public static readonly MethodInfo DisconnectMethod;
		public static readonly MethodInfo FileExistsMethod;
		public static readonly MethodInfo GetCurrentDirectoryMethod;
		public static readonly MethodInfo GetDownloadStreamMethod;
		public static readonly MethodInfo DownloadFileMethod;
		public static readonly MethodInfo DownloadStreamMethod;
		public static readonly MethodInfo GetRequestStreamMethod;
		public static readonly MethodInfo GetResponseMethod;
		public static readonly MethodInfo GetUploadStreamMethod;
		public static readonly MethodInfo KeepAliveMethod;
		public static readonly MethodInfo AuthenticateMethod;
		public static readonly MethodInfo UploadFileMethod;
		public static readonly MethodInfo UploadStreamMethod;
		public static readonly MethodInfo UploadUniqueFileMethod;
		public static readonly MethodInfo UploadUniqueStreamMethod;
		public static readonly MethodInfo ReadResponseMethod;
		public static readonly MethodInfo RenameMethod;
		public static readonly MethodInfo SendCommandMethod;
		public static readonly MethodInfo GetSystemNameMethod;
		public static readonly MethodInfo ReinitializeMethod;
		public static readonly MethodInfo SiteMethod;
		public static readonly MethodInfo RemoteCopyMethod;

		/// <summary>
		/// Runs once before the first access to any field, so every handle is resolved before use.
		/// Because Find returns whatever Type.GetMethod returns, a field is null when no public
		/// method with exactly that name and parameter list exists; nothing is thrown here for a
		/// missing overload.
		/// </summary>
		static FtpMethods() {
			GetRemoteChecksumMethod = Find(typeof(Ftp), "GetRemoteChecksum", typeof(FtpChecksumType), typeof(String), typeof(int), typeof(long));
			SetFilePermissionsMethod = Find(typeof(Ftp), "SetFilePermissions", typeof(String), typeof(FtpFilePermissions));
			SetFilePermissionsByModeMethod = Find(typeof(Ftp), "SetFilePermissions", typeof(String), typeof(int));
			SetFilePermissionsByTextMethod = Find(typeof(Ftp), "SetFilePermissions", typeof(String), typeof(String));
			SetMultipleFilesPermissionsMethod = Find(typeof(Ftp), "SetMultipleFilesPermissions", typeof(String), typeof(FtpFilePermissions), typeof(RecursionMode), typeof(SearchCondition));
			SetMultipleFilesPermissionsByModeMethod = Find(typeof(Ftp), "SetMultipleFilesPermissions", typeof(String), typeof(int), typeof(RecursionMode), typeof(SearchCondition));
			SetMultipleFilesPermissionsByTextMethod = Find(typeof(Ftp), "SetMultipleFilesPermissions", typeof(String), typeof(String), typeof(RecursionMode), typeof(SearchCondition));
			GetServerTimeDifferenceMethod = Find(typeof(Ftp), "GetServerTimeDifference");
			UploadFilesMethod = Find(typeof(Ftp), "UploadFiles", typeof(String), typeof(String), typeof(TransferOptions));
			UploadFileNamesMethod = Find(typeof(Ftp), "UploadFiles", typeof(String), typeof(String[]), typeof(String), typeof(TransferOptions));
			UploadFileInfosMethod = Find(typeof(Ftp), "UploadFiles", typeof(String), typeof(IFileInfo[]), typeof(String), typeof(TransferOptions));
			UploadFilesByPatternMethod = Find(typeof(Ftp), "UploadFiles", typeof(String), typeof(String), typeof(String));
			DownloadFilesMethod = Find(typeof(Ftp), "DownloadFiles", typeof(String), typeof(String), typeof(TransferOptions));
			DownloadFileNamesMethod = Find(typeof(Ftp), "DownloadFiles", typeof(String), typeof(String[]), typeof(String), typeof(TransferOptions));
			DownloadFileInfosMethod = Find(typeof(Ftp), "DownloadFiles", typeof(String), typeof(IFileInfo[]), typeof(String), typeof(TransferOptions));
			DownloadFilesByPatternMethod = Find(typeof(Ftp), "DownloadFiles", typeof(String), typeof(String), typeof(String));
			MoveFilesMethod = Find(typeof(Ftp), "MoveFiles", typeof(String), typeof(String), typeof(TransferOptions));
			MoveFileNamesMethod = Find(typeof(Ftp), "MoveFiles", typeof(String), typeof(String[]), typeof(String), typeof(TransferOptions));
			MoveFileInfosMethod = Find(typeof(Ftp), "MoveFiles", typeof(String), typeof(IFileInfo[]), typeof(String), typeof(TransferOptions));
			MoveFilesByPatternMethod = Find(typeof(Ftp), "MoveFiles", typeof(String), typeof(String), typeof(String));
			MoveFilesSimpleMethod = Find(typeof(Ftp), "MoveFiles", typeof(String), typeof(String));
			ResumeUploadStreamMethod = Find(typeof(Ftp), "ResumeUploadFile", typeof(Stream), typeof(String));
			ResumeUploadFileMethod = Find(typeof(Ftp), "ResumeUploadFile", typeof(String), typeof(String));
			ResumeDownloadFileMethod = Find(typeof(Ftp), "ResumeDownloadFile", typeof(String), typeof(String));
			CalculateLocalChecksumMethod = Find(typeof(Ftp), "CalculateLocalChecksum", typeof(FtpChecksumType), typeof(String));
			CalculateLocalChecksumRangeMethod = Find(typeof(Ftp), "CalculateLocalChecksum", typeof(FtpChecksumType), typeof(String), typeof(int), typeof(long));
			CalculateStreamChecksumMethod = Find(typeof(Ftp), "CalculateLocalChecksum", typeof(FtpChecksumType), typeof(Stream));
			CalculateStreamChecksumRangeMethod = Find(typeof(Ftp), "CalculateLocalChecksum", typeof(FtpChecksumType), typeof(Stream), typeof(long));
			AppendFileMethod = Find(typeof(Ftp), "AppendFile", typeof(String), typeof(String), typeof(long), typeof(long));
			AppendStreamMethod = Find(typeof(Ftp), "AppendFile", typeof(Stream), typeof(String), typeof(long));
			AppendStreamRangeMethod = Find(typeof(Ftp), "AppendFile", typeof(Stream), typeof(String), typeof(long), typeof(long));
			ClearCommandChannelMethod = Find(typeof(Ftp), "ClearCommandChannel");
			ConnectMethod = Find(typeof(Ftp), "Connect", typeof(String), typeof(int));
			ConnectSecureMethod = Find(typeof(Ftp), "Connect", typeof(String), typeof(int), typeof(SecurityMode));
			DisconnectMethod = Find(typeof(Ftp), "Disconnect");
			FileExistsMethod = Find(typeof(Ftp), "FileExists", typeof(String));
			GetCurrentDirectoryMethod = Find(typeof(Ftp), "GetCurrentDirectory");
			GetDownloadStreamMethod = Find(typeof(Ftp), "GetDownloadStream", typeof(String), typeof(SeekOrigin), typeof(long));
			DownloadFileMethod = Find(typeof(Ftp), "DownloadFile", typeof(String), typeof(String), typeof(long), typeof(long));
			DownloadStreamMethod = Find(typeof(Ftp), "DownloadFile", typeof(String), typeof(Stream), typeof(long));
			// These two are looked up on FtpWebRequest rather than Ftp, and passing no parameter
			// types selects the parameterless overloads.
			GetRequestStreamMethod = Find(typeof(FtpWebRequest), "GetRequestStream");
			GetResponseMethod = Find(typeof(FtpWebRequest), "GetResponse");
			GetUploadStreamMethod = Find(typeof(Ftp), "GetUploadStream", typeof(String), typeof(SeekOrigin), typeof(long));
			KeepAliveMethod = Find(typeof(Ftp), "KeepAlive");
			AuthenticateMethod = Find(typeof(Ftp), "Authenticate", typeof(String), typeof(String), typeof(String));
			UploadFileMethod = Find(typeof(Ftp), "UploadFile", typeof(String), typeof(String), typeof(long), typeof(long), typeof(long));
			UploadStreamMethod = Find(typeof(Ftp), "UploadFile", typeof(Stream), typeof(String), typeof(long), typeof(long));
			UploadUniqueFileMethod = Find(typeof(Ftp), "UploadUniqueFile", typeof(String));
			UploadUniqueStreamMethod = Find(typeof(Ftp), "UploadUniqueFile", typeof(Stream));
			ReadResponseMethod = Find(typeof(Ftp), "ReadResponse");
			RenameMethod = Find(typeof(Ftp), "Rename", typeof(String), typeof(String));
			SendCommandMethod = Find(typeof(Ftp), "SendCommand", typeof(String));
			GetSystemNameMethod = Find(typeof(Ftp), "GetSystemName");
			ReinitializeMethod = Find(typeof(Ftp), "Reinitialize");
			SiteMethod = Find(typeof(Ftp), "Site", typeof(String));
			RemoteCopyMethod = Find(typeof(Ftp), "RemoteCopy", typeof(Ftp), typeof(String), typeof(String));
		}

		/// <summary>
		/// Thin wrapper over Type.GetMethod(name, types), which matches public instance or static
		/// methods whose parameter types equal the given array exactly; an empty params array
		/// selects the parameterless overload.
		/// </summary>
		private static MethodInfo Find(Type type, String name, params Type[] parameterTypes) {
			return type.GetMethod(name, parameterTypes);
		}
	}

	// 5.3.40.31206
	internal static class Ftp_Door  {
		/// <summary>
		/// Extracts the file name from a STOU reply. A FILE: prefix wins outright; otherwise the
		/// text after the last " for " is used, e.g. 150 Opening data connection for u123.tmp.
		/// gives u123.tmp once the surrounding dots and spaces are trimmed.
		/// </summary>
		public static String DecryptFileName(String response) {
			if (response.StartsWith("FILE:", StringComparison.Ordinal)) {
				return response.Substring(5).Trim();
			}
			int start = response.LastIndexOf(" for ", StringComparison.Ordinal);
			if (start > 0) {
				start += 5;
			} else {
				// Reached when there is no " for ", or only one at index 0. A reply ending in
				// Transfer starting. yields null; otherwise the word after the last space is
				// taken.
				if (response.EndsWith("Transfer starting.", StringComparison.Ordinal)) {
					return null;
				} else {
					start = response.LastIndexOf(" ");
					if (start > 0) {
						start++;
					}
				}
			}
			// start stays at or below 0 when no usable separator was found, e.g. a reply with no
			// space at all, and that case is reported as an unparsable STOU reply.
			if (start > 0) {
				String fileName = response.Substring(start);
				return fileName.Trim(new char[] {'.', ' '});
			}
			throw new FtpException(String.Format("Unable to parse server response to {0} command.", "STOU"), FtpExceptionStatus.InvalidResponse);
		}

		/// <summary>
		/// Returns the text between the first and last double quote of the reply's first line,
		/// turning doubled quotes back into single ones: 257 "/a ""b""" created yields /a "b". It
		/// returns null when the description is shorter than two characters or holds fewer than two
		/// quotes (last &lt;= first).
		/// </summary>
		public static String GetResponseInfo(String response) {
			response = GetResponseDescription(response);
			if (response.Length < 2) {
				return null;
			}
			int first = response.IndexOf('"');
			int last = response.LastIndexOf('"');
			if (last <= first) {
				return null;
			}
			String info = response.Substring(first + 1, last - first - 1);
			info = info.Replace("\"\"", "\"");
			return info;
		}

		/// <summary>
		/// Keeps the first line of a reply without its first four characters, the three-digit code
		/// and the space or hyphen after it: 213 1024 followed by CRLF gives 1024. A reply with no
		/// CR or LF is rejected. A reply whose line break sits before index 4 makes Substring throw
		/// ArgumentOutOfRangeException instead.
		/// </summary>
		public static String GetResponseDescription(String response) {
			String text = response;
			int lineEnd = text.IndexOfAny(new char[] {'\n', '\r'});
			if (lineEnd < 0) {
				throw new FtpException(String.Format("Invalid FTP response ({0}).", "C"), FtpExceptionStatus.InvalidResponse);
			}
			return response.Substring(4, lineEnd - 4).Trim();
		}

		/// <summary>
		/// Reads a SIZE reply such as 213 1024. as 1024, dropping trailing dots. Any failure,
		/// including a FtpException from GetResponseDescription or an Int64 overflow, is replaced
		/// by the SIZE parse exception.
		/// </summary>
		public static long DecryptSizeResponse(String response) {
			try {
				String text = GetResponseDescription(response);
				long size = Convert.ToInt64(text.TrimEnd(new char[] {'.'}));
				return size;
			} catch {
				throw new FtpException(String.Format("Unable to parse server response to {0} command.", "SIZE"), FtpExceptionStatus.InvalidResponse);
			}
		}

		/// <summary>
		/// Parses an MDTM value laid out as YYYYMMDDhhmmss with an optional fraction. The three
		/// length checks let through only 14, 16, 17 or 18 characters.
		/// </summary>
		public static DateTime DecryptGetTimestampResponse(String response) {
			String text = GetResponseDescription(response);
			if (text.Length < 14) {
				throw new FtpException(String.Format("Unable to parse server response to {0} command.", "MDTM"), FtpExceptionStatus.InvalidResponse);
			}
			if (text.Length > 18) {
				throw new FtpException(String.Format("Unable to parse server response to {0} command.", "MDTM"), FtpExceptionStatus.InvalidResponse);
			}
			if (text.Length == 15) {
				throw new FtpException(String.Format("Unable to parse server response to {0} command.", "MDTM"), FtpExceptionStatus.InvalidResponse);
			}
			// A bare 14-digit value gets .0 appended, so padding to 18 always leaves a three-digit
			// millisecond field at index 15. For example, 14 digits plus .5 pad to .500 and give
			// 500 ms, and 14 digits alone give 0 ms. Character 14 is skipped, not checked.
			if (text.Length == 14) {
				text += ".0";
			}
			text = text.PadRight(18, '0');
			// Out-of-range fields such as month 13, or non-digits, make Int32.Parse or the
			// DateTime constructor throw, which is reported as the MDTM parse error. The result
			// has DateTimeKind.Unspecified.
			try {
				return new DateTime(Int32.Parse(text.Substring(0, 4)), Int32.Parse(text.Substring(4, 2)), Int32.Parse(text.Substring(6, 2)), Int32.Parse(text.Substring(8, 2)), Int32.Parse(text.Substring(10, 2)), Int32.Parse(text.Substring(12, 2)), Int32.Parse(text.Substring(15, 3)));
			} catch {
				throw new FtpException(String.Format("Unable to parse server response to {0} command.", "MDTM"), FtpExceptionStatus.InvalidResponse);
			}
		}

		/// <summary>
		/// Returns the fact line of an MLST reply. Carriage returns are removed, and the first
		/// trimmed line not starting with 250 is returned. For 250-Listing, then  type=file;size=9;
		/// a.txt, then 250 End, the middle line comes back without its leading space. An empty line
		/// met before such a line throws.
		/// </summary>
		public static String ParseSingleMlsResponse(String response) {
			response = response.Replace("\r", "").TrimEnd();
			String[] lines = response.Split(new char[] {'\n'});
			int i;
			for (i = 0; i < lines.Length; i++) {
				String line = lines[i].Trim();
				if (line.Length == 0) {
					throw new FtpException(String.Format("Unable to parse server response to {0} command.", "MLST"), FtpExceptionStatus.InvalidResponse);
				}
				if (!line.StartsWith("250", StringComparison.Ordinal)) {
					return line;
				}
			}
			// Reached only when every line starts with 250. In a three-line reply, a middle line
			// that starts with 250- and contains type= is returned without its four-character
			// prefix. Anything else yields an empty string, not null.
			if (lines.Length == 3) {
				String entry = lines[1].Trim();
				if (entry.StartsWith("250-", StringComparison.Ordinal) && entry.IndexOf("type=", StringComparison.OrdinalIgnoreCase) >= 0) {
					return entry.Substring(4);
				}
			}
			return "";
		}

		/// <summary>
		/// Builds the active-mode command announcing the local data endpoint. Four address bytes
		/// give PORT with the port split high byte first: port 50001 becomes 195,81 because
		/// 195*256+81 = 50001. Endpoints that are not IPEndPoint throw.
		/// </summary>
		public static String GetRequestForDataChannel(EndPoint endPoint) {
			IPEndPoint ipEndPoint = endPoint as IPEndPoint;
			if (ipEndPoint == null) {
				throw new FtpException("Unable to transfer data because the FTP control channel is running over a non-TCP socket.", FtpExceptionStatus.OperationFailed);
			} else {
				int port = ipEndPoint.Port;
				byte[] addressBytes = AddressHelper.GetAddressBytes(ipEndPoint.Address);
				// When AddressHelper yields other than four bytes, an IPv6 endpoint is sent as
				// EPRT with protocol 2, with its scope id after % dropped and its hex digits
				// upper-cased. Any other family falls back to PORT with address 0,0,0,0.
				if (addressBytes.Length != 4) {
					if (ipEndPoint.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6) {
						String address = ipEndPoint.Address.ToString();
						int scopeIndex = address.IndexOf('%');
						if (scopeIndex >= 0) {
							address = address.Substring(0, scopeIndex);
						}
						return String.Format("EPRT |2|{0}|{1}|", address.ToUpper(CultureInfo.InvariantCulture), port);
					} else {
						addressBytes = new byte[] {0, 0, 0, 0};
					}
				}
				return String.Format("PORT {0},{1},{2},{3},{4},{5}", addressBytes[0], addressBytes[1], addressBytes[2], addressBytes[3], port >> 8 & 255, port & 255);
			}
		}

		/// <summary>
		/// Turns a passive-mode reply into the endpoint for the data channel. For PASV both host
		/// and port come from the reply. For any other command an EPSV-style (|||port|) form is
		/// expected and only the port is read, paired with the control connection's address.
		/// </summary>
		public static System.Net.IPEndPoint DecryptEndpoint(EndPoint endPoint, String command, String response) {
			String text = GetResponseDescription(response);
			if (command == "PASV") {
				String numbers = "";
				// Filters the description down to digits, commas or dots (both kept as dots) and
				// spaces, while letters and brackets vanish. A space is kept only when the last
				// kept character is not a space, so leading spaces drop out. Entering Passive Mode
				// (192,168,1,2,195,81) thus becomes 192.168.1.2.195.81.
				for (int i = 0; i < text.Length; i++) {
					char ch = text[i];
					if (ch != ' ' || (numbers.Length != 0 && numbers[numbers.Length - 1] != ' ')) {
						if (ch >= '0' && ch <= '9') {
							numbers += ch;
						} else if (ch == '.' || ch == ',') {
							numbers += '.';
						} else if (ch == ' ') {
							numbers += ' ';
						}
					}
				}
				numbers = numbers.Trim(new char[] {' ', '.'});
				// Each space-separated candidate must be 11 to 23 characters long, the lengths of
				// 0.0.0.0.0.0 and of six three-digit fields with five dots, and must split into
				// exactly six fields. A field above 255 makes byte.Parse throw, and the next
				// candidate is tried.
				foreach (String part in numbers.Split(new char[] {' '})) {
					numbers = part.Trim(new char[] {' ', '.'});
					if (numbers.Length >= 11 && numbers.Length <= 23) {
						String[] fields = numbers.Split(new char[] {'.'});
						if (fields.Length == 6) {
							try {
								uint address = (uint)(byte.Parse(fields[0]) + (byte.Parse(fields[1]) << 8) + (byte.Parse(fields[2]) << 16) + (byte.Parse(fields[3]) << 24));
								int port = (byte.Parse(fields[4]) << 8) + byte.Parse(fields[5]);
								return new IPEndPoint(address, port);
							} catch {
								continue;
							}
						}
					}
				}
			} else {
				// For (|||50001|), the last |) marks the end and the last || before it marks the
				// start. The text between must parse as UInt16, so 50001 is accepted and 70000 is
				// not.
				int end = text.LastIndexOf("|)", StringComparison.Ordinal);
				if (end >= 0) {
					int start = text.LastIndexOf("||", end, StringComparison.Ordinal);
					if (start >= 0) {
						int length = end - start - 2;
						if (length > 0) {
							String portText = text.Substring(start + 2, length);
							try {
								int port = UInt16.Parse(portText);
								// This check sits inside the try, so its FtpException is absorbed
								// by the empty catch. The caller then sees the generic parse
								// exception below, as it does for a bad port.
								IPEndPoint ipEndPoint = endPoint as IPEndPoint;
								if (ipEndPoint == null) {
									throw new FtpException("Unable to transfer data because the FTP control channel is running over a non-TCP socket.", FtpExceptionStatus.OperationFailed);
								}
								return new IPEndPoint(ipEndPoint.Address, port);
							} catch {
							}
						}
					}
				}
			}
			throw new FtpException(String.Format("Unable to parse server response to {0} command.", command), FtpExceptionStatus.InvalidResponse);
		}

		/// <summary>
		/// Parses the whole argument as hexadecimal with no code stripping, so the caller passes
		/// only the checksum text: 1A2B3C4D gives 439041101. Results run from 0 to 4294967295 and
		/// are never negative once widened to long. A value too large for UInt32, or one that is
		/// not hex, is reported as an XCRC parse error.
		/// </summary>
		public static long DecryptChecksumResponse(String response) {
			try {
				return Convert.ToUInt32(response, 16);
			} catch {
				throw new FtpException(String.Format("Unable to parse server response to {0} command.", "XCRC"), FtpExceptionStatus.InvalidResponse);
			}
		}

		/// <summary>
		/// Reads a one-time-password challenge from a 331 reply whose description begins with
		/// Response to otp-. For example, otp-md5 499 ke1234 ext yields sequence 499, challenge
		/// ke1234 and an MD5 instance. The out values are reset first, so every null return leaves
		/// the sequence at 0.
		/// </summary>
		public static String DecryptOTPChallenge(FtpResponse ftpResponse, out HashAlgorithm hashAlgorithm, out int sequence) {
			hashAlgorithm = null;
			sequence = 0;
			// On platforms whose PlatformID value lies past WinCE, such as Unix or MacOSX, no
			// challenge is reported.
			if (Environment.OSVersion.Platform > PlatformID.WinCE) {
				return null;
			}
			String prefix = "Response to otp-";
			if (ftpResponse.Code != 331 || !ftpResponse.Description.StartsWith(prefix, StringComparison.Ordinal)) {
				return null;
			}
			String challenge = ftpResponse.Description.Substring(prefix.Length).ToLower(CultureInfo.InvariantCulture);
			String[] parts = challenge.Split(new char[] {' '});
			if (parts.Length < 3) {
				return null;
			}
			// Only md4 and md5 are accepted as the first token; any other algorithm name returns
			// null.
			switch (parts[0])
			{
			case "md4":
				hashAlgorithm = System.Security.Cryptography.HashAlgorithm.Create();
				break;
			case "md5":
				hashAlgorithm = System.Security.Cryptography.MD5.Create();
				break;
			default:
				return null;
			}
			try
			{
				// The sequence must fit in Int16, so 40000 returns null even though hashAlgorithm
				// has already been assigned.
				sequence = Convert.ToInt16(parts[1]);
			}
			catch
			{
				return null;
			}
			return parts[2];
		}

		/// <summary>
		/// Strips reply codes and line padding from every line of the raw reply. The regex removes
		/// this reply's code followed by a hyphen or space at a line start, or else leading spaces,
		/// plus trailing spaces, tabs and CRs before each line end. With code 250, 250-First CRLF
		/// 250 Last CRLF becomes First LF Last LF. Lines that carry a different code keep it.
		/// </summary>
		public static String RemoveFtpMessageHeader(FtpResponse ftpResponse) {
			if (ftpResponse.RawResponse == null) {
				return null;
			}
			CultureInfo culture = CultureInfo.InvariantCulture;
			String patternFormat = @"(?:^{0}(?:-{1}| )|^\x20*|[ \t\r]*$)";
			// The second placeholder is filled with an empty string, so the continuation marker
			// reduces to a bare hyphen. The code is formatted with the invariant culture.
			String pattern = String.Format(culture, patternFormat, ftpResponse.Code, "");
			Regex regex = new Regex(pattern, System.Text.RegularExpressions.RegexOptions.Multiline);
			String result = regex.Replace(ftpResponse.RawResponse, "");
			return result;
		}
	}
}
