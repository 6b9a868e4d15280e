using ComponentPro.Word;
using System;

namespace CP.Word
{
    /// <summary>
    /// This class provides the abstract base class for the different kinds of content objects
    /// used in the Word document.
    /// </summary>
    [global::System.CLSCompliantAttribute(false)]
    internal abstract class StoryWriter : DocContentWriter, c_RBB, c_PBB
    {
        internal StoryWriter(DocFileWriter parent)
            : base(parent.c_LE8)
        {
            this.c_PE8 = parent.c_PE8;
            this.c_NZ0 = parent.c_MTW;
            c_NE8();
        }
        /// <summary>
        /// Writes the complete wordprocessingml for the object.
        /// </summary>
        public abstract void c_JTW();
        #region c_PBB Members

        public StoryType c_RJA
        {
            get
            {
                return c_Z1M;
            }
        }

        #endregion
        public virtual void c_FVW()
        {
        }

        public virtual void c_GVW()
        {
            // Ends the content with a paragraph mark.
            c_EVW(ReaderElementType.B);
        }

        protected override void c_NE8()
        {
            base.c_NE8();
            // Must run after the base setup. Positions are measured from where the stream was when
            // this writer was created.
            this.c_U77 = (int)c_LE8.c_D57.Position;
        }
    }
}
