/*
 * Event handler signature taking the sender and a _ZTO argument.
 */
namespace ComponentPro.Pdf.Layout;

internal delegate void PageLayoutEventHandler(object sender, _ZTO e);
