using System;
using ComponentPro.Net;
using ComponentPro.Collections.EmailValidator;

namespace ComponentPro.Collections.EmailValidator {
	/// <summary>
	/// Represents a strongly typed collection of string objects. Contains wildcard match methods.
	/// </summary>
	public class UltimateStringCollection : System.Collections.IList {
		/// <summary>
		/// Mirrors items so Contains runs in constant time. Every change to items must update it
		/// too, or Contains drifts from the list.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<string,bool> lookup = new System.Collections.Generic.Dictionary<string,bool> ();
		private readonly System.Collections.Generic.List<string> items = new System.Collections.Generic.List<string> ();

		/// <summary>
		/// Adds a string to the end of the UltimateStringCollection.
		/// </summary>
		/// <param name="value">The string to be added to the end of the UltimateStringCollection.</param>
		/// <returns>The UltimateStringCollection index at which the value has been added.</returns>
		public int Add (string value) {
			// The lookup is written first. A null or an already present string throws here before
			// the list changes, so Add never creates a duplicate.
			lookup.Add (value, true);
			items.Add (value);
			return items.Count - 1;
		}

		/// <summary>
		/// Copies the elements of a string array to the end of the UltimateStringCollection.
		/// </summary>
		/// <param name="value">The array of string to be added to the end of the UltimateStringCollection.</param>
		/// <exception cref="ArgumentNullException">value is a null reference.</exception>
		public void AddRange (string [] value) {
			if (value == null) {
				throw new ArgumentNullException ("value");
			}
			for (int i = 0; i < value.Length; i++) {
				// Add throws on a null or repeated string in value, before the list changes.
				Add (value [i]);
			}
		}

		/// <summary>
		/// Removes all strings from the UltimateStringCollection.
		/// </summary>
		public void Clear () {
			items.Clear ();
			lookup.Clear ();
		}

		/// <summary>
		/// Checks if the UltimateStringCollection contains a specific string.
		/// </summary>
		/// <param name="value">The string to locate in the UltimateStringCollection. The value can not contain wildcards. Use <see cref="CheckWildcards"/> for wildcard match.</param>
		/// <returns>true if the string is found in the UltimateStringCollection; otherwise, false.</returns>
		public bool Contains (string value) {
			// Exact, case-sensitive ordinal lookup through the dictionary's default comparer.
			// Wildcards are taken literally, and a null value throws.
			return lookup.ContainsKey (value);
		}

