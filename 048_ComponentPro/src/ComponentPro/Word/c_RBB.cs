using System;

#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// Represents paragraph.
    /// </summary>
    [CLSCompliant(false)]
    internal interface c_RBB : c_PBB
    {
        /// <summary>
        /// Gets type of next paragraph.
        /// </summary>
        StoryType c_RJA { get; }

        /// <summary>
        /// Accepts all changes made to the paragraph.
        /// </summary>
        void c_JTW();

        /// <summary>
        /// Rejects all changes made to the paragraph.
        /// </summary>
        void c_FVW();

        /// <summary>
        /// Pastes paragraphs in the clipboard before the current paragraph.
        /// </summary>
        void c_GVW();
    }
}
