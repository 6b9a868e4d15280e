/*
 * Wraps one int count, which starts at zero by default.
 */
namespace ComponentPro.Pdf.Layout.Traversal;

internal struct CounterState
{
	public int Count;
}
