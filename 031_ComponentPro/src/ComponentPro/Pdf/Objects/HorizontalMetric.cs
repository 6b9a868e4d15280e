/*
 * The advance width and left side bearing of one glyph, in font units.
 */
namespace ComponentPro.Pdf.Objects;

internal struct HorizontalMetric
{
	public ushort AdvanceWidth;

	public short LeftSideBearing;
}
