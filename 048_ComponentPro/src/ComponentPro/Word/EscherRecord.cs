/*
 * Base for records made of a header followed by a body that c_YE7 reads and c_ZE7 writes. c_OF7
 * adopts a given header, reads the body and reports whether exactly the declared length was
 * consumed. GetDataLength writes the header twice, so its length field can be filled in once the
 * body size is known.
 */
using System;
using System.IO;

namespace ComponentPro.Word
{
    internal abstract class EscherRecord : BinaryRecord
    {
        #region Property
        EscherRecordHeader header;

        internal EscherRecordHeader c_J5O
        {
            get { return header; }
            set { header = value; }
        }
        #endregion

        #region Constructor
        internal EscherRecord()
        {
            header = new EscherRecordHeader();
        }
        internal EscherRecord(OfficeArtRecordType recordType, int instance)
            : this()
        {
            header.c_RJA = recordType;
            header.Version = instance;
        }

        #endregion

        protected abstract void c_YE7(Stream stream);
        protected abstract void c_ZE7(Stream stream);

        internal bool c_OF7(EscherRecordHeader recordHeader, Stream stream)
        {
            header = recordHeader;
            int isL = (int)stream.Position;
            c_YE7(stream);
            int isR = (int)stream.Position - isL;
            // A false result means the body reader consumed a different number of bytes than the
            // header declared; the stream is left where the reader stopped.
            if (isR != header.c_QYB)
            {
                return false;
            }
            return true;
        }
        
        internal void c_MG3(Stream stream)
        {
            c_OF7(new EscherRecordHeader(stream), stream);
        }

        /// <summary>
        /// 返回数据长度
        /// </summary>
        /// <param name="stream"></param>
        internal int GetDataLength(Stream stream)
        {
            int isL = System.Convert.ToInt32(stream.Position);
            c_J5O.c_FOB(stream);
            int isR = System.Convert.ToInt32(stream.Position);

            c_ZE7(stream);
            int isL1 = System.Convert.ToInt32(stream.Position);
            // Example: a header written from 100 to 108 and a body ending at 150 give a length of
            // 42. The header is rewritten at 100, the position is restored to 150, and 50 is
            // returned. This needs a seekable stream and the same header size both times.
            c_J5O.c_QYB = (int)(isL1 - isR);

            stream.Position = isL;
            c_J5O.c_FOB(stream);
            stream.Position = isL1;
            return isL1 - isL;
        }

        internal override void c_ZNB()
        {
        }

        internal abstract EscherRecord c_HBC();
    }
}
