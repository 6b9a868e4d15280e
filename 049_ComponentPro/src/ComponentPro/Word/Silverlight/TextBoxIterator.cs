namespace ComponentPro.Word.Silverlight {
  [System.CLSCompliant(false)]
  internal class TextBoxIterator : StoryTextIterator {
    internal TextBoxIterator(DocTextStream document)
      : base(document) {
    }
    /// <summary>
    /// The story offset sums the main, footnote, comment, header and endnote lengths. Ranges are
    /// mapped through GetFileOffset rather than scaled by character size.
    /// </summary>
    internal override int StartRange(int index) {
      _rangeIndex = index;
      System.UInt32 storyOffset = (System.UInt32)(_document.FileInfo.c_E85 + _document.FileInfo.c_F85 + _document.FileInfo.c_J85 + _document.FileInfo.c_G85 + _document.FileInfo.c_K85);
      if (_storyStart == 0) {
        _storyStart = System.Convert.ToInt32(_document.Tables.GetFileOffset(storyOffset));
        _storyEnd = System.Convert.ToInt32(_document.Tables.GetFileOffset((System.UInt32)(storyOffset + _document.FileInfo.c_M85)));
      }
      System.Int32 start;
      // Reads the range start and end from the main text-box table by passing false to GetTextBoxPosition.
      _rangeStart = (System.Int32)(start = (System.Int32)(_document.Tables.GetFileOffset((System.UInt32)(storyOffset + _document.Tables.TextBoxes.GetTextBoxPosition(false, _rangeIndex)))));
      _rangeEnd = System.Convert.ToInt32(_document.Tables.GetFileOffset((System.UInt32)(storyOffset + _document.Tables.TextBoxes.GetTextBoxPosition(false, _rangeIndex + 1))));
      SynchronizeBoundaries();
      return start;
    }
    internal override bool AdvanceRange(long position) {
      if (position >= _rangeEnd) {
        System.UInt32 storyOffset = (System.UInt32)(_document.FileInfo.c_E85 + _document.FileInfo.c_F85 + _document.FileInfo.c_J85 + _document.FileInfo.c_G85 + _document.FileInfo.c_K85);
        // For HeaderTextBoxStoryIterator, the header text-box story follows the main text-box story, so its length
        // c_M85 is added and the header table is read.
        System.Boolean isHeaderTextBox = this is HeaderTextBoxStoryIterator;
        if (isHeaderTextBox) {
          storyOffset = storyOffset + (System.UInt32)_document.FileInfo.c_M85;
        }
        _rangeIndex = _rangeIndex + 1;
        _rangeEnd = System.Convert.ToInt32(_document.Tables.GetFileOffset((System.UInt32)(storyOffset + _document.Tables.TextBoxes.GetTextBoxPosition(isHeaderTextBox, _rangeIndex + 1))));
        return true;
      }
      return false;
    }
  }
}
