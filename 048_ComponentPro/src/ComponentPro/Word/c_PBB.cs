using ComponentPro.DF.DocumentModel.Word.Main;
using System;

#nullable disable
namespace ComponentPro.Word
{
    /// <summary>
    /// Represents OMath object.
    /// </summary>
    [CLSCompliant(false)]
    internal interface c_PBB
    {
        /// <summary>
        /// Gets the font information.
        /// </summary>
        StyleSheet c_MTW { get; }

        /// <summary>
        /// Gets or sets font size in half-points.
        /// </summary>
        int c_DUW { get; set; }

        /// <summary>
        /// Gets or sets the color of the OMath.
        /// </summary>
        c_G4A c_G4A { get; set; }

        /// <summary>
        /// Gets or sets the highlight color of the OMath.
        /// </summary>
        ParagraphFormatCache c_H5A { get; set; }

        /// <summary>
        /// Gets or sets the text underline color of the OMath.
        /// </summary>
        c_G4A c_Y2W { get; set; }

        /// <summary>
        /// Gets the watermark setting of the OMath.
        /// </summary>
        ListTableBuilder ListTableBuilder { get; }

        /// <summary>
        /// Adds text.
        /// </summary>
        /// <param name="text">The text to add.</param>
        void c_CXW(string text);

        /// <summary>
        /// Applies font information.
        /// </summary>
        /// <param name="font">The font information to apply.</param>
        void c_EVW(ReaderElementType font);

        /// <summary>
        /// Superscripts the specified text.
        /// </summary>
        /// <param name="index">The index of the OMath to superscript.</param>
        void c_GYW(int index);

        /// <summary>
        /// Superscripts part of the OMath.
        /// </summary>
        /// <param name="startIndex">The start index.</param>
        /// <param name="nextIndex">The next index of the end index to superscript.</param>
        void c_NYW(int startIndex, int nextIndex);

        /// <summary>
        /// Adds a text box.
        /// </summary>
        /// <param name="text">The text of the text box.</param>
        /// <param name="startNewLine">True if place this text box at the beginning of the next line.</param>
        void c_OXW(string text, bool startNewLine);

        /// <summary>
        /// Adds a field that has been instantiated.
        /// </summary>
        /// <param name="fieldText">The text of the field to add.</param>
        /// <param name="field">The field to add.</param>
        /// <param name="startNewLine">True if place this paragraph at the beginning of the next line.</param>
        void c_OXW(string fieldText, WordField field, bool startNewLine);

        /// <summary>
        /// Adds a bookmark start.
        /// </summary>
        void c_QXW();

        /// <summary>
        /// Adds a bookmark end.
        /// </summary>
        void c_X1W();

        /// <summary>
        /// Adds a picture.
        /// </summary>
        /// <param name="picture">The image to add.</param>
        void c_O0W(Picture picture);

        /// <summary>
        /// Adds a picture.
        /// </summary>
        /// <param name="picture">The image to add.</param>
        /// <param name="width">The width of the picture, in unit of TWIP.</param>
        /// <param name="height">The height of the picture, in unit of TWIP.</param>
        void c_O0W(Picture picture, int width, int height);

        /// <summary>
        /// Adds an anchored picture.
        /// </summary>
        /// <param name="picture">The picture to add.</param>
        /// <param name="floating">Floating format of the picture.</param>
        void c_VZW(Picture picture, PictureAnchorLayout floating);

        /// <summary>
        /// Adds an anchored text box.
        /// </summary>
        /// <param name="textBoxFormat">The text box format.</param>
        /// <returns>The index of the body item added.</returns>
        int c_N1W(TextBoxFormat textBoxFormat);

        /// <summary>
        /// Adds a mail merge field.
        /// </summary>
        /// <param name="fieldName">The name of the merge field.</param>
        /// <param name="fieldResult">The result text of the merge field.</param>
        void c_BYW(string fieldName, c_V4A fieldResult);

        /// <summary>
        /// Adds hidden and preserved text, which will be ignored by mail merge.
        /// </summary>
        /// <param name="status">The text of the status block.</param>
        /// <param name="bookmarkStart">The bookmark start.</param>
        void c_A1W(string status, BookmarkStart bookmarkStart);

        /// <summary>
        /// Adds hidden and preserved text, which will be ignored by mail merge.
        /// </summary>
        /// <param name="status">The text of the status block.</param>
        void c_HYW(string status);

        /// <summary>
        /// Adds a watermark.
        /// </summary>
        /// <param name="watermark">The watermark to add.</param>
        /// <param name="convertor">Unit converter.</param>
        /// <param name="maxLength">Max length. </param>
        void c_LUW(Watermark watermark, UnitsConvertor convertor, float maxLength);

        /// <summary>
        /// Adds a comment.
        /// </summary>
        /// <param name="comment">The comment to add.</param>
        void c_BXW(string comment);

        /// <summary>
        /// Adds a comment.
        /// </summary>
        /// <param name="comment">The comment to add.</param>
        void c_MXW(string comment);
    }
}
