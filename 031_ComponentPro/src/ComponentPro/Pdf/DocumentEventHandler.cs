/*
 * Event handler signature taking the sender and a _TTO argument.
 */
namespace ComponentPro.Pdf;

internal delegate void DocumentEventHandler(object sender, _TTO e);
