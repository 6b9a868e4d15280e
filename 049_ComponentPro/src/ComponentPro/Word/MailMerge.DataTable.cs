/*
 * Wraps an enumerator of merge records under a group name, filters those records into a child
 * table by a property value, and defines the exception raised for bad merge field syntax.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace ComponentPro.Word
{
    public partial class MailMergeDataTable
    {
        private string _groupName;
        /// <summary>
        /// The enumerator, not the enumerable, is kept, so each scan must begin with Reset.
        /// </summary>
        private IEnumerator _sourceData;

        public string GroupName
        {
            get { return _groupName; }
        }

        public IEnumerator SourceData
        {
            get { return _sourceData; }
        }

        public MailMergeDataTable(string groupName, IEnumerable enumerable)
        {
            _groupName = groupName;
            _sourceData = enumerable.GetEnumerator();
        }

        internal MailMergeDataTable(string groupName, IEnumerator sourceData)
        {
            _groupName = groupName;
            _sourceData = sourceData;
        }

        /// <summary>
        /// The text is split on spaces into name, ignored word and value: "Id = 5" keeps records
        /// whose Id property prints as "5". Fewer than three parts throws, each record needs a
        /// public property of that name with a non-null value, and no match returns null.
        /// </summary>
        internal MailMergeDataTable FindChildTable(string type)
        {
            string[] parts = type.Split(' ');
            string propertyName = parts[0];
            string propertyValue = parts[2];
            MailMergeDataTable table = null;
            List<object> list = new List<object>();
            _sourceData.Reset();
            while (_sourceData.MoveNext())
            {
                PropertyInfo pi = _sourceData.Current.GetType().GetProperty(propertyName);
                object o = pi.GetValue(_sourceData.Current, null);
                if (propertyValue == o.ToString())
                {
                    list.Add(_sourceData.Current);
                }
            }
            if (list.Count > 0)
            {
                // The child table keeps this table's group name and enumerates only the matching
                // records.
                table = new MailMergeDataTable(GroupName, (IEnumerator)list.GetEnumerator());
            }
            return table;
        }
    }

    public class MailMergeException : Exception
    {
        /// <summary>
        /// Message used by the parameterless and inner-exception-only constructors.
        /// </summary>
        private const string c_defMsg = "Incorrect syntax of mail merge fields";
        
        public MailMergeException()
            : base(c_defMsg)
        {
        }

        public MailMergeException(Exception innerExc)
            : this(c_defMsg, innerExc)
        {
        }

        public MailMergeException(string message)
            : base(message)
        {
        }

        public MailMergeException(string message, Exception innerExc)
            : base(message, innerExc)
        {
        }
    }
}
