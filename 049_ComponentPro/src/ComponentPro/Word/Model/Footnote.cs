// Written from its callers (048/049's readers, writers, finders and layout): no part holds it.
using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// A footnote mark in a paragraph, and the text body it holds.
    /// </summary>
    public partial class Footnote : ParagraphItem, ICompositeNode
    {
        private Body body;
        private CharacterFormat markerFormat;
        private string customMarker = string.Empty;
        private string symbolFontName = string.Empty;

        public Footnote(WordDocument doc) : base(doc)
        {
            body = new Body(doc, this);
        }

        public override NodeType NodeType
        {
            get { return NodeType.Footnote; }
        }

        /// <summary>
        /// Gets the footnote's text body.
        /// </summary>
        public Body Body
        {
            get { return body; }
        }

        /// <summary>
        /// Gets or sets whether the note is a footnote or an endnote.
        /// </summary>
        public FootnoteType FootnoteType { get; set; }

        /// <summary>
        /// Gets or sets whether the note's marker is its number (otherwise a custom marker or a symbol).
        /// </summary>
        public bool IsAutoNumbered { get; set; } = true;

        /// <summary>
        /// Gets or sets the text of a custom marker.
        /// </summary>
        public string CustomMarker
        {
            get { return customMarker; }
            set { customMarker = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets or sets the character code of a symbol marker (0: none).
        /// </summary>
        public byte SymbolCode { get; set; }

        /// <summary>
        /// The font of a symbol marker.
        /// </summary>
        internal string SymbolFontName
        {
            get { return symbolFontName; }
            set { symbolFontName = value ?? string.Empty; }
        }

        internal string c_BJX
        {
            get { return SymbolFontName; }
        }

        /// <summary>
        /// True when the marker is a symbol.
        /// </summary>
        internal bool IsSymbolMarker
        {
            get { return !IsAutoNumbered && SymbolCode != 0; }
        }

        /// <summary>
        /// Gets the character format of the marker.
        /// </summary>
        public CharacterFormat MarkerCharacterFormat
        {
            get
            {
                if (markerFormat == null)
                {
                    markerFormat = new CharacterFormat(Document);
                    markerFormat.c_DNW(this);
                }
                return markerFormat;
            }
        }

        /// <summary>
        /// Makes sure the note's body holds a paragraph before it is written.
        /// </summary>
        internal void EnsureParagraph()
        {
            if (body.ChildNodes.Count == 0)
            {
                body.AddParagraph();
            }
        }

        /// <summary>
        /// Copies the footnote with a copy of its body.
        /// </summary>
        internal override object c_NV1()
        {
            Footnote copy = (Footnote)base.c_NV1();
            copy.body = (Body)body.c_NV1();
            copy.body.c_DNW(copy);
            copy.markerFormat = null;
            if (markerFormat != null)
            {
                copy.MarkerCharacterFormat.c_MMW(markerFormat);
            }
            return copy;
        }

        internal override void c_WNW(WordDocument document, OwnerHolder owner)
        {
            base.c_WNW(document, owner);
            body.c_WNW(document, this);
            body.c_U7Q = document;
        }

        /// <summary>
        /// Gets the body's paragraphs and tables.
        /// </summary>
        public NodeCollection ChildNodes
        {
            get { return body.ChildNodes; }
        }
    }
}
