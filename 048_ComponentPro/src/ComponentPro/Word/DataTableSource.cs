/*
 * Presents one of three inputs as the same cursor: a DataTable, a single DataRow counted as one
 * item, or a MailMergeDataTable whose SourceData enumerator yields data rows or plain objects.
 * Column names come from the table columns or, for plain objects, from the public properties of
 * the first item's type. c_RM4 advances position from -1, and c_SM4 reads a named value of the
 * current item, either through the row indexer or by reflection.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;

namespace ComponentPro.Word
{
    class DataTableSource : c_T0A
    {
        public DataTableSource(DataTable dataTable)
        {
            table = dataTable;
            LoadColumnNames(table);
        }

        private int position = -1;
        /// <summary>
        /// Stays 1 for the single-row constructor; the enumerator constructor sets it to 0 or to
        /// the counted items.
        /// </summary>
        private int itemCount = 1;
        private DataTable table;
        private DataRow row;
        private string[] columnNames;
        private string groupName;
        private IEnumerator enumerator;
        private Type itemType;

        public DataTableSource(DataRow dataRow)
        {
            row = dataRow;
            LoadColumnNames(dataRow.Table);
        }

        public int c_OM4
        {
            get { return position; }
        }

        public int c_ZM2
        {
            get 
            {
                if (table != null)
                {
                    return table.Rows.Count;
                }
                return itemCount;
            }
        }

        /// <summary>
        /// Null for the DataRow constructor, since groupName is set only by the MailMergeDataTable
        /// one.
        /// </summary>
        public string c_PM4
        {
            get
            {
                if (table != null)
                {
                    return table.TableName;
                }
                return groupName;
            }
        }

        public bool c_JGG
        {
            get { return position >= c_ZM2; }
        }

        public bool c_QM4
        {
            get
            {
                return position >= c_ZM2 - 1;
            }
        }

        /// <summary>
        /// In enumerator mode each read resets SourceData and replays MoveNext position+1 times, so
        /// position 2 takes three steps and lands on the third item; the enumerator must therefore
        /// support Reset.
        /// </summary>
        protected object CurrentItem
        {
            get
            {
                if (position < c_ZM2)
                {
                    if (enumerator != null)
                    {
                        enumerator.Reset();
                        for (int i = 0; i <= position; i++)
                        {
                            enumerator.MoveNext();
                        }
                        return enumerator.Current;
                    }
                    if (table != null)
                    {
                        return table.Rows[position];
                    }
                    
                    // Reached only when neither an enumerator nor a table is set, which is the
                    // DataRow constructor's case, so the same row is served.
                    return row;
                }

                return null;
            }
        }

        public void c_YXB()
        {
            position = -1;
        }

        public bool c_RM4()
        {
            if (position < c_ZM2)
            {
                position += 1;
            }
            return !c_JGG;
        }

        /// <summary>
        /// Data rows are indexed by column name. Other items are searched among the public
        /// properties of itemType for an exact, case-sensitive name match. Null is returned when
        /// nothing matches or there is no current item.
        /// </summary>
        public object c_SM4(string columnName)
        {
            if (CurrentItem is DataRow)
            {
                return (CurrentItem as DataRow)[columnName];
            }
            if (CurrentItem != null)
            {
                PropertyInfo[] propertyInfos = itemType.GetProperties();
                for (int index = 0, length = propertyInfos.Length;
                    index < length; index++)
                {
                    PropertyInfo propertyInfo = propertyInfos[index];
                    if (propertyInfo.Name == columnName)
                    {
                        return propertyInfo.GetValue(CurrentItem, null);
                    }
                }
            }

            return null;
        }

        public string[] c_CGT
        {
            get { return columnNames; }
        }

        void LoadColumnNames(DataTable dataTable)
        {
            columnNames = new string[dataTable.Columns.Count];
            for (int i = 0; i < columnNames.Length; i++)
            {
                columnNames[i] = dataTable.Columns[i].ColumnName;
            }
        }

        public DataTableSource(MailMergeDataTable dataTable)
        {
            groupName = dataTable.GroupName;
            // Moves onto the first item to learn its type; the type of that first item gives the
            // column names for all items. A list with none (a filter that kept no row) has no items.
            dataTable.SourceData.Reset();
            enumerator = dataTable.SourceData;
            if (!enumerator.MoveNext())
            {
                itemCount = 0;
                columnNames = new string[0];
                return;
            }
            itemType = enumerator.Current.GetType();
            // Data rows name their table's columns; other items their public properties.
            if (enumerator.Current is DataRow)
                LoadColumnNames(((DataRow)enumerator.Current).Table);
            else
                LoadColumnNames(enumerator);
            CountItems();
        }

        void LoadColumnNames(IEnumerator enumerator)
        {
            System.Collections.Generic.List<string> listColumn =
                new System.Collections.Generic.List<string>();
            PropertyInfo[] propertyInfos = itemType.GetProperties();
            for (int i = 0, length = propertyInfos.Length; i < length; i++)
            {
                listColumn.Add(propertyInfos[i].Name);
            }
            columnNames = listColumn.ToArray();
        }

        /// <summary>
        /// Starts at 1 for the item the constructor already moved onto, then adds one for each
        /// further successful MoveNext: with three items, two more succeed, giving 3. The closing
        /// Reset readies the enumerator for CurrentItem's replays.
        /// </summary>
        void CountItems()
        {
            itemCount = 1;
            while (enumerator.MoveNext())
            {
                itemCount += 1;
            }
            enumerator.Reset();
        }
    }
}
