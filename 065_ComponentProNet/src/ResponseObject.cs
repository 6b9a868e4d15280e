using System;
using System.Globalization;

namespace ComponentPro.Net
{
	/// <summary>
	/// Represents a single-line response from the smtp server.
	/// </summary>
	[System.Serializable]
	internal class ResponseObject
	{
		/// <summary>
		/// Leaves code at 0 and text null until Parse is called.
		/// </summary>
		internal ResponseObject()
		{
		}

		internal ResponseObject(string response)
		{
			this.Parse(response);
		}

		/// <summary>
		/// Parses the response code and text.
		/// </summary>
		internal void Parse(string response)
		{
			string codeStr = response.Substring(0, 3);

			try
			{
				this.code = int.Parse(codeStr, NumberFormatInfo.InvariantInfo);
				// Text starts after the code and the separator character, for example "250 OK"
				// becomes "OK". A bare three-character reply gives empty text.
				this.text = response.Length > 4 ? response.Substring(4).Trim() : string.Empty;
				this.raw = response;
				this.ParseEnchancedCode();
			}
			catch (FormatException e)
			{
				throw new EmailValidatorException(e, EmailValidatorExceptionStatus.InvalidSmtpCode, response);
			}

			// The range check comes after raw has already been set, so on this failure the object
			// still holds the reply.
			if (code < 100 || code >= 600)
				throw new EmailValidatorException(EmailValidatorExceptionStatus.InvalidSmtpResponse);
		}
	
		/// <summary>
		/// Parses enhanced status code and removes it from the response text.
		/// </summary>
		internal void ParseEnchancedCode()
		{
			int spaceIndex = text.IndexOf(' ');
			if (spaceIndex < 0)
				spaceIndex = text.Length;

			// don't even try to parse enhanced code if no space or if text is too short (len of "2.1.2" == 5)
			if ((spaceIndex < 5 || spaceIndex > 9) || text[1] != '.')
				return;

			char codeStart = text[0];
			if (codeStart != '2' && codeStart != '4' && codeStart != '5')
				return;

			if (Group != codeStart - '0')
				return;

			// The code must have exactly three dot-separated parts, which leaves two after the
			// class digit is removed.
			string[] codeParts = text.Substring(2, spaceIndex-2).Split('.');
			if (codeParts.Length != 2)
				return;

			try
			{
				text = spaceIndex < text.Length ? text.Substring(spaceIndex + 1) : string.Empty;
			}
			catch (FormatException)
			{
				return;
			}		
		}
	

		int code;
		/// <summary>
		/// Gets the Smtp response group.
		/// </summary>
		internal int Group
		{
			// For example code 451 gives group 4.
			get
			{
				return this.code / 100;
			}
		}

		/// <summary>
		/// Gets the Smtp response text.
		/// </summary>
		string text;

		/// <summary>
		/// Gets the raw response as it received from the server.
		/// </summary>
		string raw;
		internal string Raw
		{
			get
			{
				// Only rebuilt when Parse was not called. Parse always sets raw to the reply as
				// received.
				if (raw == null)
					raw = code + " " + text + "\r\n";
				return raw;
			}
		}

		/// <summary>
		/// Gets value indicates whether the Smtp response has successful status.
		/// </summary>
		internal bool Success
		{
			get
			{
				// 3xx counts as success, so the 354 reply to DATA passes.
				return Group == 2 || Group == 3;
			}
		}
	}


}
