using System;
namespace ComponentPro.Word.Silverlight
{
   [CLSCompliant(false)]
   class HeaderTextBoxStoryIterator : TextBoxStoryIterator
   {
      internal HeaderTextBoxStoryIterator(DocTextStream owner) : base(owner)
      {
      }

      internal override int c_XMX(int index)
      {
         c_P77 = index;
         // The table offsets are resolved only once, on the first call, by summing header fields
         // into an offset and looking up c_Q77 and c_R77. A c_Q77 of zero means this has not been
         // done yet.
         if (c_Q77 == 0)
         {
            int offset = c_D77.FileInfo.c_E85 + c_D77.FileInfo.c_F85 +
               c_D77.FileInfo.c_J85 + c_D77.FileInfo.c_G85 +
               c_D77.FileInfo.c_K85 + c_D77.FileInfo.c_M85;
            c_Q77 = (int)c_D77.Tables.GetFileOffset((uint)offset);
            c_R77 = (int)c_D77.Tables.GetFileOffset((uint)(offset + c_D77.FileInfo.c_L85));
         }

         int itemSize = c_D77.FileInfo.c_T77;
         // The item's byte range is base plus index times the item size. With base 100, size 6 and
         // index 3, the range starts at 100 + 3×6 = 118, assuming GetTextBoxPosition returns the plain index.
         int start = c_U77 = c_Q77 + c_D77.Tables.TextBoxes.GetTextBoxPosition(true, c_P77) * itemSize;
         c_V77 = c_Q77 + c_D77.Tables.TextBoxes.GetTextBoxPosition(true, c_P77 + 1) * itemSize;
         SynchronizeBoundaries();
         return start;
      }
   }

}
