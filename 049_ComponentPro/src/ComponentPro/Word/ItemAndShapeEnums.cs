using System;
using ComponentPro;

namespace ComponentPro.Word
{
    /// <summary>
    /// Every member has an explicit value, 0 to 22 with no gaps and in declaration order; a new
    /// member placed anywhere keeps the others' numbers, and 23 is the next free value.
    /// </summary>
    public enum ParagraphItemType
    {
        TextRange = 0,
        Picture = 1,
        Field = 2,
        FieldMark = 3,
        MergeField = 4,
        FormField = 5,
        CheckBox = 6,
        TextFormField = 7,
        DropDownFormField = 8,
        SeqField=9,
        EmbedField=10,
        ControlField =11,
        BookmarkStart=12,
        BookmarkEnd=13,
        ShapeObject = 14,
        InlineShapeObject = 15,
        Comment =16,
        Footnote=17,
        TextBox=18,
        Break = 19,
        Symbol = 20,
        TOC=21,
        OleObject = 22
    }

    /// <summary>
    /// Automatic is 0, so an unset value keeps the picture's own colors.
    /// </summary>
    public enum PictureColor
    {
        /// <summary>
        /// Use the current colors in the original picture.
        /// </summary>
        Automatic,
        /// <summary>
        /// Convert the picture to grayscale.
        /// </summary>
        Grayscale,
        /// <summary>
        /// Convert the picture to black and white.
        /// </summary>
        BlackAndWhite,
        /// <summary>
        /// Washout the picture.
        /// </summary>
        Washout
    }

    /// <summary>
    /// Specifies the shape type of a shape object.
    /// </summary>
    public enum ShapeType
    {
        /// <summary>
        /// Specifies a text shape type, which can contain text.
        /// </summary>
        Text,
        /// <summary>
        /// Specifies a rectangle shape type.
        /// </summary>
        Rectangle,
        /// <summary>
        /// Specifies an image shape type, which can contain an image. Only this kind of shape can contain an image.
        /// </summary>
        Image,
        /// <summary>
        /// Specifies an arc line shape type.
        /// </summary>
        Arc,
        /// <summary>
        /// Specifies an ellipse shape type.
        /// </summary>
        Ellipse,
        /// <summary>
        /// Specifies a line shape type.
        /// </summary>
        Line,
        /// <summary>
        /// Specifies a path shape type.
        /// </summary>
        Path,
        /// <summary>
        /// Specifies a bezier shape type.
        /// </summary>
        Bezier,
        /// <summary>
        /// Specifies a pie shape type.
        /// </summary>
        Pie,
        /// <summary>
        /// Specifies a polygon type.
        /// </summary>
        Polygon
    }
}
