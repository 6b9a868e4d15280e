/*
 * Error codes are grouped into numeric ranges by area. Each area has a Base at its start and a Max
 * at its end, and most also name their highest defined code Last. A code belongs to an area when
 * it lies between that area's Base and Max.
 */
namespace ComponentPro.Pdf;

internal enum ErrorCode : uint
{
	/// <summary>
	/// General codes span 4096 through 4607; each later area starts right after the previous Max.
	/// </summary>
	GeneralBase = 4096u,
	GeneralUnknown = 4096u,
	GeneralInvalidArgument = 4097u,
	GeneralNotSupported = 4100u,
	GeneralLast = 4100u,
	GeneralMax = 4607u,
	ParserBase = 4608u,
	ParserUnknown = 4608u,
	ParserUnexpectedToken = 4609u,
	ParserUnexpectedEnd = 4610u,
	ParserInvalidObject = 4611u,
	/// <summary>
	/// This member is listed out of numeric order; it is the highest parser code and equals
	/// ParserLast.
	/// </summary>
	ParserInvalidXref = 4615u,
	ParserInvalidStream = 4612u,
	ParserInvalidTrailer = 4613u,
	ParserInvalidHeader = 4614u,
	ParserLast = 4615u,
	ParserMax = 5119u,
	FontBase = 5120u,
	FontUnknown = 5120u,
	/// <summary>
	/// For example, FontNotFound 5122 lies between FontBase 5120 and FontMax 5631.
	/// </summary>
	FontNotFound = 5122u,
	FontInvalidFormat = 5125u,
	FontNotEmbeddable = 5126u,
	FontUnsupported = 5127u,
	FontLast = 5127u,
	FontMax = 5631u,
	ImageBase = 5632u,
	ImageUnknown = 5633u,
	ImageInvalidFormat = 5634u,
	ImageUnsupportedFormat = 5635u,
	ImageInvalidSize = 5636u,
	ImageDecodeFailed = 5637u,
	ImageEncodeFailed = 5638u,
	ImageInvalidColorSpace = 5639u,
	ImageInvalidCompression = 5640u,
	ImageInvalidMask = 5641u,
	ImageMax = 6143u,
	SecurityBase = 6144u,
	SecurityUnknown = 6144u,
	SecurityInvalidPassword = 6146u,
	SecurityUnsupportedHandler = 6147u,
	SecurityAccessDenied = 6148u,
	SecurityInvalidCertificate = 6149u,
	SecurityInvalidSignature = 6150u,
	SecurityLast = 6150u,
	SecurityMax = 6655u,
	LayoutBase = 6656u,
	LayoutUnknown = 6656u,
	LayoutInvalidPage = 6657u,
	LayoutInvalidRectangle = 6658u,
	LayoutOverflow = 6659u,
	LayoutInvalidUnit = 6660u,
	LayoutInvalidStyle = 6661u,
	LayoutInvalidTable = 6662u,
	LayoutInvalidColumn = 6672u,
	LayoutLast = 6672u,
	LayoutMax = 7167u,
	/// <summary>
	/// The Render, Html and Viewer ranges are 256 codes wide instead of 512, for example Render
	/// runs from 7168 to 7423.
	/// </summary>
	RenderBase = 7168u,
	RenderUnknown = 7168u,
	RenderFirst = 7168u,
	RenderMax = 7423u,
	HtmlBase = 7424u,
	HtmlUnknown = 7424u,
	HtmlLoadFailed = 7425u,
	HtmlTimeout = 7426u,
	HtmlNavigationFailed = 7427u,
	HtmlInvalidUrl = 7428u,
	HtmlScriptError = 7429u,
	HtmlRenderFailed = 7430u,
	HtmlLast = 7430u,
	HtmlMax = 7679u,
	ViewerBase = 7680u,
	ViewerPrintFailed = 7685u,
	ViewerMax = 7935u
}
