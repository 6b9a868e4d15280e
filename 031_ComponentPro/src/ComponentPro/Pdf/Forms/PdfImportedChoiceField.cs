/*
 * Exposes an imported PDF choice field's option list and its selection by reading and writing the
 * field dictionary's "Opt", "I" and "V" entries through the cross table. Values rebuilds the item
 * collection from "Opt" on every access. The selection getters read indices from "I" and values
 * from "V"; when "V" is absent, values are derived from the indices. Setting indices writes "I"
 * and then calls SetSelectedValues to write "V". Setting values maps each string to its first
 * matching item index and calls SetSelectedIndices only when those indices differ from the stored
 * "I", which stops the two setters from calling each other indefinitely.
 */
using System;
using System.Collections.Generic;
using ComponentPro.Pdf.Implementation;

namespace ComponentPro.Pdf.Forms
{
	/// <summary>
	/// Represents base class for list box and combo box fields.
	/// </summary>
	public partial class PdfImportedChoiceField : PdfImportedStyledField
	{
        #region Public Properties

        #region Values
        /// <summary>
        /// Gets the collection of items contained.
        /// </summary>
        public PdfImportedListItemCollection Values
        {
            // A fresh collection is parsed from "Opt" on every get, so callers looping over Values
            // repeatedly pay the parsing cost each time.
            get { return GetItems(); }
        }
        #endregion

        #region SelectedIndex
        /// <summary>
        /// Gets or sets the index of the selected items. The value is zero-based
        /// index. To select all items within a multiselect ListBox set 
        /// the array's values which are the indices of all items to select. 
        /// If there is no selected item this property value is -1.
        /// </summary>
        public int[] SelectedIndex
        {
            // The getter never returns an empty array; when nothing is selected it returns the
            // single element -1.
            get { return GetSelectedIndices(); }
            set { SetSelectedIndices(value); }
        }
        #endregion

        #region SelectedValue
        /// <summary>
        /// Gets or sets the selected item values. To select all items within a
        /// multiselect ListBox set the array's values which are the values of all
        /// items to select.
        /// </summary>
        public string[] SelectedValue
        {
            get { return GetSelectedValues(); }
            set { SetSelectedValues(value); }
        }
        #endregion

        #region SelectedItem
        /// <summary>
        /// Gets the selected items. If no item is selected, the returned
        /// collection is empty.
        /// </summary>
        public PdfImportedListItemCollection SelectedItem
        {
            get
            {
                PdfImportedListItemCollection selectedItems = new PdfImportedListItemCollection(this);
                // The -1 placeholder from SelectedIndex is skipped, so an empty selection yields
                // an empty collection.
                foreach (int i in this.SelectedIndex)
                {
                    if (i > -1)
                        selectedItems.Add(this.Values[i]);
                }
                return selectedItems;
            }
        }
        #endregion

        #endregion

        #region Internal Constructor

        internal PdfImportedChoiceField(PdfDictionaryObject field, PdfCrossTable owner)
            : base(field, owner)
        {
        }

        #endregion

        #region Private Methods

        #region private int[] GetSelectedIndices()
        /// <summary>
        /// Each element of "I" is resolved through CrossTable because it may be an indirect
        /// reference. For example, "I" = [0 2] gives {0, 2}, while a missing or empty "I" gives
        /// {-1}.
        /// </summary>
        private int[] GetSelectedIndices()
        {
            System.Collections.Generic.List<int> result = new System.Collections.Generic.List<int>();
            if (DictionaryObject.ContainsKey("I"))
            {
                PdfArrayObject indices = CrossTable.GetObject(DictionaryObject["I"]) as PdfArrayObject;

                if (indices.Count > 0)
                {
                    for (int i = 0; i < indices.Count; i++)
                    {
                        PdfIntegerObject number = CrossTable.GetObject(indices[i]) as PdfIntegerObject;
                        result.Add(number.Value);
                    }
                }
            }
            if (result.Count == 0)
                result.Add(-1);

            return result.ToArray();
        }
        #endregion

        #region private void SetSelectedIndices(int[] indices)
        private void SetSelectedIndices(int[] indices)
        {
            // Rejects an empty array and any array longer than the item count. With three items,
            // {0, 1, 2} passes this check, but {0, 0, 1, 2} does not.
            if (indices.Length == 0 || indices.Length > Values.Count)
            {
                throw new ArgumentOutOfRangeException("SelectedIndex");
            }
            foreach (int index in indices)
            {
                // Every index must lie in [0, Values.Count), so -1 cannot be used here to clear
                // the selection.
                if (index < 0 || index >= Values.Count)
                    throw new ArgumentOutOfRangeException("SelectedIndex");
            }
            // On a read-only field, valid input is checked but nothing is written and Changed is
            // left as it was.
            if (!this.ReadOnly)
            {
                this.DictionaryObject.SetEntry("I", new PdfArrayObject(indices));
                List<string> selectedValues = new List<string>();
                foreach (int i in indices)
                {
                    selectedValues.Add(Values[i].Value);
                }
                // Keeps "V" in step with the new "I". SetSelectedValues maps these values back to
                // their first matching indices, and when those equal what was just stored, it does
                // not call back into this method.
                SetSelectedValues(selectedValues.ToArray());
                this.Changed = true;
            }
        }
        #endregion

