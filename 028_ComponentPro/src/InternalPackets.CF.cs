/// <summary>
/// Defines three packet types: one built over a received byte range and tagged with code 33, and
/// two that serialize a code byte followed by bit sizes as unsigned 32-bit values.
/// </summary>
internal class DhGexReplyPacket : c_B7K
{
	public DhGexReplyPacket(byte[] data, int offset, int length, System.Text.Encoding encoding)
		: base(data, offset, length, (c_XAK)(byte)33, encoding)
	{
	}
}

internal class DhGexRequestPacket : c_MUJ
{
	private readonly int _maxBits;

	private readonly int _minBits;

	private readonly int _preferredBits;

	public DhGexRequestPacket(int minBits, int preferredBits, int maxBits)
	{
		_minBits = minBits;
		_preferredBits = preferredBits;
		_maxBits = maxBits;
	}

	/// <summary>
	/// Writes code 34, then minimum, preferred and maximum in that fixed order, which a reader must
	/// parse identically.
	/// </summary>
	public override void c_O2(c_J9J writer)
	{
		c_MUJ.c_O2(writer, (byte)34);
		c_MUJ.c_O2(writer, (uint)_minBits);
		c_MUJ.c_O2(writer, (uint)_preferredBits);
		c_MUJ.c_O2(writer, (uint)_maxBits);
	}
}

internal class DhGexRequestOldPacket : c_MUJ
{
	private readonly int _preferredBits;

	public DhGexRequestOldPacket(int preferredBits)
	{
		_preferredBits = preferredBits;
	}

	/// <summary>
	/// Only the preferred size follows code 30.
	/// </summary>
	public override void c_O2(c_J9J writer)
	{
		c_MUJ.c_O2(writer, (byte)30);
		c_MUJ.c_O2(writer, (uint)_preferredBits);
	}
}
