/*
 * Converts values between .NET form and IMAP protocol text for an IMAP client. Outbound, flags and
 * keywords become parenthesized lists, strings are quoted, mailbox names are encoded in modified
 * UTF-7, and dates take IMAP's day-month-year form. Inbound, flag lists, keyword lists and
 * message-number sets from server responses are parsed into flags, string arrays and number
 * arrays. All members are static and the only shared state is the read-only month table.
 */
namespace ComponentPro.Net.Mail {
#pragma warning disable 1591

    using System;
    using System.Collections.Generic;
	using System.Globalization;
	using System.Text;
	using ComponentPro.Net.Mail.Headers;
    using System.Collections;

	/// <summary>
	/// Various IMAP utility functions to aid client.
	/// </summary>
	internal sealed class ImapTools
	{
        /// <summary>
        /// Indexed by DateTime.Month - 1; these English abbreviations are used whatever the current
        /// culture is.
        /// </summary>
        static readonly string[] Months = new string[]{"Jan", "Feb", "Mar", "Apr",
                                                      "May", "Jun", "Jul", "Aug",
                                                      "Sep", "Oct", "Nov", "Dec"};

		private ImapTools() {}


         /// <summary>
         /// Appends each set flag followed by a space, always in the order Answered, Deleted,
         /// Draft, Flagged, Seen; the ToStringBuilder overloads strip the last space. Recent and
         /// Keywords are never written.
         /// </summary>
         private static void BuildFlagSet(StringBuilder flagSet, ImapMessageFlags flags)
        {
            if ((flags & ImapMessageFlags.Answered) != 0)
                flagSet.Append(@"\Answered ");
            if ((flags & ImapMessageFlags.Deleted) != 0)
                flagSet.Append(@"\Deleted ");
            if ((flags & ImapMessageFlags.Draft) != 0)
                flagSet.Append(@"\Draft ");
            if ((flags & ImapMessageFlags.Flagged) != 0)
                flagSet.Append(@"\Flagged ");
            if ((flags & ImapMessageFlags.Seen) != 0)
                flagSet.Append(@"\Seen ");
        }
        /// <summary>
        /// Throws ArgumentException at the first keyword that contains a space, a control character
        /// or a non-ASCII character, or that starts with a backslash like a system flag. A null
        /// array is allowed; a null element throws NullReferenceException, and an empty string
        /// passes.
        /// </summary>
        public static void CheckKeywords(string[] keywords)
        {
            if (keywords == null)
                return;

            for (int i = 0; i < keywords.Length; i++)
            {
                string keyword = keywords[i];
                for (int j = 0; j < keyword.Length; j++)
                {
                    if (keyword[j] <= ' ' || keyword[j] >= 127 || (keyword[j] == '\\' && j == 0))
                        throw new ArgumentException(String.Format("Invalid keyword '{0}'", keyword), "keywords");
                }
            }
        }

		/// <summary>
		/// Converts IMAP Mod-UTF7 string to .NET string. This method either returns original string
        /// or converted string. No exception is thrown.
		/// </summary>
		/// <param name="data">Data to convert.</param>
		/// <returns>Converted string.</returns>
		public static string ConvertFromModUTF7(string data)
		{
			StringBuilder sb = new StringBuilder();
			for(int i=0; i<data.Length; i++)
			{
				if (data[i] != '&')
				{
                    // Encoded block is not started. Just output this char.
					sb.Append(data[i]);
					continue;
				}

				// First find out where encoded block ends.
				int blockEnd = data.IndexOf('-', i);
				// IndexOf starts at the '&' itself, so any '-' it finds lies past i; only a result
				// of -1 reaches this branch.
				if (blockEnd <= i) // If blockEnd is -1, we didnt find encoded block.
				{
                    // Broken encoded block. return as it is
					return data;
				}

				// '&-' is the escape for a literal ampersand, so 'A&-B' decodes to 'A&B'.
				if (blockEnd == i+1)
				{
                    // output & character.
					sb.Append('&');
				}
				else
				{
                    // encoded block is found. extract it, replace ',' with '/' and pad the base64 decoder
                    // with = signs at the end.
					string block = data.Substring(i+1, blockEnd - i - 1).Replace(',', '/');

					// Rounds the length up to a multiple of four for the base64 decoder: a length
					// of 3 gives (2 | 3) + 1 = 4, 6 gives (5 | 3) + 1 = 8, and 4 stays 4. For
					// example '&AOk-' pads 'AOk' to 'AOk=', which decodes to bytes 00 E9, the
					// character 'é'.
					block = block.PadRight(((block.Length-1) | 3) + 1, '=');

                    // Decode block.
                    try
                    {
                        byte[] decodedBytes = Convert.FromBase64String(block);

                        // Convert bytes to BigEndianUnicode string. And add it to result string.
                        sb.Append(Encoding.BigEndianUnicode.GetString(decodedBytes, 0, decodedBytes.Length));
                    }
                    catch
                    {
                        // wrong encoding. return original string.
                        return data;
                    }
				}

                // Jump to next encoded block.
				i = blockEnd;
			}

			return sb.ToString();
		}

