/*
 * Steps through ranges of the story that starts at mapped offset c_E85 and runs for c_F85, with
 * bounds taken from Tables.Footnotes. StartRange positions a range by index, and AdvanceRange
 * steps to the next index when the position reaches the current end.
 */
namespace ComponentPro.Word.Silverlight {
  [System.CLSCompliant(false)]
  internal class FootnoteIterator : StoryTextIterator {
    internal FootnoteIterator(DocTextStream document)
      : base(document) {
    }
    internal override int StartRange(int index) {
      _rangeIndex = index;
      if (_storyStart == 0) {
        System.Int32 storyOffset = _document.FileInfo.c_E85;
        _storyStart = System.Convert.ToInt32(_document.Tables.GetFileOffset((System.UInt32)storyOffset));
        _storyEnd = System.Convert.ToInt32(_document.Tables.GetFileOffset((System.UInt32)(storyOffset + _document.FileInfo.c_F85)));
      }
      // Bounds are scaled by c_T77 after lookup, so c_AT7(index) = 3 with c_T77 = 2 puts the range
      // start 6 past _storyStart.
      System.Int32 charSize = _document.FileInfo.c_T77;
      _rangeStart = _storyStart + _document.Tables.Footnotes.c_AT7(index) * charSize;
      _rangeEnd = _storyStart + _document.Tables.Footnotes.c_AT7(index + 1) * charSize;
      SynchronizeBoundaries();
      return _rangeStart;
    }
    internal override bool AdvanceRange(long position) {
      // Returns false while position is still before _rangeEnd, leaving the range untouched.
      if (position >= _rangeEnd) {
        System.UInt32 storyOffset = (System.UInt32)_document.FileInfo.c_E85;
        _rangeIndex = _rangeIndex + 1;
        // Unlike StartRange, the next end is mapped through GetFileOffset with no character-size scaling.
        _rangeEnd = System.Convert.ToInt32(_document.Tables.GetFileOffset((System.UInt32)(storyOffset + _document.Tables.Footnotes.c_AT7(_rangeIndex + 1))));
        return true;
      }
      return false;
    }
  }
}
