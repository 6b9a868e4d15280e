/*
 * Box kinds. Default aliases Block as 1, so Inline continues at 2.
 */
namespace ComponentPro.Pdf.Layout;

internal enum LayoutBoxKind
{
	None,
	Block,
	Default = 1,
	Inline,
	Table,
	TableRow,
	TableCell,
	ListItem,
	Image,
	LineBreak,
	Float
}
