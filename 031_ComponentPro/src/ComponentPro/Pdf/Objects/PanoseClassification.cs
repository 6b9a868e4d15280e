/*
 * The ten one-byte PANOSE digits in their standard order, from family type through x-height.
 */
namespace ComponentPro.Pdf.Objects;

internal struct PanoseClassification
{
	public byte FamilyType;

	public byte SerifStyle;

	public byte Weight;

	public byte Proportion;

	public byte Contrast;

	public byte StrokeVariation;

	public byte ArmStyle;

	public byte Letterform;

	public byte Midline;

	public byte XHeight;
}
