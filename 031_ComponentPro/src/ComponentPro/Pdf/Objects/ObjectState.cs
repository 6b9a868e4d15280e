/*
 * Five object states; None is zero, so it is the default.
 */
namespace ComponentPro.Pdf.Objects;

internal enum ObjectState
{
	None,
	Loaded,
	Modified,
	Saved,
	Deleted
}
