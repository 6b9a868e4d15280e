/*
 * Page transition effects, numbered 0 through 11 from Split to Fade.
 */
namespace ComponentPro.Pdf
{
  public enum PdfTransitionEffect
  {
    Split = 0,
    Blinds = 1,
    Box = 2,
    Wipe = 3,
    Dissolve = 4,
    Glitter = 5,
    Replace = 6,
    Fly = 7,
    Push = 8,
    Cover = 9,
    Uncover = 10,
    Fade = 11
  }
}
