/*
 * Reads and writes a single property value as a four-byte type tag followed by its data. Depending
 * on the tag it is a vector, a scalar, a nested tagged value or, for id 0, the section's name
 * table. Parsing goes from c_ZCC through ReadValue, and writing goes from c_HPC through
 * WriteValue; the two must stay paired for each tag so sizes line up. c_HPC pads each value to
 * four bytes except for G tags, and the id also steers date conversion and the flag properties.
 */
using ComponentPro.Word;
/// <summary>
/// One typed property value with its numeric id, optional name, type tag (VariantType) and value (c_KMD);
/// instances sort by id.
/// </summary>
internal class TypedPropertyValue : IDocumentProperty, System.IComparable {
	#region Constructors

	internal TypedPropertyValue(){
	}

	public TypedPropertyValue(int id) {
		c_QZB = (id);
	}

	#endregion

	#region Parsing

	public void c_ZCC(System.IO.Stream stream, int size) {
		byte[] buffer = new byte[4];
		VariantType = (VariantType)PropertyStreamHelper.c_SKE(stream, buffer);
		// Any bit shared with K makes the value a vector, whose elements use the tag with K's bits
		// cleared.
		if ((VariantType & VariantType.K) != 0) {
			c_KMD = ReadVector(stream, size);
		} else {
			c_KMD = ReadValue(VariantType, stream, size);
		}
	}

	private System.Collections.IList ReadVector(System.IO.Stream stream, int size) {
		byte[] buffer = new byte[4];
		int count = PropertyStreamHelper.c_SKE(stream, buffer);
		// The count is capped by the bytes remaining before the list is allocated.
		if (count < 0 || count > stream.Length - stream.Position) {
			throw new System.Exception();
		}
		VariantType elementType = (VariantType & ~VariantType.K);
		System.Collections.IList list = CreateList(elementType, count);
		for (int i = 0; i < count; i++) {
			list[i] = (ReadValue(elementType, stream, size - 4));
		}
		return (list);
	}

	private System.Collections.IList CreateList(VariantType elementType, int count) {
		switch (elementType) {
		case VariantType.B:
		case VariantType.C:
			// B and C values come back from ReadValue as boxed int, which the int array accepts.
			return (new int[count]);
		case VariantType.F:
		case VariantType.G:
			return (new string[count]);
		default:
			return (new object[count]);
		}
	}

	private object ReadValue(VariantType valueType, System.IO.Stream stream, int size) {
		byte[] buffer = new byte[8]; object value = null; 
		switch (valueType) {
		case VariantType.A:
			value = (PropertyStreamHelper.c_SKE(stream, buffer)) != 0;
			break;
		case VariantType.B:
		case VariantType.C:
			value = PropertyStreamHelper.c_SKE(stream, buffer);
			break;
		case VariantType.D:
			value = PropertyStreamHelper.c_UKE(stream, buffer);
			// D holds two bytes of data followed by two bytes that are skipped.
			stream.Position += (2);
			break;
		case VariantType.E:
			value = (uint)PropertyStreamHelper.c_SKE(stream, buffer);
			break;
		case VariantType.F:
			value = PropertyStreamHelper.ReadUnicodeString(stream, size - 4);
			break;
		case VariantType.G:
			value = PropertyStreamHelper.ReadAnsiString(stream, size - 4);
			break;
		case VariantType.H:
			value = ReadFileTime(stream, buffer);
			break;
		case VariantType.J:
			value = ReadBlob(stream, buffer);
			break;
		case VariantType.L:
			value = PropertyStreamHelper.ReadDouble(stream, buffer);
			break;
		case VariantType.M:
			value = ReadVariant(stream, size - 4);
			break;
		case VariantType.N:
		case VariantType.O:
			// N and O consume no bytes.
			value = null;
			break;
		case VariantType.P:
			value = ReadClipboardData(stream, buffer);
			break;
		default:
			throw new System.NotImplementedException();
		}
		return (value);
	}

	private object ReadFileTime(System.IO.Stream stream, byte[] buffer) {
		stream.Read(buffer, 0, 8);
		// WriteValue subtracts the same tick offset that is added here, so a value written and
		// read again keeps its ticks when no time zone conversion applies.
		long ticks = System.BitConverter.ToInt64(buffer, 0) + (504911232000000000);
		System.DateTime value = new System.DateTime(ticks);
		// new DateTime(ticks) has Unspecified kind, which ToLocalTime treats as UTC; id 10 keeps
		// the raw value without conversion.
		if (c_QZB != 10) {
			value = value.ToLocalTime();
		}
		return (value);
	}

