/*
 * A string-keyed property bag that stores arbitrary objects in a ConcurrentDictionary, so callers
 * on different threads can read and write it without extra locking. Keys are compared ordinally,
 * and the constants below name reserved entries. Writes replace any existing value, removal
 * reports whether a key was present, and lookups return a found flag together with the value.
 * Enumeration passes the dictionary's own enumerator through, which does not throw when entries
 * change during a walk.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections;

namespace System.Buffers\u0031
{
	internal class VaultDictionary : IEnumerable, IVaultDictionary
		
	{
		/// <summary>
		/// Fixed key strings used for reserved entries in the bag.
		/// </summary>
		public const string Em = "___ComponentPro.Vfs_Attributes___";
		
		public const string DateTimeSetEv = "___ComponentPro.Vfs____DateTimeInfo";
		
		public const string _getIsR = "___ComponentPro.Vfs___IsRootDirectory";
		
		public const string MountCnx = "___ComponentPro.MountContext";
		
		private readonly ConcurrentDictionary<string, object> _dictionaries;

		public VaultDictionary()
		{
			_dictionaries = new ConcurrentDictionary<string, object> ();
		}
		
		/// <param name="pKey"></param>
		public bool CollectContext (string pKey)
		{
			return _dictionaries.ContainsKey (pKey);
		}

		/// <param name="pKey"></param>
		public bool CollectClause(string pKey)
		{
			// Returns false, rather than throwing, when the key is absent.
			return _dictionaries.TryRemove(pKey, out _);
		}

		/// <param name="pKey"></param>
		/// <param name="pValue"></param>
		public void OpenValues(string pKey, object pValue)
		{
			// Last write wins: an existing key has its value replaced by pValue regardless of what
			// was stored before.
			_dictionaries.AddOrUpdate (pKey, pValue, (pExistingKey, pExistingValue) => pValue);
		}

		/// <param name="pKey"></param>
		public Tuple<bool, object> Transpire(string pKey)
		{
			// When the key is missing, the tuple holds false and null.
			var tupleResult = _dictionaries.TryGetValue (pKey, out var result);
			return new Tuple<bool, object> (tupleResult, result);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _dictionaries.GetEnumerator();
		}

		public IEnumerator<KeyValuePair<string, object>> EnumCollection()
		{
			return _dictionaries.GetEnumerator();
		}

		/// <param name="pKey"></param>
		public object this[string pKey]
		{
			// Reading a missing key throws KeyNotFoundException. Use Transpire to look up a key
			// without throwing.
			get => _dictionaries[pKey];
			set => _dictionaries[pKey] = value;
		}

		/// <summary>
		/// Number of entries in the dictionary.
		/// </summary>
		public int Count => _dictionaries.Count;
		
		public ICollection<string> Keys => _dictionaries.Keys;

		public ICollection<object> Values => _dictionaries.Values;
	}
}
