/*
 * Chooses whether an HTTP response opens in the browser or downloads as an attachment.
 */
namespace ComponentPro.Pdf
{
  public enum HttpResponseType
  {
    OpenInsideBrowser = 0,
    SaveAsAttachment = 1
  }
}
