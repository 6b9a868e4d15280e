using System;
using System.IO;

using ComponentPro.Word;

   internal partial class ComplexProperty : c_H8A
   {
      private int _length;
      private byte[] _data;

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal byte[] c_GBC { get { return _data; } set { _data = value; } }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal ComplexProperty(int propertyId, bool isBlipId, int length) : base(propertyId, isBlipId)
      {
         _length = length;
      }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal void ReadData(Stream stream)
      {
         _data = new byte[_length];
         stream.Read(_data, 0, _length);
      }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal override void c_FOB(Stream stream)
      {
         int header = c_QZB;
         header |= c_EM7 ? 0x4000 : 0x0000;
         header |= 0x8000;
         c_TKE(stream, (short)header);
         c_KRC(stream, _data.Length);
      }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal void WriteData(Stream stream)
      {
         stream.Write(_data, 0, _data.Length);
      }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal override c_H8A c_HBC()
      {
         ComplexProperty copy = new ComplexProperty(c_QZB, c_EM7, _length);
         copy._data = new byte[_data.Length];
         _data.CopyTo(copy._data, 0);
         return copy;
      }
#endif
   }
