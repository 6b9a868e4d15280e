/// <summary>
/// An ASN.1 element as the decoder walks it: the decoder announces the element (BeginElement), asks it
/// for the node of each child (GetChild), hands it the content octets of a primitive element (SetContent)
/// and closes it (EndElement). WriteTo writes the element. A child's index is its position among its
/// untagged siblings, or 65536 + n for a context-specific tag [n].
/// </summary>
internal interface IAsn1Node
{
	void BeginElement(Asn1ElementTag tag, bool constructed, int index);

	IAsn1Node GetChild(Asn1ElementTag tag, bool constructed, int index);

	void SetContent(System.Byte[] buffer, System.Int32 offset, System.Int32 count);

	void EndElement();

	void WriteTo(Asn1Writer writer);
}

/// <summary>
/// An element that takes its whole encoding (identifier, length and contents) as raw bytes
/// through SetContent instead of being walked child by child.
/// </summary>
internal interface IAsn1RawNode : IAsn1Node
{
}

/// <summary>
/// The tag of an ASN.1 element: the identifier octet without its constructed bit (0x10 is a
/// universal SEQUENCE, 0x80 | n the context-specific tag [n]).
/// </summary>
internal enum Asn1ElementTag
{
	Boolean = 0x01,
	Integer = 0x02,
	BitString = 0x03,
	OctetString = 0x04,
	Null = 0x05,
	ObjectIdentifier = 0x06,
	Enumerated = 0x0A,
	/// <summary>SEQUENCE.</summary>
	Sequence = 0x10,
	/// <summary>SET.</summary>
	Set = 0x11,
	UtcTime = 0x17,
	/// <summary>GeneralizedTime.</summary>
	GeneralizedTime = 0x18,
	ContextSpecific = 0x80,
}

/// <summary>
/// DER output of the elements written through IAsn1Node.WriteTo. Constructed elements are gathered in
/// memory until their length is known.
/// </summary>
internal class Asn1Writer
{
	private readonly System.IO.Stream _output;
	private readonly System.Collections.Generic.Stack<System.IO.MemoryStream> _groups = new System.Collections.Generic.Stack<System.IO.MemoryStream>();

	public Asn1Writer(System.IO.Stream output)
	{
		if (output == null)
		{
			throw new System.ArgumentNullException("output");
		}
		_output = output;
	}

	/// <summary>
	/// The DER encoding of a node.
	/// </summary>
	public static System.Byte[] Encode(IAsn1Node node)
	{
		System.IO.MemoryStream output = new System.IO.MemoryStream();
		Asn1Writer writer = new Asn1Writer(output);
		writer.Write(node);
		writer.Flush();
		return output.ToArray();
	}

	private System.IO.Stream Target
	{
		get { return _groups.Count > 0 ? (System.IO.Stream)_groups.Peek() : _output; }
	}

	/// <summary>
	/// Writes a node.
	/// </summary>
	public void Write(IAsn1Node node)
	{
		node.WriteTo(this);
	}

	/// <summary>
	/// Writes an element that is already encoded.
	/// </summary>
	public void WriteEncoded(System.Byte[] encoded)
	{
		Target.Write(encoded, 0, encoded.Length);
	}

	/// <summary>
	/// Writes a SEQUENCE of the members.
	/// </summary>
	public void WriteSequence(IAsn1Node[] members)
	{
		WriteConstructed(Asn1ElementTag.Sequence, members);
	}

	/// <summary>
	/// Writes a constructed element of the given tag holding the members; null members are left out.
	/// </summary>
	public void WriteConstructed(Asn1ElementTag tag, System.Collections.IEnumerable members)
	{
		BeginGroup();
		foreach (IAsn1Node member in members)
		{
			if (member != null)
			{
				member.WriteTo(this);
			}
		}
		System.IO.MemoryStream content = _groups.Pop();
		WriteElement((int)tag | 0x20, content.GetBuffer(), 0, (int)content.Length);
	}

	/// <summary>
	/// Writes a primitive element.
	/// </summary>
	public void WritePrimitive(Asn1ElementTag tag, System.Byte[] content)
	{
		WriteElement((int)tag, content, 0, content.Length);
	}

	/// <summary>
	/// Starts a group: what is written up to EndGroup reaches the output as one block.
	/// </summary>
	public void BeginGroup()
	{
		_groups.Push(new System.IO.MemoryStream());
	}

	/// <summary>
	/// Ends the group started by BeginGroup.
	/// </summary>
	public void EndGroup()
	{
		System.IO.MemoryStream group = _groups.Pop();
		Target.Write(group.GetBuffer(), 0, (int)group.Length);
	}

	/// <summary>
	/// Flushes the output.
	/// </summary>
	public void Flush()
	{
		if (_groups.Count != 0)
		{
			throw new System.InvalidOperationException("An ASN.1 group is still open.");
		}
		_output.Flush();
	}

	/// <summary>
	/// Writes the encoding of <paramref name="node"/> with its identifier octet replaced by
	/// <paramref name="identifier"/> (IMPLICIT tagging); the constructed bit is kept.
	/// </summary>
	internal void WriteImplicit(int identifier, IAsn1Node node)
	{
		System.Byte[] encoded = Encode(node);
		encoded[0] = (System.Byte)(identifier | (encoded[0] & 0x20));
		WriteEncoded(encoded);
	}

