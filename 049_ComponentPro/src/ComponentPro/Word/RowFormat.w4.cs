// Written from its callers (the Word 2010 writer c_JXA's row writer c_KTY, TableRow.ApplyRevision, TableRow.c_KRW):
// RowFormat's member under the name they use.
namespace ComponentPro.Word
{
    public partial class RowFormat
    {
        /// <summary>
        /// The row's table properties as a .doc row record (TAP) still to be applied to the row (its cell widths,
        /// then its properties) when the row's revision is taken in; null when none is pending. The DOCX writer
        /// writes a pending record's header-row flag as the row's tblHeader.
        /// </summary>
        internal c_E7A c_QYW;
    }
}