		/// <summary>
		/// Converts .NET string to IMAP Mod-UTF7 string.
		/// </summary>
		/// <param name="data">Data to convert.</param>
		/// <returns>Modified UTF-7 representation of string.</returns>
		public static string ConvertToModUTF7(string data)
		{
			StringBuilder sb = new StringBuilder();
			for(int i=0; i<data.Length; i++)
			{
				// Printable ASCII is copied as is; everything else, including control characters,
				// goes into an encoded block.
				if (data[i] >=' ' && data[i]<127) // Can be directly represented as is.
				{
					sb.Append(data[i]);

					if (data[i] == '&') // Escape encoding block character with '-'
						sb.Append('-');
					continue;
				}

                // We couldnt represent character as is. Find how mamy consequent can't be represented
                int j = i + 1;
                // Gathers the whole run of characters that cannot be copied, so 'éè' becomes one
                // '&...-' block rather than two.
                for (; j < data.Length && (data[j] < ' ' || data[j] >= 127); j++) ;

                // Now get bytes of this block string
                byte[] charData = Encoding.BigEndianUnicode.GetBytes(data.Substring(i, j - i));

                string block = Convert.ToBase64String(charData, 0, charData.Length);

                // Jump over converted chars.
                i = j - 1;

                // For example 'é' gives the big-endian bytes 00 E9 and base64 'AOk='; dropping the
                // '=' gives '&AOk-', and any '/' in the base64 is written as ','.
                sb.Append('&');

                // Convert base64 encoded block in to ModUTF7 encoded block.
                // Remove padding signs at the end, exchange '/' with ','.
                block = block.TrimEnd('=').Replace('/', ',');

                sb.Append(block);

                sb.Append('-');
			}

			return sb.ToString();
		}

        /// <summary>
        /// Formats a placeholder text describing binary data of the given length.
        /// </summary>
        internal static string FormatBinaryData(int length)
        {
            return String.Format("...{0} bytes...", length);
        }

        internal static ImapMessageFlags ParseFlags(ImapNode n)
        {
            ImapMessageFlags flags = ImapMessageFlags.None;

            // Matching is case-insensitive through invariant upper-casing, so '\seen' and '\Seen'
            // both set Seen. Null entries and unknown flags are skipped, and '\*' sets Keywords.
            for (int i = 0; i < n.Count; i++)
            {
                string s = n.GetStringNode(i);

                if (s == null)
                    continue;

                switch (s.ToUpper(CultureInfo.InvariantCulture))
                {
                    case @"\ANSWERED":
                        flags |= ImapMessageFlags.Answered;
                        break;
                    case @"\FLAGGED":
                        flags |= ImapMessageFlags.Flagged;
                        break;
                    case @"\DELETED":
                        flags |= ImapMessageFlags.Deleted;
                        break;
                    case @"\SEEN":
                        flags |= ImapMessageFlags.Seen;
                        break;
                    case @"\DRAFT":
                        flags |= ImapMessageFlags.Draft;
                        break;
                    case @"\RECENT":
                        flags |= ImapMessageFlags.Recent;
                        break;
                    case @"\*":
                        flags |= ImapMessageFlags.Keywords;
                        break;
                    default:
                        break;
                }
            }

            return flags;
            
        }
        /// <summary>
        /// Keeps only the entries that do not start with a backslash, leaving out system flags such
        /// as '\Seen'. Returns null rather than an empty array when there are none.
        /// </summary>
        internal static string[] ParseKeywords(ImapNode n)
        {
            ArrayList keywords = null;
            for (int i = 0; i < n.Count; i++)
            {
                string s = n.GetStringNode(i);

                if (s == null || s.StartsWith(@"\"))
                    continue;
                
                if (keywords == null)
                    keywords = new ArrayList();

                keywords.Add(s);
            }

            if (keywords == null)
                return null;

            return (string[])keywords.ToArray(typeof(string));
        }


        /// <summary>
        /// Expands a comma-separated set of numbers and ranges into every number it covers, in
        /// written order: '1:3,5' gives 1, 2, 3, 5. Duplicates are kept and nothing is sorted.
        /// </summary>
        internal static uint[] ParseMessageSet(string messageSet)
        {
            if (messageSet == null || messageSet.Length == 0)
                throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);

            List<uint> result = new List<uint>();

            foreach (string ss in messageSet.Split(','))
            {
                if (ss.Length == 0)
                    throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);

                string[] rangeStr = ss.Split(':');

                if (rangeStr.Length < 1 || rangeStr.Length > 2)
                    throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);

                // ToUInt32 yields 0 for anything that is not plain digits, so '*', signs, spaces
                // and empty range ends all fail the check below, and so does 0 itself.
                uint start = ToUInt32(rangeStr[0], 0);

                if (start <= 0)
                    throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);

                uint end;

                if (rangeStr.Length == 2)
                {
                    end = ToUInt32(rangeStr[1], 0);
                    if (end <= 0)
                        throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
                }
                else
                {
                    end = start;
                }

                // A reversed range such as '5:3' is rejected rather than swapped.
                if (start > end)
                    throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);

