/*
 * Steps through ranges of the story that begins after the stories of lengths c_E85, c_F85, c_G85
 * and c_J85 and runs for c_K85, reading range bounds from Tables.Comments. StartRange sets up a
 * range and aligns the paragraph and character cursors, and AdvanceRange moves on by index once
 * the position passes the end.
 */
namespace ComponentPro.Word.Silverlight {
  [System.CLSCompliant(false)]
  internal class EndnoteIterator : StoryTextIterator {
    internal EndnoteIterator(DocTextStream document)
      : base(document) {
    }
    internal override int StartRange(int index) {
      _rangeIndex = index;
      // Story bounds are computed only while _storyStart is still zero.
      if (_storyStart == 0) {
        System.Int32 storyOffset = _document.FileInfo.c_E85 + _document.FileInfo.c_F85 + _document.FileInfo.c_G85 + _document.FileInfo.c_J85;
        _storyStart = System.Convert.ToInt32(_document.Tables.GetFileOffset((System.UInt32)storyOffset));
        _storyEnd = System.Convert.ToInt32(_document.Tables.GetFileOffset((System.UInt32)(storyOffset + _document.FileInfo.c_K85)));
      }
      System.Int32 charSize = _document.FileInfo.c_T77;
      _rangeStart = _storyStart + _document.Tables.Comments.c_AT7(index) * charSize;
      _rangeEnd = _storyStart + _document.Tables.Comments.c_AT7(index + 1) * charSize;
      SynchronizeBoundaries();
      return _rangeStart;
    }
    internal override bool AdvanceRange(long position) {
      // Only _rangeIndex and _rangeEnd change here, so _rangeStart keeps the previous range's
      // value.
      if (position >= _rangeEnd) {
        System.UInt32 storyOffset = (System.UInt32)(_document.FileInfo.c_E85 + _document.FileInfo.c_F85 + _document.FileInfo.c_G85 + _document.FileInfo.c_J85);
        _rangeIndex = _rangeIndex + 1;
        // The next end is the story offset plus endnote position _rangeIndex + 1, mapped through
        // GetFileOffset.
        _rangeEnd = System.Convert.ToInt32(_document.Tables.GetFileOffset((System.UInt32)(storyOffset + _document.Tables.Comments.c_AT7(_rangeIndex + 1))));
        return true;
      }
      return false;
    }
  }
}
