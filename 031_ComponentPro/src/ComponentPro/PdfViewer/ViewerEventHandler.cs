/*
 * Event handler signature taking the sender and an _O6L argument.
 */
namespace ComponentPro.PdfViewer;

internal delegate void ViewerEventHandler(object sender, _O6L e);
