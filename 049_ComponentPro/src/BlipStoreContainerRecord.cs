using ComponentPro;
using System.IO;

using ComponentPro.Word;

   internal partial class BlipStoreContainerRecord : EscherContainerRecord
   {
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      internal BlipStoreContainerRecord() : base(OfficeArtRecordType.B) { }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
      protected override void c_ZE7(Stream stream)
      {
         c_J5O.c_XBG = ChildRecords.Count;
         base.c_ZE7(stream);
      }
#endif
   }
