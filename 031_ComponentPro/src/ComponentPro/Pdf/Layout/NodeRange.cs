/*
 * Ties a _GWN node to a count, a start and end, and a FragmentSpan.
 */
using ComponentPro.Pdf.Objects;

namespace ComponentPro.Pdf.Layout;

internal struct NodeRange
{
	public _GWN Node;

	public int Count;

	public float Start;

	public float End;

	public FragmentSpan Span;
}
