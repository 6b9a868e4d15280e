/*
 * Builds several XML parts of a Word package as in-memory streams: custom and core document
 * properties, settings, the font table and numbering. Each Create method makes a new MemoryStream,
 * hands it to StartPart, writes one root element through the shared writer c_VGR, flushes, rewinds
 * to position 0 and returns the stream. CreateFontTableStream and CreateNumberingStream return
 * null when they have nothing to write. Writing settings also draws note ids from NextCounterId
 * and stores them in c_WOY and c_XOY. The numbering part pairs abstract numbering definitions with
 * num instances by position and adds the per-list override entries held in c_UMY.
 */
using System;
using System.Collections.Generic;
using ComponentPro.Word;
using System.Xml;
using ComponentPro.IO;
using System.IO;
using c_KWA = ComponentPro.Word.c_CBY;
using c_MZA = ComponentPro.Word.OverrideLevelFormatCollection;

namespace ComponentPro.Word // one class with its part declared in ComponentPro.Word, whose callers name it there
{
internal partial class DocxPartWriter
{
    #region DocProps

    /// <summary>
    /// Writes the custom-properties part: one property element per key of c_F9X, each holding a
    /// single typed vt value; a null collection yields an empty Properties root.
    /// </summary>
    internal MemoryStream CreateCustomPropertiesStream(CustomDocumentProperties properties)
    {
        MemoryStream stream = new MemoryStream();

        // Every stream is passed to StartPart before anything is written. c_VGR is shared instance
        // state, so two of these Create methods must not run interleaved on one instance.
        StartPart(stream);

        // The root sits in the custom-properties namespace with the vt prefix declared on it, so
        // every typed value element below resolves to vt without declaring it again.
        c_VGR.WriteStartElement("Properties", "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties");
        c_VGR.WriteAttributeString(XmlnsPrefix, "vt", null,
            "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");


        // pid is pre-incremented before use, so the first written property gets pid 2, the next 3,
        // and so on.
        int pid = 1;
        string key = string.Empty;
        if (properties != null)
        {
            foreach (string p in properties.c_F9X.Keys)
            {
                key = p;
                // The skip happens before the pid increment, so skipped keys use no pid: keys A,
                // _PID_HLINKS, B give A pid 2 and B pid 3.
                if (key == "_PID_LINKBASE" || key == "_PID_HLINKS") continue;
                c_VGR.WriteStartElement("property");

                // Every property element carries the same fmtid value.
                c_VGR.WriteAttributeString("fmtid", "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}");

                string s = string.Empty;
                s = key;                

                c_VGR.WriteAttributeString("name", s);
                c_VGR.WriteAttributeString("pid", (++pid).ToString());
                DocumentProperty prop = properties.c_F9X[p];
                // The variant kind picks the vt element: C and B both give i4 (from c_H5V and
                // c_ZAQ), L gives r8, A bool, F lpwstr and G lpstr (both from c_VSG), H filetime.
                // Any other kind matches default and leaves the property element with no value
                // child.
                switch (prop.c_LU)
                {
                    case VariantType.C:
                        c_VGR.WriteStartElement("i4", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
                        c_VGR.WriteString(XmlConvert.ToString(prop.c_H5V));
                        c_VGR.WriteEndElement();
                        break;
                    case VariantType.L:
                        c_VGR.WriteStartElement("r8", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
                        c_VGR.WriteString(XmlConvert.ToString(prop.c_S5V));
                        c_VGR.WriteEndElement();
                        break;
                    case VariantType.A:
                        c_VGR.WriteStartElement("bool", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
                        c_VGR.WriteString(XmlConvert.ToString(prop.c_BBQ));
                        c_VGR.WriteEndElement();
                        break;

                    case VariantType.F:
                        c_VGR.WriteStartElement("lpwstr", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
                        c_VGR.WriteString(prop.c_VSG);
                        c_VGR.WriteEndElement();
                        break;
                    case VariantType.G:
                        c_VGR.WriteStartElement("lpstr", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
                        c_VGR.WriteString(prop.c_VSG);
                        c_VGR.WriteEndElement();
                        break;
                    case VariantType.B:
                        c_VGR.WriteStartElement("i4", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
                        c_VGR.WriteString(XmlConvert.ToString(prop.c_ZAQ));
                        c_VGR.WriteEndElement();
                        break;
                    case VariantType.H:
                        c_VGR.WriteStartElement("filetime", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
                        string date = string.Empty;
                        // With XmlDateTimeSerializationMode.Utc, XmlConvert converts a local time
                        // to UTC and writes it with a trailing Z.
                        date = XmlConvert.ToString(prop.c_P5V, XmlDateTimeSerializationMode.Utc);
                        c_VGR.WriteString(date);
                        c_VGR.WriteEndElement();
                        break;
                    default:
                        break;
                }
                c_VGR.WriteEndElement();
            }
        }
        // Closes the Properties root, which must come after every property element has been
        // closed.
        c_VGR.WriteEndElement();

        // Flush pushes the writer's buffered output into the stream; without it the rewound stream
        // could be missing the end of the part.
        c_VGR.Flush();


        // Rewinding lets the caller read the part from its first byte.
        stream.Position = 0;
        return stream;
    }

    /// <summary>
    /// Writes the core-properties part under cp:coreProperties, declaring the cp, dc, dcterms,
    /// dcmitype and xsi prefixes on the root. Each text property becomes an element only when it is
    /// non-null, so an empty string still writes an empty element; a null properties object gives
    /// just the root.
    /// </summary>
    internal MemoryStream CreateCorePropertiesStream(BuiltinDocumentProperties properties)
    {
        MemoryStream stream = new MemoryStream();

        StartPart(stream);

        c_VGR.WriteStartElement(CpPrefix, "coreProperties",
                   "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
        c_VGR.WriteAttributeString(XmlnsPrefix, CpPrefix, null,
                    "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
        c_VGR.WriteAttributeString(XmlnsPrefix, DcPrefix, null, "http://purl.org/dc/elements/1.1/");
        c_VGR.WriteAttributeString(XmlnsPrefix, DctermsPrefix, null, "http://purl.org/dc/terms/");
        c_VGR.WriteAttributeString(XmlnsPrefix, "dcmitype", null, "http://purl.org/dc/dcmitype/");
        c_VGR.WriteAttributeString(XmlnsPrefix, XsiPrefix, null, "http://www.w3.org/2001/XMLSchema-instance");
        if (properties != null)
        {
            if (properties.Title != null)
            {
                c_VGR.WriteStartElement(DcPrefix, "title", "http://purl.org/dc/elements/1.1/");
                c_VGR.WriteString(properties.Title);
                c_VGR.WriteEndElement();
            }


            if (properties.Subject != null)
            {
                c_VGR.WriteStartElement(DcPrefix, "subject", "http://purl.org/dc/elements/1.1/");
                c_VGR.WriteString(properties.Subject);
                c_VGR.WriteEndElement();
            }


            if (properties.Author != null)
            {
                c_VGR.WriteStartElement(DcPrefix, "creator", "http://purl.org/dc/elements/1.1/");
                c_VGR.WriteString(properties.Author);
                c_VGR.WriteEndElement();
            }


            if (properties.Keywords != null)
            {
                // Keywords, lastModifiedBy, revision and category are written with a namespace but
                // no prefix; the writer reuses the cp prefix declared on the root for that
                // namespace.
                c_VGR.WriteStartElement("keywords", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
                c_VGR.WriteString(properties.Keywords);
                c_VGR.WriteEndElement();
            }


            if (properties.Comments != null)
            {
                c_VGR.WriteStartElement(DcPrefix, "description", "http://purl.org/dc/elements/1.1/");
                c_VGR.WriteString(properties.Comments);
                c_VGR.WriteEndElement();
            }


            if (properties.LastAuthor != null)
            {
                c_VGR.WriteStartElement("lastModifiedBy", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
                c_VGR.WriteString(properties.LastAuthor);
                c_VGR.WriteEndElement();
            }


            if (properties.RevisionNumber != null)
            {
                c_VGR.WriteStartElement("revision", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
                // The revision falls back to 1: "NaN" skips parsing, and any text int.Parse
                // rejects (for example "3a" or one above int.MaxValue) throws into the empty
                // catch, leaving 1; "7" writes 7.
                int v = 1;
                if (properties.RevisionNumber != "NaN")
                {
                    try
                    {
                        v = int.Parse(properties.RevisionNumber);
                    }
                    catch
                    {
                    }
                }
                c_VGR.WriteString(v.ToString());
                c_VGR.WriteEndElement();
            }

            string date = null;
            if (properties.CreateDate != DateTime.Now)
            {
                c_VGR.WriteStartElement(DctermsPrefix, "created", "http://purl.org/dc/terms/");
                // The xsi:type value names the W3CDTF type through the dcterms prefix declared on
                // the root, so that declaration must stay.
                c_VGR.WriteAttributeString(XsiPrefix, "type", "http://www.w3.org/2001/XMLSchema-instance", "dcterms:W3CDTF");
                date = null;
                // The created and modified dates are both serialised in UTC form, like the
                // filetime custom property.
                date = XmlConvert.ToString(properties.CreateDate, XmlDateTimeSerializationMode.Utc);
                c_VGR.WriteString(date);
                c_VGR.WriteEndElement();
            }

            if (properties.LastSaveDate != DateTime.Now)
            {
                c_VGR.WriteStartElement(DctermsPrefix, "modified", "http://purl.org/dc/terms/");
                c_VGR.WriteAttributeString(XsiPrefix, "type", "http://www.w3.org/2001/XMLSchema-instance", "dcterms:W3CDTF");
                date = XmlConvert.ToString(properties.LastSaveDate, XmlDateTimeSerializationMode.Utc);
                c_VGR.WriteString(date);
                c_VGR.WriteEndElement();
            }


            if (properties.Category != null)
            {
                c_VGR.WriteStartElement("category", "http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
                c_VGR.WriteString(properties.Category);
                c_VGR.WriteEndElement();
            }
        }

        c_VGR.WriteEndElement();

        c_VGR.Flush();


        stream.Position = 0;
        return stream;
    }

    #endregion

    #region settings.xml

    /// <summary>
    /// Writes the settings part. It reads document.Sections[0], so the document needs at least one
    /// section. It also calls WriteNoteProperties, which fills c_WOY and c_XOY as it writes.
    /// </summary>
    internal MemoryStream CreateSettingsStream(WordDocument document)
    {
        MemoryStream stream = new MemoryStream();

        StartPart(stream);

        c_VGR.WriteStartElement("w", "settings", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        // The settings in the schema's order (writeProtection, view, zoom, doNotDisplayPageBoundaries,
        // displayBackgroundShape, mirrorMargins, proofState, trackRevisions, documentProtection, defaultTabStop,
        // autoHyphenation, evenAndOddHeaders, doNotShadeFormData, footnotePr, endnotePr, compat, docVars).
        // This marks write protection as recommended only. The enforced editing restriction is
        // written separately by WriteProtectionInfo.
        if (document.c_H5W)
        {
            // Only the recommended flag is written here, with value 1.
            c_VGR.WriteStartElement("w", "writeProtection", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteAttributeString("recommended", "http://schemas.openxmlformats.org/wordprocessingml/2006/main",
                "1");
            c_VGR.WriteEndElement();
        }

        //DocView
        if (document.ViewSetup.DocumentViewType != DocumentLayout.PrintLayout &&
            document.ViewSetup.DocumentViewType != DocumentLayout.NormalLayout)
        {
            // The view element is written only for layouts other than PrintLayout and
            // NormalLayout.
            c_VGR.WriteStartElement("view", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            string viewType = string.Empty;
            // None is the schema's "none" (the default view); any other layout that reaches this point gets an
            // empty val.
            if (document.ViewSetup.DocumentViewType == DocumentLayout.None)
                viewType = "none";
            else if (document.ViewSetup.DocumentViewType == DocumentLayout.OutlineLayout)
                viewType = "outline";
            else if (document.ViewSetup.DocumentViewType == DocumentLayout.WebLayout)
                viewType = "web";
            c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main",
                viewType);
            c_VGR.WriteEndElement();
        }

        // Zoom is written for every document, using ZoomPercent as a plain integer string.
        c_VGR.WriteStartElement("zoom", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("percent", "http://schemas.openxmlformats.org/wordprocessingml/2006/main",
            document.ViewSetup.ZoomPercent.ToString());
        c_VGR.WriteEndElement();

        if (document.c_Q5W.c_ZJY)
        {
            c_VGR.WriteStartElement("doNotDisplayPageBoundaries", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteEndElement();
        }

        if (document.Background.Type != BackgroundType.None)
        {
            c_VGR.WriteStartElement("displayBackgroundShape", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteEndElement();
        }

        if (document.c_Q5W.c_YJY)
        {
            c_VGR.WriteStartElement("mirrorMargins", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteEndElement();
        }

       

        // proofState with grammar and spelling set to clean is written when c_P5W is null, or when
        // both its c_W8Y and c_X8Y are null; in every other case the element is left out.
        if (c_U7Q.c_P5W == null ||
            (c_U7Q.c_P5W != null && c_U7Q.c_P5W.c_W8Y == null && c_U7Q.c_P5W.c_X8Y == null))
        {
            c_VGR.WriteStartElement("proofState", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteAttributeString("grammar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "clean");
            c_VGR.WriteAttributeString("spelling", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "clean");
            c_VGR.WriteEndElement();
        }

        if (document.TrackChanges)
        {
            c_VGR.WriteStartElement("trackRevisions", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteEndElement();
        }

        if (document.ProtectionType != ProtectionType.NoProtection)
        {
            // Only three protection types produce output there; any other non-NoProtection value
            // writes nothing.
            WriteProtectionInfo(document.ProtectionType);
        }

        c_VGR.WriteStartElement("defaultTabStop", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // The default tab width is multiplied by 20 and rounded to an integer: 36 gives 720, and
        // 35.53 gives 710.6, which rounds to 711.
        int w = (int)Math.Round((document.Sections[0].PageSetup.DefaultTabWidth * 20));
        c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", w.ToString());
        c_VGR.WriteEndElement();

        if (document.c_Q5W.c_A9Y)
        {
            c_VGR.WriteStartElement("autoHyphenation", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteEndElement();
        }

        // Only the first section's setting decides whether evenAndOddHeaders is written for the
        // whole document.
        if (document.Sections[0].PageSetup.DifferentOddAndEvenPages)
        {
            c_VGR.WriteStartElement("evenAndOddHeaders", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteEndElement();
        }

        // The flag is inverted: doNotShadeFormData is written when c_B9Y is false.
        if (!document.c_Q5W.c_B9Y)
        {
            c_VGR.WriteStartElement("doNotShadeFormData", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteEndElement();
        }

        

        // Note properties come before compat and docVars. WriteNoteProperties also records the note ids
        // in c_WOY and c_XOY, so the ids written here are the ones collected there.
        WriteNoteProperties();

        // When c_E2Y is set, the stored elements in c_W5Y are replayed in list order through
        // WriteTo, and WriteCompatibility is not called, so its compat element is not generated.
        if (document.c_E2Y)
        {
            for (int i = 0, s = document.c_W5Y.Count; i < s; i++)
            {
                document.c_W5Y[i].WriteTo(c_VGR);
            }
        }
        else
        {
            WriteCompatibility(document);
        }

        // Document variables come last inside settings; no docVars element is written when there
        // are none.
        if (document.Variables.Count > 0)
        {
            WriteVariables(document.Variables);
        }

        // Closes w:settings before flushing, so the flushed output is a complete element.
        c_VGR.WriteEndElement();
        c_VGR.Flush();

        stream.Position = 0;
        return stream;
    }

    /// <summary>
    /// Writes a docVars element with one docVar per key of Variables.c_FTD, using the key as name
    /// and the indexer's value as val; with no variables it writes nothing.
    /// </summary>
    private void WriteDocumentVariables(WordDocument document)
    {

        if (document.Variables.Count > 0)
        {
            c_VGR.WriteStartElement("docVars", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            string tempStr;
            foreach (string key in document.Variables.c_FTD.Keys)
            {
                tempStr = document.Variables[key];
                c_VGR.WriteStartElement("docVar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                c_VGR.WriteAttributeString("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", key);
                c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", tempStr);
                c_VGR.WriteEndElement();
            }
            c_VGR.WriteEndElement();
        }
    }

    /// <summary>
    /// Maps three protection types to edit values (comments, forms, trackedChanges) and writes
    /// documentProtection with enforcement set to 1; for any other type ts stays empty and no
    /// element is written.
    /// </summary>
    private void WriteProtectionInfo(ProtectionType protectionType)
    {
        string ts = string.Empty;

        ProtectionType r_protectionType = protectionType;
        switch (r_protectionType)
        {
            case ProtectionType.AllowOnlyComments:
                ts = "comments";
                break;
            case ProtectionType.AllowOnlyFormFields:
                ts = "forms";
                break;
            case ProtectionType.AllowOnlyRevisions:
                ts = "trackedChanges";
                break;
        }
        if (ts != string.Empty)
        {
            c_VGR.WriteStartElement("documentProtection", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteAttributeString("edit",
                "http://schemas.openxmlformats.org/wordprocessingml/2006/main", ts);
            c_VGR.WriteAttributeString("enforcement",
                "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "1");
            c_VGR.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes footnotePr and endnotePr, each only when its Has flag is set. Example: with two
    /// footnote nodes it writes footnote ids 0 and 1, then two ids from NextCounterId, which are
    /// also appended to c_WOY in that order.
    /// </summary>
    private void WriteNoteProperties()
    {
        if (HasFootnotes)
        {
            c_VGR.WriteStartElement("footnotePr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // c_JE0 runs after footnotePr is opened and before the first footnote entry, so
            // anything it writes lands at the start of footnotePr.
            c_JE0();
            // Ids 0 and 1 are always written first. Each note node then gets a fresh id from
            // NextCounterId, in node order.
            WriteNoteEntry(true, 0);
            WriteNoteEntry(true, 1);
            if (c_U7Q.FootnoteNodes.Count > 0)
            {
                for (int i = 0, s = c_U7Q.FootnoteNodes.Count; i < s; i++)
                {
                    int x = NextCounterId();
                    c_WOY.Add(x);
                    WriteNoteEntry(true, x);
                }
            }
            c_VGR.WriteEndElement();
        }

        if (HasEndnotes)
        {
            c_VGR.WriteStartElement("endnotePr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // c_N9Y runs in the same place within endnotePr as c_JE0 does within footnotePr.
            c_N9Y();
            // Endnotes follow the same rule as footnotes: ids 0 and 1 first, then one id from
            // NextCounterId per node, recorded in c_XOY.
            WriteNoteEntry(false, 0);
            WriteNoteEntry(false, 1);
            if (c_U7Q.EndnoteNodes.Count > 0)
            {
                for (int i = 0, s = c_U7Q.EndnoteNodes.Count; i < s; i++)
                {
                    int x = NextCounterId();
                    c_XOY.Add(x);
                    WriteNoteEntry(false, x);
                }
            }
            c_VGR.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes an empty footnote or endnote element whose only content is the w:id attribute.
    /// </summary>
    private void WriteNoteEntry(bool isFootnote, int id)
    {
        string tag = isFootnote ? "footnote" : "endnote";

        c_VGR.WriteStartElement(tag, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", id.ToString());
        c_VGR.WriteEndElement();
    }

    /// <summary>
    /// Writes compat with up to four optional flags in a fixed order (set by c_G9Y, c_F9Y, c_H9Y,
    /// c_J9Y), then splitPgBreakAndParaMark, which is written every time this method runs.
    /// </summary>
    private void WriteCompatibility(WordDocument document)
    {
        c_VGR.WriteStartElement("compat", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        if (document.c_Q5W.c_G9Y)
        {
            c_VGR.WriteStartElement("doNotExpandShiftReturn", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteEndElement();
        }

        if (document.c_Q5W.c_F9Y)
        {
            c_VGR.WriteStartElement("balanceSingleByteDoubleByteWidth", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteEndElement();
        }

        if (document.c_Q5W.c_H9Y)
        {
            c_VGR.WriteStartElement("adjustLineHeightInTable", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteEndElement();
        }

        if (document.c_Q5W.c_J9Y)
        {
            c_VGR.WriteStartElement("doNotUseHTMLParagraphAutoSpacing", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteEndElement();
        }

        c_VGR.WriteStartElement("splitPgBreakAndParaMark", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteEndElement();

        c_VGR.WriteEndElement();
    }

    /// <summary>
    /// Writes a docVars element with one docVar per key of c_FTD, taking name from the key and val
    /// from the dictionary entry for that key.
    /// </summary>
    private void WriteVariables(ComponentPro.Word.DocVariables variables)
    {
        c_VGR.WriteStartElement("docVars", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        string value = string.Empty;
        foreach (string name in variables.c_FTD.Keys)
        {
            if (variables.c_FTD.ContainsKey(name))
            {
                value = variables.c_FTD[name];
            }

            c_VGR.WriteStartElement("docVar", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteAttributeString("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", name);
            c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", value);
            c_VGR.WriteEndElement();
        }

        c_VGR.WriteEndElement();
    }

    #endregion

    #region fontTable.xml

    /// <summary>
    /// Writes the font table from c_MLY: a null collection returns null with no part started, and
    /// an empty one gives a fonts root with no font children.
    /// </summary>
    internal MemoryStream CreateFontTableStream()
    {
        if (c_MLY == null)
        {
            return null;
        }

        MemoryStream stream = new MemoryStream();

        StartPart(stream);

        c_VGR.WriteStartElement("w", "fonts", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // Declares the r relationships prefix on the fonts root.
        c_VGR.WriteAttributeString(XmlnsPrefix, "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");

        foreach (string fontName in c_MLY)
        {
            // Each font is a w:font named by the string as given, with a single charset child
            // whose val is always "02".
            c_VGR.WriteStartElement("font", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteAttributeString("name", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", fontName);
            c_VGR.WriteStartElement("charset", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "02");
            c_VGR.WriteEndElement();
            c_VGR.WriteEndElement();
        }

        c_VGR.WriteEndElement();

        c_VGR.Flush();

        stream.Position = 0;
        return stream;
    }

    #endregion

    /// <summary>
    /// Routes one paragraph's list settings: null paragraphs are ignored, list paragraphs go to
    /// WriteNumberingProperties, and a non-list paragraph with c_Y7W set calls c_O8W(0, 0).
    /// </summary>
    internal void CollectListInfo(Paragraph paragraph)
    {
        if (paragraph == null)
        {
            return;
        }

        if (paragraph.ListFormat.ListType != ListType.NoList)
        {
            WriteNumberingProperties(paragraph.ListFormat);
        }
        else
        {
            if (paragraph.ListFormat.c_Y7W)
            {
                c_O8W(0, 0);
            }
        }
    }

    #region numbering

    /// <summary>
    /// Writes the numbering part: level pictures first, then one abstractNum per list style, one
    /// num per style, and the num entries from c_UMY with their level overrides.
    /// </summary>
    internal MemoryStream CreateNumberingStream(WordDocument document)
    {
        // This returns null only when there are no list styles and ListOverrides is empty.
        if (document.ListStyles.Count == 0 && document.ListOverrides.Count == 0)
        {
            return null;
        }

        MemoryStream stream = new MemoryStream();

        StartPart(stream);

        // c_SMY is set on the instance before any numbering content is written and stays set after
        // this method returns.
        c_SMY = true;

        // Start numbering
        c_VGR.WriteStartElement("w", "numbering", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // Declares the w, ve, o, r, m, v, wp, w10 and wne prefixes on the numbering root, so
        // elements written later in those namespaces reuse them.
        c_VGR.WriteAttributeString(XmlnsPrefix, "w", null, "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString(XmlnsPrefix, "ve", null, "http://schemas.openxmlformats.org/markup-compatibility/2006");
        c_VGR.WriteAttributeString(XmlnsPrefix, "o", null, "urn:schemas-microsoft-com:office:office");
        c_VGR.WriteAttributeString(XmlnsPrefix, "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
        c_VGR.WriteAttributeString(XmlnsPrefix, "m", null, "http://schemas.openxmlformats.org/officeDocument/2006/math");
        c_VGR.WriteAttributeString(XmlnsPrefix, "v", null, "urn:schemas-microsoft-com:vml");
        c_VGR.WriteAttributeString(XmlnsPrefix, "wp", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
        c_VGR.WriteAttributeString(XmlnsPrefix, "w10", null, "urn:schemas-microsoft-com:office:word");
        c_VGR.WriteAttributeString(XmlnsPrefix, "wne", null, "http://schemas.microsoft.com/office/word/2006/wordml");


        // When there are no list styles the numbering part holds only its root element, even if
        // ListOverrides has entries.
        if (document.ListStyles.Count > 0)
        {
            // The order is fixed: c_XG0 output comes before the abstractNum elements, and every
            // abstractNum comes before every num.
            WriteLevelPictures(document.ListStyles);
            WriteAbstractNums(document.ListStyles);
            WriteNumInstances(document.ListStyles.Count);
            WriteOverrideNums(document.ListOverrides);
        }

        c_VGR.WriteEndElement();

        c_VGR.Flush();
        stream.Position = 0;
        return stream;
    }

    /// <summary>
    /// Calls c_XG0 for each level of each list style whose c_S2W is non-null, visiting styles in
    /// collection order and levels by index.
    /// </summary>
    private void WriteLevelPictures(ListStyleCollection listStyles)
    {
        foreach (ListStyle all in listStyles)
        {
            for (int i = 0, s = all.Levels.Count; i < s; i++)
            {
                ListLevel level = all.Levels[i];
                if (level.c_S2W != null)
                {
                    c_XG0(level);
                }
            }
        }
    }

    /// <summary>
    /// Pairs num ids with abstract ids by position: numId is one more than the abstract id, so a
    /// count of 3 writes numId 1 to abstract 0, 2 to 1, and 3 to 2.
    /// </summary>
    private void WriteNumInstances(int count)
    {
        for (int i = 0; i < count; i++)
        {
            c_VGR.WriteStartElement("num", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteAttributeString("numId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", (i + 1).ToString());
            c_VGR.WriteStartElement("abstractNumId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteAttributeString("val",
                "http://schemas.openxmlformats.org/wordprocessingml/2006/main", i.ToString());
            c_VGR.WriteEndElement();
            c_VGR.WriteEndElement();
        }
    }

    /// <summary>
    /// Abstract ids are zero-based positions in enumeration order, which is the same order
    /// WriteNumInstances relies on when it pairs numId i+1 with id i.
    /// </summary>
    private void WriteAbstractNums(ListStyleCollection listStyles)
    {
        int num = 0;
        foreach (ListStyle style in listStyles)
        {
            WriteAbstractNum(style, num);
            num++;
        }
    }

    /// <summary>
    /// Writes one num per entry of c_UMY, whose keys are abstract ids mapping to numId-to-key
    /// dictionaries; a null or empty c_UMY writes nothing. Example: {2: {5: k}} writes numId 5
    /// pointing at abstractNumId 2, with level overrides when FindOverrideStyle(k) finds a
    /// collection.
    /// </summary>
    private void WriteOverrideNums(c_KWA overrides)
    {
        if (c_UMY == null || c_UMY.Count == 0)
        {
            return;
        }

        Dictionary<int, string> dic;
        string curKey;

        foreach (int index in c_UMY.Keys)
        {
            dic = c_UMY[index];
            curKey = string.Empty;

            foreach (int id in dic.Keys)
            {
                curKey = dic[id];

                c_VGR.WriteStartElement("num", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                c_VGR.WriteAttributeString("numId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", id.ToString());
                c_VGR.WriteStartElement("abstractNumId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", index.ToString());
                c_VGR.WriteEndElement();

                // A key that FindOverrideStyle does not match still produces the num element, just
                // with no lvlOverride children.
                c_MZA formats = overrides.FindOverrideStyle(curKey);
                if (formats != null)
                {
                    WriteLevelOverrides(formats);
                }

                c_VGR.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Writes one abstractNum with the given id, containing one lvl per level, each indexed by its
    /// position in Levels.
    /// </summary>
    private void WriteAbstractNum(ListStyle style, int abstractId)
    {
        c_VGR.WriteStartElement("abstractNum", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("abstractNumId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", abstractId.ToString());

        for (int i = 0, s = style.Levels.Count; i < s; i++)
        {
            WriteLevel(style.Levels[i], i);
        }

        c_VGR.WriteEndElement();
    }

    /// <summary>
    /// Writes one lvlOverride per entry of OverrideLevels, in order from index 0.
    /// </summary>
    private void WriteLevelOverrides(c_MZA formats)
    {
        for (int i = formats.OverrideLevels.Count, j=0; j < i; j++)
        {
            // The level index is the position in OverrideLevels, not a value stored on the format itself.
            WriteLevelOverride(j, formats.OverrideLevels[j]);
        }
    }

    /// <summary>
    /// Writes one lvlOverride: startOverride with c_HAY when IsStart is set, then a full lvl from
    /// OverridedFormat when IsOverrideLevel is set; with neither flag set the element holds only
    /// its ilvl.
    /// </summary>
    private void WriteLevelOverride(int levelIndex, OverrideLevelFormat format)
    {
        c_VGR.WriteStartElement("lvlOverride", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // ilvl is written for a start override, a replacement level or both.
        c_VGR.WriteAttributeString("ilvl", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", levelIndex.ToString());

        if (format.IsStart)
        {
            c_VGR.WriteStartElement("startOverride", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", format.c_HAY.ToString());
            c_VGR.WriteEndElement();
        }

        if (format.IsOverrideLevel)
        {
            WriteLevel(format.OverridedFormat, levelIndex);
        }

        c_VGR.WriteEndElement();
    }

    #region 往numbering.xml写

    /// <summary>
    /// Writes one lvl element: start from StartAt, the number format, optional restart, style,
    /// legal and picture-bullet elements, suffix, text and alignment, then pPr from c_EB0 and the
    /// run properties from c_MB0.
    /// </summary>
    private void WriteLevel(ListLevel level, int levelIndex)
    {
        c_VGR.WriteStartElement("lvl", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("ilvl", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", levelIndex.ToString());

        c_VGR.WriteStartElement("start", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", level.StartAt.ToString());

        c_VGR.WriteEndElement();

        // The level's elements in the schema's order (numFmt, lvlRestart, pStyle, isLgl, suff, lvlText,
        // lvlPicBulletId, lvlJc, pPr, rPr).
        WriteNumberFormat(level);

        // When NoRestartByHigher is set, lvlRestart is written with val 0.
        if (level.NoRestartByHigher)
        {
            c_VGR.WriteStartElement("lvlRestart", 
              "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteAttributeString("val", 
              "http://schemas.openxmlformats.org/wordprocessingml/2006/main", "0");
            c_VGR.WriteEndElement();
        }

        if (level.c_UHX != null)
        {
            // Uppercases only the first character and keeps the rest unchanged, so heading1
            // becomes Heading1; c_UHX must therefore hold at least one character.
            string value = level.c_UHX.Substring(0, 1).ToUpper() + level.c_UHX.Remove(0, 1);
            c_VGR.WriteStartElement("pStyle", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteAttributeString("val", 
              "http://schemas.openxmlformats.org/wordprocessingml/2006/main", value);

            c_VGR.WriteEndElement();
        }

        if (level.IsLegalStyleNumbering)
        {
            c_VGR.WriteStartElement("isLgl", 
              "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteEndElement();
        }

        WriteLevelSuffix(level);
        // WriteLevelText takes a one-based level number, so level 0 is passed as 1.
        WriteLevelText(level, levelIndex + 1);

        // lvlPicBulletId is written only for a positive c_JAZ; zero or a negative value leaves it
        // out.
        if (level.c_JAZ > 0)
        {
            c_VGR.WriteStartElement("lvlPicBulletId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main",
                level.c_JAZ.ToString());
            c_VGR.WriteEndElement();
        }

        WriteLevelAlignment(level);

        // pPr is opened and closed here around whatever c_EB0 writes for the level's paragraph
        // format, called with null as its second argument.
        c_VGR.WriteStartElement("pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

        c_EB0(level.ParagraphFormat, null);

        c_VGR.WriteEndElement();

        // c_MB0 is called after pPr is closed, so its output follows pPr inside lvl.
        c_MB0(level.CharacterFormat);

        c_VGR.WriteEndElement();
    }

    /// <summary>
    /// Left alignment writes no lvlJc; Right gives right, and any other value gives center.
    /// </summary>
    private void WriteLevelAlignment(ListLevel level)
    {
        if (level.NumberAlignment != ListNumberAlignment.Left)
        {
            c_VGR.WriteStartElement("lvlJc", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            string v = string.Empty;
            if (level.NumberAlignment == ListNumberAlignment.Right)
            {
                v = "right";
            }
            else
            {
                v = "center";
            }
            c_VGR.WriteAttributeString("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main", v);
            c_VGR.WriteEndElement();
        }
    }

    #endregion
    #endregion
}
}
