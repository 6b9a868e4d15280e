using System;

namespace ComponentPro.Net.Terminal
{
    /// <summary>
    /// Provides information about terminal screen resize event.
    /// </summary>
    [Serializable]
    public class ScreenResizeEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenResizeEventArgs"/> class.
        /// </summary>
        public ScreenResizeEventArgs()
        {
        }
    }
}
