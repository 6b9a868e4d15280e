/*
 * Groups a window handle, a message number, two parameters, a point and a time as private fields.
 */
namespace ComponentPro.HtmlConverter.Natives
{
    public struct tagMSG
    {
      private nint hwnd;
      private int message;
      private uint wParam;
      private c_DZN pt;
      private uint time;
      private uint lParam;
    }
}
