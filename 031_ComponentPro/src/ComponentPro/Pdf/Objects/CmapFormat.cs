/*
 * Cmap subtable formats, with explicit values 0, 4 and 6.
 */
namespace ComponentPro.Pdf.Objects;

internal enum CmapFormat
{
	ByteEncoding,
	SegmentMapping = 4,
	TrimmedTable = 6
}
