// Written from 113's renderer: the document-level state it reads and 048/049 do not hold, none of which a reader
// of the unit fills: the compatibility mode (the mode of the unit's DOCX writer, Word 2010, while no reader keeps
// it), whether page borders surround the header and footer (Word's default, yes), the font substitutions the caller
// may set, the chart engine (none in the tree), the table of contents by number, and the watermark's drawing state.
using System.Collections.Generic;

namespace ComponentPro.Word
{
    /// <summary>The Word version whose layout rules a document follows.</summary>
    internal enum CompatibilityMode
    {
        COMPAT97SP6,
        Word2003,
        Word2007,
        Word2010,
        Word2013
    }

    /// <summary>A document's settings the renderer reads.</summary>
    internal class DocumentSettings
    {
        internal CompatibilityMode CompatibilityMode = CompatibilityMode.Word2010;
    }

    public partial class WordDocument
    {
        private DocumentSettings renderSettings;
        private Dictionary<string, string> fontSubstitutionTable;

        internal DocumentSettings Settings
        {
            get { return renderSettings ?? (renderSettings = new DocumentSettings()); }
        }

        /// <summary>Whether the page borders surround the header (w:bordersDoNotSurroundHeader off).</summary>
        internal bool BordersSurroundHeader = true;

        /// <summary>Whether the page borders surround the footer (w:bordersDoNotSurroundFooter off).</summary>
        internal bool BordersSurroundFooter = true;

        /// <summary>Fonts to draw in place of fonts by name.</summary>
        internal Dictionary<string, string> FontSubstitutionTable
        {
            get { return fontSubstitutionTable ?? (fontSubstitutionTable = new Dictionary<string, string>()); }
        }

        /// <summary>The engine that draws a chart as an image: none is in the tree, so charts are not drawn.</summary>
        internal object ChartToImageConverter;

        /// <summary>The document's tables of contents by number (its one table of contents, when it has one).</summary>
        internal Dictionary<int, TableOfContent> TOC
        {
            get
            {
                Dictionary<int, TableOfContent> tocs = new Dictionary<int, TableOfContent>();
                if (TableOfContents != null)
                    tocs.Add(0, TableOfContents);
                return tocs;
            }
        }
    }

    public partial class TableOfContent
    {
        /// <summary>Reads the levels and styles from the field's switches.</summary>
        internal void ReadSwitches()
        {
            AnalyzeSwitches();
        }

        /// <summary>The names of the paragraph styles of each level, from the upper to the lower heading level.</summary>
        internal Dictionary<int, List<string>> TOCLevels
        {
            get
            {
                Dictionary<int, List<string>> levels = new Dictionary<int, List<string>>();
                int first = System.Math.Min(LowerHeadingLevel, UpperHeadingLevel);
                int last = System.Math.Max(LowerHeadingLevel, UpperHeadingLevel);
                for (int level = first; level <= last; level++)
                    levels.Add(level, new List<string> { GetTOCLevelStyle(level) });
                return levels;
            }
        }
    }

    public partial class Watermark
    {
        /// <summary>The watermark's place in the header's drawing order; int.MaxValue while none is known (no
        /// reader keeps it): it is then drawn first, behind the page.</summary>
        internal int OrderIndex = int.MaxValue;
    }

    public partial class HeaderFooter
    {
        /// <summary>Whether the document's watermark is drawn with this header or footer: a header's.</summary>
        internal bool WriteWatermark
        {
            get
            {
                HeaderFooterType type = HeaderFooterType;
                return type == HeaderFooterType.OddHeader || type == HeaderFooterType.EvenHeader || type == HeaderFooterType.FirstPageHeader;
            }
        }
    }
}
