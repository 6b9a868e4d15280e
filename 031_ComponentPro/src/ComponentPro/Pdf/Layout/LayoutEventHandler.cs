/*
 * Event handler signature taking the sender and a _VTO argument.
 */
namespace ComponentPro.Pdf.Layout;

internal delegate void LayoutEventHandler(object sender, _VTO e);
