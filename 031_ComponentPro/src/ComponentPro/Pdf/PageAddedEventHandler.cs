/*
 * Delegate for page-added handlers, which receive the sender and event arguments.
 */
namespace ComponentPro.Pdf
{
  public delegate void PageAddedEventHandler(object sender, PageAddedEventArgs args);
}
