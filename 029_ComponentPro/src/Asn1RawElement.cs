/// <summary>
/// Collects the content bytes of an ASN.1 element, including any nested elements, into one byte
/// array so the element can be kept and written back unparsed. A reader calls BeginElement, then
/// GetChild and SetContent as content arrives, then EndElement. Until EndElement the bytes live in
/// _stream, and afterwards in _data. Nested children at every depth resolve to one
/// PassThroughHandler, which forwards their content to the owner's stream.
/// </summary>
internal class Asn1RawElement : System.IComparable<Asn1RawElement>, IAsn1Node, IAsn1RawNode
{
	public void BeginElement(Asn1ElementTag tag, bool constructed, int index)
	{
		// Each begin starts an empty stream, so bytes from an earlier read are not mixed in. The
		// tag arguments are not used.
		_stream = new System.IO.MemoryStream();
	}

	public Asn1RawElement Clone()
	{
		Asn1RawElement copy = new Asn1RawElement();
		if (_data != null)
			copy._data = (System.Byte[])_data.Clone();
		return copy;
	}

	public virtual void EndElement()
	{
		// Freezes the collected bytes and releases the stream and handler. After this, Encoded
		// returns the stored array.
		_data = _stream.ToArray();
		_stream = null;
		_handler = null;
	}

	public IAsn1Node GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		// The handler is created once per read and cleared by EndElement, so every nested level
		// shares it.
		if (_handler == null)
			_handler = new PassThroughHandler(this);
		return _handler;
	}

	public void SetContent(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
	{
		_stream.Write(buffer, offset, count);
	}

	void IAsn1Node.WriteTo(Asn1Writer writer)
	{
		writer.WriteEncoded(_data);
	}

	public Asn1RawElement(System.Byte[] data)
	{
		if (data == null)
		{
			throw new System.ArgumentNullException("data");
		}
		_data = data;
	}

	int System.IComparable<Asn1RawElement>.CompareTo(Asn1RawElement other)
	{
		byte[] thisArray = this.Encoded;
		byte[] otherArray = other?.Encoded;

		// A null array sorts before any array, and two nulls are equal.
		if (thisArray == null)
			return otherArray == null ? 0 : -1;
		else if (otherArray == null)
			return 1;

		int thisLength = thisArray.Length;
		int otherLength = otherArray.Length;

		int shortest = System.Math.Min(thisLength, otherLength);

		for (int i = 0; i < shortest; ++i)
		{
			// Bytes compare as unsigned values. When the prefixes are equal the shorter array
			// sorts first, so {1,2} against {1,2,0} gives a negative result.
			int c = thisArray[i].CompareTo(otherArray[i]);

			if (c != 0)
				return c;
		}

		return thisLength.CompareTo(otherLength);
	}

	internal Asn1RawElement()
	{
	}

	public System.Byte[] Encoded
	{
		get
		{
			// During a read this returns a copy of the bytes gathered so far.
			return _stream != null
				? _stream.ToArray()
				: _data;
		}
	}

	private System.IO.MemoryStream _stream;
	private IAsn1RawNode _handler;
	private System.Byte[] _data;

	private class PassThroughHandler : IAsn1Node, IAsn1RawNode
	{
		public void BeginElement(Asn1ElementTag tag, System.Boolean constructed, System.Int32 index)
		{
		}

		public IAsn1Node GetChild(Asn1ElementTag tag, System.Boolean constructed, System.Int32 index)
		{
			return this;
		}

		public void EndElement()
		{
		}

		public void SetContent(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
		{
			_owner.SetContent(buffer, offset, count);
		}

		void IAsn1Node.WriteTo(Asn1Writer writer)
		{
		}

		public PassThroughHandler(Asn1RawElement owner)
		{
			_owner = owner;
		}

		private readonly Asn1RawElement _owner;
	}
}
