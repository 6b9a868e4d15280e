// Written from its callers (the DOCX writer's parts DocxPartWriter*.cs): the members they call under one name that the
// writer holds under another, in its own parts (DocxPartWriter*.cs) and in its readable parts DXmlWriter.cs (runs, text
// boxes, pictures), OpenXmlDocumentWriter.cs (page setup, borders, shading names) and OpenXml/CoderDocumentWriter.cs
// (drawings, picture bullets, bookmarks, OLE objects), which are DocxPartWriter.
using System.Drawing;

namespace ComponentPro.Word
{
    internal partial class DocxPartWriter
    {
        // A run's properties (w:rPr).
        private void c_MB0(CharacterFormat format) { WriteCharacterFormat(format); }

        // A run's text (or its note reference mark), in a w:r the caller opened.
        private void c_KC0(ParagraphItem item) { WriteParagraphItemText(item); }

        private void c_QH0(TextRange textRange) { WriteTextRange(textRange); }

        private void c_LB0(string text, bool deleted) { WriteRunText(text, deleted); }

        private void c_DC0(ParagraphItem item) { WriteTextBox(item); }

        private void c_QB0(ParagraphItem item) { WritePicture(item); }

        // The picture of the kept markup's media part that the relationship names.
        private Picture c_F3Y(string relationId, KeptXmlItem item) { return GetMediaPicture(relationId, item); }

        // The page setup of a section (w:pgSz, w:pgMar, borders, title page, grid, line and page numbers).
        private void c_K9Z(PageSetup pageSetup) { WriteSectionSettings(pageSetup); }

        // Borders (top, left, bottom, right, inside, diagonal) at the width factor given.
        private void c_S9Z(BorderCollection borders, int pointsAdjust) { WriteWordBorder(borders, pointsAdjust); }

        private void WriteBorders(BorderCollection borders, int pointsAdjust) { WriteWordBorder(borders, pointsAdjust); }

        // The w:shd pattern of a texture.
        private string c_X9Z(TextureStyle texture) { return GetTextureStyleName(texture); }

        private string GetStyle(TextureStyle texture) { return GetTextureStyleName(texture); }

        // Twips (a value already in twentieths of a point) as a whole number.
        private string GetTwips(float value) { return c_EQC(value); }

        private string TwipsString(float value) { return c_EQC(value); }

        private string GetColor(Color color) { return ColorToHex(color); }

        private string GetARGB(Color color) { return ColorToHex(color); }

        // The highlight colour's name.
        private string GetWordColor(Color color) { return c_TCZ(color); }

        private void WriteCharacterUnderline(UnderlineStyle style) { WriteUnderline(style); }

        private void WriteCellMargin(Paddings paddings) { WritePaddings(paddings); }

        private void WriteParagraphFormat(ParagraphFormat format, Paragraph paragraph) { c_EB0(format, paragraph); }

        // From CoderDocumentWriter's parts of the writer.
        private void c_EK0(Picture picture) { WritePicture(picture); }

        private void c_DK0(Picture picture) { WritePictureContentVML(picture); }

        private void c_XG0(ListLevel level) { ExecutePictureLevel(level); }

        private void c_HC0(OleObject oleObject) { WriteField(oleObject); }

        private void c_SB0(BookmarkStart start) { WriteBookmarkStart(start); }

        private void c_TB0(BookmarkEnd end) { WriteBookmarkEnd(end); }

        // A picture registered under a new relationship id with the part that holds it.
        private string c_SZY(Picture picture) { return GetPictureId(picture); }

        // The kind of picture a part refers to (a header's or footer's, or another).
        private void c_TQY(Picture picture) { MarkPicturePart(picture); }

        // A field code with its control characters (field begin, vertical tab) as spaces.
        private string c_JXW(string code) { return ReplaceControlChars(code); }

        // And, the other way, the writer's members under the names CoderDocumentWriter's parts call.
        private int GetNextId() { return NextCounterId(); }

        private string GetNextRelationshipId() { return NextRelationshipId(); }

        private int GetNextShapeId() { return c_T3Y(); }

        private INode GetRootNode(Picture picture) { return c_B6Y(picture); }

        private INode GetParentNode(Picture picture) { return c_B6Y(picture); }

        private void InitializeHeaderFooterPictureId(string id, HeaderFooter headerFooter, Picture picture) { c_X1Y(id, headerFooter, picture); }

        private void WriteHyperlink(Picture picture) { c_VC0(picture); }

        private string GetStyleForOlePicture(Picture picture) { return c_WK0(picture); }

        private void WriteFieldOleObject(OleObject oleObject, string shapeId) { WriteOleObjectElement(oleObject, shapeId); }

        private void WriteWrap(Picture picture) { WriteWrap(picture.TextWrappingStyle, picture.TextWrappingType); }
    }
}
