/*
 * Parses one picture store record: first a store entry, then an inner record header. The header's
 * type, offset from 0xF018, picks the blip reader, and its instance decides whether a second hash
 * comes before the image. The decoded image is kept for c_HC7 until c_ZNB disposes it along with
 * the blip. Writing picks MetafileBlip for Metafile pictures and BitmapBlip for everything else,
 * and each of these writes its own headers.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace ComponentPro.Word
{
    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/dd940363(v=office.12).aspx
    /// </summary>
    class BlipStorePicture : BinaryRecord
    {
        /// <summary>
        /// blipStoreEntry must exist before c_TYB runs, because reading fills this instance instead
        /// of creating one.
        /// </summary>
        public BlipStorePicture()
        {
            blipStoreEntry = new BlipStoreEntry();
            pictureData = new BitmapBlip();
        }
        BlipStoreEntry blipStoreEntry;

        internal BlipStoreEntry c_GC7
        {
            get { return blipStoreEntry; }
            set { blipStoreEntry = value; }
        }
        BitmapBlip pictureData;

        Image image;

        public Image c_HC7
        {
            get { return image; }
        }
        BlipData blip;

        #region 读取
        public void c_TYB(System.IO.Stream stream)
        {
            blipStoreEntry.c_TYB(stream);
            BlipRecordHeader recordHeader = new BlipRecordHeader();
            recordHeader.c_TYB(stream);
            bool hasSecondHash = false;
            // Subtracting 0xF018 undoes the 0xF018 + blipType that BitmapBlip uses when writing.
            switch ((BlipType)((int)recordHeader.RecordType - 0xF018))
            {
                case BlipType.G:
                    // Every base value in these cases is even, so the XOR equals 1 only when
                    // Instance is one more than the base. For example, 1761 sets hasSecondHash,
                    // while 1760, the value BitmapBlip writes, does not.
                    if ((recordHeader.Instance ^ 1760u) == 1u)
                    {
                        hasSecondHash = true;
                    }
                    blip = new BitmapBlip();
                    break;
                case BlipType.F:
                    if ((recordHeader.Instance ^ 1130u) == 1u)
                    {
                        hasSecondHash = true;
                    }
                    blip = new BitmapBlip();
                    break;
                case BlipType.H:
                    if ((recordHeader.Instance ^ 1960u) == 1u)
                    {
                        hasSecondHash = true;
                    }
                    blip = new BitmapBlip();
                    break;
                case BlipType.D:
                    if ((recordHeader.Instance ^ 534u) == 1u)
                    {
                        hasSecondHash = true;
                    }
                    blip = new MetafileBlip();
                    break;
                case BlipType.C:
                    if ((recordHeader.Instance ^ 980u) == 1u)
                    {
                        hasSecondHash = true;
                    }
                    blip = new MetafileBlip();
                    break;
                case BlipType.E:
                    if ((recordHeader.Instance ^ 1346u) == 1u)
                    {
                        hasSecondHash = true;
                    }
                    blip = new MetafileBlip();
                    break;
                // An unknown blip type has no reader, so its data is skipped and no image is
                // produced.
                default:
                    blip = null;
                    image = null;
                    // Seeking forward by the declared length leaves the stream at the next record,
                    // so the caller can keep reading; this needs a seekable stream.
                    stream.Seek((int)recordHeader.c_QYB, SeekOrigin.Current);
                    return;
            }
            // The whole header length is passed on, and the blip subtracts its hashes and
            // signature byte to find the image size.
            image = blip.c_TYB(stream, (int)recordHeader.c_QYB, hasSecondHash);
        }
        #endregion
        #region 写入
        internal void c_FOB(Stream stream, MemoryStream imageStream, byte[] hash, Image picture)
        {
            // Only Metafile instances are written as type C; every other Image goes out as type G.
            if (picture is System.Drawing.Imaging.Metafile)
            {
                blip = new MetafileBlip();
                ((MetafileBlip)blip).c_ZYA = (Image)picture as System.Drawing.Imaging.Metafile;
                blip.c_FOB(stream, imageStream, BlipType.C, hash);
            }
            else
            {
                blip = new BitmapBlip();
                blip.c_FOB(stream, imageStream, BlipType.G, hash);
            }
        }
        #endregion

        internal override void c_ZNB()
        {
            if (image != null)
            {
                image.Dispose();
                image = null;
            }
            if (blip != null)
            {
                blip.c_ZNB();
            }
        }
    }
}
