using System;
using ComponentPro;

namespace ComponentPro.Word
{
    /// <summary>
    /// Specifies the type of a document property. 
    /// </summary>
    public enum PropertyType
    {
        /// <summary>
        /// Summary property type.
        /// </summary>
        Summary,
        /// <summary>
        /// Document summary property type.
        /// </summary>
        DocumentSummary,
        /// <summary>
        /// Custom property type.
        /// </summary>
        Custom
    }

    /// <summary>
    /// Specifies the value type of a custom property. This enumeration is for custorm properties only.
    /// </summary>
    public enum PropertyValueType
    {
        /// <summary>
        /// Specifies that the custom property is a Boolean type.
        /// </summary>
        Boolean,
        /// <summary>
        /// Specifies that the custom property is a Date type.
        /// </summary>
        Date,
        /// <summary>
        /// Specifies that the custom property is a Float type.
        /// </summary>
        Float,
        /// <summary>
        /// Specifies that the custom property is a Double type.
        /// </summary>
        Double,
        /// <summary>
        /// Specifies that the custom property is an Int type.
        /// </summary>
        Int,
        /// <summary>
        /// Specifies that the custom property is a String type.
        /// </summary>
        String,
        /// <summary>
        /// Specifies that the custom property is a byte array type.
        /// </summary>
        ByteArray,
        /// <summary>
        /// Specifies that the custom property is a clip data type.
        /// </summary>
        ClipData
    }

    /// <summary>
    /// Specifies the document protection type.
    /// </summary>
    public enum ProtectionType
    {
        /// <summary>
        /// AllowOnlyComments is 0 and so the default value of this type, while NoProtection is 3;
        /// an unassigned ProtectionType therefore means comment-only protection, not none.
        /// </summary>
        AllowOnlyComments,
        /// <summary>
        /// Specifies that a document can be edited only by filling in form fields.
        /// </summary>
        AllowOnlyFormFields,
        /// <summary>
        /// Specifies that a document can be edited for only revisions.
        /// </summary>
        AllowOnlyRevisions,
        /// <summary>
        /// No protection.
        /// </summary>
        NoProtection
    }

    /// <summary>
    /// Specifies the relative horizontal positioning.
    /// </summary>
    public enum RelativeHorizontalPosition
    {
        /// <summary>
        /// Specifies the positioning is relative to the column containing the shape's anchor.
        /// </summary>
        Column,
        /// <summary>
        /// Specifies the positioning is relative to the margin containing the shape's anchor.
        /// </summary>
        Margin,
        /// <summary>
        /// Specifies the positioning is relative to the page containing the shape's anchor.
        /// </summary>
        Page
    }

    /// <summary>
    /// Specifies the relative vertical positioning.
    /// </summary>
    public enum RelativeVerticalPosition
    {
        /// <summary>
        /// Specifies the positioning is relative to the margin containing the shape's anchor.
        /// </summary>
        Margin,
        /// <summary>
        /// Specifies the positioning is relative to the page containing the shape's anchor.
        /// </summary>
        Page,
        /// <summary>
        /// Specifies the positioning is relative to the paragraph containing the shape's anchor.
        /// </summary>
        Paragraph
    }

    /// <summary>
    /// Specifies the row alignment.
    /// </summary>
    public enum RowAlignment
    {
        /// <summary>
        /// The table rows are aligned left.
        /// </summary>
        Left,
        /// <summary>
        /// The table rows are aligned center.
        /// </summary>
        Center,
        /// <summary>
        /// The table rows are aligned right.
        /// </summary>
        Right
    }

    /// <summary>
    /// Specifies the type of table in a Rtf document.
    /// </summary>
    public enum RtfTableType
    {
        /// <summary>
        /// Font table.
        /// </summary>
        FontTable,
        /// <summary>
        /// List table.
        /// </summary>
        ListTable,
        /// <summary>
        /// Color table.
        /// </summary>
        ColorTable,
        /// <summary>
        /// List override table.
        /// </summary>
        ListOverrideTable,
        /// <summary>
        /// Stylesheet.
        /// </summary>
        StyleSheet,
        /// <summary>
        /// None
        /// </summary>
        None
    }

    /// <summary>
    /// Specifies the section break type.
    /// </summary>
    public enum SectionBreakType
    {
        /// <summary>
        /// No break.
        /// </summary>
        NoBreak = 0,
        /// <summary>
        /// The section will start at a new column.
        /// </summary>
        NewColumn = 1,
        /// <summary>
        /// The section will start on a new page.
        /// </summary>
        NewPage = 2,
        /// <summary>
        /// The section will start on the next even page.
        /// </summary>
        EvenPage = 3,
        /// <summary>
        /// The section will start on the next odd page.
        /// </summary>
        Oddpage = 4
    }

    /// <summary>
    /// None is 0, so an unset value means text on the normal baseline; SuperScript is 1 and
    /// SubScript 2.
    /// </summary>
    public enum SubSuperScript
    {
        None,
        SuperScript,
        SubScript
    }

    /// <summary>
    /// Values are explicit and skip 5: List is 6, so a cast from 5 matches no member and the values
    /// cannot serve as a dense array index.
    /// </summary>
    public enum TabJustification
    {
        /// <summary>
        /// Left is 0, so a tab stop whose justification is never set is left-aligned.
        /// </summary>
        Left = 0,
        Centered = 1,
        Right = 2,
        Decimal = 3,
        Bar = 4,
        List = 6
    }

    /// <summary>
    /// Explicit values 0 to 4 with no gaps; NoLeader is 0 and so the default for an unset tab.
    /// </summary>
    public enum TabLeader
    {
        NoLeader = 0,
        Dotted = 1,
        Hyphenated = 2,
        Single = 3,
        Heavy = 4
    }

    /// <summary>
    /// Specifies the type of the table row height.
    /// </summary>
    public enum TableRowHeightType
    {
        /// <summary>
        /// Row height is specified with a minimum value aut automatically expands to fit the content of a table cell. 
        /// </summary>
        AtLeast = 0,
        /// <summary>
        /// Row height is specified with an exact value that doesn't change to fit the content of a table cell. If the content is too big for the row height, the content is clipped. 
        /// </summary>
        Exactly = 1,
        /// <summary>
        /// A row's stored height type that is never reported: TableRow.HeightType reads it as AtLeast or Exactly
        /// from the height's sign.
        /// </summary>
        Auto = 2
    }

    /// <summary>
    /// Simple is 0 and the default; Double, ThickThin, ThinThick and Triple follow as 1 to 4 in
    /// declaration order, so new styles belong at the end.
    /// </summary>
    public enum TextBoxLineStyle
    {
        Simple,
        Double,
        ThickThin,
        ThinThick,
        Triple
    }
}
