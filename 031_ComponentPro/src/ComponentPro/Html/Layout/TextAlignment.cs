/*
 * Four horizontal alignments; Left is zero, so it is the default value.
 */
namespace ComponentPro.Html.Layout;

internal enum TextAlignment
{
	Left,
	Center,
	Right,
	Justify
}
