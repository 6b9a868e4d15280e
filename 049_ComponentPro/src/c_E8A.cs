/*
 * Reads and writes one record field by field: two bytes, a 16-byte array, a value written back as
 * a short, three more values and four trailing bytes. c_FOB writes exactly the order c_TYB reads,
 * and c_HBC copies the record with its own array.
 */
using System;
using System.IO;

internal class c_E8A : BinaryRecord
{
   public const int c_KK7 = 16;
   public const int c_MK7 = 36;

   internal int c_CK7;
   internal int c_DK7;

   internal byte[] c_JB7;
   internal int c_ERS;
   internal int c_XNL;
   internal int c_EK7;
   internal int c_FK7;

   internal int c_GK7;
   internal int c_HK7;
   internal int c_WU2;
   internal int c_JK7;

   public void c_TYB(Stream stream)
   {
      c_CK7 = stream.ReadByte();
      c_DK7 = stream.ReadByte();
      c_JB7 = c_VHE(stream, c_KK7);
      c_ERS = c_UKE(stream);
      c_XNL = c_SKE(stream);
      c_EK7 = c_SKE(stream);
      c_FK7 = c_SKE(stream);
      c_GK7 = stream.ReadByte();
      c_HK7 = stream.ReadByte();
      c_WU2 = stream.ReadByte();
      c_JK7 = stream.ReadByte();
      // A nonzero c_HK7 is rejected with NotImplementedException, so such records never finish
      // loading.
      if (c_HK7 > 0) { throw new System.NotImplementedException("A BLIP with a name was found."); }
   }

   public void c_FOB(Stream stream)
   {
      stream.WriteByte((byte)c_CK7);
      stream.WriteByte((byte)c_DK7);
      // Always writes c_KK7 (16) bytes, so c_JB7 must hold at least 16; Stream.Write throws
      // otherwise.
      stream.Write(c_JB7, 0, c_KK7);
      c_TKE(stream, (short)c_ERS);
      c_KRC(stream, c_XNL);
      c_KRC(stream, c_EK7);
      c_KRC(stream, c_FK7);
      stream.WriteByte((byte)c_GK7);
      stream.WriteByte((byte)c_HK7);
      stream.WriteByte((byte)c_WU2);
      stream.WriteByte((byte)c_JK7);
   }

   public c_E8A c_HBC()
   {
      c_E8A copy = (c_E8A)base.MemberwiseClone();
      // Without this copy the clone would share c_JB7 with the source, and edits to one array
      // would reach the other.
      copy.c_JB7 = new byte[c_JB7.Length];
      c_JB7.CopyTo(copy.c_JB7, 0);
      return copy;
   }
}