	private object ReadBlob(System.IO.Stream stream, byte[] buffer) {
		int length = PropertyStreamHelper.c_SKE(stream, buffer);
		if (length < 0 || length > stream.Length - stream.Position) {
			throw new System.Exception();
		}
		byte[] data = new byte[length];
		if (stream.Read(data, 0, length) != length) {
			throw new System.Exception();
		}
		return (data);
	}

	private object ReadClipboardData(System.IO.Stream stream, byte[] buffer) {
		var clipboardData = new ComponentPro.Word.ClipboardData(); clipboardData.Parse(stream); return (clipboardData);
	}

	private object ReadVariant(System.IO.Stream stream, int size) {
		byte[] buffer = new byte[4];
		VariantType valueType = (VariantType)PropertyStreamHelper.c_SKE(stream, buffer);
		// The inner value is read with size reduced by the nested tag's four bytes.
		return (ReadValue(valueType, stream, size - 4));
	}

	#endregion

	#region Writing

	private int WriteVariant(System.IO.Stream stream, object value) {
		VariantType valueType;
		if (value is int) {
			valueType = VariantType.C;
		} else if (value is double) {
			valueType = VariantType.L;
		} else if (value is bool) {
			valueType = VariantType.A;
		} else if (value is string) {
			valueType = VariantType.F;
		} else {
			// Only int, double, bool and string can be written as a nested value; any other type
			// throws.
			throw new System.NotImplementedException(); 
		}
		PropertyStreamHelper.c_KRC(stream, (int)valueType);
		// Adds 4 for the nested tag.
		return (WriteValue(stream, value, valueType) + 4);
	}
	
	public int c_HPC(System.IO.Stream stream) {
		int written = PropertyStreamHelper.c_KRC(stream, (int)VariantType);
		if ((VariantType & VariantType.K) == VariantType.K) {
			written += WriteVector(stream, (System.Collections.IList)c_KMD);
		} else if (c_QZB == 0) {
			// For id 0 the tag just written is overwritten, because ReadDictionary reads the entry
			// count first, with no tag.
			stream.Position -= 4;
			written -= 4;
			written += WriteDictionary(stream, (System.Collections.Generic.Dictionary<int, string>)c_KMD);			
		} else {
			written += WriteValue(stream, c_KMD, VariantType);
		}

		// G values end right after their bytes, and ReadAnsiString skips no padding after them
		// either.
		if (VariantType != VariantType.G) PropertyStreamHelper.PadToMultipleOfFour(stream, ref written);
		return (written);
	}
	
	private int WriteDictionary(System.IO.Stream stream, System.Collections.Generic.Dictionary<int, string> dictionary) {
		int written = 0;
		int count = dictionary.Count;
		written += PropertyStreamHelper.c_KRC(stream, count);
		foreach( System.Collections.Generic.KeyValuePair<int, string> entry in dictionary) {
			written += PropertyStreamHelper.c_KRC(stream, entry.Key);
			// Each name is written as ANSI with its count prefix and NUL, unpadded; entries follow
			// the Dictionary's enumeration order.
			written += PropertyStreamHelper.WriteAnsiString(stream, entry.Value, false);
		}
		return (written);
	}

	private int WriteVector(System.IO.Stream stream, System.Collections.IList list) {
		int count = list.Count;
		PropertyStreamHelper.c_KRC(stream, count);
		// Starts at 4 for the count; the elements follow without per-element padding.
		int written = 4;
		VariantType elementType = VariantType & ~VariantType.K;
		for (int i = 0; i < count; i++) {
			written += WriteValue(stream, list[i], elementType);
		}
		return (written);
	}

