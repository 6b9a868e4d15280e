/*
 * Tracks a reading position against three kinds of boundary: character runs and paragraphs, each
 * walked as a page number plus an index into pages from c_V87 and c_X87, and pieces listed in
 * Reader.PieceOffsets. GetNextBoundary gives the nearest upcoming boundary, and the Advance
 * methods move a cursor only once the position has reached its boundary. Initialize sets the
 * starting state. Subclasses override StartRange, AdvanceRange and IsRangeContinued to define
 * ranges, then call SynchronizeBoundaries so the cursors catch up to the new range start.
 */
using ComponentPro.DF.DocumentModel.Word.Main;
namespace ComponentPro.Word.Silverlight {
  [System.CLSCompliant(false)]
  internal abstract class TextRangeIterator {
    protected int _storyStart;
    protected int _rangeEnd;
    protected int _rangeIndex;
    protected long _nextCharacterBoundary;
    protected long _nextParagraphBoundary;
    protected long _nextPieceBoundary;
    protected int _rangeStart;
    protected int _storyEnd;
    protected DocTextStream _document;
    private int _state;
    /// <summary>
    /// A page number and an index together select the current paragraph entry, and likewise the
    /// current character-run entry.
    /// </summary>
    private int _paragraphPage;
    private int _characterPage;
    private int _paragraphIndex;
    private int _characterIndex;
    internal int StoryStart { get { return _storyStart; } }
    internal int RangeEnd { get { return _rangeEnd; } }
    internal int RangeIndex { get { return _rangeIndex; } set { _rangeIndex = value; } }
    internal int RangeStart { get { return _rangeStart; } set { _rangeStart = value; } }
    internal Chpx CurrentCharacterRun { get { return _document.c_V87(_characterPage).c_G4A[_characterIndex]; } }
    internal Papx CurrentParagraph {
      get {
        Papx paragraph = _document.c_X87(_paragraphPage).c_H5A[_paragraphIndex];
        return paragraph;
      }
    }
    protected BookmarkInfo[] _items;
    internal int State { get { return _state; } set { _state = value; } }
    protected c_FDB Reader { get { return _document.Tables; } }
    protected bool IsInParagraph {
      get {
        ParagraphFkp page = this.ParagraphPage;
        uint start = page.c_TW5[_paragraphIndex];
        uint end = page.c_TW5[_paragraphIndex + 1];
        // Both ends are inclusive, so with entries 100 and 180 a range start of 180 still counts
        // as inside.
        if (_rangeStart < (System.Int64)start || _rangeStart > (System.Int64)end) {
          return false;
        } else {
          return true;
        }
      }
    }
    protected bool IsInCharacterRun {
      get {
        CharacterFkp page = this.CharacterPage;
        uint start = page.c_TW5[_characterIndex];
        uint end = page.c_TW5[_characterIndex + 1];
        if (_rangeStart < (System.Int64)start || _rangeStart > (System.Int64)end) {
          return false;
        } else {
          return true;
        }
      }
    }
    private CharacterFkp CharacterPage { get { return _document.c_V87(_characterPage); } }
    private ParagraphFkp ParagraphPage { get { return _document.c_X87(_paragraphPage); } }
    internal TextRangeIterator(DocTextStream document) {
      this._document = document;
    }
    internal virtual void Initialize() {
      _rangeStart = System.Convert.ToInt32(Reader.GetFileOffset(0));
      _storyEnd = System.Convert.ToInt32(Reader.GetFileOffset((System.UInt32)_document.FileInfo.c_E85));
      // Entry 1 of page 0 is where the first entry ends, so it is the first boundary to reach.
      _nextParagraphBoundary = (System.Int32)_document.c_X87(0).c_TW5[1];
      _nextCharacterBoundary = (System.Int32)_document.c_V87(0).c_TW5[1];
    }
    internal bool MoveToNextCharacterRun() {
      CharacterFkp page = this.CharacterPage;
      // Steps within the page while an index is left, and at the last index moves to index 0 of
      // the next page. Past the last page it sets the boundary to -1 and returns false without
      // moving the cursor.
      if (_characterIndex < page.c_UW5 - 1) {
        _characterIndex = _characterIndex + 1;
      } else if (_characterPage + 1 > _document.Tables.CharacterBins.c_EQ5 - 1) {
        _nextCharacterBoundary = -1;
        return false;
      } else {
        _characterPage = _characterPage + 1;
        _characterIndex = 0;
        page = this.CharacterPage;
      }
      _nextCharacterBoundary = (System.Int32)page.c_TW5[_characterIndex + 1];
      return true;
    }
    internal bool MoveToNextParagraph() {
      ParagraphFkp page = this.ParagraphPage;
      if (_paragraphIndex < page.c_UW5 - 1) {
        _paragraphIndex = _paragraphIndex + 1;
      } else if (_paragraphPage + 1 > _document.Tables.ParagraphBins.c_EQ5 - 1) {
        _nextParagraphBoundary = -1;
        return false;
      } else {
        _paragraphPage = _paragraphPage + 1;
        _paragraphIndex = 0;
        page = this.ParagraphPage;
      }
      _nextParagraphBoundary = (System.Int32)page.c_TW5[_paragraphIndex + 1];
      return true;
    }
    internal virtual long GetNextBoundary(long position) {
      // The piece list is scanned only after the position reaches the cached boundary. With
      // offsets 0, 100, 250 and position 120, the piece 100 to 250 matches and 250 is cached. A
      // position outside every piece keeps the old value.
      if (_nextPieceBoundary <= position) {
        System.Collections.Generic.List<uint> boundaries = Reader.PieceOffsets;
        for (System.Int32 i = 0, last = boundaries.Count - 1; i < last; i = i + 1) {
          uint start = boundaries[i];
          uint end = boundaries[i + 1];
          if (start <= position && position < end) {
            _nextPieceBoundary = (System.Int32)end;
            break;
          }
        }
      }
      return System.Math.Min(System.Math.Min(_nextCharacterBoundary, _nextParagraphBoundary), _nextPieceBoundary);
    }
    internal bool AdvanceCharacterRun(long position) {
      // The short-circuit keeps the cursor in place until the boundary is reached.
      if (position >= _nextCharacterBoundary && MoveToNextCharacterRun()) {
        return true;
      }
      return false;
    }
    internal bool AdvanceParagraph(long position) {
      if (position >= _nextParagraphBoundary && MoveToNextParagraph()) {
        return true;
      }
      return false;
    }
    internal bool IsBeforeRange(long position) {
      return (position < _rangeStart);
    }
    internal bool IsAtStoryEnd(long position) {
      return (position >= _storyEnd);
    }
    /// <summary>
    /// Default range hooks: AdvanceRange reports true, StartRange returns 0 and IsRangeContinued
    /// returns false unless a subclass overrides them.
    /// </summary>
    internal virtual bool AdvanceRange(long position) {
      return true;
    }
    internal virtual int StartRange(int index) {
      return 0;
    }
    internal virtual bool IsRangeContinued(long position) {
      return false;
    }
    protected void SynchronizeBoundaries() {
      // Loops while _rangeStart is at or past the next boundary and stops when no entries remain.
      // Cursors are never moved backward.
      if (!IsInParagraph) {
        while (_rangeStart >= _nextParagraphBoundary) {
          if (!MoveToNextParagraph()) {
            break;
          }
        }
      }
      if (!IsInCharacterRun) {
        while (_rangeStart >= _nextCharacterBoundary) {
          if (!MoveToNextCharacterRun()) {
            break;
          }
        }
      }
    }
  }
}
