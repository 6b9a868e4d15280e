/*
 * Parsed font header fields. XMin through YMax and the glyph coordinates are measured on the
 * UnitsPerEm design grid.
 */
namespace ComponentPro.Pdf.Objects;

internal struct FontHeader
{
	public long Created;

	public long Modified;

	public uint CheckSumAdjustment;

	public uint MagicNumber;

	public float FontRevision;

	public float Version;

	public short XMin;

	public short YMin;

	public ushort Flags;

	public short XMax;

	public short YMax;

	public ushort UnitsPerEm;

	public ushort MacStyle;

	public ushort LowestRecPpem;

	public short FontDirectionHint;

	public short IndexToLocFormat;

	public short GlyphDataFormat;
}
