/*
 * Wraps a table tag as a single uint value.
 */
namespace ComponentPro.Pdf.Objects;

internal struct TableTag
{
	public uint Value;
}
