/*
 * Loads a zipped Word package into a caller-supplied WordDocument. Either public Read opens a
 * ZipPackage from a file or a stream, stores it in a field, and calls the private Read. That
 * method builds a folder tree of the package, picks a format from the tree, and keeps IsLoading
 * true while parts are read. For Word2007 or Docx, a DocxPartReader bound to the document reads
 * docProps properties, then theme, relationships, styles, body and settings from word/, and the
 * package is closed; any other format is handed to DocReader.
 */
using System;
using System.Xml;
using System.IO;
using ComponentPro.IO;
using ComponentPro.Word;
using ComponentPro.Util;

internal class WordDocumentReader: DocumentReaderBase
{
    #region ** constants
    const string DocPropsFolder = "docProps/";
    const string WordFolder = "word/";
    const string ThemeFolder = "word/theme/";
    const string PackageRelsPath = "_rels/.rels";
    const string DocumentRelsPath = "word/_rels/document.xml.rels";
    const string DocumentPart = "document.xml";
    const string SettingsPart = "settings.xml";
    const string AppPart = "app.xml";
    const string CorePart = "core.xml";
    const string CustomPart = "custom.xml";
    const string StylesPart = "styles.xml";
    const string DocumentRelsPart = "word/_rels/document.xml.rels";
    const string ThemePart = "theme1.xml";
    const char PathSeparator = '/';
        
    const string RelsExtension = ".rels";
    #endregion

    /// <summary>
    /// Package for the current load, replaced on each public Read call and shared with the private
    /// Read.
    /// </summary>
    private ZipPackage zipPackage;
    
    /// <summary>
    /// Created anew for each Docx-style load; ReadProperties and ReadDocumentParts depend on it
    /// being set first.
    /// </summary>
    private DocxPartReader partReader;
    
    /// <summary>
    /// Reads the specified file and loads the data into the given
    /// document.
    /// </summary>
    internal WordDocument Read(string fileName, WordDocument document)
    {
        zipPackage = new ZipPackage();
        zipPackage.Open(fileName);
        Read(document);

        return document;
    }

    /// <summary>
    /// Reads the specified stream and loads the data into the given
    /// document.
    /// </summary>
    internal WordDocument Read(Stream stream, WordDocument document)
    {
        zipPackage = new ZipPackage();
        zipPackage.Open(stream, false);
        Read(document);

        return document;
    }
    
    private void Read(WordDocument document)
    {
        // The tree is also kept on the document, so the parts stay reachable after loading.
        PackageFolderTree tree = new PackageFolderTree();
        tree.Load(zipPackage);
        document.PackageTree = tree;
        WordDocumentFormat fmt = DetectFormat(tree);
        document.ActualFormatType = fmt;
        document.IsLoading = true;
        
        if(fmt== WordDocumentFormat.Word2007 || fmt== WordDocumentFormat.Docx)
        {
            partReader = new DocxPartReader(document);
            ReadProperties(tree);
            ReadDocumentParts(tree);
            zipPackage.Close();//dispose the zip file
        }
        else //doc format
        {
            DocReader docReader = new DocReader();
            // DocReader gets the still-open package together with the tree.
            docReader.Read(zipPackage, tree, document);
        }
        document.IsLoading = false;
    }

    WordDocumentFormat DetectFormat(PackageFolderTree tree)
    {
        // Only docProps/app.xml is examined, and there only AppVersion: "14.0000" gives Word2010,
        // while "12.0000", a missing element or a missing app.xml gives Word2007.
        PackageFolder folder = tree.GetFolder(DocPropsFolder);

        if(!folder.Parts.ContainsKey(AppPart))
            return WordDocumentFormat.Word2007;

        System.Xml.XmlReader reader = System.Xml.XmlReader.Create(folder.Parts[AppPart].DataStream);
        reader.MoveToElement();

        reader.ReadToFollowing("AppVersion");

        if(reader.EOF || reader.LocalName!="AppVersion")
        {
            // Each return path that has read the stream rewinds it so that ReadProperties can
            // parse app.xml again from the start.
            folder.Parts[AppPart].DataStream.Position = 0;
            return WordDocumentFormat.Word2007;
        }
        // ReadInnerXml returns the element's text, which is trimmed before the prefix test.
        string version = reader.ReadInnerXml().Trim();

        if(version != null && version.StartsWith("14"))
        {
            folder.Parts[AppPart].DataStream.Position = 0;
            return WordDocumentFormat.Word2010;
        }

        folder.Parts[AppPart].DataStream.Position = 0;
        return WordDocumentFormat.Word2007;
    }

    /// <summary>
    /// Dispatches on part names in docProps; parts other than app, core and custom are ignored.
    /// </summary>
    void ReadProperties(PackageFolderTree tree)
    {
        PackageFolder folder = tree.GetFolder(DocPropsFolder);
        //get properties

        foreach (string partName in folder.Parts.Keys)
        {
            switch (partName)
            {
                case AppPart://load app.xml
                    partReader.ReadAppProperties(folder.Parts[AppPart].DataStream);
                    break;
                case CorePart:  //load core.xml
                    partReader.ReadCoreProperties(folder.Parts[CorePart].DataStream);
                    break;
                case CustomPart: //load custom.xml
                    partReader.ReadCustomProperties(folder.Parts[CustomPart].DataStream);
                    break;
            }//switch
        }

    }

    void ReadDocumentParts(PackageFolderTree tree)
    {
        // The theme is read before styles and the body, and is skipped when theme1.xml is absent.
        PackageFolder folder = tree.GetFolder(ThemeFolder);
        //read theme color
        if (folder.Parts.ContainsKey(ThemePart))
        {
            partReader.ReadTheme(folder.Parts[ThemePart].DataStream);
        }

        folder = tree.GetFolder(WordFolder);
        //read relationship
        if (folder.Relationships.ContainsKey(DocumentRelsPart))
        {
            RelationshipPart rels = folder.Relationships[DocumentRelsPart];
            partReader.ReadRelationships(rels.DataStream);
        }
        //read style first
        if (folder.Parts.ContainsKey(StylesPart))
        {
            partReader.ReadStyles(folder.Parts[StylesPart].DataStream);
        }

        // Only document.xml matches here, so the loop amounts to a single lookup that runs after
        // relationships and styles are loaded.
        foreach (string s in folder.Parts.Keys)
        {
            switch (s)
            {
                case DocumentPart:
                    partReader.ReadDocument(folder.Parts[DocumentPart].DataStream);
                    break;                
            }//switch
            
        }
        // Settings are read last, once the body has been parsed.
        if (folder.Parts.ContainsKey(SettingsPart))
        {
            partReader.ReadSettings(folder.Parts[SettingsPart].DataStream);
        }
    }
    
}