                for (uint i = start; i <= end; i++)
                    result.Add(i);
            }

            return result.ToArray();
        }

		/// <summary>
		/// Quotes data.
		/// </summary>
		public static string Quote(string data)
		{
			// Backslashes and double quotes get a backslash in front, so the text a"b becomes
			// "a\"b" inside the surrounding quotes; all other characters are copied unchanged.
			StringBuilder sb = new StringBuilder();

			sb.Append('"');
			for(int i=0; i<data.Length; i++)
			{
				char c = data[i];
				if (c == '\\' || c == '"')
					sb.Append('\\');
				sb.Append(c);
			}
			sb.Append('"');

			return sb.ToString();
		}

		/// <summary>
		/// Returns the parameter unchanged when it needs no quoting. It is quoted when empty or
		/// when it contains a space or one of ( ) { % * " \ ]. The result is null if any character
		/// is a control or non-ASCII one. For example INBOX stays INBOX and My Mail becomes "My
		/// Mail".
		/// </summary>
		public static string QuoteIfNeeded(string param)
		{
			bool mustQuote = false;
			// See if we can quote it
			for(int j=0; j<param.Length; j++)
			{
				if (param[j]==' ' || "(){%*\"\\]".IndexOf(param[j])>=0)
					mustQuote = true;

				if (param[j]<' ' || param[j] >= 127) // Cannot quote control or non-ASCII chars
				{
					return null;
				}
			}

			if (mustQuote || param.Length == 0)
			{
				param = ImapTools.Quote(param);
			}

			return param;
		}

		/// <summary>
		/// Converts MailDateTime to IMAP DateTime representation.
		/// </summary>
		public static string ToImapDateTime(MailDateTime d)
		{
			TimeSpan ts = d.TimeZone;

			// UniversalTime plus the zone offset gives the wall-clock time in that zone; that time
			// is written, followed by the offset.
			DateTime dtWithTimeZone = d.UniversalTime + ts;

			char ch = '+';

			if (ts.Ticks < 0)
				ch = '-';

			// The sign is written separately, so the parts are taken as absolute values: an offset
			// of -05:30 gives '-' and then '0530'.
			int hours = Math.Abs(ts.Hours);
			int minutes = Math.Abs(ts.Minutes);
			
			string month = ImapTools.Months[dtWithTimeZone.Month-1];

			return string.Format(CultureInfo.InvariantCulture,"{0:dd}-{1}-{0:yyyy HH:mm:ss} {2}{3:00}{4:00}",dtWithTimeZone,month, ch, hours, minutes);
		}

        /// <summary>
        /// Uses the default integer style, which accepts a leading sign and surrounding white
        /// space, unlike ToInt64 and ToUInt32 with NumberStyles.None. Bad or out-of-range text
        /// gives defaultNumber; a null string is not caught and throws ArgumentNullException.
        /// </summary>
        internal static int ToInt32(string number, int defaultNumber)
        {
            try
            {
                return Int32.Parse(number, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return defaultNumber;
            }
            catch (OverflowException)
            {
                return defaultNumber;
            }
        }


        internal static long ToInt64(string number, long defaultNumber)
        {
            try
            {
                return Int64.Parse(number, NumberStyles.None, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return defaultNumber;
            }
            catch (OverflowException)
            {
                return defaultNumber;
            }
        }


        /// <summary>
        /// Seen | Deleted gives '(\Deleted \Seen)' and no flags gives '()'. A length over 1 means
        /// something was appended, so a trailing space is there to drop.
        /// </summary>
        internal static StringBuilder ToStringBuilder(ImapMessageFlags flags)
        {
            StringBuilder flagSet = new StringBuilder("(");
            BuildFlagSet(flagSet, flags);
            if (flagSet.Length > 1)
            {
                // Remove last space.
                flagSet.Length -= 1;
            }
            flagSet.Append(')');

            return flagSet;
        }

        /// <summary>
        /// Keywords follow the system flags, each with a space, written as given without the checks
        /// in CheckKeywords.
        /// </summary>
        internal static StringBuilder ToStringBuilder(ImapMessageFlags flags, string[] keywords)
        {
            StringBuilder flagSet = new StringBuilder("(");
            BuildFlagSet(flagSet, flags);

            if (keywords != null)
            {
                for (int i = 0; i < keywords.Length; i++)
                {
                    flagSet.AppendFormat(CultureInfo.InvariantCulture, "{0} ", keywords[i]);
                }
            }

            if (flagSet.Length > 1)
            {
                // Remove last space.
                flagSet.Length -= 1;
            }
            flagSet.Append(')');

            return flagSet;
        }

        /// <summary>
        /// Digits only: '12' gives 12, while '+12', ' 12', '*' or a value above UInt32.MaxValue
        /// give defaultNumber.
        /// </summary>
        internal static uint ToUInt32(string number, uint defaultNumber)
        {
            try
            {
                return UInt32.Parse(number, NumberStyles.None, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return defaultNumber;
            }
            catch (OverflowException)
            {
                return defaultNumber;
            }
        }
	}

#pragma warning restore
}
