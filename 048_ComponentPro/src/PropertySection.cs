/// <summary>
/// Reads and writes one section of a property set stream: a size, a count, a table of id and
/// relative-offset pairs, then the values, each handled by TypedPropertyValue. Parsing consumes ids
/// below 2 instead of keeping them: id 1 supplies the code page, and id 0 supplies a name table.
/// That table is read after id 1 or at the first ordinary property, and it names the properties
/// that follow. Writing rebuilds the name table from the properties' names and puts it first. Once
/// the values are written, it goes back to fill in the offset table and size, so the stream must be
/// seekable.
/// </summary>
internal class PropertySection {
	private const int HighBit = int.MinValue;
	private const short UnicodeCodePage = 1200; 

	#region Property 

	public int c_YSO {
		get { return m_offset; }
		set { m_offset = value; }
	}

	public System.Guid c_QZB {
		get { return m_formatId; }
		set { m_formatId = value; }
	}

	public int c_QYB {
		get { return m_size; }
		set { m_size = value; }
	}

	public int c_WLC {
		get { return (m_properties.Count); }
	}

	public System.Collections.Generic.List<TypedPropertyValue> c_SMG {
		get { return (m_properties); }
	}

	#endregion

	#region Constructor

	public PropertySection(System.Guid formatId, int offset) {
		m_formatId = formatId;
		m_offset = offset;
	}

	#endregion

	#region Parsing

	public void c_ZCC(System.IO.Stream stream) {

		byte[] buffer = new byte[4];
		stream.Position = m_offset;
		m_size = PropertyStreamHelper.c_SKE (stream, buffer);
		int count = PropertyStreamHelper.c_SKE(stream, buffer);
		System.Collections.Generic.List<int> offsets = new System.Collections.Generic.List<int>();
		for (int i = 0; i < count; i++) {
			int propertyId = PropertyStreamHelper.c_SKE (stream, buffer);
			int propertyOffset = PropertyStreamHelper.c_SKE (stream, buffer);
			m_properties.Add(new TypedPropertyValue(propertyId));
			offsets.Add(propertyOffset);
		}
		// The stream length closes the list, so offsets[index + 1] also gives an end for the last
		// property.
		offsets.Add((int)stream.Length);

		System.Collections.Generic.Dictionary<int, string> dictionary = null;

		for (int index = 0; index < count; index++) {
			TypedPropertyValue property = m_properties[index];
			int start = offsets[index];
			int end = offsets[index + 1];
			stream.Position = (m_offset + offsets[index]);
			int size = end - start;
			if (property.c_QZB < 2) { 
				ReadSpecialProperty(property, stream, size, ref dictionary);
				// Removing the entry from both lists and stepping index back makes the next
				// property, now shifted down, be handled at this same index, and offsets stays
				// aligned with m_properties.
				m_properties.RemoveAt(index); 
				offsets.RemoveAt(index);
				count--;
				index--; // To analyze again
				continue;
			}
			// If an id 0 table is still pending when an ordinary property is reached, it is read
			// now with whatever code page is set (-1 if none, which selects ANSI).
			LoadPendingDictionary(stream, ref dictionary);
			property.c_ZCC(stream, size);
			string name;
			if ( (dictionary != null) && dictionary.TryGetValue(property.c_QZB, out name) ) {
				property.c_OZ = name;
			}
		}
	}

	private void LoadPendingDictionary(System.IO.Stream stream, ref System.Collections.Generic.Dictionary<int, string> dictionary) {
		if(m_dictionaryLocation != null) {
			dictionary = ReadDictionaryAt(stream, m_dictionaryLocation);
			m_dictionaryLocation = null;
		}
	}

	private class DictionaryLocation {
		public long Offset;
		public int Size;
	}

	private System.Collections.Generic.Dictionary<int, string> ReadDictionaryAt(System.IO.Stream stream, DictionaryLocation location) {
		// Position is restored so the caller goes on reading the property it was on.
		long savedPosition = stream.Position;
		stream.Position = location.Offset;
		System.Collections.Generic.Dictionary<int, string> dictionary = ReadDictionary(stream);
		stream.Position = savedPosition;
		return (dictionary);
	}


