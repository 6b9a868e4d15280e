// Written from its callers in 048, 049 and 113: the members of FormatBase that every format's callers use under
// these names and FormatBase.cs does not declare.
namespace ComponentPro.Word
{
    public abstract partial class FormatBase
    {
        /// <summary>The sprms the format was read with from a .doc, or will be written with.</summary>
        internal SprmList sprmList;

        /// <summary>The format's sprms; new sprms make the values load from them again.</summary>
        /// <summary>The format's sprms as the WordML reader names them.</summary>
        internal SprmList _unParsedFormats
        {
            get { return sprmList; }
        }

        internal SprmList PropertySprms
        {
            get { return sprmList; }
            set
            {
                sprmList = value;
                if (updateFlags != null)
                    updateFlags.Clear();
            }
        }

        private System.Collections.Generic.List<System.Xml.XmlNode> preservedElements;

        /// <summary>Elements of the format that a reader kept as it found them, written back as they are.</summary>
        internal System.Collections.Generic.List<System.Xml.XmlNode> c_RCZ
        {
            get
            {
                if (preservedElements == null)
                    preservedElements = new System.Collections.Generic.List<System.Xml.XmlNode>();
                return preservedElements;
            }
        }

        internal bool c_VDZ()
        {
            return preservedElements != null && preservedElements.Count > 0;
        }

        /// <summary>The node that holds the format (a paragraph, run, style, list level, cell, row).</summary>
        internal OwnerHolder Owner
        {
            get { return c_NLW; }
        }

        internal void SetPropertyValue(int key, object value)
        {
            this[key] = value;
        }

        /// <summary>Stores a toggle as the .doc does: 128 when it equals the inherited value, 129 when not.</summary>
        internal void SetToggle(int key, byte toggle)
        {
            this[key] = toggle;
        }

        /// <summary>True while no value has been set on this format.</summary>
        internal bool c_LVX
        {
            get { return IsDefault; }
            set { IsDefault = value; }
        }

        internal bool ContainsKey(int key)
        {
            return IsSet(key);
        }

        internal bool HasValue(int key)
        {
            return IsSet(key);
        }

        /// <summary>The value of the key: this format's, else the base format's, else the default.</summary>
        internal object c_R6W(int key)
        {
            return this[key];
        }

        /// <summary>Takes the values of another format (c_KZX copies them).</summary>
        internal void c_MMW(FormatBase source)
        {
            if (source != null)
                c_KZX(source);
        }

        /// <summary>
        /// Takes another format's values. A nested format (a border, the borders) is not shared: the copy makes its
        /// own on first use, over the nested values copied with the rest.
        /// </summary>
        internal void CopyValues(FormatBase source)
        {
            CopyProperties(source);
            foreach (int key in new System.Collections.Generic.List<int>(propertyStore.Keys))
                if (propertyStore[key] is FormatBase)
                    propertyStore.Remove(key);
        }

        /// <summary>Gives the format to its owner (a style, a paragraph, a row).</summary>
        internal void _SetParent(OwnerHolder owner)
        {
            c_DNW(owner);
        }
    }
}
