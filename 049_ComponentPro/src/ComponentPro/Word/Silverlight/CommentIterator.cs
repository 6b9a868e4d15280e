/*
 * Steps through ranges of the story that begins after the stories of lengths c_E85, c_F85 and
 * c_G85 and runs for c_J85, with range bounds read from Tables.c_PFQ. StartRange positions a range
 * by index, and AdvanceRange moves to the next index once the position passes the current end.
 */
namespace ComponentPro.Word.Silverlight {
  [System.CLSCompliant(false)]
  internal class CommentIterator : StoryTextIterator {
    internal CommentIterator(DocTextStream document)
      : base(document) {
    }
    internal override int StartRange(int index) {
      _rangeIndex = index;
      // A zero _storyStart means the story bounds have not been computed yet, so they are mapped
      // once and reused on later calls.
      if (_storyStart == 0) {
        System.Int32 storyOffset = _document.FileInfo.c_E85 + _document.FileInfo.c_F85 + _document.FileInfo.c_G85;
        _storyStart = System.Convert.ToInt32(_document.Tables.GetFileOffset((System.UInt32)storyOffset));
        _storyEnd = System.Convert.ToInt32(_document.Tables.GetFileOffset((System.UInt32)(storyOffset + _document.FileInfo.c_J85)));
      }
      System.Int32 charSize = _document.FileInfo.c_T77;
      // Positions are scaled by c_T77, so with c_AT7(index) = 10 and c_T77 = 2 the range starts 20
      // past _storyStart.
      _rangeStart = _storyStart + _document.Tables.c_PFQ.c_AT7(index) * charSize;
      _rangeEnd = _storyStart + _document.Tables.c_PFQ.c_AT7(index + 1) * charSize;
      SynchronizeBoundaries();
      return _rangeStart;
    }
    /// <summary>
    /// When the position reaches the range end, the iterator moves on to the next comment and maps
    /// its end through GetFileOffset, without character-size scaling.
    /// </summary>
    internal override bool AdvanceRange(long position) {
      if (position >= _rangeEnd) {
        System.UInt32 storyOffset = (System.UInt32)(_document.FileInfo.c_E85 + _document.FileInfo.c_F85 + _document.FileInfo.c_G85);
        _rangeIndex = _rangeIndex + 1;
        _rangeEnd = System.Convert.ToInt32(_document.Tables.GetFileOffset((System.UInt32)(storyOffset + _document.Tables.c_PFQ.c_AT7(_rangeIndex + 1))));
        return true;
      }
      return false;
    }
  }
}
