using ComponentPro.Word;

   internal partial class c_O8A : c_U8A
   {
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal c_O8A()
      {
         c_J5O.c_RJA = OfficeArtRecordType.S;
      }
#endif
   }
