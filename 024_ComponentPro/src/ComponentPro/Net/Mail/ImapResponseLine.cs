using System;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Represents an IMAP server response line.
	/// </summary>
	public class ImapResponseLine
	{
		/// <summary>
		/// A null optionalCode is stored as an empty string, so OptionalCode never returns null and
		/// FindLine can compare with ==.
		/// </summary>
		internal ImapResponseLine(string raw, string code, string optionalCode, string parameters, string description)
		{
			this.raw = raw;
			this.code = code;
			if (optionalCode == null) {
				this.optionalCode = "";
			} else {
				this.optionalCode = optionalCode;
			}
			this.parameters = parameters;
			this.description = description;
		}

		/// <summary>
		/// Gets the raw text representing this line received from the server.
		/// </summary>
		public string Raw
		{
			get
			{
				return this.raw;
			}
		}

		/// <summary>
		/// Gets the status code.
		/// </summary>
		public string Code
		{
			get
			{
				return this.code;
			}
		}

		/// <summary>
		/// Gets the optional code.
		/// </summary>
		public string OptionalCode
		{
			get
			{
				return this.optionalCode;
			}
		}

		/// <summary>
		/// Gets the parameters.
		/// </summary>
		public string Parameters
		{
			get
			{
				return this.parameters;
			}
		}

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
		/// When the greeting starts with "Gimap " and parameters lack a closing ")", moves
		/// description text up to the last ")] " back into parameters. Example: parameters "(A",
		/// description "B)] done" gives parameters "(A] B)" and description "done".
		/// </summary>
		internal void FixGimapParameters(string greeting)
		{
			if (!parameters.EndsWith(")") && greeting.StartsWith("Gimap ")) {
				int pos = description.LastIndexOf(")] ");
				if (pos >= 0) {
					// Step past ")" so the kept part ends with it and Substring(pos + 2) skips the
					// "] ".
					pos++;
					parameters += "] " + description.Substring(0, pos);
					description = description.Substring(pos + 2);
				}
			}
		}
		
		readonly string raw;
		readonly string code;
		readonly string optionalCode;
		string parameters;
		string description;
	}
}
