/*
 * Holds a grpprl: an optional two-byte header followed by a list of sprms, plus typed accessors
 * that read or write a few paragraph sprms in that list. Parsing splits off the header unless the
 * record was built with noHeader. Writing always emits the two header bytes before the sprms, and
 * c_QYB counts them as well.
 */
using System;
using System.Text;
using System.IO;

namespace ComponentPro.Word
{
    [CLSCompliant(false)]
    internal class GrpprlRecord : BinaryRecord
    {
        protected ushort header = 0;

        /// <summary> Sepx 或 PAP 的构件 </summary>
        private bool withoutHeader;
        
        /// <summary>
        /// Starts as an empty list rather than null, so the accessors below work before any parse.
        /// </summary>
        protected SprmList grpprl = new SprmList();

        internal GrpprlRecord()
        {
        }

        internal GrpprlRecord(byte[] data)
        {
            c_ZCC(data);
        }

        internal GrpprlRecord(byte[] data, int offset)
        {
            c_ZCC(data, offset);
        }

        internal GrpprlRecord(byte[] data, int offset, int count)
        {
            c_ZCC(data, offset, count);
        }

        internal GrpprlRecord(Stream stream, int count, bool noHeader)
        {
            // Must be set before parsing, because c_ZCC checks it to decide whether the first two
            // bytes are a header.
            this.withoutHeader = noHeader;
            c_ZCC(stream, count);
        }

        internal GrpprlRecord(GrpprlBytes source)
        {
            // Parses the whole array with a header expected, since withoutHeader is still false
            // here.
            byte[] ret = source.c_KMD;

            c_ZCC(ret, 0, ret.Length);
        }


        internal override void c_ZCC(byte[] c_CVM, int c_E6V, int c_PXN)
        {
            // Count must be at least 2 even when no header is expected, and offset plus count must
            // fit in the array. With a header, offset 10 and count 8 make bytes 10–11 the header
            // and pass the 6 bytes from 12 to the sprm list.
            if (c_CVM == null) 
                throw new ArgumentNullException("arrData");

            if (c_E6V < 0 || c_E6V > c_CVM.Length) 
                throw new ArgumentOutOfRangeException("iOffset");

            if (c_PXN < 2) 
                throw new ArgumentOutOfRangeException("iCount");

            if (c_PXN + c_E6V > c_CVM.Length) 
                throw new ArgumentOutOfRangeException("iCount + iOffset");

            if (!withoutHeader)
            {
                header = BitConverter.ToUInt16(c_CVM, c_E6V);
                c_E6V += 2;
                c_PXN -= 2;
            }

            grpprl.c_ZCC(c_CVM, c_E6V, c_PXN);
        }

        internal override int c_CBC(Stream c_OUB)
        {
            // Returns the bytes written: 2 for the header plus what the sprm list reports.
            int ret = 0;

            ret += 2;
            c_OUB.Write(BitConverter.GetBytes(header), 0, 2);
            
            if (grpprl != null)
                ret += grpprl.c_CBC(c_OUB);

            return ret;
        }

        /// <summary> 不包括 grpprl 长度和升级记号字节 </summary>
        /// <param name="stream">      输出数据流     </param>
        internal int WriteGrpprl(Stream stream)
        {
            // Leaves the header out, unlike c_CBC, so the result is only the sprm bytes.
            int ret = 0;

            if (grpprl != null)
                ret += grpprl.c_CBC(stream);

            return ret;
        }

        /// <summary>       升级记号      </summary>
        internal ushort Header
        {
            get { return header; }
            set { header = value; }
        }

        /// <summary>       grpprl      </summary>
        internal SprmList Grpprl
        {
            get { return grpprl; }
            set { grpprl = value; }
        }

        internal int SprmCount
        {
            get
            {
                return grpprl.Count;
            }
        }

        internal override int c_QYB
        {
            // Matches the size c_CBC writes: the header plus the sprm list.
            get { return 2 + grpprl.c_QYB; }
        }
        
        /// <summary>升级记号</summary>
        internal ushort SprmHeader
        {
            get
            {
                return grpprl.GetUInt16(0x4600, 0);
            }
            set { }
        }

        internal JustificationCode Justification
        {
            get
            {
                // Reads the byte operand of sprm 0x2403 and casts it to the enum; 0 is passed to
                // the lookup as the second argument.
                return (JustificationCode)grpprl.GetByte(0x2403, 0);
            }
            set { grpprl.c_TMG(0x2403, (byte)value); }
        }

        internal bool KeepTogether
        {
            get
            {
                // Reads toggle sprm 0x2405, passing false as the default.
                return grpprl.GetToggle(0x2405, false);
            }
            set { grpprl.c_TMG(0x2405, value); }
        }

        internal bool KeepWithNext
        {
          get
          {
            return grpprl.GetToggle(0x2406, false);
          }
          set { grpprl.c_TMG(0x2406, value); }
        }


        internal bool KeepFollow
        {
          get
          {
            return grpprl.GetToggle(0x2406, false);
          }
          set { grpprl.c_TMG(0x2406, value); }
        }
    }
}
