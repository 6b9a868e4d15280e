using System;
using System.Collections;
using System.Collections.Generic;

using ComponentPro.Word;
using ComponentPro.Word.XML;


namespace ComponentPro.Word
{
    /// <summary>
    /// Represents the collection of styles.
    /// </summary>
    public partial class StyleCollection : ComponentPro.Word.XML.SerializableNodeCollection, System.Collections.IEnumerable
    {

        /// <summary>
        /// Constructs style collection.
        /// </summary>
        /// <param name="doc">document object.</param>
        internal StyleCollection(WordDocument doc) : base(doc, doc) { }

        #region Properties

        /// <summary>
        /// Gets style at specified index.
        /// </summary>
        /// <param name="index">specified index.</param>
        /// <returns>style at specified index.</returns>
        public IStyle this[int index]
        {
            get
            {
                return (IStyle)this.InnerList[index];
            }
        }

        /// <summary>
        /// Gets or sets a value determine whether document’s index 13 specifies a style.
        /// </summary>
        public bool FixedIndex13HasStyle
        {
            get { return this.fixedIndex13HasStyle; }
            set { this.fixedIndex13HasStyle = value; }
        }

        /// <summary>
        /// Gets or sets a value determine whether document’s index 14 specifies a style.
        /// </summary>
        public bool FixedIndex14HasStyle
        {
            get { return this.fixedIndex14HasStyle; }
            set { this.fixedIndex14HasStyle = value; }
        }

        /// <summary>
        /// Gets or sets a value that determines style name at index 13.
        /// </summary>
        public string FixedIndex13StyleName
        {
            get { return this.fixedIndex13StyleName; }
            set { this.fixedIndex13StyleName = value; }
        }

        /// <summary>
        /// Gets or sets a value that determines style name at index 14.
        /// </summary>
        public string FixedIndex14StyleName
        {
            get { return this.fixedIndex14StyleName; }
            set { this.fixedIndex14StyleName = value; }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Defaults mean no style at index 13 or 14 and an empty name. Nothing in this class reads
        /// these values.
        /// </summary>
        internal bool fixedIndex13HasStyle = false;
        internal bool fixedIndex14HasStyle = false;
        internal string fixedIndex13StyleName = string.Empty;
        internal string fixedIndex14StyleName = string.Empty;
        #endregion

        /// <summary>
        /// Add style to collection.
        /// </summary>
        /// <param name="style">specified style.</param>
        /// <returns>Returns position of this style.</returns>
        public int Add(IStyle style)
        {
            // Null is rejected before the cast below.
            if (style == null)
            {
                throw new ArgumentNullException("style");
            }

            // Throws InvalidCastException for an IStyle that is not a SerializableNode.
            SerializableNode _style = (SerializableNode)style;
            // The style is bound to this collection's document before its owner is set. Styles
            // with the same name are not rejected, so duplicates can exist.
            _style.InitDocument(Document, null);
            _style.SetOwner(Document);
            return this.InnerList.Add(style);
        }

        /// <summary>
        /// Find style by style name.
        /// </summary>
        /// <param name="name">style name.</param>
        /// <returns>If found returns style, otherwise return null.</returns>
        public IStyle FindByName(string name)
        {
            // Returns the last match, because the search does not stop early. Example: styles
            // named "Body" at 2 and 5 give the one at 5.
            return FindStyleByName(InnerList, name);
        }

        /// <summary>
        /// Find style by style name and type.
        /// </summary>
        /// <param name="name">style name.</param>
        /// <param name="styleType">style type.</param>
        /// <returns>If found returns style, otherwise return null.</returns>
        public IStyle FindByName(string name, StyleType styleType)
        {
            // Only Style instances are considered. Other IStyle implementations are skipped.
            return FindStyleByName(InnerList, name, styleType);
        }

        /// <summary>
        /// Find style by style identifier.
        /// </summary>
        /// <param name="styleId">style identifier.</param>
        /// <returns>If found returns style, otherwise return null.</returns>
        public IStyle FindById(int styleId)
        {
            // Like the name lookups, returns the last style with the identifier, or null.
            return FindStyleById(InnerList, styleId);
        }

        internal void CloneItemsTo(CollectionImpl toObject)
        {
            // toObject must be a StyleCollection. Any other type leaves toCollection null.
            StyleCollection toCollection = toObject as StyleCollection;
            IStyle oldStyle = null;
            // The count is taken before the loop, so cloning a collection into itself copies only
            // the original styles.
            int oldStyleCount = this.InnerList.Count;
            for (int i = 0; i < oldStyleCount; i++)
            {
                oldStyle = this.InnerList[i] as IStyle;
                // Add binds each clone to the target collection's document and owner.
                toCollection.Add(oldStyle.Clone());
            }
        }

        internal static IStyle FindStyleByName(System.Collections.IList styles, string name)
        {
            IStyle foundStyle = null;
            for (int i = 0; i < styles.Count; i++)
            {
                IStyle style = styles[i] as IStyle;
                // Compared with string equality, which is case-sensitive. A null name matches only
                // styles whose name is null.
                if (style != null && style.Name == name)
                {
                    foundStyle = style;
                }
            }
            return foundStyle;
        }

        internal static IStyle FindStyleByName(System.Collections.IList styles, string name, StyleType styleType)
        {
            IStyle foundStyle = null;
            for (int i = 0; i < styles.Count; i++)
            {
                Style style = styles[i] as Style;
                if (style != null && style.Name == name && style.StyleType == styleType)
                {
                    foundStyle = style;
                }
            }
            return foundStyle;
        }

        internal static IStyle FindStyleById(System.Collections.IList styles, int styleId)
        {
            IStyle foundStyle = null;
            for (int i = 0; i < styles.Count; i++)
            {
                Style style = styles[i] as Style;
                if (style != null && style.StyleIdentifier == styleId)
                {
                    foundStyle = style;
                }
            }
            return foundStyle;
        }
    }
}

#region ListOverrideStyleCollection Class

/// <summary>
/// Represents the collection of list override styles.
/// </summary>
internal class ListOverrideStyleCollection : ComponentPro.Word.StyleCollection
{
    #region Public Properties

    /// <summary>
    /// Gets an element of the collection, located at a certain index.
    /// </summary>
    /// <param name="index">witch index style</param>
    /// <returns>returns a list override style object</returns>
    public ListOverrideStyle this[int index]
    {
        // Throws InvalidCastException if the item is not a ListOverrideStyle.
        get { return (ListOverrideStyle)this.InnerList[index]; }
    }

    #endregion

    #region Constructor
    /// <summary>
    /// Constructs style collection.
    /// </summary>
    /// <param name="doc">document object.</param>
    internal ListOverrideStyleCollection(ComponentPro.Word.WordDocument doc)
        : base(doc)
    {
    }
    #endregion
    #region Public Methods

    #region Collection Methods
    /// <summary>
    /// Adds a node to the collection.
    /// </summary>
    /// <param name="node">list override style object</param>
    /// <returns>the position of this node</returns>
    internal int Add(ListOverrideStyle node)
    {
        // Unlike StyleCollection.Add, this does not check for null and does not set the document
        // or owner.
        return this.InnerList.Add(node);
    }
    /// <summary>
    /// Get a list override style by name
    /// </summary>
    /// <param name="name">witch name style</param>
    /// <returns>if found, returns the style; otherwise, null</returns>
    public ListOverrideStyle FindListOverrideStyle(string name)
    {
        // Null if no style has that name, or if the last one that does is not a ListOverrideStyle.
        return FindByName(name) as ListOverrideStyle;
    }
    #endregion
    #endregion

}
#endregion
