namespace Pop3Downloader.Properties
{
    /// <summary>
    /// The program's resources (Properties/Resources.resx): the Stop image shown on the Download button while a
    /// download runs. Written in the shape of a designer resource class, with the one resource the form reads.
    /// </summary>
    internal static class Resources
    {
        private static global::System.Resources.ResourceManager resourceManager;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                    resourceManager = new global::System.Resources.ResourceManager("Pop3Downloader.Properties.Resources", typeof(Resources).Assembly);
                return resourceManager;
            }
        }

        internal static global::System.Drawing.Bitmap Stop
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Stop"); }
        }
    }
}
