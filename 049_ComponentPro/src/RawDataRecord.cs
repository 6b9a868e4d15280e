using System;
using System.IO;

using ComponentPro.Word;

   internal partial class RawDataRecord : EscherRecord
   {
      private byte[] _data;

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal byte[] Data { get { return _data; } set { _data = value; } }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      protected override void c_YE7(Stream stream)
      {
         int length = c_J5O.c_QYB;
         if (length < 0 || (stream.CanSeek && length > stream.Length - stream.Position))
         { throw new System.ArgumentException("Record length exceeds the available data."); }
         _data = new byte[length];
         stream.Read(_data, 0, length);
      }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      protected override void c_ZE7(Stream stream)
      {
         stream.Write(_data, 0, _data.Length);
      }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal override EscherRecord c_HBC()
      {
         RawDataRecord copy = new RawDataRecord();
         copy._data = new byte[_data.Length];
         _data.CopyTo(copy._data, 0);
         copy.c_J5O = base.c_J5O.c_HBC();
         return copy;
      }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal override void c_ZNB()
      {
         base.c_ZNB();
         _data = null;
      }
#endif
   }
