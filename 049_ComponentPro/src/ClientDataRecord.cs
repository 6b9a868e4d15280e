using ComponentPro.Word;

   internal partial class ClientDataRecord : RawDataRecord
   {
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal ClientDataRecord()
      {
         c_J5O.c_RJA = OfficeArtRecordType.S;
      }
#endif
   }
