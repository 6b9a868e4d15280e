using System;

#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// Represents paragraph.
    /// </summary>
    [CLSCompliant(false)]
    internal interface c_QBB : c_PBB
    {
        /// <summary>
        /// Gets document bookmarks.
        /// </summary>
        DocumentPropertiesRecord c_Q5W { get; }

        /// <summary>
        /// Gets ActiveX controls.
        /// </summary>
        c_T5A c_T5A { get; }

        /// <summary>
        /// Gets built-in properties.
        /// </summary>
        BuiltinDocumentProperties c_F5W { get; }

        /// <summary>
        /// Gets custom properties.
        /// </summary>
        CustomDocumentProperties c_G5W { get; }

        /// <summary>
        /// Deletes the paragraph.
        /// </summary>
        void c_GTW();

        /// <summary>
        /// Adds a picture to the paragraph.
        /// </summary>
        /// <param name="imagePath">The file path to the image to be added.</param>
        /// <param name="redrawPicture">True if would like to redraw the picture while insertion, otherwise false.</param>
        void c_JTW(string imagePath, bool redrawPicture);

        /// <summary>
        /// Splits the paragraph to two paragraphs.
        /// </summary>
        /// <param name="index">The index of the character at which to split the paragraph.</param>
        /// <returns>Split paragraph.</returns>
        c_RBB c_JUW(StoryType index);

        /// <summary>
        /// Adds numbering.
        /// </summary>
        void c_D1W();
    }
}
