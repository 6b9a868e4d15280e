// Written from its callers (the DOCX package writer DocxPackageWriter, which WordDocument's SaveDocx creates): the names the
// package is made of, which no part of DocxPackageWriter holds: the part names (in the backslash form its WriteOverride and
// the relationship targets turn into "/"), the relationship types, the content types, and the element and
// attribute names of the relationship and content type parts. Their values are those the 049 writers (Saver,
// DocxDocumentWriter) write for the same parts.

namespace ComponentPro.Word
{
    partial class DocxPackageWriter
    {
        /// <summary>
        /// The extensions the content types part has a Default element for.
        /// </summary>
        readonly System.Collections.Generic.HashSet<string> defaultExtensions = new System.Collections.Generic.HashSet<string>();

        // Part names.
        const string DocumentPartName = "word\\document.xml";
        const string StylesPartName = "word\\styles.xml";
        const string NumberingPartName = "word\\numbering.xml";
        const string SettingsPartName = "word\\settings.xml";
        const string FootnotesPartName = "word\\footnotes.xml";
        const string EndnotesPartName = "word\\endnotes.xml";
        // Header and footer parts: the number of the relationship id and ".xml" follow.
        const string HeaderPartPrefix = "word\\header";
        const string FooterPartPrefix = "word\\footer";
        const string CommentsPartName = "word\\comments.xml";
        // Pictures: the number of the relationship id and ".jpeg" or ".wmf" follow; without "word\\" it is the
        // target relative to the main document.
        const string ImagePartPrefix = "word\\media\\image";
        const string PackageRelationshipsPartName = "_rels\\.rels";
        const string DocumentRelationshipsPartName = "word\\_rels\\document.xml.rels";
        const string CommentsRelationshipsPartName = "word\\_rels\\comments.xml.rels";
        const string FootnotesRelationshipsPartName = "word\\_rels\\footnotes.xml.rels";
        const string EndnotesRelationshipsPartName = "word\\_rels\\endnotes.xml.rels";
        // The picture bullets of the numbering part.
        const string NumberingRelationshipsPartName = "word\\_rels\\numbering.xml.rels";
        const string HeaderRelationshipsPartPrefix = "word\\_rels\\header";
        const string FooterRelationshipsPartPrefix = "word\\_rels\\footer";
        const string AppPropertiesPartName = "docProps\\app.xml";
        const string CorePropertiesPartName = "docProps\\core.xml";
        const string CustomPropertiesPartName = "docProps\\custom.xml";
        const string FontTablePartName = "word\\fontTable.xml";
        const string ContentTypesPartName = "[Content_Types].xml";
        // Embedded objects: the name the part writer gave follows.
        const string EmbeddingPartPrefix = "word\\embeddings\\";
        const string SettingsRelationshipsPartName = "word\\_rels\\settings.xml.rels";

        // Relationship types.
        const string OfficeDocumentRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
        const string StylesRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles";
        const string NumberingRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/numbering";
        const string SettingsRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/settings";
        const string FooterRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/footer";
        const string HeaderRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/header";
        const string EndnotesRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/endnotes";
        const string FootnotesRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/footnotes";
        const string CommentsRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments";
        const string ImageRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";
        const string HyperlinkRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink";
        const string ExtendedPropertiesRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties";
        const string CorePropertiesRelationshipType = "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties";
        const string CustomPropertiesRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties";
        const string FontTableRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/fontTable";

        // Content types.
        const string XmlContentType = "application/xml";
        const string StylesContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.styles+xml";
        const string DocumentContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml";
        const string NumberingContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.numbering+xml";
        const string SettingsContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.settings+xml";
        const string FooterContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.footer+xml";
        const string HeaderContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.header+xml";
        const string FootnotesContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.footnotes+xml";
        const string EndnotesContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.endnotes+xml";
        const string CommentsContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.comments+xml";
        const string RelationshipsContentType = "application/vnd.openxmlformats-package.relationships+xml";
        const string ExtendedPropertiesContentType = "application/vnd.openxmlformats-officedocument.extended-properties+xml";
        const string CorePropertiesContentType = "application/vnd.openxmlformats-package.core-properties+xml";
        const string CustomPropertiesContentType = "application/vnd.openxmlformats-officedocument.custom-properties+xml";
        const string FontTableContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.fontTable+xml";
        const string ChartContentType = "application/vnd.openxmlformats-officedocument.drawingml.chart+xml";
        const string SpreadsheetContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
        const string ChartShapesContentType = "application/vnd.openxmlformats-officedocument.drawingml.chartshapes+xml";
        const string ActiveXContentType = "application/vnd.ms-office.activeX+xml";
        const string ActiveXBinaryContentType = "application/vnd.ms-office.activeX";
        const string DiagramStyleContentType = "application/vnd.openxmlformats-officedocument.drawingml.diagramStyle+xml";
        const string DiagramColorsContentType = "application/vnd.openxmlformats-officedocument.drawingml.diagramColors+xml";
        const string DiagramDataContentType = "application/vnd.openxmlformats-officedocument.drawingml.diagramData+xml";
        const string DiagramLayoutContentType = "application/vnd.openxmlformats-officedocument.drawingml.diagramLayout+xml";

        // The content types part: its namespace and names.
        const string ContentTypesNamespace = "http://schemas.openxmlformats.org/package/2006/content-types";
        const string TypesElement = "Types";
        const string DefaultElement = "Default";
        const string OverrideElement = "Override";
        const string ExtensionAttribute = "Extension";
        const string ContentTypeAttribute = "ContentType";
        const string PartNameAttribute = "PartName";

        // The relationship parts: their namespace and names.
        const string PackageRelationshipsNamespace = "http://schemas.openxmlformats.org/package/2006/relationships";
        const string RelationshipsElement = "Relationships";
        const string RelationshipElement = "Relationship";
        const string IdAttribute = "Id";
        const string TargetAttribute = "Target";
        const string TypeAttribute = "Type";
        const string TargetModeAttribute = "TargetMode";
    }
}
