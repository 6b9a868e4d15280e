/*
 * Maps a virtual path under a root directory to a physical path, computing the result on first
 * access and caching it in this copy of the struct.
 */
using System.IO;
internal struct MappedPath
{
    private readonly string virtualPath;
    private readonly string rootPath;
    private readonly PathFormat pathFormat;
    private string physicalPath;
    public MappedPath(string virtualPath, string rootPath, PathFormat pathFormat)
    {
        this.virtualPath = virtualPath;
        this.rootPath = rootPath;
        this.pathFormat = pathFormat;
        this.physicalPath = null;
    }
    public string VirtualPath
    {
        get
        {
            return this.virtualPath;
        }
    }
    public string PhysicalPath
    {
        get
        {
            string text = this.physicalPath;
            if (text == null)
            {
                string text2 = this.virtualPath;
                // The leading slash is removed because Path.Combine would otherwise return the
                // rooted second part alone. For example, root C:\data with /a/b.txt gives
                // C:\data\a/b.txt, and the separator replacement then yields C:\data\a\b.txt.
                if (text2.StartsWith("/"))
                {
                    text2 = text2.Substring(1);
                }
                text = Path.Combine(this.rootPath, text2);
                text = text.Replace(this.pathFormat.AltDirectorySeparatorChar, this.pathFormat.DirectorySeparatorChar);
                this.physicalPath = text;
            }
            return text;
        }
    }
}
