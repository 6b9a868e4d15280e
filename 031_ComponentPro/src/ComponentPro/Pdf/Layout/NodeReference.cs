/*
 * Wraps a single _GWN target reference in a struct.
 */
namespace ComponentPro.Pdf.Layout;

internal struct NodeReference
{
	public _GWN Target;
}
