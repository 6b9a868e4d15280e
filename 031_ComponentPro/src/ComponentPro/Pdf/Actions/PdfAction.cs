/*
 * Enums for action options: HTTP method, named page targets, sound sample encoding and channels.
 * Mono is 1 and Stereo is 2, so each value equals its channel count.
 */
namespace ComponentPro.Pdf.Actions
{
  public enum HttpMethod
  {
    Get = 0,
    Post = 1
  }
  public enum PdfNamedActionDestination
  {
    FirstPage = 0,
    LastPage = 1,
    NextPage = 2,
    PrevPage = 3
  }
  public enum PdfSoundEncoding
  {
    Raw = 0,
    Signed = 1,
    MuLaw = 2,
    ALaw = 3
  }
  public enum PdfSoundChannels
  {
    Mono = 1,
    Stereo = 2
  }
}
