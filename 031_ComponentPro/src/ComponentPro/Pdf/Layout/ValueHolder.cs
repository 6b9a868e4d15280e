/*
 * Wraps one int value in a struct; by default the value is zero.
 */
namespace ComponentPro.Pdf.Layout;

internal struct ValueHolder
{
	public int Value;
}
