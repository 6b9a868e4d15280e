// Written from its callers (the DOCX package writer DocxPackageWriter, which WordDocument's SaveDocx creates): the names the
// package is made of, which no part of DocxPackageWriter holds: the part names (in the backslash form its WriteOverride and
// the relationship targets turn into "/"), the relationship types, the content types, and the element and
// attribute names of the relationship and content type parts. Their values are those the 049 writers (Saver,
// c_JXA) write for the same parts.

namespace ComponentPro.Word
{
    partial class DocxPackageWriter
    {
        /// <summary>
        /// The extensions the content types part has a Default element for.
        /// </summary>
        readonly System.Collections.Generic.HashSet<string> defaultExtensions = new System.Collections.Generic.HashSet<string>();

        // Part names.
        const string c_OQZ = "word\\document.xml";
        const string c_PQZ = "word\\styles.xml";
        const string c_QQZ = "word\\numbering.xml";
        const string c_RQZ = "word\\settings.xml";
        const string c_SQZ = "word\\footnotes.xml";
        const string c_TQZ = "word\\endnotes.xml";
        // Header and footer parts: the number of the relationship id and ".xml" follow.
        const string c_UQZ = "word\\header";
        const string c_VQZ = "word\\footer";
        const string c_WQZ = "word\\comments.xml";
        // Pictures: the number of the relationship id and ".jpeg" or ".wmf" follow; without "word\\" it is the
        // target relative to the main document.
        const string c_XQZ = "word\\media\\image";
        const string c_YQZ = "_rels\\.rels";
        const string c_ZQZ = "word\\_rels\\document.xml.rels";
        const string c_ARZ = "word\\_rels\\comments.xml.rels";
        const string c_BRZ = "word\\_rels\\footnotes.xml.rels";
        const string c_CRZ = "word\\_rels\\endnotes.xml.rels";
        // The picture bullets of the numbering part.
        const string c_DRZ = "word\\_rels\\numbering.xml.rels";
        const string c_ERZ = "word\\_rels\\header";
        const string c_FRZ = "word\\_rels\\footer";
        const string c_GRZ = "docProps\\app.xml";
        const string c_HRZ = "docProps\\core.xml";
        const string c_JRZ = "docProps\\custom.xml";
        const string c_KRZ = "word\\fontTable.xml";
        const string c_MRZ = "[Content_Types].xml";
        // Embedded objects: the name the part writer gave follows.
        const string c_NRZ = "word\\embeddings\\";
        const string c_PRZ = "word\\_rels\\settings.xml.rels";

        // Relationship types.
        const string c_QRZ = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
        const string c_RRZ = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles";
        const string c_SRZ = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/numbering";
        const string c_TRZ = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/settings";
        const string c_URZ = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/footer";
        const string c_AHY = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/header";
        const string c_VRZ = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/endnotes";
        const string c_WRZ = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/footnotes";
        const string c_XRZ = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments";
        const string c_YRZ = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";
        const string c_ZRZ = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink";
        const string c_ASZ = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties";
        const string c_BSZ = "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties";
        const string c_CSZ = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties";
        const string c_DSZ = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/fontTable";

        // Content types.
        const string c_KSZ = "application/xml";
        const string c_LSZ = "application/vnd.openxmlformats-officedocument.wordprocessingml.styles+xml";
        const string c_MSZ = "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml";
        const string c_NSZ = "application/vnd.openxmlformats-officedocument.wordprocessingml.numbering+xml";
        const string c_OSZ = "application/vnd.openxmlformats-officedocument.wordprocessingml.settings+xml";
        const string c_PSZ = "application/vnd.openxmlformats-officedocument.wordprocessingml.footer+xml";
        const string c_QSZ = "application/vnd.openxmlformats-officedocument.wordprocessingml.header+xml";
        const string c_RSZ = "application/vnd.openxmlformats-officedocument.wordprocessingml.footnotes+xml";
        const string c_SSZ = "application/vnd.openxmlformats-officedocument.wordprocessingml.endnotes+xml";
        const string c_TSZ = "application/vnd.openxmlformats-officedocument.wordprocessingml.comments+xml";
        const string c_USZ = "application/vnd.openxmlformats-package.relationships+xml";
        const string c_VSZ = "application/vnd.openxmlformats-officedocument.extended-properties+xml";
        const string c_WSZ = "application/vnd.openxmlformats-package.core-properties+xml";
        const string c_XSZ = "application/vnd.openxmlformats-officedocument.custom-properties+xml";
        const string c_YSZ = "application/vnd.openxmlformats-officedocument.wordprocessingml.fontTable+xml";
        const string c_ZSZ = "application/vnd.openxmlformats-officedocument.drawingml.chart+xml";
        const string c_ATZ = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
        const string c_CTZ = "application/vnd.openxmlformats-officedocument.drawingml.chartshapes+xml";
        const string c_DTZ = "application/vnd.ms-office.activeX+xml";
        const string c_ETZ = "application/vnd.ms-office.activeX";
        const string c_FTZ = "application/vnd.openxmlformats-officedocument.drawingml.diagramStyle+xml";
        const string c_GTZ = "application/vnd.openxmlformats-officedocument.drawingml.diagramColors+xml";
        const string c_HTZ = "application/vnd.openxmlformats-officedocument.drawingml.diagramData+xml";
        const string c_JTZ = "application/vnd.openxmlformats-officedocument.drawingml.diagramLayout+xml";

        // The content types part: its namespace and names.
        const string c_KTZ = "http://schemas.openxmlformats.org/package/2006/content-types";
        const string c_LTZ = "Types";
        const string c_PTZ = "Default";
        const string c_QTZ = "Override";
        const string c_RTZ = "Extension";
        const string c_STZ = "ContentType";
        const string c_TTZ = "PartName";

        // The relationship parts: their namespace and names.
        const string c_RPX = "http://schemas.openxmlformats.org/package/2006/relationships";
        const string c_SRY = "Relationships";
        const string c_MTZ = "Relationship";
        const string c_TRY = "Id";
        const string c_URY = "Target";
        const string c_VRY = "Type";
        const string c_NTZ = "TargetMode";
    }
}
