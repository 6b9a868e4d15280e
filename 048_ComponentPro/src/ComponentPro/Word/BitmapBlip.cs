/*
 * Reads and writes the bitmap form of a picture record: a 16-byte hash, an optional second 16-byte
 * hash, one signature byte, then the image bytes. c_TYB fills the hash arrays and the signature,
 * copies the remaining bytes into a MemoryStream kept in content, and decodes them as a Bitmap;
 * c_ZNB later closes that stream. c_FOB writes three nested headers through WriteHeaders and then
 * the whole image stream.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ComponentPro.Word
{
    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/dd905057(v=office.12).aspx
    /// </summary>
    internal class BitmapBlip : BlipData
    {
        /// <summary>
        /// The arrays are 16 bytes long because c_TYB uses their Length as the number of bytes to
        /// read.
        /// </summary>
        public BitmapBlip()
        {
            primaryHash = new byte[16];
            secondaryHash = new byte[16];
        }
        byte[] primaryHash;

        /// <summary>
        /// 16字节的MD4校验和，图像内容可用于校验图像内容的正确性
        /// </summary>
        public byte[] Checksum
        {
            get { return primaryHash; }
            set { primaryHash = value; }
        }
        byte[] secondaryHash;

        public byte[] c_NB7
        {
            get { return secondaryHash; }
            set { secondaryHash = value; }
        }
        byte signature;

        public byte c_VZ
        {
            get { return signature; }
            set { signature = value; }
        }
        MemoryStream content;

        /// <summary>
        /// 图片内容
        /// </summary>
        public MemoryStream c_T0W
        {
            get { return content; }
            set { content = value; }
        }

        #region 读取
        /// <summary>
        /// 首先读取16字节的MD4校验和，如果图片属于主图像流，则继续读取16字节，
        /// 接着读取固定大小1字节的BlipSignature，第1个字节用于说明图片类型，
        /// 接着读取图片内容至content属性，可通过content属性获取并解析图片
        /// </summary>
        public override System.Drawing.Image c_TYB(Stream stream, int length, bool hasSecondHash)
        {
            //blipFileHashA
            stream.Read(Checksum, 0, Checksum.Length);
            // len counts the bytes that come before the image. Example: a length of 1017 with one
            // hash leaves 1017 - 17 = 1000 image bytes; with a second hash the same length leaves
            // 984.
            int len = 16;
            if (hasSecondHash)
            {
                //blipFileHashB
                stream.Read(c_NB7, 0, c_NB7.Length);
                len += 16;
            }
            //BlipSignature
            c_VZ = (byte)stream.ReadByte();
            c_T0W = null;
            len += 1;
            int dataLength = length - len;
            // A negative remainder, or one larger than the bytes left in a seekable stream, throws
            // before the buffer is allocated; an unseekable stream gets only the negative check.
            if (dataLength < 0 || (stream.CanSeek && dataLength > stream.Length - stream.Position))
            {
                throw new InvalidDataException("Invalid picture record length.");
            }
            byte[] buffer = new byte[dataLength];
            // Reads until the buffer is full or the stream ends.
            int read = 0, n;
            while (read < buffer.Length && (n = stream.Read(buffer, read, buffer.Length - read)) > 0)
            {
                read += n;
            }
            // content stays open after the Bitmap is returned and is closed only in c_ZNB.
            c_T0W = new System.IO.MemoryStream(buffer, 0, buffer.Length);
            return new System.Drawing.Bitmap(c_T0W);
        }
        #endregion
        #region 写入
        internal override void c_FOB(Stream stream, MemoryStream imageStream, BlipType blipType, byte[] hash)
        {
            WriteHeaders(stream, imageStream.Length, blipType, hash);
            byte[] buffer = new byte[imageStream.Length];
            // Rewinding makes the copy start at the first image byte, wherever the caller left the
            // stream.
            imageStream.Position = 0;
            imageStream.Read(buffer, 0, buffer.Length);
            stream.Write(buffer, 0, buffer.Length);
        }

        private void WriteHeaders(Stream stream, long dataLength, BlipType blipType, byte[] hash)
        {
            BlipRecordHeader recordHeader = new BlipRecordHeader();
            recordHeader.RecordType = OfficeArtRecordType.H;
            recordHeader.Instance = 6;
            recordHeader.Version = 2;
            // The lengths nest around the image bytes. For 1000 image bytes, this header gets
            // 1061, the store entry 1025 and the inner header 1017, which is the hash, the
            // signature byte and the image.
            recordHeader.c_QYB = (uint)(dataLength + 61);
            recordHeader.c_FOB(stream);
            BlipStoreEntry header = new BlipStoreEntry();
            header.c_UB7 = blipType;
            header.c_VB7 = blipType;
            hash.CopyTo(header.c_WB7, 0);
            header.c_K3C = BlipUsage.A;
            header.c_OZ = 0x00;
            header.c_RYL = (uint)(dataLength + 25);
            header.c_XB7 = 68;
            header.c_YB7 = 1;
            header.c_VZ = 255;
            header.c_ZB7 = 0;
            header.c_AC7 = 0;
            header.c_FOB(stream);
            recordHeader = new BlipRecordHeader();
            recordHeader.c_QYB = (uint)dataLength + 17;
            recordHeader.RecordType = (OfficeArtRecordType)(0xF018 + (int)blipType);
            // When read back under BlipType.G, instance 1760 fails the 1760 ^ 1 test in
            // BlipStorePicture, so only one hash is expected, which matches the single hash
            // written below.
            recordHeader.Instance = 1760;
            recordHeader.Version = 0;
            recordHeader.c_FOB(stream);
            //MD4
            stream.Write(hash, 0, hash.Length);
            //BlipSignature;
            stream.WriteByte(255);
        }
        #endregion
        internal override void c_ZNB()
        {
            base.c_ZNB();
            primaryHash = null;
            secondaryHash = null;
            if (content != null)
            {
                content.Close();
            }
            content = null;
        }
    }
}
