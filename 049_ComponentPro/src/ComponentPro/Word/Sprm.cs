#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.Text;


namespace ComponentPro.Word
{
    /// <summary>
    /// PROPRL structure
    /// </summary>
    [CLSCompliant(false)]
    internal class Sprm : BinaryStructure
    {
        // Masks for the opcode
        private const int IspmdMask = 0x1FF;	// 1 1111 1111
        /// <summary>
        /// The opcode is packed into 16 bits: bits 0-8 hold Ispmd, bit 9 the special flag, bits
        /// 10-12 the group and bits 13-15 the operand size. For example, 0xD608 gives Ispmd 8, flag
        /// set, group 5 and size 6.
        /// </summary>
        private const int IspmdShift = 0;
        private const int SpecialBit = 9;

        private const int GroupMask = 0x1C00;
        private const int GroupShift = 10;
        private const int OperandSizeMask = 0xE000;
        private const int OperandSizeShift = 13;
        private const int FullMask = 0xFFFF;

        // ushort containing operation type and fast save ids
        private ushort opcode;
        private int defaultLength;
        private byte[] operand = null;

        /// <summary>
        /// Indicate the type of the current property
        /// </summary>
        internal int Ispmd
        {
            get
            {
                return GetBits(opcode, IspmdMask, IspmdShift);
            }
            set
            {
                // The result is cut to 16 bits before the ushort cast, so the other opcode fields
                // keep their bits.
                opcode = (ushort)(SetBits(opcode, IspmdMask, (value << IspmdShift)) & FullMask);
            }
        }

        /// <summary>
        /// Specifies that the data associated with this sprm was inserted in the document text 
        /// during the last editing session, when the Track Changes option was enabled.
        /// </summary>
        internal bool SpecialFlag
        {
            get
            {
                // Same bit as SpecialBit.
                return GetBit(opcode, 9);
            }
            set
            {
                opcode = (ushort)SetBit(opcode, 9, value);

            }
        }

        /// <summary>
        /// Indicate the type of the cPR
        /// </summary>
        internal SprmGroup Group
        {
            get
            {
                return (SprmGroup)GetBits(opcode, GroupMask, GroupShift);
            }
            set
            {
                opcode = (ushort)(SetBits(opcode, GroupMask, ((int)value << GroupShift)) & FullMask);
            }
        }

        /// <summary>
        /// Operand size of the Sprm
        /// </summary>
        internal SprmOperandSize OperandSize
        {
            get
            {
                return (SprmOperandSize)GetBits(opcode, OperandSizeMask, OperandSizeShift);
            }
            set
            {
                opcode = (ushort)(SetBits(opcode, OperandSizeMask, ((int)value << OperandSizeShift)) & FullMask);
            }
        }

        /// <summary>
        /// Length of Parameters for a sprm
        /// </summary>
        internal int OperandLength
        {
            get
            {
                if (operand == null)
                    return 0;
                return operand.Length;
            }
        }

        /// <summary>
        /// Sprm / sprm parameters
        /// </summary>
        internal byte[] Operand
        {
            get
            {
                // The zeroed default buffer is created lazily. defaultLength is set only by the
                // Sprm(int) constructor, and it is -1 for variable sizes, so no buffer is created
                // for those.
                if (defaultLength > 0 && operand == null)
                    operand = new byte[defaultLength];
                return operand;
            }
            set
            {
                operand = value;
            }
        }

        /// <summary>
        /// Indicates whether the current Sprm is a toggle property
        /// </summary>
        internal bool ToggleValue
        {
            get
            {
                return OperandLength > 0 && operand[0] != 0;
            }
            set
            {
                // Replaces the whole operand with a zeroed buffer of the opcode's fixed size and
                // keeps the flag in the first byte.
                operand = new byte[GetOperandLength(OperandSize)];
                operand[0] = (byte)(value ? 1 : 0);
            }
        }

