using System;
using System.Collections.Generic;
using ComponentPro.IO;

namespace ComponentPro.Compression
{
    internal class ItemsCollection : ArchiveEntryCollection
    {
        /// <summary>
        /// Removes the file or directory at the specified index from the archive.
        /// </summary>
        /// <param name="index">The index of the file or directory to remove.</param>
        public override void RemoveAt(int index)
        {
            // The "as" cast makes entries that are not gzip headers skip the stream cleanup and go
            // straight to base removal.
            GzipEntry cdh = this[index] as GzipEntry;
            // Close destination file stream if opened for this item
            if (cdh != null && cdh.NeedToDestroyDestinationStream)
            {
                string tempName = null;
                // The file name is read before Close because the stream is the only source of the
                // temp path.
                System.IO.FileStream ts = cdh.DestinationStream as System.IO.FileStream;
                if (ts != null)
                    tempName = ts.Name;

                if (cdh.DestinationStream != null)
                    cdh.DestinationStream.Close();

                if (!String.IsNullOrEmpty(tempName))
                {
                    if (((FileSystem)DiskFileSystem.Default).FileExists(tempName))
                    {
                        try
                        {
                            // Errors while deleting the temp file are ignored, so that the entry
                            // is still removed from the collection.
                            ArchiverBase.AdjustFileAttributesBeforeDelete(tempName);
                        }
                        catch { };
                    }
                }
            }

            base.RemoveAt(index);
        }
    }
}
