/*
 * Wraps a c_K6A data structure as a BinaryRecord, exposing its fields through typed properties and
 * its flag word through five bool properties. The base class gets the structure through the c_DU5
 * override. Each constructor that takes bytes, an offset, a length or a stream passes them to the
 * matching base constructor.
 */
using ComponentPro.Win32;
using System;
using System.IO;


namespace ComponentPro.IO.Word
{
    [CLSCompliant(false)]
    class c_E4A : BinaryRecord
    {
        /// <summary>
        /// Field initializers run before the base constructor, so data already exists while a base
        /// constructor that receives bytes or a stream is running.
        /// </summary>
        c_K6A data = new c_K6A();

        /// <summary>
        /// Bit positions in the flag word, used with IsBitSet and WithBit.
        /// </summary>
        const Int32 FlagBit0 = 0;
        const Int32 FlagBit1 = 1;
        const Int32 FlagBit2 = 2;
        const Int32 FlagBit3 = 3;
        const Int32 FlagBit4 = 4;

        internal const Int32 c_OT5 = 6;


        /// <summary>
        /// Reports 6, the same value as c_OT5.
        /// </summary>
        internal override Int32 c_QYB
        {
            get
            {
                return 6;
            }
        }

        internal Int16 c_PT5
        {
            get
            {
                return data.c_QT5;
            }
            set
            {
                data.c_QT5 = value;
            }
        }

        internal Int16 c_RT5
        {
            get
            {
                return data.c_RT5;
            }
            set
            {
                data.c_RT5 = value;
            }
        }

        internal Int16 c_ST5
        {
            get
            {
                return data.c_TT5;
            }
            set
            {
                data.c_TT5 = value;
            }
        }

        /// <summary>
        /// There is no setter here; the bool properties write the flag word on data directly.
        /// </summary>
        internal UInt16 c_XFB
        {
            get
            {
                return data.c_XFB;
            }
        }

        internal Byte c_UT5
        {
            get
            {
                return (Byte)(data.c_VT5 );
            }
            set
            {
                data.c_VT5 = (Byte)(value);
            }
        }

        internal bool c_WT5
        {
            get
            {
                // Bits 0 to 4 of the flag word each back one named bool property.
                return IsBitSet(c_XFB, FlagBit0);
            }

            set
            {
                // The Byte cast keeps only the low eight bits of what WithBit returns; bits 0 to 4
                // are among them.
                data.c_XFB = (Byte)(WithBit(data.c_XFB, FlagBit0, value));
            }
        }

        internal bool c_ZT5
        {
            get
            {
                return IsBitSet(c_XFB, FlagBit1);
            }

            set
            {
                data.c_XFB = (Byte)(WithBit(data.c_XFB, FlagBit1, value));
            }
        }

        internal bool c_AU5
        {
            get
            {
                return IsBitSet(c_XFB, FlagBit2);
            }

            set
            {
                data.c_XFB = (Byte)(WithBit(data.c_XFB, FlagBit2, value));
            }
        }

        internal bool c_BU5
        {
            get
            {
                return IsBitSet(c_XFB, FlagBit3);
            }

            set
            {
                data.c_XFB = (Byte)(WithBit(data.c_XFB, FlagBit3, value));
            }
        
        }

        internal bool c_CU5
        {
            get
            {
                return IsBitSet(c_XFB, FlagBit4);
            }

            set
            {
                data.c_XFB = (Byte)(WithBit(data.c_XFB, FlagBit4, value));
            }
        }

        protected override FixedSizeStructure c_DU5
        {
           get { return data; }
        }

       internal c_E4A() {}

       internal c_E4A(Byte [] bytes)
           : base(bytes) {}

       internal c_E4A(Byte[] buffer, Int32 offset)
           : base(buffer, offset) {}

       internal c_E4A(Byte[] buffer, Int32 offset, Int32 length)
           : base (buffer, offset, length) {}

       internal c_E4A(Stream stream, Int32 length)
           : base (stream, length) {}

    }
}
