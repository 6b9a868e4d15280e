// Written from its callers (Picture): the decoded image of a picture's bytes (SimpleMetafile for a WMF or EMF),
// its pixel size, and the converter Picture flushes its bytes through.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ComponentPro.Word
{
    /// <summary>
    /// A picture's bytes as read and the image decoded from them.
    /// </summary>
    internal class SimpleImage : IDisposable
    {
        private readonly byte[] rawBytes;
        private Image image;

        internal SimpleImage(Stream stream)
        {
            MemoryStream data = new MemoryStream();
            stream.CopyTo(data);
            rawBytes = data.ToArray();
            // GDI+ needs the stream of a decoded image for the image's lifetime, so it gets its own.
            image = Image.FromStream(new MemoryStream(rawBytes));
        }

        /// <summary>
        /// Decodes the stream; a Windows or enhanced metafile gives a SimpleMetafile.
        /// </summary>
        internal static SimpleImage FromStream(Stream stream)
        {
            SimpleImage decoded = new SimpleImage(stream);
            if (decoded.image is Metafile)
                return new SimpleMetafile(decoded);
            return decoded;
        }

        protected SimpleImage(SimpleImage source)
        {
            rawBytes = source.rawBytes;
            image = source.image;
        }

        internal bool IsMetafile
        {
            get { return image is Metafile; }
        }

        internal byte[] RawBytes
        {
            get { return rawBytes; }
        }

        // The size in pixels.
        internal SizeF ImageSize
        {
            get { return image.Size; }
        }

        public void Dispose()
        {
            if (image != null)
            {
                image.Dispose();
                image = null;
            }
        }
    }

    internal class SimpleMetafile : SimpleImage
    {
        internal SimpleMetafile(SimpleImage source) : base(source)
        {
        }
    }

    internal enum ImageRawFormat
    {
        Default
    }

    /// <summary>
    /// Brings picture bytes into the raw format asked for. The default format keeps a metafile or bitmap in the format
    /// it was stored in, so its bytes are handed back as they are.
    /// </summary>
    internal static class WMF_Emf_WPG_ImageConverter
    {
        internal static byte[] Save(ImageRawFormat format, byte[] imageBytes)
        {
            return imageBytes;
        }
    }
}
