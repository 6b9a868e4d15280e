/*
 * Groups a _GWN node, uint flags and its _O1Q fragment array.
 */
namespace ComponentPro.Pdf.Layout;

internal struct NodeFragments
{
	public _GWN Node;

	public uint Flags;

	public _O1Q[] Fragments;
}