	private int WriteValue(System.IO.Stream stream, object value, VariantType valueType) {
		int written = 0;
		switch (valueType) {
		case VariantType.A:
			bool boolValue = (bool)value;
			written += PropertyStreamHelper.c_KRC(stream, boolValue ? 1 : 0);
			break;

		case VariantType.L:
			double doubleValue = (double)value;
			written += PropertyStreamHelper.WriteDouble(stream, doubleValue);
			break;
		case VariantType.B:
		case VariantType.C:
			int intValue = (int)value;
			written += PropertyStreamHelper.c_KRC(stream, intValue);			
			break;

		case VariantType.E:
			uint uintValue = (uint)value;
			written += PropertyStreamHelper.c_KRC(stream, (int)uintValue);
			break;

		case VariantType.D:
			short shortValue = (short)value;
			written += PropertyStreamHelper.c_TKE(stream, shortValue);
			break;

		case VariantType.M:
			written += WriteVariant(stream, value);
			break;

		case VariantType.J:
			byte[] blob = (byte[])value;
			written += WriteBlob(stream, blob);
			break;

		case VariantType.F:
			written += PropertyStreamHelper.WriteUnicodeString(stream, (string)value);
			break;

		case VariantType.G:
			written += PropertyStreamHelper.WriteAnsiString(stream, (string)value, false);
			break;

		case VariantType.H:
			System.DateTime dateValue;
			if (value is System.TimeSpan) {
				System.TimeSpan timeSpan = (System.TimeSpan)value;
				// A TimeSpan is turned into a DateTime from its ticks through DateTime.FromBinary.
				dateValue = System.DateTime.FromBinary(timeSpan.Ticks);
			} else {
				dateValue = (System.DateTime)value;
			}
			if (c_QZB != 10) {
				// Other ids are converted to UTC, mirroring ReadFileTime, which converts them back
				// to local time.
				dateValue = dateValue.ToUniversalTime();
			}
			ulong fileTime = (ulong)dateValue.Ticks - 504911232000000000;
			byte[] fileTimeBytes = System.BitConverter.GetBytes(fileTime);
			stream.Write(fileTimeBytes, 0, fileTimeBytes.Length);
			written += fileTimeBytes.Length;
			break;


		case VariantType.N:
		case VariantType.O:
			break; // Nothing to write.

		case VariantType.P:
			var clipboardData = (ComponentPro.Word.ClipboardData)value;
			written += WriteClipboardData(stream, clipboardData);
			break;
		default:
			throw new System.NotImplementedException(); 
		}

		return (written);
	}

	private int WriteClipboardData(System.IO.Stream stream, ComponentPro.Word.ClipboardData clipboardData) {
		int written = clipboardData.Serialize(stream);
		return (written);
	}

	private int WriteBlob(System.IO.Stream stream, byte[] value) {
		int written = 0;
		int length = value.Length;
		written += PropertyStreamHelper.c_KRC(stream, length);
		stream.Write(value, 0, length);
		written += length;
		return (written); 
	}

	#endregion

	#region Convenient

	/// <summary>
	/// Stores the value and tag together and returns true only for the listed tags; any other tag
	/// returns false and leaves both unchanged. Nothing checks that the value matches the tag, so a
	/// mismatch shows up as a cast error in WriteValue.
	/// </summary>
	public bool c_TMG(object value, VariantType valueType) {
		switch (valueType) {
			case VariantType.A:
			case VariantType.B:
			case VariantType.C:
			case VariantType.D:
			case VariantType.E:
			case VariantType.F:
			case VariantType.G:
			case VariantType.H:
			case VariantType.J:
			case VariantType.K:
			case VariantType.L:
			case VariantType.M:
			case VariantType.N:
			case VariantType.O:
			case VariantType.P:
			case VariantType.Q:
			case VariantType.R:
			case VariantType.S:
				c_GBC = value;
				c_RJA = (System.Runtime.InteropServices.VarEnum)valueType;
				return (true);
			default:
				return (false);
		}
	}

	#endregion

	#region New properties

	public object c_GBC {
		get { return c_KMD; }
		set { c_KMD = value; }
	}

	public System.Runtime.InteropServices.VarEnum c_RJA {
		// Converts by numeric value in both directions, so c_RJA reports exactly the tag stored in
		// VariantType.
		get { return (System.Runtime.InteropServices.VarEnum)VariantType; }
		set { VariantType = (VariantType)value; }
	}

	public string c_OZ {
		get { return (m_name); }
		set { m_name = value; }
	}
	#endregion



	#region Property System members

	// Return negative if less, 0 if equals, positive if greater than other
	public int CompareTo(object other) {
		TypedPropertyValue otherProperty = (TypedPropertyValue)other;
		// Orders by the difference of ids, so sorting puts lower ids first; an argument that is
		// not a TypedPropertyValue throws on the cast.
		return (c_QZB - otherProperty.c_QZB);
	}
	#endregion

	private const int FlagBit = 0x1000000;			// If orFlag exist, 24 bit is used.
	private const int NoFlag = 0;

	#region Stored Property

	private int m_id;
	private string m_name;
	#endregion

	#region Calcurated members @{

	public bool c_U5V {
		get { return ((c_QZB & FlagBit) != 0); }
	}

	public int c_V5V {
		get {
			if(c_U5V) {
				// The flag bit is known to be set here, so subtracting it clears it: id 0x1000005
				// gives 5.
				return (c_QZB - FlagBit);
			} else {
				return (c_QZB);
			}
		}

	}


	public int c_QZB {
		get { return m_id; }
		set { m_id = value; }
	}

	#endregion
	/// <summary>
	/// Read by c_ZCC and written first by c_HPC; a new instance starts with the enum's default
	/// value.
	/// </summary>
	public VariantType VariantType;
	public object c_KMD;
}
