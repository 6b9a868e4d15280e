/*
 * Holds a mail address as a local part plus an optional domain, builds one by reading characters
 * from a c_PX, and turns it back into text. Parse calls the static helpers in a fixed order: an
 * optional '<', then SkipRoute when a '@' comes first, then ParseLocalPart (which uses
 * ParseLocalPartWords), then, after a '@', ParseDomain. ParseDomain picks ParseDomainLiteral for
 * '[' and ParseDomainName otherwise. The two parts are joined with '@' and split again by the
 * one-argument constructor. ToString and Encode pass each part through QuoteIfNeeded only when a
 * domain is present.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;

namespace ComponentPro.Mail.Android {
	internal class AddressSpec {
		readonly string localPart;
		readonly string domain;

		/// <summary>
		/// Shared instance, created on first read of Empty; it has local part "" and domain null,
		/// so IsEmpty is true for it.
		/// </summary>
		static AddressSpec empty;

		internal static AddressSpec Empty {
			get {
				if (empty == null)
					empty = new AddressSpec ("", null);
				
				return empty;
			}
		}

		internal bool IsEmpty {
			get { return localPart.Length == 0 && domain == null; }
		}
		
		internal AddressSpec (string localPart, string domain)
		{
			// A null local part is rejected here, so localPart.Length can be read without a null
			// check everywhere else; domain may stay null.
			if (localPart == null)
				throw new ArgumentNullException ("localPart");

			this.localPart = localPart;
			this.domain = domain;
		}

		internal string LocalPart {
			get { return localPart; }
		}
		
		internal string Domain {
			get { return domain; }
		}

		/// <summary>
		/// Quotes the whole value through c_MY.c_XWH as soon as one ASCII character other than '.'
		/// fails c_MY.c_WWH. Characters above 127 never cause quoting, and an empty string comes
		/// back unchanged.
		/// </summary>
		public static string QuoteIfNeeded (string value)
		{
			for (int i = 0; i < value.Length; i++) {
				char c = value[i];
				
				if (c <= 127 && c != '.' && !c_MY.c_WWH (c))
					return c_MY.c_XWH (value, '"', '"');
			}
			
			return value;
		}

		public override string ToString ()
		{
			var sb = new StringBuilder ();
			
			if (domain != null) {
				sb.Append (QuoteIfNeeded (localPart));
				sb.Append ('@');
				sb.Append (QuoteIfNeeded (domain));
			} else {
				// Without a domain the local part is written as it is, with no quoting.
				sb.Append (localPart);
			}
			
			return sb.ToString ();
		}
		
		public void Encode (TextWriter writer, bool bracketed)
		{
			var sb = new StringBuilder ();

			if (bracketed)
				sb.Append ('<');
			
			if (domain != null) {
				if (localPart.Length > 0) {
					sb.Append (QuoteIfNeeded (localPart));
					sb.Append ("@");
					sb.Append (QuoteIfNeeded (domain));
				} else {
					sb.Append (domain);
				}
			} else if (localPart.Length > 0) {
				sb.Append (localPart);
			}
			
			// With bracketed set and both parts empty, the output is just "<>".
			if (bracketed)
				sb.Append ('>');
			
			writer.Write (sb.ToString ());
		}

		static string ParseDomainName (c_PX tokenizer, bool inAngleBrackets)
		{
			var sb = new StringBuilder ();
			var commentStart = -1;

			while (true)
			{
				// Stops at c_KZG, ',', ';' or ':'. Inside angle brackets c_BXH(',', ';') runs
				// first, and then the loop breaks.
				if (tokenizer.c_KZG || tokenizer.c_HZG == ',' || tokenizer.c_HZG == ';' || tokenizer.c_HZG == ':')
				{
					if (!inAngleBrackets)
						break;
					
					tokenizer.c_BXH(',', ';');
					break;
				}
				
				if (!inAngleBrackets && tokenizer.c_HZG == '<' || inAngleBrackets && tokenizer.c_HZG == '>')
					break;

				// A '(' outside brackets records c_C4C in commentStart. If nothing else is
				// appended before the loop ends, the position is restored to it, so that text
				// stays for the caller.
				if (!inAngleBrackets && tokenizer.c_HZG == '(')
				{
					commentStart = tokenizer.c_C4C;
					tokenizer.c_BXH();
				} else {
					// A character that fails c_WWH (such as '.') is appended alone; otherwise
					// c_DXH supplies a whole token.
					if (!c_MY.c_WWH (tokenizer.c_HZG)) {
						sb.Append (tokenizer.c_HZG);
						tokenizer.c_CXH ();
					} else {
						var token = tokenizer.c_DXH();

						sb.Append (token);
					}
					
					commentStart = -1;

					if (inAngleBrackets)
						tokenizer.c_BXH();
					else
						tokenizer.c_EXH();
				}
			}

			if (commentStart >= 0)
				tokenizer.c_C4C = commentStart;
			
			return sb.ToString();
		}

		// parse a bracketed domain literal
		static string ParseDomainLiteral (c_PX tokenizer)
		{
			tokenizer.c_GXH ('[');

			var sb = new StringBuilder ();
			
			while (true) {
				tokenizer.c_BXH ();
				var c = tokenizer.c_CXH();

				// The closing ']' ends the loop and is not kept, and neither is the opening '['. A
				// backslash makes the following character literal, so an escaped ']' does not end
				// the literal.
				if (c == ']')
					break;
				
				if (c == '\\')
					c = tokenizer.c_CXH ();
				
				sb.Append (c);
			}
			
			return sb.ToString ();
		}

		static string ParseDomain (c_PX tokenizer, bool inAngleBrackets)
		{
			tokenizer.c_BXH ();
			
			if (tokenizer.c_HZG == '[')
				return ParseDomainLiteral (tokenizer);

			return ParseDomainName (tokenizer, inAngleBrackets);
		}

		static void SkipRoute (c_PX tokenizer, bool inAngleBrackets)
		{
			tokenizer.c_BXH ();
			
			if (tokenizer.c_HZG != '@')
				return;
			
			// an obs-route (aka "source route")
			tokenizer.c_CXH ();
			
			// Each pass reads one domain of the route. An empty result forces c_CXH so the loop
			// always moves forward, and c_KZG ends the skip early, without requiring ':'.
			while (tokenizer.c_HZG != ':')
			{
				string token = ParseDomain (tokenizer, inAngleBrackets);
				
				if (token.Length == 0)
					tokenizer.c_CXH ();
				
				if (inAngleBrackets)
					tokenizer.c_BXH ('>');

				tokenizer.c_BXH (',', ';', '@');
				
				if (tokenizer.c_KZG)
					return;
			}
			
			tokenizer.c_GXH (':');
			tokenizer.c_BXH ();
		}

		static string ParseLocalPartWords (c_PX tokenizer)
		{
			var sb = new StringBuilder ();
			
			while (true)
			{
				if (tokenizer.c_KZG || tokenizer.c_HZG == '@' || tokenizer.c_HZG == '>')
				{
					break;
				}

				if (tokenizer.c_HZG == '.') {
					sb.Append ('.');
					tokenizer.c_CXH ();
					tokenizer.c_EXH ();
				} else if (tokenizer.c_HZG == ':') {
					sb.Length = 0;
					tokenizer.c_CXH ();
					tokenizer.c_BXH ();
				} else if (!c_MY.c_WWH (tokenizer.c_HZG)) {
					sb.Append (tokenizer.c_HZG);
					tokenizer.c_CXH ();
				} else {
					var token = tokenizer.c_DXH ();
					
					sb.Append (token);
					tokenizer.c_BXH ();
				}
			}

			// A trailing ';' is removed from the collected words.
			if (sb.Length > 0 && sb[sb.Length-1] == ';')
				sb.Length--;
			
			return sb.ToString ();
		}

		static string ParseLocalPart (c_PX tokenizer)
		{
			tokenizer.c_BXH ();
			
			var sb = new StringBuilder ();
			
			while (!tokenizer.c_KZG)
			{
				switch (tokenizer.c_HZG)
				{
				// A quoted string is read as one unit by c_SRC and appended as text.
				case '"':
					var token = tokenizer.c_SRC();
					
					sb.Append (token.ToString ());
					break;
				case '>':
				case '@':
					if (sb.Length > 0 && sb[sb.Length-1] == '>')
						sb.Length--;
					
					return sb.ToString ();
				default:
					string words = ParseLocalPartWords (tokenizer);
					
					sb.Append (words);
					break;
				}
				
				tokenizer.c_BXH ();
			}
			
			// A trailing '>' is cut off both here and at the '>'/'@' exit above.
			if (sb.Length > 0 && sb[sb.Length-1] == '>')
				sb.Length--;

			return sb.ToString ();
		}

		public static AddressSpec Parse (c_PX tokenizer) // parse a single mailbox
		{
			tokenizer.c_BXH ();

			bool bracketed = false;
			
			if (tokenizer.c_HZG == '<') {
				tokenizer.c_CXH ();
				tokenizer.c_BXH ();
				bracketed = true;
			}

			if (tokenizer.c_HZG == '@')
				SkipRoute (tokenizer, bracketed);

			var local = ParseLocalPart (tokenizer);
			
			// Input that ends, or reaches '>', before any '@' gives a local-only address. It gives
			// null when the local part is empty.
			if (tokenizer.c_KZG) {
				if (local.Length == 0)
					return null;
				
				return new AddressSpec (local, null);
			}
			
			if (tokenizer.c_HZG == '>') {
				tokenizer.c_CXH ();

				if (local.Length == 0)
					return null;
				
				return new AddressSpec (local, null);
			}
			
			tokenizer.c_GXH ('@');
			
			string domainPart = ParseDomain (tokenizer, bracketed);
			
			if (bracketed)
				tokenizer.c_OXH ('>');
			
			string address;
			
			// Both parts empty gives the shared Empty instance. A missing domain leaves only the
			// local part, and a missing local part leaves only the domain.
			if (domainPart.Length == 0) {
				if (local.Length == 0)
					return Empty;
				
				address = local;
			} else if (local.Length > 0) {
				// Stray '@' at the join are trimmed: local "a@" and domainPart "@b" become "a" and
				// "b", giving "a@b".
				local = local.TrimEnd ('@');
				domainPart = domainPart.TrimStart ('@');
				
				address = string.Format (CultureInfo.InvariantCulture, "{0}@{1}", local, domainPart);
			} else {
				address = domainPart;
			}
			
			address = address.Trim ('@');
			
			return new AddressSpec (address);
		}
		
		internal AddressSpec (string address)
		{
			// Splitting on '@' keeps only the first two pieces: "a@b@c" gives local part "a" and
			// domain "b". Without any '@', the domain stays null.
			string[] parts= address.Split ('@');
			if (parts.Length == 0) {
				localPart = "";
				return;
			}
			localPart = parts[0];
			if (parts.Length > 1)
				domain = parts[1];			
		}
	}
}
