/*
 * Adds a cursor over Sections.c_EZ5, whose entries are mapped through GetFileOffset into section
 * boundaries. Initialize must run first to set the first boundary. AdvanceSection then moves the
 * section index when the position reaches that boundary, and GetNextBoundary folds it into the
 * nearest boundary.
 */
namespace ComponentPro.Word.Silverlight {
  [System.CLSCompliant(false)]
  internal class SectionIterator : StoryTextIterator {
    private int _nextSectionBoundary;
    private int _sectionIndex;
    internal int SectionIndex { get { return _sectionIndex; } }
    internal SectionPropertiesRecord CurrentSection { get { return _document.c_E77(_sectionIndex); } }
    internal SectionIterator(DocTextStream document)
      : base(document) { }
    internal bool MoveToNextSection(out int sectionEnd) {
      bool moved = true;
      // The index stops at c_EZ5.Length - 2 so that c_EZ5[_sectionIndex + 1] stays in range. With
      // length 4, index 2 is the last one, and the end read is c_EZ5[3].
      if (_sectionIndex < this.Reader.Sections.c_EZ5.Length - 2) {
        _sectionIndex = _sectionIndex + 1;
      } else {
        moved = false;
      }
      sectionEnd = (System.Int32)Reader.Sections.c_EZ5[_sectionIndex + 1];
      return moved;
    }
    internal bool AdvanceSection(long position) {
      bool advanced = false;
      if (position >= _nextSectionBoundary) {
        int sectionEnd;
        if (MoveToNextSection(out sectionEnd)) {
          _nextSectionBoundary = System.Convert.ToInt32(Reader.GetFileOffset((System.UInt32)sectionEnd));
          advanced = true;
        } else {
          _nextSectionBoundary = -1;
        }
      }
      return advanced;
    }
    internal override void Initialize() {
      base.Initialize();
      _nextSectionBoundary = System.Convert.ToInt32(this.Reader.GetFileOffset((System.UInt32)Reader.Sections.c_EZ5[1]));
    }
    internal override long GetNextBoundary(long position) {
      return System.Math.Min(base.GetNextBoundary(position), _nextSectionBoundary);
    }
  }
}
