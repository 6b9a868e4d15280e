/*
 * The version and subtable count from a cmap table header.
 */
namespace ComponentPro.Pdf.Objects;

internal struct CmapHeader
{
	public ushort Version;

	public ushort TableCount;
}