	private void ReadSpecialProperty(TypedPropertyValue property, System.IO.Stream stream, int size, ref System.Collections.Generic.Dictionary<int, string> dictionary) {
		int id = property.c_QZB;
		// Id 0 is only located and skipped here, because decoding its names depends on the code
		// page that id 1 may supply later.
		if (id == 0) {
			m_dictionaryLocation = new DictionaryLocation();
			m_dictionaryLocation.Offset = stream.Position;
			m_dictionaryLocation.Size = size;
			stream.Position += size;
			return;
		} else {
			// Other ids below 2, including negative ones, are parsed and then dropped by the
			// caller; only id 1 sets the code page.
			property.c_ZCC (stream, size);		// Parse Data
			if (property.c_QZB == 1) {
				m_codePage = (short)property.c_GBC;
				LoadPendingDictionary(stream, ref dictionary);
			}
		}
	}


	private System.Collections.Generic.Dictionary<int, string> ReadDictionary(System.IO.Stream stream) {
		
		byte[] buffer = new byte[4];
		int entryCount = PropertyStreamHelper.c_SKE (stream, buffer);	// Dictionary Size
		System.Collections.Generic.Dictionary<int, string> dictionary = new System.Collections.Generic.Dictionary<int, string>();
		for(int i = 0; i < entryCount; i++) {
			int propertyId = PropertyStreamHelper.c_SKE (stream, buffer);
			// Names are UTF-16 only when the code page equals 1200; any other value, including the
			// initial -1, reads them as ANSI, and a repeated id makes Add throw.
			string name = (m_codePage != UnicodeCodePage)
				? PropertyStreamHelper.ReadAnsiString (stream, -1)
				: PropertyStreamHelper.ReadUnicodeString (stream, -1);
			dictionary.Add (propertyId, name);
		}

		return (dictionary);
	}
    #endregion

	#region Writing
	public void c_HPC(System.IO.Stream stream) {


		// Offsets in the table are measured from this start position.
		m_offset = (int)stream.Position;

		PropertyStreamHelper.c_KRC(stream, 0);			// Section size, filled in below

		BuildDictionary();

		int count = m_properties.Count;
		PropertyStreamHelper.c_KRC(stream, count);
		// Reserves the table; with 2 properties that is 16 bytes, so after the size and count
		// fields the first value starts 24 bytes past m_offset.
		stream.Position += count * 8;	// Id and offset per property

		System.Collections.Generic.List<int> positions = new System.Collections.Generic.List<int>();
		for(int i = 0; i < count; i++) {
			TypedPropertyValue property = m_properties[i];
			positions.Add((int)stream.Position);
			property.c_HPC(stream);
		}

		long endPosition = stream.Position;
		stream.Position = (m_offset + 8);
		for(int i = 0, positionCount = positions.Count; i < positionCount; i++) {
			int relativeOffset = positions[i] - m_offset;
			PropertyStreamHelper.c_KRC(stream, m_properties[i].c_QZB);
			PropertyStreamHelper.c_KRC(stream, relativeOffset);
		}

		m_size = (int)(endPosition - m_offset);
		stream.Position = m_offset;
		PropertyStreamHelper.c_KRC(stream, m_size);
		stream.Position = endPosition;

	}


	/// <summary>
	/// Adds an id 0 name table at the front when any property has a name. Called on every write, so
	/// any table from an earlier write is replaced. Duplicate ids throw.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, string> BuildDictionary() {
		System.Collections.Generic.Dictionary<int, string> names = new System.Collections.Generic.Dictionary<int, string>();
		m_properties.RemoveAll(delegate(TypedPropertyValue existing) { return existing.c_QZB == 0; });
		
		for (int i = 0, propertyCount = m_properties.Count; i < propertyCount; i++) {
			TypedPropertyValue property = m_properties[i];
			if (property.c_OZ != null) {
				names.Add(property.c_QZB, property.c_OZ);
			}
		}
		if (names.Count > 0) {
			// The table is carried as an id 0 property whose value is the Dictionary;
			// TypedPropertyValue.c_HPC writes id 0 as an entry count and ANSI names with no type
			// tag.
			TypedPropertyValue dictionaryProperty = new TypedPropertyValue(0);
			dictionaryProperty.c_GBC = (names);
			m_properties.Insert(0, dictionaryProperty);
		}
		return (names);
	}
	#endregion



	private int m_offset;
	private System.Guid m_formatId;
	private int m_size;
	private System.Collections.Generic.List<TypedPropertyValue> m_properties = new System.Collections.Generic.List<TypedPropertyValue>();
	/// <summary>
	/// -1 until id 1 is parsed.
	/// </summary>
	private short m_codePage = -1;
	/// <summary>
	/// Set by id 0 and cleared once the table is read.
	/// </summary>
	private DictionaryLocation m_dictionaryLocation;
}