		/// <summary>
		/// Returns an index of the first element, starting from 0, that matches a given wild-card pattern. This method is case insensitive, and does not require a regular expression (Regex) engine.
		/// </summary>
		/// <param name="value">A valid string, which can contain wildcard characters. The possibilities and limitations are:
		/// • An asterisk (*) indicates wildcard substitution for any number of any characters (zero or more) to appear at that location within the string.
		/// • The -? Characters in the pattern indicate wildcard substitution for any single character at that location within the string.
		/// • All other characters in the match pattern must match literally and can be of any combination (alphabetic, numeric, or other printable characters supported by the file system).
		/// • Wildcard pattern matching in this method performs a case-insensitive ordinal comparison by using the invariant culture.</param>
		/// <returns>The index of the first element starting from 0, that matches a given wildcard pattern. -1 if no match found.</returns>
		public int CheckWildcards (string value) {
			// Linear scan in list order, so the first matching entry wins and the cost grows with
			// Count.
			for (int i = 0; i < items.Count; i++) {
				if (global::WildcardMatcher.IsMatch (items[i], value, true)) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns an index of the first element, starting from 0, that matches a given wild-card pattern. This method does not require a regular expression (Regex) engine.
		/// </summary>
		/// <param name="value">A valid string, which can contain wildcard characters. The possibilities and limitations are:
		/// • An asterisk (*) indicates wildcard substitution for any number of any characters (zero or more) to appear at that location within the string.
		/// • The -? Characters in the pattern indicate wildcard substitution for any single character at that location within the string.
		/// • All other characters in the match pattern must match literally and can be of any combination (alphabetic, numeric, or other printable characters supported by the file system).
		/// • Wildcard pattern matching in this method performs a case-insensitive ordinal comparison by using the invariant culture.</param>
		/// <param name="ignoreCase">If true, the comparison is case insensitive. Otherwise, the comparison is case sensitive.</param>
		/// <returns>The index of the first element starting from 0, that matches a given wildcard pattern. -1 if no match found.</returns>
		public int CheckWildcards (string value, bool ignoreCase) {
			// Same scan as CheckWildcards(string), with case handling chosen by ignoreCase.
			for (int i = 0; i < items.Count; i++) {
				if (global::WildcardMatcher.IsMatch (items[i], value, ignoreCase)) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Copies the entire UltimateStringCollection to an compatible one-dimensional string array, starting at the specified index of the target array.
		/// </summary>
		/// <param name="array">The one-dimensional string array that is the destination of the elements copied from UltimateStringCollection. The string array must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo (string [] array, int index) {
			items.CopyTo (array, index);
		}

		/// <summary>
		/// Returns an enumerator that can iterate through the UltimateStringCollection.
		/// <seealso cref="GetEnumerator">GetEnumerator</seealso>
		/// </summary>
		/// <returns>An <see cref="System.Collections.IEnumerator" /> for the entire UltimateStringCollection.</returns>
		public System.Collections.IEnumerator GetEnumerator () {
			return items.GetEnumerator ();
		}

		/// <summary>
		/// Returns the zero-based index of the first occurrence of a string in the UltimateStringCollection.
		/// </summary>
		/// <param name="value">The string to locate in the UltimateStringCollection. The value can not contain wildcards. Use <see cref="CheckWildcards">CheckWildcards</see> instead.</param>
		/// <returns>The zero-based index of the first occurrence of value in the UltimateStringCollection, if found; otherwise, -1.</returns>
		public int IndexOf (string value) {
			// Searches the list, not the lookup, so the result is a position.
			return items.IndexOf (value);
		}

		/// <summary>
		/// Inserts a string to the UltimateStringCollection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="value">The string to insert.</param>
		public void Insert (int index, string value) {
			lookup.Add (value, true);
			items.Insert (index, value);
		}

		/// <summary>
		/// Removes the first occurrence of a specific string from the UltimateStringCollection.
		/// </summary>
		/// <param name="value">The string to remove from the UltimateStringCollection.</param>
		public void Remove (string value) {
			// A string that is not present leaves both stores unchanged. A null value throws from
			// the lookup.
			lookup.Remove (value);
			items.Remove (value);
		}

		/// <summary>
		/// Removes the string at the specified index of the UltimateStringCollection.
		/// </summary>
		/// <param name="index">The zero-based index of the string to remove.</param>
		public void RemoveAt (int index) {
			// The value is read before removal because the lookup is keyed by value, not index. An
			// out-of-range index throws here, before anything changes.
			string value = items [index];
			lookup.Remove (value);
			items.RemoveAt (index);
		}

		/// <summary>
		/// Gets the number of elements contained in the UltimateStringCollection.
		/// </summary>
		public int Count {
			get {
				return items.Count;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the UltimateStringCollection is read-only.
		/// </summary>
		public bool IsReadOnly {
			get {
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether access to the UltimateStringCollection is synchronized (thread safe).
		/// </summary>
		public bool IsSynchronized {
			// No member takes a lock, so callers that share the collection must lock on SyncRoot.
			get {
				return false;
			}
		}

		/// <summary>
		/// Gets or sets the string at the specified index.
		/// </summary>
		public string this [int index] {
			get {
				return items [index];
			}
			set {
				// The new key enters the lookup first, so a string present at another index
				// throws before the list changes; then the old key leaves it. Nulls are skipped
				// because dictionary keys cannot be null.
				string previous = items [index];
				if (value != null && value != previous)
					lookup.Add (value, true);
				items [index] = value;
				if (previous != null && previous != value)
					lookup.Remove (previous);
			}
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the UltimateStringCollection. 
		/// </summary>
		public object SyncRoot {
			get {
				return syncRoot;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the UltimateStringCollection has a fixed size.
		/// </summary>
		public bool IsFixedSize {
			get {
				return false;
			}
		}

		/// <summary>
		/// Private empty array used only as a lock object. It is exposed only through SyncRoot.
		/// </summary>
		private readonly string [] syncRoot = new string [0];
		/// <summary>
		/// Non-generic copying is not supported; use CopyTo(string[], int).
		/// </summary>
		void System.Collections.ICollection.CopyTo (Array array, int index) {
			throw new NotSupportedException ();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator () {
			return items.GetEnumerator ();
		}

		/// <summary>
		/// The casts in these IList members throw InvalidCastException for non-string values. Null
		/// passes through to the typed member.
		/// </summary>
		int System.Collections.IList.Add (object value) {
			return Add ((string) value);
		}

		bool System.Collections.IList.Contains (object value) {
			return Contains ((string) value);
		}

		int System.Collections.IList.IndexOf (object value) {
			return IndexOf ((string) value);
		}

		void System.Collections.IList.Insert (int index, object value) {
			Insert (index, (string) value);
		}

		void System.Collections.IList.Remove (object value) {
			Remove ((string) value);
		}

		bool System.Collections.IList.IsReadOnly {
			get {
				return false;
			}
		}

		/// <summary>
		/// Goes through the typed indexer so the lookup stays in step.
		/// </summary>
		object System.Collections.IList.this [int index] {
			get {
				return this [index];
			}
			set {
				this [index] = (string) value;
			}
		}
	}
}
