/*
 * Six tag kinds; None is zero, so it is the default value.
 */
namespace ComponentPro.Pdf.Layout.Tags;

internal enum TagKind
{
	None,
	Start,
	End,
	Empty,
	Text,
	Comment
}
