/*
 * The platform and encoding ids, format and _DNQ segments of one cmap subtable.
 */
namespace ComponentPro.Pdf.Objects;

internal struct CmapSubtable
{
	public ushort PlatformId;

	public ushort EncodingId;

	public ushort Format;

	public _DNQ[] Segments;
}
