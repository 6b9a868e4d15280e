/*
 * Event handler signature taking the sender and a _PTO argument.
 */
namespace ComponentPro.Pdf.Annotations;

internal delegate void AnnotationRemovedEventHandler(object sender, _PTO e);
