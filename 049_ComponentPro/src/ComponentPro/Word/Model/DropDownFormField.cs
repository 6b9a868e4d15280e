// Written from its callers (048/049's readers and writers): no part holds it.
using System;
using System.Collections;

namespace ComponentPro.Word
{
    /// <summary>
    /// A drop-down form field: its items, and the selected and default ones.
    /// </summary>
    public partial class DropDownFormField : FormField
    {
        private readonly DropDownItemCollection items;

        public DropDownFormField(WordDocument doc) : base(doc)
        {
            items = new DropDownItemCollection(doc, this);
            parentItemType = ParagraphItemType.DropDownFormField; // the type the unit's XML writes
        }

        // In the unit's XML: the selected index, and each item an element.
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.WriteAttribute("DropDownSelectedIndex", DropDownSelectedIndex);
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            DropDownSelectedIndex = reader.ReadInt32("DropDownSelectedIndex");
        }

        internal override void c_GU1(INodeElementWriter writer)
        {
            base.c_GU1(writer);
            for (int i = 0; i < items.Count; i++)
                writer.WriteElementString("drop-down-item", items[i].Text);
        }

        internal override bool c_JU1(INodeXmlReader reader)
        {
            if (reader.LocalName != "drop-down-item")
                return base.c_JU1(reader);
            items.Add(reader.ReadElementText());
            return true;
        }

        public override NodeType NodeType
        {
            get { return NodeType.DropDownFormField; }
        }

        public override FormFieldType FormFieldType
        {
            get { return FormFieldType.DropDown; }
        }

        /// <summary>
        /// Gets the items.
        /// </summary>
        public DropDownItemCollection DropDownItems
        {
            get { return items; }
        }

        /// <summary>
        /// Gets or sets the index of the selected item.
        /// </summary>
        public int DropDownSelectedIndex { get; set; }

        /// <summary>
        /// Gets or sets the index of the item selected before the field is filled in.
        /// </summary>
        public int DefaultDropDownIndex { get; set; }

    }

    /// <summary>
    /// The items of a drop-down form field.
    /// </summary>
    public class DropDownItemCollection : CollectionImpl
    {
        internal DropDownItemCollection(WordDocument doc, OwnerHolder owner) : base(doc, owner)
        {
        }

        /// <summary>
        /// Gets the item at the index.
        /// </summary>
        public DropDownItem this[int index]
        {
            get { return (DropDownItem)InnerList[index]; }
        }

        /// <summary>
        /// Adds an item of the text, and returns it.
        /// </summary>
        public DropDownItem Add(string text)
        {
            DropDownItem item = new DropDownItem(Document);
            item.Text = text;
            Add(item);
            return item;
        }

        /// <summary>
        /// Adds an item, and returns its index.
        /// </summary>
        public int Add(DropDownItem item)
        {
            item.c_DNW(c_NLW);
            return InnerList.Add(item);
        }

        /// <summary>
        /// Removes the item at the index.
        /// </summary>
        public void RemoveAt(int index)
        {
            InnerList.RemoveAt(index);
        }

        /// <summary>
        /// Removes every item.
        /// </summary>
        public void Clear()
        {
            InnerList.Clear();
        }
    }
}
