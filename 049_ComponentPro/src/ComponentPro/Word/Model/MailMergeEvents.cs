// Written from its callers (049's MailMerge and EnumerableMailMergeDataSource): no part holds them.
using System;
using System.Collections.Generic;

namespace ComponentPro.Word
{
    /// <summary>
    /// Handles MailMerge.MergeField: a merge field is about to take its value.
    /// </summary>
    public delegate void MergeFieldEventHandler(object sender, MergeFieldEventArgs args);

    /// <summary>
    /// Handles MailMerge.MergeImageField: an image merge field is about to take its value.
    /// </summary>
    public delegate void MergeImageFieldEventHandler(object sender, MergeImageFieldEventArgs args);

    /// <summary>
    /// A merge field, its value and where the merge stands; a handler may set the text the field takes.
    /// </summary>
    public class MergeFieldEventArgs : EventArgs
    {
        private readonly WordDocument document;
        private readonly string groupName;
        private readonly int rowIndex;
        private readonly MergeField mergeField;
        private readonly object fieldValue;
        private string text;

        public MergeFieldEventArgs(WordDocument doc, string groupName, int rowIndex, MergeField field, object value)
        {
            document = doc;
            this.groupName = groupName;
            this.rowIndex = rowIndex;
            mergeField = field;
            fieldValue = value;
            text = value == null ? string.Empty : value.ToString();
        }

        /// <summary>Gets the document.</summary>
        public WordDocument Document
        {
            get { return document; }
        }

        /// <summary>Gets the name of the group being merged (empty for a plain merge).</summary>
        public string GroupName
        {
            get { return groupName; }
        }

        /// <summary>Gets the index of the data row.</summary>
        public int RowIndex
        {
            get { return rowIndex; }
        }

        /// <summary>Gets the merge field.</summary>
        public MergeField CurrentMergeField
        {
            get { return mergeField; }
        }

        /// <summary>Gets the name of the merge field.</summary>
        public string FieldName
        {
            get { return mergeField.FieldName; }
        }

        /// <summary>Gets the value of the data source's field.</summary>
        public object FieldValue
        {
            get { return fieldValue; }
        }

        /// <summary>Gets or sets the text the field takes.</summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
    }

    /// <summary>
    /// An image merge field: a handler gives the image, or the text the field takes, or skips it.
    /// </summary>
    public class MergeImageFieldEventArgs : MergeFieldEventArgs
    {
        private bool useText;
        private bool skip;

        public MergeImageFieldEventArgs(WordDocument doc, string groupName, int rowIndex, MergeField field, object value)
            : base(doc, groupName, rowIndex, field, value)
        {
        }

        /// <summary>Gets or sets whether the field takes Text rather than an image.</summary>
        public bool UseText
        {
            get { return useText; }
            set { useText = value; }
        }

        /// <summary>Gets or sets whether the field is left as it is.</summary>
        public bool Skip
        {
            get { return skip; }
            set { skip = value; }
        }

        /// <summary>The image the field takes.</summary>
        internal c_XYA c_XYA { get; set; }
    }

    /// <summary>
    /// A data source a merge reads row by row.
    /// </summary>
    public interface IMailMergeDataSource
    {
        string GroupName { get; }

        int CurrentIndex { get; }

        int RowCount { get; }

        bool IsEof { get; }

        bool IsLastRow { get; }

        string[] FieldNames { get; }

        void Reset();

        bool MoveNext();

        object GetValue(string fieldName);
    }

    /// <summary>
    /// The tables of a nested group merge, found by their group names.
    /// </summary>
    public class MailMergeDataSet
    {
        private readonly List<MailMergeDataTable> tables = new List<MailMergeDataTable>();

        /// <summary>Gets the tables.</summary>
        public List<MailMergeDataTable> DataSet
        {
            get { return tables; }
        }

        /// <summary>Adds a table.</summary>
        public void Add(MailMergeDataTable table)
        {
            tables.Add(table);
        }

        /// <summary>Removes every table.</summary>
        public void Clear()
        {
            tables.Clear();
        }

        /// <summary>The table of the group name, or null.</summary>
        internal MailMergeDataTable FindTable(string groupName)
        {
            return tables.Find(delegate(MailMergeDataTable t) { return t.GroupName == groupName; });
        }

        /// <summary>Removes the tables of the group name.</summary>
        internal void RemoveTables(string groupName)
        {
            tables.RemoveAll(delegate(MailMergeDataTable t) { return t.GroupName == groupName; });
        }
    }
}
