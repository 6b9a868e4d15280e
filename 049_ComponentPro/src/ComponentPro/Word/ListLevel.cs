/*
 * Holds one list level's settings and converts them to and from a binary layout. The fields come
 * in this order: start value, number type, a flag byte, nine number positions, follow character,
 * two indents, the lengths of two property groups, the restart limit, the paragraph sprms, the
 * character sprms and the number text. WriteTo and ReadFrom must keep the same order, including
 * the character length coming before the paragraph length while the paragraph sprms come before
 * the character sprms.
 */
using ComponentPro.DF.DocumentModel.Word.Main;
using System.IO;

namespace ComponentPro.Word
{
    internal class ListLevel : c_J7A
    {
        internal ListNumberType NumberType;
        internal ListNumberAlignment Alignment;
        internal bool Legal;
        internal bool NoRestart;
        internal bool IndentSave;
        internal bool Converted;
        internal bool Unused;
        internal bool Tentative;

        internal byte[] NumberPositions;
        internal FollowCharacterType FollowCharacter;
        internal int SavedIndent;
        internal int Space;
        internal int RestartLimit;     //成员默认值没有设定。
        internal c_G4A CharacterFormat;
        internal c_H5A ParagraphFormat;
        internal string NumberText;

        /// <summary>
        /// Defaults to 1 for a level built empty; ReadFrom overwrites it.
        /// </summary>
        internal int StartAt = 1;


        internal ListLevel()
        {
            // Only the nine positions are allocated here; CharacterFormat and ParagraphFormat must
            // be assigned before WriteTo, which reads both.
            NumberPositions = new byte[9];
        }

        internal ListLevel(Stream stream)
        {
            ReadFrom(stream);
        }

        internal void WriteTo(Stream stream)
        {
            c_J7A.c_KRC(stream, StartAt);
            stream.WriteByte((byte)NumberType);
            
            // Alignment takes the low two bits and each flag one higher bit; e.g. alignment value
            // 1 with Legal and Tentative set gives 0x01 | 0x04 | 0x80 = 0x85.
            int bits = 0;
            bits |= (int)Alignment;
            bits |= Legal ? 0x04 : 0x00;
            bits |= NoRestart ? 0x08 : 0x00;
            bits |= IndentSave ? 0x10 : 0x00;
            bits |= Converted ? 0x20 : 0x00;
            bits |= Unused ? 0x40 : 0x00;
            bits |= Tentative ? 0x80 : 0x00;

            stream.WriteByte((byte)bits);
            

            stream.Write(NumberPositions, 0, NumberPositions.Length);
            
            stream.WriteByte((byte)FollowCharacter);
            c_J7A.c_KRC(stream, SavedIndent);
            c_J7A.c_KRC(stream, Space);
            
            // Each property size is cast to a single byte, so these length fields hold at most
            // 255.
            stream.WriteByte((byte)CharacterFormat.c_CUW.c_QYB);
            stream.WriteByte((byte)ParagraphFormat.c_CUW.c_QYB);
            
            
            // Written as an unsigned 16-bit value.
            c_J7A.c_HDG(stream, (ushort)RestartLimit);
            
            ParagraphFormat.c_CUW.c_CBC(stream);
            CharacterFormat.c_CUW.c_CBC(stream);
            
            c_J7A.c_QKW(stream, NumberText);
            
        }

        private void ReadFrom(Stream stream)
        {
            NumberPositions = new byte[9];

            StartAt = (int)c_J7A.c_THE(stream);
            NumberType = (ListNumberType)stream.ReadByte();

            int bits = stream.ReadByte();

            Alignment = (ListNumberAlignment)(bits & 0x3);
            Legal = (bits & 0x4) == 0x00 ? false : true;
            NoRestart = (bits & 0x8) == 0x00 ? false : true;
            IndentSave = (bits & 0x10) == 0x00 ? false : true;
            Converted = (bits & 0x20) == 0x00 ? false : true;
            Unused = (bits & 0x40) == 0x00 ? false : true;
            Tentative = (bits & 0x80) == 0x00 ? false : true;

            NumberPositions = c_VHE(stream, 9);
            
            FollowCharacter = (FollowCharacterType)stream.ReadByte();
            SavedIndent = (int)c_J7A.c_THE(stream);
            Space = (int)c_J7A.c_THE(stream);

            // Read in the order written: the character length first, then the paragraph length.
            int characterLength = stream.ReadByte();
            int paragraphLength = stream.ReadByte();
            RestartLimit = c_J7A.c_DEG(stream);
            // New, empty property containers receive the sprms parsed just below.
            CharacterFormat = new c_G4A((c_LCB)null);
            ParagraphFormat = new c_H5A();
            
            ReadGrpprl(paragraphLength, stream, false);
            ReadGrpprl(characterLength, stream, true);

            NumberText = c_J7A.c_YHE(stream);
        }

        private void ReadGrpprl(int length, Stream stream, bool isCharacter)
        {
            int iPos = 0;

            // Rejects a length that is negative or larger than the bytes left, which needs a
            // stream that reports Length and Position. The buffer is parsed entry by entry while
            // at least two bytes remain, and each c_Y5A returns the position after itself. If
            // parsing throws, the loop ends, but the entry from that pass is still added to the
            // target.
            if (length < 0 || length > stream.Length - stream.Position)
                throw new EndOfStreamException();
            
            if (length != 0)
            {
                c_W5A tap = isCharacter ? CharacterFormat.c_CUW : ParagraphFormat.c_CUW;
                byte[] rgdxa = new byte[length];
                
                stream.Read(rgdxa, 0, length);

                while ((length - iPos) > 1)
                {
                    c_Y5A da = new c_Y5A();

                    try
                    {
                        iPos = da.c_ZCC(rgdxa, iPos);
                    }
                    catch
                    {
                        iPos = length;
                    }

                    tap.c_JEC(da);
                }
            }
        }
    }
}
