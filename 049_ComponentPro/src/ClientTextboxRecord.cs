using System.IO;

using ComponentPro.Word;

   internal partial class ClientTextboxRecord : EscherRecord
   {
      private int _value;

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal int c_QE7 { get { return _value; } set { _value = value; } }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      public ClientTextboxRecord()
      {
         c_J5O.c_RJA = OfficeArtRecordType.O;
      }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      protected override void c_YE7(Stream stream)
      {
         _value = c_SKE(stream);
      }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      protected override void c_ZE7(Stream stream)
      {
         c_KRC(stream, _value);
      }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal override EscherRecord c_HBC()
      {
         ClientTextboxRecord copy = (ClientTextboxRecord)base.MemberwiseClone();
         return copy;
      }
#endif
   }
