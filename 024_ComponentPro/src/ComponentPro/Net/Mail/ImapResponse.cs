/*
 * Builds one response object from the server's status text, its raw lines and its literal byte
 * blocks. The status text gives a status word, which selects the response code, and a description.
 * A leading bracketed code in the status text is split off and appended to the caller's line list
 * before that list is parsed. This lets FindLine locate it like any other line. Each line is
 * matched by ParseLine, and literals are fetched later by index through GetLiteral.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Represents an IMAP server response.
	/// </summary>
	public class ImapResponse
	{
		/// <summary>
		/// Gets the description.
		/// </summary>
		public string Description
		{
			get
			{
				return this.description;
			}
		}
		
		/// <summary>
		/// Gets the raw response text.
		/// </summary>
		public string RawResponse
		{
			get
			{
				return this.rawResponse;
			}
		}

		/// <summary>
		/// Gets the status code.
		/// </summary>
		public ImapResponseCode Code
		{
			get
			{
				return this.code;
			}
		}

		internal string StatusText
		{
			get
			{
				return this.statusText;
			}
		}

		/// <summary>
		/// Returns an array representing the lines in this response.
		/// </summary>
		public ImapResponseLine[] GetLines()
		{
			return this.lines;
		}

		internal ImapResponseLine[] GetResponseLines()
		{
			return this.lines;
		}

		internal ImapResponseKind Command
		{
			get
			{
				return this.command;
			}
		}

		internal byte[] GetLiteral(int index)
		{
			// Valid indexes run from 0 to literals.Length - 1. Any other index, including every
			// index when there are no literals, is reported as a parsing error.
			if (index < 0 || index >= this.literals.Length) {
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			
			return this.literals[index];
		}
		
		internal ImapResponse(ArrayList responseLines, string response, ImapResponseKind command, ArrayList literals)
		{
			rawResponse = response;
			// A null status text skips status parsing and gives Unsolicited. Lines and literals
			// are still built below.
			if (response == null) {
				statusText = "";
				description = "";
				code = ImapResponseCode.Unsolicited;
			} else {
				// The status word is everything before the first space. With no space, the whole
				// text is the status and the description is empty.
				int endx = response.IndexOf(' ');
				if (endx < 0) {
					statusText = response;
					description = "";
				} else {
					statusText = response.Substring(0, endx);

					string translatedTag = response.Substring(endx + 1);
					
					// A leading bracketed response code is moved into a separate response line;
					// the rest becomes the description.
					if (translatedTag.Length >= 3 && translatedTag[0] == '[')
					{
						int endBracket;
						// The closing bracket must be at index 2 or later. Example: "OK
						// [READ-WRITE] Select done" gives endBracket 11 and the description
						// "Select done", taken from index 13, past "] ". It also appends "* OK
						// [READ-WRITE]" to the caller's responseLines.
						if ((endBracket = translatedTag.IndexOf(']')) > 1)
						{
							if (translatedTag.Length > endBracket + 1)
							{
								description = translatedTag.Substring(endBracket + 2);
							}
							else
							{
								description = "";
							}
							
							// code is still its default here because the switch below runs later,
							// so the line carries the status text as received.
							responseLines.Add(string.Format(CultureInfo.InvariantCulture, "* {0} {1}", statusText, translatedTag.Substring(0, endBracket + 1)));
						}
						else
						{
							description = translatedTag;
						}
					}
					else
					{
						description = translatedTag;
					}
				}
				
				// The status word is upper-cased with the invariant culture, so "ok" gives Ok. Any
				// other word gives Unknown.
				switch (statusText.ToUpper(CultureInfo.InvariantCulture)) {
					case "OK":
						code = ImapResponseCode.Ok;
						break;
					case "NO":
						code = ImapResponseCode.No;
						break;
					case "BAD":
						code = ImapResponseCode.Bad;
						break;
					case "+":
						code = ImapResponseCode.ContinuationRequest;
						break;
					default:
						code = ImapResponseCode.Unknown;
						break;
				}
			}
			
			this.command = command;
			// ToArray(typeof(byte[])) throws InvalidCastException unless every element is a byte
			// array.
			this.literals = (byte[][])literals.ToArray(typeof(byte[]));
			
			ArrayList parsedLines = new ArrayList();
			for (int i = 0; i < responseLines.Count; i++) {
				ImapResponseLine line = ParseLine((string)responseLines[i]);
				if (line != null) {
					parsedLines.Add(line);
				}
			}
			lines = (ImapResponseLine[])parsedLines.ToArray(typeof(ImapResponseLine));
		}
		
		static ImapResponseLine ParseLine(string text)
		{
			// The status branch (groups 1 to 4) matches OK, NO or BAD with a bracketed code. The
			// data branch (groups 5 to 7) matches an optional number, a word and the rest. "^.."
			// skips the first two characters unchecked, and matching ignores case.
			const string statusPattern = @"(OK|NO|BAD) \[(\w*)(?:\]|\x20([^\]]*)(.*))";
			const string dataPattern = @"(?:(\d+)\x20)?(\w*)(?:\x20(.*))?";
			
			string pattern = string.Format(CultureInfo.InvariantCulture, @"^..(?:" + statusPattern + "|" + dataPattern + ")$");
			Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
			Match match = regex.Match(text);

			if (!match.Success)
			{
				// An unmatched line starting with '*' is dropped. The constructor leaves out the
				// resulting null, and any other unmatched line aborts with a parsing error.
				if (text.StartsWith("*"))
				{
					return null;
				}
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}
			
			string lineCode = match.Groups[1].Value;
			string optionalCode = match.Groups[2].Value;
			string statusParameters = match.Groups[3].Value;
			string lineDescription = match.Groups[4].Value;
			string number = match.Groups[5].Value;
			string dataCode = match.Groups[6].Value;
			string parameters = match.Groups[7].Value;
			
			// A non-empty lineCode means the status branch matched. Example: "* OK [UIDNEXT 42]
			// Predicted" gives code OK, optional code UIDNEXT, parameters "42" and description
			// "Predicted" after trimming "] ".
			if (lineCode.Length > 0)
			{
				lineCode = lineCode.ToUpper(CultureInfo.InvariantCulture);
				optionalCode = optionalCode.ToUpper(CultureInfo.InvariantCulture);
				parameters = statusParameters;
				lineDescription = lineDescription.TrimStart(']', ' ');
			}
			else
			{
				// Example: "* 23 EXISTS" gives code EXISTS and parameters "23". "* 5 FETCH (FLAGS
				// ())" gives code FETCH and parameters "5 (FLAGS ())". The description is empty.
				lineCode = dataCode.ToUpper(CultureInfo.InvariantCulture);
				optionalCode = null;
				if (number.Length > 0)
				{
					if (parameters.Length > 0)
					{
						parameters = number + " " + parameters;
					}
					else
					{
						parameters = number;
					}
				}
			}
			return new ImapResponseLine(text, lineCode, optionalCode, parameters, lineDescription);
		}

		/// <summary>
		/// Returns the first line whose Code equals the argument exactly, or null. Codes are stored
		/// upper-cased, so the argument must be too.
		/// </summary>
		internal ImapResponseLine FindLine(string code)
		{
			for (int i = 0; i < this.lines.Length; i++) {
				if (this.lines[i].Code == code) {
					return this.lines[i];
				}
			}
			return null;
		}

		internal ImapResponseLine FindLine(string code, string optionalCode)
		{
			// ImapResponseLine stores a missing optional code as an empty string, so null here
			// matches lines that had no bracketed code.
			if (optionalCode == null) {
				optionalCode = "";
			}
			for (int i = 0; i < this.lines.Length; i++) {
				if (this.lines[i].Code == code && this.lines[i].OptionalCode == optionalCode) {
					return this.lines[i];
				}
			}
			return null;
		}
		
		readonly string description;
		readonly string statusText;
		readonly ImapResponseCode code;
		readonly ImapResponseLine[] lines;
		readonly ImapResponseKind command;
		readonly byte[][] literals;
		readonly string rawResponse;
	}
}
