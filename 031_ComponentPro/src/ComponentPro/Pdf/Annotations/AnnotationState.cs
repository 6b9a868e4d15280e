/*
 * Five annotation states; None is zero, so it is the default.
 */
namespace ComponentPro.Pdf.Annotations;

internal enum AnnotationState
{
	None,
	Marked,
	Unmarked,
	Accepted,
	Rejected
}
