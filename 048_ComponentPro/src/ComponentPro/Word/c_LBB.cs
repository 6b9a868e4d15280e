using System;

#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// Represents the document.
    /// </summary>
    [CLSCompliant(false)]
    internal interface c_LBB : c_MBB
    {
        /// <summary>
        /// Gets a value indicates whether the document can be edited or not.
        /// </summary>
        bool c_JAX { get; }

        /// <summary>
        /// Gets a value indicates whether the document is encrypted or not.
        /// </summary>
        bool c_HAX { get; }

        /// <summary>
        /// Occurs when need password.
        /// </summary>
        event c_JCB NeedPassword;

        /// <summary>
        /// Gets the sections count.
        /// </summary>
        int c_E27 { get; }

        /// <summary>
        /// Gets the list of activex controls that are present in the the document.
        /// </summary>
        c_T5A c_T5A { get; }

        /// <summary>
        /// Gets a collection of <c>BuiltinDocumentProperty</c> instances.
        /// </summary>
        BuiltinDocumentProperties c_F5W { get; }

        /// <summary>
        /// Gets a collection of <c>CustomDocumentPropertyCollection</c>s.
        /// </summary>
        CustomDocumentProperties c_G5W { get; }

        /// <summary>
        /// Gets a collection of document bookmarks.
        /// </summary>
        DocumentPropertiesRecord c_Q5W { get; }

        /// <summary>
        /// Gets the section of the specified index.
        /// </summary>
        /// <param name="index">The index of the section to get. Index starts with 0.</param>
        /// <returns>The related section.</returns>
        c_NBB c_SKX(StoryType index);

        /// <summary>
        /// Accepts all changes.
        /// </summary>
        void c_UGX();

        /// <summary>
        /// Rejects all changes.
        /// </summary>
        void c_OAX();

        /// <summary>
        /// Gets the tables of the section.
        /// </summary>
        /// <returns>Tables of the section.</returns>
        BookmarkInfo[] c_D27();
    }
}
