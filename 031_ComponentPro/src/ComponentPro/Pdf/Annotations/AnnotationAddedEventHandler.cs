/*
 * Event handler signature taking the sender and an _NTO argument.
 */
namespace ComponentPro.Pdf.Annotations;

internal delegate void AnnotationAddedEventHandler(object sender, _NTO e);
