using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

namespace ComponentPro.Word
{
    /// <summary>
    /// Represents a paragraph item whose content is taken from an XML node or a stream.
    /// </summary>
    internal class XmlParagraphItem : ParagraphItem
    {
        private Stream stream = null;
        private XmlNode xmlnode = null;
        private CharacterFormat format = null;
        private Dictionary<string, DictionaryEntry> parameters = null;

        internal Dictionary<string,DictionaryEntry> Parameters
        {
            get
            {
                // Created on first access, so this property does not return null.
                if (parameters == null)
                    parameters = new Dictionary<string, DictionaryEntry>();
                return parameters;
            }
        }
        internal Stream DataStream
        {
            get { return stream; }
            set { stream = value; }
        }

        internal XmlNode XmlData
        {
            get { return this.xmlnode; }
        }

        internal CharacterFormat CharFormat
        {
            get { return format; }
        }

        internal string Identifier;
        /// <summary>
        /// Gets the type of document node object.
        /// </summary>
        public override NodeType NodeType
        {
            get { return NodeType.XmlParaItem; }
        }

        public XmlParagraphItem(XmlNode xmlNode, WordDocument document)
            : base(document)
        {
            this.xmlnode = xmlNode;
            this.format = new CharacterFormat(document);
        }

        public XmlParagraphItem(Stream scriptStream, WordDocument document)
            : base(document)
        {
            this.stream = scriptStream;
            this.format = new CharacterFormat(document);
        }

        internal void ApplyCharacterFormat(CharacterFormat characterFormat)
        {
            // A null argument leaves the current format unchanged.
            if (characterFormat != null)
                this.format = characterFormat.c_PR3() as CharacterFormat;        
        }
        
        #region clone
        internal override object c_NV1()
        {
            XmlParagraphItem cloneNode = base.c_NV1() as XmlParagraphItem;
            // The clone takes a format of its own (the member-wise copy shares this one).
            if (this.format != null)
            {
                cloneNode.format = new CharacterFormat(Document);
                cloneNode.format.c_MMW(this.format);
            }
            // The XML node and stream are replaced with copies, so the clone does not share them
            // with the original.
            if (cloneNode.xmlnode != null)
                cloneNode.xmlnode = this.xmlnode.Clone();
            if (cloneNode.stream != null)
                cloneNode.stream = c_FXA.c_KXM(this.stream as MemoryStream);
            // The copy always gets its own parameter dictionary, even when the original never
            // created one.
            cloneNode.parameters = new Dictionary<string, DictionaryEntry>();
            if (parameters != null)
            {
                DictionaryEntry nde, nde2;
                foreach (string key in parameters.Keys)
                {
                    nde = parameters[key];
                    // Keys and values are rebuilt with string casts, so a non-string key or value
                    // becomes null in the copy.
                    nde2 = new DictionaryEntry(nde.Key as string, nde.Value as string);
                    cloneNode.Parameters.Add(key, nde2);
                }
            }
            return cloneNode;
        }        
        #endregion



        protected override void CreateLayoutInfo()
        {
            this.layoutInfo = new BoxLayoutInfo();
        }

        internal override void c_WNW(WordDocument document, OwnerHolder ownerHolder)
        {
            base.c_WNW(document, ownerHolder);
            // The host package (c_CTX, which the writers need to write the item's XML) is copied
            // only when the target document has none and this item's document has one, so an
            // existing target package is kept.
            if (document.c_CTX == null && this.Document.c_CTX != null)
                document.c_CTX = this.Document.c_CTX.c_HBC();
        }

    }
}
