/*
 * Removes items while releasing any temporary data stream each one owns: the stream is closed and,
 * when it is a FileStream, its backing file is deleted before the base collection drops the entry.
 */
using System.IO;


namespace ComponentPro.Compression
{
    internal class GzipHeaderCollection : ArchiveEntryCollection
    {
        public override void RemoveItem (int itemIndex)
        {
            GZipHeader fileInfo = this[itemIndex] as GZipHeader;
            if (fileInfo != null && fileInfo.IsTempDataStream)
            {
                string tempFileName = null;
                // The file name is captured before closing, since it is read from the open
                // FileStream.
                if (fileInfo.DataStream is FileStream)
                    tempFileName = ((FileStream)fileInfo.DataStream).Name;

                if (fileInfo.DataStream != null)
                    fileInfo.DataStream.Close ();

                if (string.IsNullOrEmpty (tempFileName) == false
                    && File.Exists (tempFileName) == true)
                {
                    // Deletion errors are ignored, so a locked or missing temp file does not stop
                    // the removal.
                    try
                    {
                        // Remove the temp file.
                        File.Delete (tempFileName);
                    }
                    catch
                    {
                    }
                }
            }
            // Runs for every item, whether or not it had a temporary stream.
            base.RemoveItem (itemIndex);
        }

        public GzipHeaderCollection()
        {

        }
    }
}
