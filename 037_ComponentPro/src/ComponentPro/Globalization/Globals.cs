namespace ComponentPro.Globalization
{
    using System.Globalization;

    /// <summary>
    /// The culture the engine formats its messages with.
    /// </summary>
    internal static class Globals
    {
        public static CultureInfo CurrentCulture
        {
            get { return CultureInfo.CurrentCulture; }
        }
    }
}
