// Written from its caller (049's DocumentPartWriter): no part holds it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace ComponentPro.Word
{
    /// <summary>
    /// A DOCX run the reader kept as it was (its XML and the relationships it refers to), written back as read.
    /// </summary>
    internal class RunStart : ParagraphItem
    {
        private readonly Dictionary<string, DictionaryEntry> relationsData = new Dictionary<string, DictionaryEntry>();

        internal RunStart(WordDocument doc) : base(doc)
        {
        }

        public override NodeType NodeType
        {
            get { return NodeType.XmlParaItem; }
        }

        /// <summary>
        /// The run's XML, as the writer last rewrote it.
        /// </summary>
        internal Stream RunXml { get; set; }

        /// <summary>
        /// The run's XML as read.
        /// </summary>
        internal Stream OriginalRunXml { get; set; }

        /// <summary>
        /// The relationships the run refers to: id to (type, target).
        /// </summary>
        internal Dictionary<string, DictionaryEntry> RelationsData
        {
            get { return relationsData; }
        }

        /// <summary>
        /// The run's character format.
        /// </summary>
        internal CharacterFormat CharacterFormat
        {
            get { return c_FLW; }
        }
    }
}
