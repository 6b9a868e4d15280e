using ComponentPro.Word.XML;
using System;
using System.Collections;
using System.Collections.Generic;




namespace ComponentPro.Word
{
    /// <summary>
    /// Represents a collection of styles defined in a document.
    /// </summary>
    public partial class StyleCollection : SerializableNodeCollection
    {
        /// <summary>
        /// These flags and names for fixed indexes 13 and 14 are stored apart from InnerList.
        /// Nothing in this class reads them.
        /// </summary>
        internal bool hasFixedIndex13 = false;
        internal bool hasFixedIndex14 = false;
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal string fixedIndex13StyleName = String.Empty;
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal string fixedIndex14StyleName = String.Empty;
#endif

        /// <summary>
        /// Gets the IStyle at the specified index.
        /// </summary>
        /// <param name="index">Index.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public IStyle this[int index]
        {
            get { return (IStyle)InnerList[index]; }
        }
#endif

        /// <summary>
        /// Gets or sets a flag indication that the style at the fixed index 13
        /// has any style set.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public bool FixedIndex13HasStyle
        {
            set { hasFixedIndex13 = value; }
            get { return hasFixedIndex13; }
        }
#endif

        /// <summary>
        /// Gets or sets a flag indication that the style at the fixed index 14
        /// has any style set.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public bool FixedIndex14HasStyle
        {
            set { hasFixedIndex14 = value; }
            get { return hasFixedIndex14; }
        }
#endif

        /// <summary>
        /// Gets or sets a String indication that the style name of the style at the fixed index 13.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public String FixedIndex13StyleName
        {
            set { fixedIndex13StyleName = value; }
            get { return fixedIndex13StyleName; }
        }
#endif

        /// <summary>
        /// Gets or sets a String indication that the style name of the style at the fixed index 14.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public String FixedIndex14StyleName
        {
            set { fixedIndex14StyleName = value; }
            get { return fixedIndex14StyleName; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal StyleCollection(WordDocument doc)
            : base(doc, doc)
        {
        }
#endif

        /// <summary>
        /// Adds a IStyle to the StyleCollection.
        /// </summary>
        /// <param name="style">Style to add.</param>
        /// <returns>The position into which the new style was inserted</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Add(IStyle style)
        {
            // Null is rejected. The style gets the document as owner and no parent node, then it
            // is appended. Adding the same instance twice lists it twice.
            if (style == null)
                throw new ArgumentNullException("style");
            SerializableNode n = (SerializableNode)style;
            n.SetNodeOwner(Document, null);
            n.SetOwner(Document);
            return InnerList.Add(style);
        }
#endif

        /// <summary>
        /// Locate a IStyle by its name.
        /// </summary>
        /// <param name="name">Name of the style.</param>
        /// <returns>Returns the IStyle found or null.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public IStyle FindByName(string name)
        {
            return GetItemByName(InnerList, name);
        }
#endif

        /// <summary>
        /// Locate a IStyle by its name and styleType.
        /// </summary>
        /// <param name="name">Name of the style.</param>
        /// <param name="styleType">A StyleType.</param>
        /// <returns>Returns the IStyle found or null.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public IStyle FindByName(string name, StyleType styleType)
        {
            return GetItemByName(InnerList, name, styleType);
        }
#endif

        /// <summary>
        /// Locate a IStyle by its ID.
        /// </summary>
        /// <param name="styleId">ID of the style.</param>
        /// <returns>Returns the IStyle found or null.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public IStyle FindById(int styleId)
        {
            return GetItemById(InnerList, styleId);
        }
#endif

        /// <summary>
        /// Every item is expected to be an IStyle. Each clone goes through Add on the new
        /// collection, so it is owned by that collection's document.
        /// </summary>
        internal override void CloneSelf(CollectionImpl newCollection)
        {
            StyleCollection sc = newCollection as StyleCollection;
            IStyle style = null;
            for (int j = 0, cnt = InnerList.Count; j < cnt; ++j)
            {
                style = InnerList[j] as IStyle;
                sc.Add(style.Clone());
            }
        }

        /// <summary>
        /// Linear scan with ordinal, case-sensitive comparison that never stops early. When names
        /// repeat, the last match wins. Returns null when nothing matches.
        /// </summary>
        internal static IStyle GetItemByName(IList collection, string styleName)
        {
            IStyle s = null;
            for (int i = 0; i < collection.Count; ++i)
            {
                IStyle tmp = collection[i] as IStyle;
                if (tmp != null && tmp.Name == styleName)
                    s = tmp;
            }
            return s;
        }

        /// <summary>
        /// Only items deriving from Style are considered, so other IStyle implementations are never
        /// found here. Both name and type must match, and the last match wins.
        /// </summary>
        internal static IStyle GetItemByName(IList collection, string styleName, StyleType type)
        {
            IStyle s = null;
            for (int i = 0; i < collection.Count; ++i)
            {
                Style tmp = collection[i] as Style;
                if (tmp != null && tmp.Name == styleName && tmp.StyleType == type)
                    s = tmp;
            }
            return s;
        }

        /// <summary>
        /// Same rule for ids: only Style items are checked, the last match wins, and null is
        /// returned when nothing matches.
        /// </summary>
        internal static IStyle GetItemById(IList collection, int styleId)
        {
            IStyle s = null;
            for (int i = 0; i < collection.Count; ++i)
            {
                Style tmp = collection[i] as Style;
                if (tmp != null && tmp.StyleId == styleId)
                    s = tmp;
            }
            return s;
        }

        internal override OwnerHolder CreateSerializingElement(ReadingContext context)
        {
            // A "type" attribute of "CharacterStyle" gives a CharStyle. Any other value gives a
            // ParagraphStyle.
            string type = context.GetAttribute("type");
            switch (type)
            {
                case "CharacterStyle": return new CharacterStyle(Document);
                default: return new ParagraphStyle(Document);
            }
        }

        internal override string GetElementName()
        {
            return "style";
        }
    }
}
