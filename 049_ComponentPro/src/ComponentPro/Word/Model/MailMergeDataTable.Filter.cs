// Written from its caller (049's MailMerge, which filters a nested group's table by its relation): no part holds it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace ComponentPro.Word
{
    public partial class MailMergeDataTable
    {
        /// <summary>
        /// The rows for which every condition of the relation holds ("A = B AND C = D", the current records'
        /// values already put in place of the %Group.Field% variables): a side that names a field of the row
        /// stands for the row's value, any other side for itself. The rows (none where no row matches) keep
        /// this table's group name.
        /// </summary>
        internal MailMergeDataTable FilterByRelation(string relation)
        {
            string[] conditions = relation.Split(new string[] { " AND ", " and " }, StringSplitOptions.RemoveEmptyEntries);
            List<object> rows = new List<object>();
            _sourceData.Reset();
            while (_sourceData.MoveNext())
            {
                object row = _sourceData.Current;
                bool match = true;
                foreach (string condition in conditions)
                {
                    int equals = condition.IndexOf('=');
                    if (equals < 0)
                    {
                        continue;
                    }
                    string left = ValueOf(row, condition.Substring(0, equals).Trim());
                    string right = ValueOf(row, condition.Substring(equals + 1).Trim());
                    if (left != right)
                    {
                        match = false;
                        break;
                    }
                }
                if (match)
                {
                    rows.Add(row);
                }
            }
            return new MailMergeDataTable(GroupName, (IEnumerator)rows.GetEnumerator());
        }

        /// <summary>
        /// The row's value of the field of the name (a data row's column, a property, or a data row view's
        /// column), or the text itself.
        /// </summary>
        private static string ValueOf(object row, string text)
        {
            System.Data.DataRow dataRow = row as System.Data.DataRow;
            if (dataRow != null)
            {
                return dataRow.Table.Columns.Contains(text) ? Convert.ToString(dataRow[text]) : text.Trim('\'', '"');
            }
            PropertyDescriptor property = TypeDescriptor.GetProperties(row)[text];
            if (property == null)
            {
                return text.Trim('\'', '"');
            }
            object value = property.GetValue(row);
            return value == null ? string.Empty : value.ToString();
        }
    }
}
