/*
 * Holds four style indexes, one per script class and each -1 when unset, plus a start byte. Parse
 * unpacks a Sprm operand whose flag byte says which classes share one 16-bit index. Save does the
 * reverse, emitting one Sprm per set class, each with a single flag bit and the same start. Clone
 * and IsEmpty work on the same fields and the -1 marker.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ComponentPro.Word
{
    [CLSCompliant(false)]
    internal class ScriptStyleInfo
    {
        byte start;

        /// <summary>
        /// -1 means unset; Save skips such fields and IsEmpty tests for this value.
        /// </summary>
        short bidi = -1;

        internal short Bidi
        {
            get
            {
                return bidi;
            }
            set
            {
                bidi = value;
            }
        }
        short complexScript = -1;

        internal short ComplexScript
        {
            get
            {
                return complexScript;
            }
            set
            {
                complexScript = value;
            }
        }
        short ascii = -1;

        internal short Ascii
        {
            get
            {
                return ascii;
            }
            set
            {
                ascii = value;
            }
        }
        short eastAsian = -1;

        internal short EastAsian
        {
            get
            {
                return eastAsian;
            }
            set
            {
                eastAsian = value;
            }
        }
        internal int Start
        {
            get
            {
                return (int)start;
            }
            set
            {
                // The cast keeps only the low byte, so setting 300 stores 44.
                start = (byte)value;
            }
        }

        internal ScriptStyleInfo()
        {
        }

        internal ScriptStyleInfo(Sprm sprm)
        {
            Parse(sprm);
        }

        internal void Parse(Sprm sprm)
        {
            // A null or short operand returns early, leaving every field as it was.
            if (sprm.Data == null || sprm.Data.Length < 6)
                return;
            start = sprm.Data[0];
            // Bytes 1 and 3 are not read; only start, the flags and the index at offset 4 are
            // used.
            byte rgf = sprm.Data[2];
            Int16 iIbst = BitConverter.ToInt16(sprm.Data, 4);

            // Each bit is tested on its own, so one index can fill several fields: flags 0x5 set
            // both Ascii and EastAsian.
            if ((rgf & 0x1) != 0)
            {
                this.Ascii = iIbst;
            }

            if ((rgf & 0x2) != 0)
            {
                this.Bidi = iIbst;
            }

            if ((rgf & 0x4) != 0)
            {
                this.EastAsian = iIbst;
            }
            if ((rgf & 0x8) != 0)
            {
                this.ComplexScript = iIbst;
            }
        }

        internal void Save(SprmList sprms, int sprmCode, int reserved)
        {
            // One Sprm is added per set field, in the order ascii, bidi, eastAsian, complexScript;
            // data parsed with flags 0x3 comes back as two Sprms with flags 1 and 2.
            if (this.ascii != -1)
            {
                sprms.Add(CreateSprm(1, ascii, sprmCode));
            }
            // Bidirectional char
            if (bidi != -1)
            {
                sprms.Add(CreateSprm(2, bidi, sprmCode));
            }

            // East Asian char
            if (this.eastAsian != -1)
            {
                sprms.Add(CreateSprm(4, eastAsian, sprmCode));
            }

            //Complex Scripts in Bidirectional Text
            if (this.complexScript != -1)
            {
                sprms.Add(CreateSprm(8, complexScript, sprmCode));
            }
        }

        internal ScriptStyleInfo Clone()
        {
            var inf = new ScriptStyleInfo();
            inf.EastAsian = this.EastAsian;
            inf.start = (byte)this.Start;
            inf.Bidi = this.Bidi;
            inf.ComplexScript = this.ComplexScript;
            inf.Ascii = this.Ascii;
            return inf;
        }

        private Sprm CreateSprm(byte ffld, short ibst, int sprmCode)
        {
            // Lays out bytes as Parse reads them: start, start plus one (255 wraps to 0), the
            // flag, a fixed 3, then the index at offset 4.
            var buf = new byte[6];
            buf[0] = this.start;
            buf[1] = (byte)(this.start + 1);
            buf[2] = ffld;
            buf[3] = 3;
            var bytes = BitConverter.GetBytes(ibst);
            bytes.CopyTo(buf, 4);
            var sprm = new Sprm(sprmCode);
            sprm.Data = buf;

            return sprm;
        }
        internal bool IsEmpty
        {
            get
            {
                // Start is ignored; only the four indexes decide emptiness.
                return bidi == -1 && ascii == -1 && eastAsian == -1 && complexScript == -1;
            }
        }
    }
}
