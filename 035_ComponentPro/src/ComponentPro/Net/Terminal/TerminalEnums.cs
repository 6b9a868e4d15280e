/*
 * Public choices for colour schemes, requested actions, processing modes and capture file formats,
 * plus the remote-resize handler.
 */
namespace ComponentPro.Net.Terminal
{
    public enum ColorScheme
    {
        Color,
        Monochrome,
        Custom
    }

    public enum RequestedAction
    {
        DisconnectRequest,
        RingBell,
        ResizeScreen,
        ExecuteCommand
    }

    public delegate void RemoteResizeEventHandler(object sender, RemoteResizeEventArgs e);

    public enum TerminaProcessingMode
    {
        None,
        Automatic
    }

    public enum TerminalCaptureFileFormat
    {
        Text,
        Ansi,
        Html,
        /// <summary>
        /// Bmp = 20 restarts numbering, so Jpeg to Tiff are 21 to 24.
        /// </summary>
        Bmp = 20,
        Jpeg,
        Png,
        Gif,
        Tiff
    }
}