        #region private string[] GetSelectedValues()
        /// <summary>
        /// "V" may hold a single string or an array of strings, and the result takes the matching
        /// shape.
        /// </summary>
        private string[] GetSelectedValues()
        {
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
            if (DictionaryObject.ContainsKey("V"))
            {
                PdfObject value = CrossTable.GetObject(DictionaryObject["V"]);
                if (value is PdfStringObject)
                    result.Add((value as PdfStringObject).Value);
                else
                {
                    PdfArrayObject array = value as PdfArrayObject;
                    for (int i = 0; i < array.Count; i++)
                    {
                        PdfStringObject str = array[i] as PdfStringObject;
                        result.Add(str.Value);
                    }
                }
            }
            else
            {
                // Without "V", values come from the selected items; the -1 placeholder adds
                // nothing, so the result is empty.
                foreach (int i in this.SelectedIndex)
                {
                    if (i > -1)
                        result.Add(this.Values[i].Value);
                }
            }
            return result.ToArray();
        }
        #endregion

        #region private void SetSelectedValues(string[] values)
        /// <summary>
        /// For each requested string, scans the items in order and records the index of the first
        /// item whose Value matches. For example, items A, B, C with values {"C", "A"} give indices
        /// [2, 0].
        /// </summary>
        private void SetSelectedValues(string[] values)
        {
            List<int> indices = new List<int>();
            List<string> visitedValues = new List<string>();
            PdfImportedListItemCollection items = this.Values;
            int index;
            foreach (string s in values)
            {
                index = 0;
                foreach (PdfImportedListItem item in items)
                {
                    visitedValues.Add(item.Value);
                    if (item.Value == s)
                    {
                        indices.Add(index);
                        break;
                    }
                    index++;
                }
                // visitedValues holds every item value seen so far, so s is missing from it only
                // when no item has that value, and that case throws.
                if (!visitedValues.Contains(s))
                    throw new ArgumentOutOfRangeException("index");
            }

            int[] selectedIndex = GetSelectedIndices();
            bool isEqual = false;
            // The comparison is positional, so a stored [0, 2] does not equal [2, 0]. When the
            // lengths differ, isEqual stays false.
            if (selectedIndex.Length == indices.Count)
            {
                for (int i = 0; i < selectedIndex.Length; i++)
                {
                    isEqual = selectedIndex[i] == indices[i];
                    if (!isEqual)
                        break;
                }
            }

            // An empty values array skips this call, because SetSelectedIndices would reject it;
            // "I" is left unchanged in that case.
            if (!isEqual && indices.Count > 0)
                SetSelectedIndices(indices.ToArray());

            if (this.DictionaryObject.ContainsKey("V"))
            {
                PdfObject value = CrossTable.GetObject(this.DictionaryObject["V"]);

                // An existing single-string or null "V" keeps the single-string form, storing only
                // the first value. An empty input replaces it with an empty array.
                if (value == null || value is PdfStringObject)
                {
                    if (values.Length > 0)
                        this.DictionaryObject.SetString("V", values[0]);
                    else
                        this.DictionaryObject.SetEntry("V", new PdfArrayObject());
                }
                else
                {
                    // An existing array is cleared and refilled in place with the new values, then
                    // stored back under "V".
                    PdfArrayObject array = value as PdfArrayObject;
                    array.Clear();
                    foreach (string s in values)
                    {
                        array.Add(new PdfStringObject(s));
                    }
                    this.DictionaryObject.SetEntry("V", array);
                }
            }
            else
            {
                // With no prior "V", the array form is always written, even for a single value.
                PdfArrayObject array = new PdfArrayObject();
                foreach (string s in values)
                {
                    array.Add(new PdfStringObject(s));
                }
                DictionaryObject.SetEntry("V", array);
            }
            this.Changed = true;
        }
        #endregion

        #endregion

        #region Internal Methods

        #region internal PdfImportedListItemCollection GetItems()
        /// <summary>
        /// Builds one item per "Opt" entry, keeping the order of the entries. A plain string
        /// becomes display text with a null export value. A two-element array is read as [export,
        /// display], so ["a" "Apple"] gives display text "Apple" and export value "a".
        /// </summary>
        internal PdfImportedListItemCollection GetItems()
        {
            PdfImportedListItemCollection items = new PdfImportedListItemCollection(this);
            PdfArrayObject array = PdfImportedField.GetFieldEntry(DictionaryObject, CrossTable, "Opt", true) as PdfArrayObject;
            for (int i = 0, count = array.Count; i < count; i++)
            {
                PdfObject o = CrossTable.GetObject(array[i]);
                PdfImportedListItem newItem = null;
                if (o is PdfStringObject)
                {
                    PdfStringObject str = o as PdfStringObject;
                    newItem = new PdfImportedListItem(str.Value, null, this, CrossTable);
                }
                else
                {
                    PdfArrayObject pair = o as PdfArrayObject;
                    PdfStringObject exportValue = CrossTable.GetObject(pair[0]) as PdfStringObject;
                    PdfStringObject displayText = CrossTable.GetObject(pair[1]) as PdfStringObject;
                    newItem = new PdfImportedListItem(displayText.Value, exportValue.Value, this, CrossTable);
                }
                items.AddItem(newItem);
            }
            return items;
        }
        #endregion

        #endregion
    }
}