        /// <summary>
        /// Gets or sets the byte operand for this Sprm
        /// </summary>
        internal byte ByteValue
        {
            get
            {
                if (OperandLength > 0)
                    return Operand[0];
                else
                    return 0;
            }
            set
            {
                // Assigning 0 when the getter already yields 0 leaves the operand untouched,
                // including a null or differently sized one.
                if (ByteValue != value)
                {
                    Operand = new byte[1] { value };
                }
            }
        }

        /// <summary>
        /// Gets or sets the unsigned short operand for this Sprm
        /// </summary>
        internal ushort UShortValue
        {
            get
            {
                // The value is read only when the operand is exactly 2 bytes; any other length
                // reads as 0. It uses BitConverter's native byte order.
                if (OperandLength == 2)
                    return BitConverter.ToUInt16(Operand, 0);
                else
                    return 0;
            }
            set
            {
                if (UShortValue != value)
                {
                    Operand = BitConverter.GetBytes(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the short operand for this Sprm
        /// </summary>
        internal short ShortValue
        {
            get
            {
                if (OperandLength == 2)
                    return BitConverter.ToInt16(Operand, 0);
                else
                    return 0;
            }
            set
            {
                if (ShortValue != value)
                {
                    Operand = BitConverter.GetBytes(value);
                }
            }
        }
        /// <summary>
        /// Gets or sets the int operand for this Sprm
        /// </summary>
        internal int IntValue
        {
            get
            {
                if (OperandLength == 4)
                    return System.BitConverter.ToInt32(Operand, 0);
                else
                    return 0;
            }
            set
            {
                if (IntValue != value)
                {
                    Operand = BitConverter.GetBytes(value);
                }
            }
        }

        internal uint UIntValue
        {
            get
            {
                if (OperandLength == 4)
                    return BitConverter.ToUInt32(Operand, 0);
                else
                    return 0;
            }
            set
            {
                if (UIntValue != value)
                {
                    Operand = BitConverter.GetBytes(value);
                }
            }
        }

        internal byte[] Data
        {
            get
            {
                return Operand;
            }
            set
            {
                Operand = value;
            }
        }

        internal int OpcodeValue
        {
            get
            {
                return opcode;
            }
            set
            {
                opcode = (ushort)value;
            }
        }
        internal ushort Opcode
        {
            get
            {
                return opcode;
            }
            set
            {
                opcode = value;
            }
        }

        short cachedLength = short.MaxValue;

        /// <summary>
        /// Gets the length of this Sprm instance when written out using the Save method.
        /// </summary>
        internal override int Length
        {
            get
            {
                // short.MaxValue marks "not computed". The value is computed on first read and
                // kept, so operand changes made afterwards are not reflected.
                if (cachedLength == short.MaxValue)
                    cachedLength = CalculateLength();
                return cachedLength;
            }
        }

        internal SprmCode Code
        {
            get
            {
                // Cast from the whole opcode, so the special flag bit is part of the code.
                return (SprmCode)opcode;
            }
        }

        #region Constructors
        /// <summary>
        /// Default Constructor
        /// </summary>        
        internal Sprm()
        {
        }

        /// <summary>
        /// Reads Sprm definition based on the sprm ID.
        /// </summary>
        /// <param name="sprmCode">sprm ID</param>

        internal Sprm(int sprmCode)
        {
            this.opcode = (ushort)sprmCode;
            this.defaultLength = GetOperandLength(this.OperandSize);
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="stream">Document Stream</param>

        internal Sprm(System.IO.Stream stream)
        {
            Parse(stream);
        }
        #endregion

        internal int Parse(byte[] arrData, int iOffset)
        {
            int iLen = 0;

            // Returns the offset just past the data it needed. If the length cannot be read, the
            // returned offset is past the end of the array and the operand is left unchanged.
            if (iOffset + 2 > arrData.Length)
            {
                throw new System.ArgumentOutOfRangeException("iOffset is too large.");
            }
            this.opcode = System.BitConverter.ToUInt16(arrData, iOffset);
            iOffset += 2;
            if (iOffset + 1 > arrData.Length)
            {
                //can't read length(s)
                return iOffset + 1;
            }

            // need to read length based on opcode
            if (this.OperandSize == SprmOperandSize.Variable)
            {
                // This opcode alone has a 2-byte length prefix that counts one more than the
                // operand. For example, a prefix of 11 means 10 operand bytes, and a prefix of 0
                // gives -1, which is clamped to 0.
                if (opcode == 0xD608)
                {
                    if (iOffset + 2 > arrData.Length)
                    {
                        //can't read length(s)
                        return iOffset + 2;
                    }
                    // variable length is 2 byte
                    iLen = BitConverter.ToUInt16(arrData, iOffset) - 1;
                    iOffset += 2;
                }
                else
                {
                    // variable length is 1 byte
                    iLen = arrData[iOffset];
                    iOffset++;
                }
            }
            else
            {
                iLen = GetOperandLength(this.OperandSize);
            }
            if (iLen < 0)
                iLen = 0;
            this.operand = new byte[iLen];
            try
            {
                // A truncated operand keeps its full length with the missing tail zeroed. The
                // returned offset still advances by the full length and may exceed the array
                // length.
                int available = Math.Max(0, Math.Min(iLen, arrData.Length - iOffset));
                System.Array.Copy(arrData, iOffset, this.operand, 0, available);
            }
            catch { }
            iOffset += iLen;
            return iOffset;
        }

        internal void Parse(System.IO.Stream stream)
        {
            int iSprmLength = 0;
            // Get the 2-byte opcode
            byte[] arrBytes = new byte[2];
            // Lengths follow the same rules as Parse(byte[], int).
            stream.Read(arrBytes, 0, 2);
            this.opcode = System.BitConverter.ToUInt16(arrBytes, 0);

            // Get the length of the data for this opcode
            // need to read length based on opcode
            if (this.OperandSize == SprmOperandSize.Variable)
            {
                if (opcode == 0xD608)
                {
                    stream.Read(arrBytes, 0, 2);
                    // variable length is 2 byte
                    iSprmLength = BitConverter.ToUInt16(arrBytes, 0) - 1;
                }
                else
                    iSprmLength = stream.ReadByte();
            }
            else
            {
                iSprmLength = GetOperandLength(this.OperandSize);
            }

            // Copy the Sprm parameters
            if (iSprmLength < 0)
                iSprmLength = 0;
            this.operand = new byte[iSprmLength];
            stream.Read(this.operand, 0, iSprmLength);
        }

        /// <summary>
        /// Converts the Sprm structure to a contiguous Byte array
        /// </summary>
        /// <param name="arrData">Buffer into which the data will be copied.  Must be of the proper length
        /// as returned by the Length property prior to call for this operation.</param>
        /// <param name="iOffset">Offset into Buffer to start at</param>

        internal override int Save(byte[] arrData, int iOffset)
        {
            if (null == arrData) throw new System.ArgumentNullException("arrData");
            // arrData must have room for Length bytes from iOffset. The write layout is the
            // opcode, then the length prefix for variable sizes, then the operand.
            if (iOffset < 0 || ((iOffset + this.Length) > arrData.Length)) throw new System.ArgumentOutOfRangeException("iOffset");

            int iStart = iOffset;
            // write the opcode
            System.BitConverter.GetBytes(this.opcode).CopyTo(arrData, iOffset);
            iOffset += 2;

            if (this.OperandSize == SprmOperandSize.Variable)
            {
                if (opcode == 0xD608)
                {
                    // Written as operand length + 1 to match Parse, so 10 operand bytes give a
                    // prefix of 11.
                    UInt16 iOpCodeUInt16 = (ushort)(OperandLength + 1);
                    byte[] arrOpcodeHex = BitConverter.GetBytes(iOpCodeUInt16);
                    arrData[iOffset++] = arrOpcodeHex[0];
                    arrData[iOffset++] = arrOpcodeHex[1];
                }
                else
                {
                    // Only the low 8 bits of the length are stored, so only operands up to 255
                    // bytes round-trip.
                    byte bOpCode = (byte)OperandLength;
                    arrData[iOffset++] = bOpCode;
                }
            }
            if (this.operand != null)
            {
                operand.CopyTo(arrData, iOffset);
                return iOffset - iStart + operand.Length;
            }
            return iOffset - iStart;
        }


        internal int Save(System.IO.BinaryWriter chunkBuilder, System.IO.Stream stream)
        {
            if (null == chunkBuilder)
                throw new System.ArgumentNullException("stream");
            // The byte count is measured on stream, so chunkBuilder must write into that same
            // stream.
            int oldPos = (int)stream.Position;

            chunkBuilder.Write(this.opcode);
            // need to read length based on opcode
            if (this.OperandSize == SprmOperandSize.Variable)
            {
                if (opcode == 0xD608)
                {
                    UInt16 iOpCodeUInt16 = (ushort)(OperandLength + 1);
                    chunkBuilder.Write(iOpCodeUInt16);
                }
                else
                {
                    byte bOpCode = (byte)OperandLength;
                    chunkBuilder.Write(bOpCode);
                }
            }
            if (this.operand == null)
            {
                // For a fixed size, a missing operand is written as zeros of that size.
                this.operand = new byte[Math.Max(0, GetOperandLength(this.OperandSize))];
            }
            chunkBuilder.Write(this.operand);

            return (int)(stream.Position - oldPos);
        }
        internal Sprm Clone()
        {
            // Operand allocates its default here when one exists, so null means there is neither
            // an operand nor a default.
            if (this.Operand == null)
                return null;

            var sprm = new Sprm();
            sprm.OpcodeValue = this.OpcodeValue;
            // The clone has no default length, so an empty operand stays null in the copy.
            if (this.OperandLength > 0)
                sprm.Operand = new byte[this.OperandLength];
            if (sprm.Operand != null)
                this.Operand.CopyTo(sprm.Operand, 0);
            return sprm;
        }

        /// <summary>
        /// Gets the Length of the parameter data based on a given Sprm opcode size
        /// </summary>
        /// <param name="operandSize">Opcode Size</param>
        /// <returns>Length in bytes of parameter data</returns>
        internal static int GetOperandLength(SprmOperandSize operandSize)
        {
            switch (operandSize)
            {
                case SprmOperandSize.Variable: // variable length; length byte is operand
                    // -1 means the length is stored in the data. Callers clamp it to 0 after
                    // reading.
                    return -1;
                case SprmOperandSize.TwoBytes:
                case SprmOperandSize.TwoBytesAlt:
                case SprmOperandSize.TwoBytesAlt2:
                    return 2;
                case SprmOperandSize.ThreeBytes:
                    return 3;
                case SprmOperandSize.ToggleByte:
                case SprmOperandSize.OneByte:
                    return 1;
                case SprmOperandSize.FourBytes:
                    return 4;
                default:
                    throw new ArgumentOutOfRangeException("operandSize");
            }
        }

        /// <summary>
        /// Decodes a packed opcode into its group and operand size.
        /// </summary>        
        internal static void Unpack(int sprmCode, out SprmGroup type, out SprmOperandSize size)
        {
            // Uses the same bit layout as the Group and OperandSize properties.
            type = (SprmGroup)GetBits(sprmCode, GroupMask, GroupShift);
            int iSize = GetBits(sprmCode, OperandSizeMask, OperandSizeShift);
            size = (SprmOperandSize)iSize;
        }

        #region Debugging Code
        private void Dump()
        {
        }
        #endregion

        private short CalculateLength()
        {
            int opcodeLen = 2;

            // One length byte for variable sizes and a second one for 0xD608. For example, a
            // variable sprm with 4 operand bytes takes 2+1+4 = 7 bytes, and 0xD608 with 4 operand
            // bytes takes 8.
            if (this.OperandSize == SprmOperandSize.Variable)
            {
                opcodeLen++;
            }
            if (this.opcode == 0xD608)
            {
                opcodeLen++;
            }
            return (short)(opcodeLen + (this.Operand != null ? this.operand.Length : 0));
        }
    }
}
