namespace ComponentPro.Net.Mail { 
	using System;

	#region Other classes.

	internal class MessageIdRange: IComparable {
		private readonly uint _first;
		private readonly uint _last;

		/// <summary>
		/// The bounds are put in order, so (9, 3) is stored as 3..9.
		/// </summary>
		public MessageIdRange(uint start, uint end) {
			_first = Math.Min(start, end);
			_last = Math.Max(start, end);
		}

		/// <summary>
		/// 2147483647 marks the open end; ToString writes such a range as "1:*".
		/// </summary>
		public static readonly MessageIdRange All = new MessageIdRange(1, (uint) 2147483647L);

		public override string ToString() {
			if (_first == _last) {
				return _first.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			// Two neighbouring ids are written as "5,6" instead of "5:6".
			if (_first == _last - 1) {
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", _first, _last);
			}
			if (_last < 2147483647) {
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}:{1}", _first, _last);
			}
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}:*", _first);
		}

		public bool Contains(uint id) {
			return id >= _first && id <= _last;
		}

		public MessageIdRange Merge(MessageIdRange other) {
			// The caller is expected to have sorted the ranges by their first id (CompareTo); the
			// result keeps this range's start and takes the later of the two ends, so 1..5 merged with
			// 6..9 gives 1..9, and a gap returns null.
			if (this.Contains(other._first) || _last == other._first - 1) {
				return new MessageIdRange(_first, Math.Max(_last, other._last));
			}
			return null;
		}

		public bool IsAll {
			get {
				return (_first == 1) && (_last == 2147483647);
			}
		}

		#region IComparable Members

		/// <summary>
		/// Ordering uses only the first id; two ranges with the same start compare equal even when
		/// their ends differ.
		/// </summary>
		public int CompareTo(object obj) {
			MessageIdRange other = (MessageIdRange) (obj);
			return _first.CompareTo(other._first);
		}

		#endregion
	}

	#endregion
}
