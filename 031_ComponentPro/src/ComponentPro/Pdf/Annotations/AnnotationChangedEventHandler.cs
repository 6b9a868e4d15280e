/*
 * Event handler signature taking the sender and an _RTO argument.
 */
namespace ComponentPro.Pdf.Annotations;

internal delegate void AnnotationChangedEventHandler(object sender, _RTO e);
