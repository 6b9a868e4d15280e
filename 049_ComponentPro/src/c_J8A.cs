/*
 * A property with a uint value, written as a 16-bit header followed by the value. The header is
 * the id with bit 0x4000 set when c_EM7 is true; c_HBC returns a new instance with the same id,
 * flag and value.
 */
using System.IO;

using ComponentPro.Word;

   internal class c_J8A : c_H8A
   {
      private uint _value;

      internal uint c_GBC { get { return _value; } set { _value = value; } }

      internal c_J8A(int propertyId, bool isBlipId, uint value) : base(propertyId, isBlipId)
      {
         _value = value;
      }

      internal override void c_FOB(Stream stream)
      {
         int header = c_QZB;
         // Example: id 260 (0x104) with the flag set gives header 0x4104.
         header |= c_EM7 ? 0x4000 : 0x0000;
         c_TKE(stream, (short)header);
         WriteUInt32(stream, _value);
      }

      internal override c_H8A c_HBC()
      {
         c_J8A copy = new c_J8A(base.c_QZB, base.c_EM7, c_GBC);
         return copy;
      }
   }
