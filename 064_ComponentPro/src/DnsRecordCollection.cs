/*
 * Read-only view of DNS records parsed from a response, kept untyped in an ArrayList. Only the
 * internal AddRecord puts records in; the generic Add and Remove throw NotSupportedException. The
 * typed enumerator and the indexer cast each stored item back to IDnsRecord.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ComponentPro.Collections.EmailValidator;

internal class DnsRecordCollection : ICollection, IEnumerable, ICollection<IDnsRecord> {
	// private variables
	readonly private ArrayList items = new ArrayList ();

	internal void AddRecord (IDnsRecord record) {
		items.Add (record);
	}

	void ICollection<IDnsRecord>.Add (IDnsRecord record) {
		throw new NotSupportedException ("ReadonlyCollection does not support this method.");
	}

	public void CopyTo (IDnsRecord [] array, int index) {
		items.CopyTo (array, index);
	}

    public IEnumerator GetRecordEnumerator() {
      return items.GetEnumerator ();
    }

	public int IndexOf (IDnsRecord record) {
		return items.IndexOf (record);
	}

    void ICollection.CopyTo (Array array, int index) {
      items.CopyTo (array, index);
    }

	public void Clear () {
		items.Clear ();
	}

	bool ICollection<IDnsRecord>.Remove (IDnsRecord record) {
		throw new NotSupportedException ("ReadonlyCollection does not support this method.");
	}

    public bool Contains (IDnsRecord record) {
      return items.Contains (record);
    }

    IEnumerator IEnumerable.GetEnumerator() {
		return items.GetEnumerator ();
    }

    /// <summary>
    /// Each item is cast as the caller steps through, so changing items mid-loop makes the
    /// ArrayList enumerator throw.
    /// </summary>
    IEnumerator<IDnsRecord> IEnumerable<IDnsRecord>.GetEnumerator() {
		foreach (object item in items)
			yield return (IDnsRecord) item;
    }

    public int Count {
      get {
		return items.Count;
      }
    }

    public bool IsReadOnly {
      get {
		return true;
      }
    }

    public bool IsSynchronized {
      get {
		return false;
      }
    }

	public IDnsRecord this [int index] {
      get {
        return (IDnsRecord) items [index];
      }
    }

    /// <summary>
    /// Returns the backing ArrayList's lock object, so locking on it guards the same list.
    /// </summary>
    public object SyncRoot {
      get {
		return items.SyncRoot;
      }
    }

    public bool IsFixedSize {
      get {
        return false;
      }
    }
}
