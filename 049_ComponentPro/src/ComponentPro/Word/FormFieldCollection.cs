/*
 * Gathers the text, check box and drop-down form fields found under a body into a list and a name
 * lookup. The constructor walks paragraphs and tables, and treats text boxes, footnotes, comments
 * and table cells as bodies to walk in turn, so nested fields are found. Add and Remove keep list
 * and map in step, and a rename in a cell's collection is passed to the enclosing body's
 * collection if that one exists.
 */
using System.Collections.Generic;

namespace ComponentPro.Word
{
    /// <summary>
    /// Represents the collection of form field.
    /// </summary>
    public partial class FormFieldCollection : CollectionImpl
    {
        #region Properties

        /// <summary>
        /// Returns the form field at the specified index.
        /// </summary>
        /// <param name="index">index of form field.</param>
        /// <returns>Return the form field at the specified index.</returns>
        public FormField this[int index]
        {
            get { return (FormField)InnerList[index]; }

        }

        /// <summary>
        /// Returns the form field that have the specified name.
        /// </summary>
        /// <param name="formFieldName">the form field name.</param>
        /// <returns>Return the form field that have the specified name.</returns>
        public FormField this[string formFieldName]
        {
            // Null for an unmapped name; with repeated names, the first field added under that
            // name.
            get { return this.FindByName(formFieldName); }
        }

        internal Dictionary<string, FormField> NameMap
        {
            get
            {
                // Returns the map object itself, so changes made through it change this
                // collection's lookups.
                return this.formFieldsByName;
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Fields with an empty or repeated name are in the list but reachable only by index.
        /// </summary>
        private Dictionary<string, FormField> formFieldsByName = new Dictionary<string, FormField>();
        #endregion

        /// <summary>
        /// Represents constructor of Document class.
        /// </summary>
        /// <param name="bodyItems">owner body.</param>
        internal FormFieldCollection(Body bodyItems) : base(bodyItems.Document, bodyItems) { this.CollectFormFields(bodyItems); }

        /// <summary>
        /// Determine whether an item of same name already exists in this collection.
        /// </summary>
        /// <param name="itemName">an item's name</param>
        /// <returns>If exists then return true,otherwise return false.</returns>
        public bool ContainsName(string itemName)
        {
            return formFieldsByName.ContainsKey(itemName);
        }

        internal void RenameFormField(string oldName, string newName)
        {
            // A missing oldName throws here with nothing changed; a newName already mapped makes
            // Add throw after oldName is gone.
            FormField field = this.formFieldsByName[oldName];
            this.formFieldsByName.Remove(oldName);
            this.formFieldsByName.Add(newName, field);

            // The cell's table body gets the same rename; if that body is itself a cell, the call
            // goes up again through the next table.
            if (this.OwnerObject is TableCell && (this.OwnerObject as TableCell).OwnerRow != null && (this.OwnerObject as TableCell).OwnerRow.ParentTable != null)
            {
                Body body = (this.OwnerObject as TableCell).OwnerRow.ParentTable.OwnerBody;
                if (body != null && body.IsFormFieldsInitialized)
                {
                    body.FormFields.RenameFormField(oldName, newName);
                }
            }
        }
        internal void Add(FormField field)
        {
            this.InnerList.Add(field);
            // For a repeated name, the earlier field keeps the map entry.
            if (field.Name != string.Empty && !formFieldsByName.ContainsKey(field.Name))
            {
                this.formFieldsByName.Add(field.Name, field);
            }
        }

        internal void Remove(FormField field)
        {
            this.InnerList.Remove(field);

            // The identity check keeps a same-named field that owns the entry from being unmapped
            // when another field with that name is removed.
            if (this.formFieldsByName.ContainsKey(field.Name) && this.formFieldsByName[field.Name] == field)
            {
                this.formFieldsByName.Remove(field.Name);
            }
        }

        private void CollectFormFields(Body body)
        {
            // Only paragraph and table children are walked; other body items are passed over.
            foreach (BodyItem item in body.ChildNodes)
            {
                switch (item.NodeType)
                {
                    case NodeType.Paragraph:
                        CollectParagraphFormFields((Paragraph)item);
                        break;
                    case NodeType.Table:
                        CollectTableFormFields((Table)item);
                        break;
                }
            }
        }

        private void CollectParagraphFormFields(Paragraph paragraph)
        {
            foreach (ParagraphItem item in paragraph.Items)
            {
                if (item.NodeType == NodeType.TextFormField || item.NodeType == NodeType.CheckBox
                    || item.NodeType == NodeType.DropDownFormField)
                {
                    Add((FormField)item);
                }
                switch (item.NodeType)
                {
                    case NodeType.TextBox:
                        CollectFormFields((item as TextBox).Body);
                        break;
                    case NodeType.Footnote:
                        CollectFormFields((item as Footnote).Body);
                        break;
                    case NodeType.Comment:
                        CollectFormFields((item as Comment).Body);
                        break;

                }
            }
        }

        private void CollectTableFormFields(Table table)
        {
            foreach (TableRow row in table.Rows)
            {
                foreach (TableCell cell in row.Cells)
                {
                    // Each cell is walked as a body, so nested tables are reached by the same
                    // recursion.
                    CollectFormFields(cell);
                }
            }
        }

        #region Private "Get" Methods
        private FormField FindByName(string name)
        {
            if (this.formFieldsByName.ContainsKey(name))
            {
                return this.formFieldsByName[name];
            }
            return null;
        }
        #endregion

    }
}
