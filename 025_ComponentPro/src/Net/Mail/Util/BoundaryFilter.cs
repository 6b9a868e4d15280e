/*
 * Collects distinct candidate MIME boundary strings, in first-seen order, from each complete line
 * that starts with "--".
 */
using System.Collections;
using ComponentPro.Mime.Util;

namespace ComponentPro.Net.Mail.Util
{
	internal class BoundaryFilter : LineReceiver
	{
		private readonly Hashtable _boundaries;
		private readonly ArrayList _list;

		public BoundaryFilter()
		{
			this._boundaries = new Hashtable();
			this._list = new ArrayList();
		}

		public string[] GetPossibleBoundaries()
		{
			return (string[])this._list.ToArray(typeof(string));
		}

		protected override void ProcessLine(byte[] buffer, int offset, int length, bool end_of_line)
		{
			// Boundary should start with "--".
			if (end_of_line && length > 3 && 
					buffer[offset] == (byte)'-' && buffer[offset + 1] == (byte)'-')
			{
				// RFC defines maximum boundary length is 70.
				if (length > 80) length = 80;
				// Assumes a two-byte line ending. For "--abc\r\n" (7 bytes), length becomes 5, and
				// skipping the dashes leaves "abc". A closing "--abc--" would be kept as "abc--".
				length -= 2; // Ignore EOL.
				string possible = EncodingTools.Default.GetString(buffer, offset + 2, length - 2);
				if (!this._boundaries.ContainsKey(possible))
				{
					// The table acts only as a set for duplicate checks, and the list keeps the
					// order.
					this._boundaries[possible] = typeof(object);
					this._list.Add(possible);
				}
			}
		}
	}
}
