/*
 * Iterates ranges of the story that follows the stories of lengths c_E85 and c_F85 and spans
 * c_G85, with bounds taken from Headers.c_EZ5 at a slot derived from SectionIndex. Set
 * SectionIndex before StartRange. TryContinueRange decides whether the range runs on into the next
 * slot, and IsRangeContinued reports that last decision.
 */
namespace ComponentPro.Word.Silverlight {
  [System.CLSCompliant(false)]
  internal class HeaderFooterIterator : StoryTextIterator {
    private int _sectionIndex;
    private bool _continued;
    internal int SectionIndex { get { return _sectionIndex; } set { _sectionIndex = value; } }
    internal HeaderFooterIterator(DocTextStream document)
      : base(document) {
    }
    internal override int StartRange(int index) {
      // With SectionIndex 1 and index 2, the slot is 6 + 6 + 2 = 14, and the range spans c_EZ5[14]
      // to c_EZ5[15].
      _rangeIndex = 6 + _sectionIndex * 6 + index;
      System.Int32 storyOffset = _document.FileInfo.c_E85 + _document.FileInfo.c_F85;
      if (_storyStart == 0) {
        _storyStart = System.Convert.ToInt32(_document.Tables.GetFileOffset((System.UInt32)storyOffset));
        _storyEnd = System.Convert.ToInt32(_document.Tables.GetFileOffset((System.UInt32)(storyOffset + _document.FileInfo.c_G85)));
      }
      _rangeStart = System.Convert.ToInt32(_document.Tables.GetFileOffset((System.UInt32)(storyOffset + _document.Tables.Headers.c_EZ5[_rangeIndex])));
      _rangeEnd = System.Convert.ToInt32(_document.Tables.GetFileOffset((System.UInt32)(storyOffset + _document.Tables.Headers.c_EZ5[_rangeIndex + 1])));
      SynchronizeBoundaries();
      return _rangeStart;
    }
    internal void MoveToNextRange() {
      _rangeIndex = _rangeIndex + 1;
      System.Int32 storyOffset = _document.FileInfo.c_E85 + _document.FileInfo.c_F85;
      _rangeEnd = System.Convert.ToInt32(_document.Tables.GetFileOffset((System.UInt32)(storyOffset + _document.Tables.Headers.c_EZ5[_rangeIndex + 1])));
    }
    internal bool TryContinueRange(long position, c_PDB kind) {
      // Continues only when position has reached _rangeEnd and kind is below 5. At or past the end
      // with kind 5 or more, _rangeEnd becomes -1 instead.
      this._continued = (position < _rangeEnd || (int)kind >= 5 ? false : true);
      if (_continued) {
        MoveToNextRange();
      } else if (position >= _rangeEnd) {
        _rangeEnd = -1;
      }
      return _continued;
    }
    internal override bool IsRangeContinued(long position) {
      return _continued;
    }
  }
}
