using System.Runtime.CompilerServices;

// The Zip unit (ComponentPro.Zip) derives its archivers from FileSystem and overrides its protected internal members.
[assembly: InternalsVisibleTo("ComponentPro.Zip")]
[assembly: InternalsVisibleTo("ComponentPro.Zip.Tests")]

namespace ComponentPro.IO
{
    public abstract partial class FileSystem
    {
        /// <summary>
        /// Applies the source (2) and destination (4) path changes a progress handler made to an item; the archivers
        /// raise their own start-of-item event and apply the changes as the transfer does.
        /// </summary>
        internal static void ApplyPathChanges(int changes, ProgressFileItem item)
        {
            ApplyProgressPathChanges(changes, item);
        }
    }
}
