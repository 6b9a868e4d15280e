/*
 * Blit raster-operation codes named after the GDI set. Each value is an opaque code and must be
 * kept exactly as it is.
 */
namespace ComponentPro.Pdf.Security;

internal enum RasterOperation
{
	SourceCopy = 13369376,
	SourcePaint = 15597702,
	SourceAnd = 8913094,
	SourceInvert = 6684742,
	SourceErase = 4457256,
	NotSourceCopy = 3342344,
	NotSourceErase = 1114278,
	MergeCopy = 12583114,
	MergePaint = 12255782,
	PatternCopy = 15728673,
	PatternPaint = 16452105,
	PatternInvert = 5898313,
	DestinationInvert = 5570569,
	Blackness = 66,
	Whiteness = 16711778
}
