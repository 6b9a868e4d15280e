/*
 * Several option groups share the same bits. Shifted, AlignCenter, WrapWord, ClipHorizontal and
 * ScaleHorizontal all equal 65536, so a value's meaning depends on the group it is read as.
 */
namespace ComponentPro.Pdf;

internal enum DisplayOptions : uint
{
	None = 0u,
	Enabled = 1u,
	EnabledMask = 3u,
	Shifted = 65536u,
	AlignLeft = 0u,
	AlignCenter = 65536u,
	AlignRight = 131072u,
	AlignMask = 196608u,
	WrapNone = 0u,
	WrapWord = 65536u,
	WrapMask = 196608u,
	ClipNone = 0u,
	ClipHorizontal = 65536u,
	ClipVertical = 131072u,
	ClipBoth = 196608u,
	AutoSize = 8388608u,
	ScaleHorizontal = 65536u,
	ScaleVertical = 131072u,
	ScaleBoth = 196608u,
	ShowBorder = 16u,
	ShowBackground = 32u,
	ShowShadow = 64u,
	ShowHeader = 128u,
	ShowFooter = 256u
}
