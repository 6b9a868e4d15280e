using ComponentPro.Word;

   internal partial class ClientAnchorRecord : RawDataRecord
   {
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal ClientAnchorRecord()
      {
         c_J5O.c_RJA = OfficeArtRecordType.R;
      }
#endif
   }
