using System;

namespace CP.Word
{
    /// <summary>
    /// This class extends the ContentObject class to provide the functionality to have
    /// an object in the paragraph area of the Word document.
    /// </summary>
    [global::System.CLSCompliantAttribute(false)]
    internal class FootnoteStoryWriter : StoryWriter
    {
        internal FootnoteStoryWriter(DocFileWriter parent)
            : base(parent)
        {
            this.c_Z1M = StoryType.B;
        }

        public override void c_JTW()
        {
            //Update the paragraph styles and character styles
            c_PE8.c_VGX.Footnotes.c_ZS7(c_PE8.FileInfo.c_F85);
            //To insert a section break bookmark.
            c_PE8.c_VGX.Footnotes.c_ZS7(c_PE8.FileInfo.c_F85 + 3);
            c_YN8('\r');
        }

        public override void c_FVW()
        {
            c_PE8.c_VGX.Footnotes.c_ZS7((int)c_PE8.FileInfo.c_F85);
        }

        protected override  void c_ZN8(int count)
        {
            // Keeps the shared character count in c_F85 in step with everything this writer
            // writes.
            c_PE8.FileInfo.c_F85 = c_PE8.FileInfo.c_F85 + count;
        }

    }
}
