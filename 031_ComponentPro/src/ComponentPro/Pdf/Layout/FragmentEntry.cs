/*
 * Pairs an _O1Q fragment with its index, position and width.
 */
namespace ComponentPro.Pdf.Layout;

internal struct FragmentEntry
{
	public _O1Q Fragment;

	public int Index;

	public float Position;

	public float Width;
}