	private void WriteElement(int identifier, System.Byte[] content, int offset, int count)
	{
		System.IO.Stream target = Target;
		target.WriteByte((System.Byte)identifier);
		if (count < 0x80)
		{
			target.WriteByte((System.Byte)count);
		}
		else
		{
			int octets = count > 0xFFFFFF ? 4 : count > 0xFFFF ? 3 : count > 0xFF ? 2 : 1;
			target.WriteByte((System.Byte)(0x80 | octets));
			for (int i = octets - 1; i >= 0; i--)
			{
				target.WriteByte((System.Byte)(count >> (8 * i)));
			}
		}
		target.Write(content, offset, count);
	}
}

/// <summary>
/// The ASN.1 decoder: walks a DER blob and raises the IAsn1Node events of the element tree on a node.
/// </summary>
internal partial class Asn1Decoder : System.IO.MemoryStream
{
	/// <summary>
	/// Checks that an element has the expected tag (and, for SEQUENCE and SET, is constructed).
	/// </summary>
	public static void CheckTag(Asn1ElementTag expected, Asn1ElementTag tag, bool constructed)
	{
		if (tag != expected || ((expected == Asn1ElementTag.Sequence || expected == Asn1ElementTag.Set) && !constructed))
		{
			throw new System.Security.Cryptography.CryptographicException(string.Format("Unexpected ASN.1 element: {0} instead of {1}.", tag, expected));
		}
	}

	public static void Decode(IAsn1Node node, System.Byte[] data)
	{
		if (data == null)
		{
			throw new System.ArgumentNullException("data");
		}
		Decode(node, data, 0, data.Length);
	}

	/// <summary>
	/// Decodes one element from <paramref name="data"/> into <paramref name="node"/>.
	/// </summary>
	public static void Decode(IAsn1Node node, System.Byte[] data, int offset, int count)
	{
		if (node == null)
		{
			throw new System.ArgumentNullException("node");
		}
		if (data == null)
		{
			throw new System.ArgumentNullException("data");
		}
		int end = ReadElement(node, data, offset, offset + count, 0);
		if (end != offset + count)
		{
			throw new System.Security.Cryptography.CryptographicException("Unexpected data after the ASN.1 element.");
		}
	}

	private static int ReadElement(IAsn1Node node, System.Byte[] data, int offset, int limit, int index)
	{
		int start = offset;
		if (offset >= limit)
		{
			throw new System.Security.Cryptography.CryptographicException("Truncated ASN.1 element.");
		}
		System.Byte identifier = data[offset++];
		if ((identifier & 0x1f) == 0x1f)
		{
			throw new System.Security.Cryptography.CryptographicException("High tag numbers are not supported.");
		}
		bool constructed = (identifier & 0x20) != 0;
		Asn1ElementTag tag = (Asn1ElementTag)(identifier & ~0x20);
		if (offset >= limit)
		{
			throw new System.Security.Cryptography.CryptographicException("Truncated ASN.1 length.");
		}
		int length = data[offset++];
		if (length > 0x7f)
		{
			int octets = length & 0x7f;
			if (octets == 0 || octets > 4)
			{
				throw new System.Security.Cryptography.CryptographicException("Unsupported ASN.1 length.");
			}
			length = 0;
			for (int i = 0; i < octets; i++)
			{
				if (offset >= limit)
				{
					throw new System.Security.Cryptography.CryptographicException("Truncated ASN.1 length.");
				}
				length = (length << 8) | data[offset++];
			}
		}
		if (length < 0 || length > limit - offset)
		{
			throw new System.Security.Cryptography.CryptographicException("ASN.1 length exceeds the data.");
		}
		int end = offset + length;
		node.BeginElement(tag, constructed, index);
		if (node is IAsn1RawNode)
		{
			// A raw node keeps the whole encoding.
			node.SetContent(data, start, end - start);
		}
		else if (!constructed)
		{
			node.SetContent(data, offset, length);
		}
		else
		{
			int position = 0;
			while (offset < end)
			{
				System.Byte childIdentifier = data[offset];
				int childIndex = (childIdentifier & 0xC0) == 0x80 ? 65536 + (childIdentifier & 0x1f) : position;
				IAsn1Node child = node.GetChild((Asn1ElementTag)(childIdentifier & ~0x20), (childIdentifier & 0x20) != 0, childIndex);
				offset = ReadElement(child ?? SkippedElement.Instance, data, offset, end, childIndex);
				if (childIndex == position)
				{
					position++;
				}
			}
		}
		node.EndElement();
		return end;
	}

	/// <summary>
	/// Takes the children a node does not ask for.
	/// </summary>
	private sealed class SkippedElement : IAsn1RawNode
	{
		internal static readonly SkippedElement Instance = new SkippedElement();

		public void BeginElement(Asn1ElementTag tag, bool constructed, int index)
		{
		}

		public IAsn1Node GetChild(Asn1ElementTag tag, bool constructed, int index)
		{
			return this;
		}

		public void SetContent(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
		{
		}

		public void EndElement()
		{
		}

		public void WriteTo(Asn1Writer writer)
		{
		}
	}
}
