// Written from its caller (the Word 2010 writer DocxDocumentWriter's setCellFormat): CellFormat's member under the name it
// calls.
namespace ComponentPro.Word
{
    public partial class CellFormat
    {
        /// <summary>
        /// The cell properties the DOCX reader kept as it found them (each w:tcPr child it does not read, and
        /// w:gridSpan), written back into the cell's w:tcPr.
        /// </summary>
        internal System.Collections.Generic.List<System.IO.Stream> OtherAttributes
        {
            get { return DirectCharacterProps; }
        }
    }
}
