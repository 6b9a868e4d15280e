/*
 * Locates part of an _O1Q fragment by start index, length, line index, owner and level.
 */
namespace ComponentPro.Pdf.Objects;

internal struct FragmentSpan
{
	public _O1Q Fragment;

	public int StartIndex;

	public int Length;

	public int LineIndex;

	public _GWN Owner;

	public int Level;
}
