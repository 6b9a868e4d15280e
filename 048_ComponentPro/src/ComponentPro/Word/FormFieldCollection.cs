using System;
using System.Collections.Generic;

namespace ComponentPro.Word
{
    /// <summary>
    /// Represents a collection of formfields in a Word document.
    /// </summary>
    public partial class FormFieldCollection : CollectionImpl
    {
        /// <summary>
        /// Indexer.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public FormField this[int index]
        {
            get { return (FormField)InnerList[index]; }
        }
#endif

        /// <summary>
        /// Indexer.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public FormField this[string formFieldName]
        {
            get { return GetItemByName(formFieldName); }
        }
#endif

        internal Dictionary<string, FormField> FormFieldMap
        {
            get { return formFieldMap; }
        }
        /// <summary>
        /// Name index kept beside InnerList. It holds only the first field added under each
        /// non-empty name, so lookup by name returns that first field.
        /// </summary>
        private Dictionary<string, FormField> formFieldMap = new Dictionary<string, FormField>();

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal FormFieldCollection(Body body)
            : base(body.Document, body)
        {
            // The collection is filled by walking the whole body once, at construction. Later
            // changes arrive only through AddItem and RemoveItem.
            CollectFormFields(body);
        }
#endif

        /// <summary>
        /// Determines whether the FormFieldCollection contains the specific form field.
        /// </summary>
        /// <param name="itemName">The name of the form field to locate in the FormFieldCollection.</param>
        /// <returns>true if the FormFieldCollection contains the specific form field, otherwise false.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public bool ContainsName(string itemName)
        {
            return formFieldMap.ContainsKey(itemName);
        }
#endif

        /// <summary>
        /// Throws if oldKey is not indexed or if newKey is already indexed. When this collection
        /// belongs to a table cell, the rename is repeated on the enclosing body's collection, but
        /// only if that body reports FormFieldsInitialized.
        /// </summary>
        internal void ChangeItemName(string oldKey, string newKey)
        {
            FormField formField = formFieldMap[oldKey];
            formFieldMap.Remove(oldKey);
            formFieldMap.Add(newKey, formField);

            TableCell cell = this.OwnerNode as TableCell;
            if (cell != null && cell.OwnerRow != null && cell.OwnerRow.OwnerTable != null)
            {
                Body body = cell.OwnerRow.OwnerTable.OwnerBody;
                if (body != null && body.FormFieldsInitialized)
                    body.FormFields.ChangeItemName(oldKey, newKey);
            }
        }

        internal void AddItem(FormField formField)
        {
            InnerList.Add(formField);
            // Unnamed fields and later fields with a repeated name still go into InnerList but are
            // not added to the name index.
            if (formField.Name != String.Empty && !formFieldMap.ContainsKey(formField.Name))
                formFieldMap.Add(formField.Name, formField);
        }

        internal void RemoveItem(FormField formField)
        {
            InnerList.Remove(formField);
            if (formFieldMap.ContainsKey(formField.Name) && formFieldMap[formField.Name] == formField)
                formFieldMap.Remove(formField.Name);
        }

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private void CollectFormFields(Body body)
        {
            foreach (BodyItem bodyItem in body.ChildNodes)
            {
                switch (bodyItem.NodeType)
                {
                    case NodeType.Paragraph: CollectFormFields((Paragraph)bodyItem); break;
                    case NodeType.Table: CollectFormFields((Table)bodyItem); break;
                }
            }
        }
#endif

        private void CollectFormFields(Paragraph paragraph)
        {
            foreach (ParagraphItem paraItem in paragraph.Items)
            {
                // A form field is added first, and then text boxes, footnotes and comments are
                // searched recursively. The result follows document order, including nested
                // bodies.
                if (
                    paraItem.NodeType == NodeType.TextFormField ||
                    paraItem.NodeType == NodeType.CheckBox ||
                    paraItem.NodeType == NodeType.DropDownFormField)
                {
                    AddItem((FormField)paraItem);
                }

                switch (paraItem.NodeType)
                {
                    case NodeType.TextBox: CollectFormFields(((TextBox)paraItem).Body); break;
                    case NodeType.Footnote: CollectFormFields(((Footnote)paraItem).Body); break;
                    case NodeType.Comment: CollectFormFields(((Comment)paraItem).Body); break;
                }
            }
        }

        /// <summary>
        /// Each cell is walked as a body, so fields inside nested tables in cells are collected
        /// too.
        /// </summary>
        private void CollectFormFields(Table table)
        {
            foreach (TableRow tableRow in table.Rows)
            {
                foreach (TableCell tableCell in tableRow.Cells)
                {
                    CollectFormFields(tableCell);
                }
            }
        }

        /// <summary>
        /// An unknown name gives null rather than throwing. A null name throws, because a
        /// Dictionary does not accept null keys.
        /// </summary>
        private FormField GetItemByName(string name)
        {
            if (formFieldMap.ContainsKey(name))
                return formFieldMap[name];
            return null;
        }
    }
}
