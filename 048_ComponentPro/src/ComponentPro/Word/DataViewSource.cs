/*
 * Walks the rows of a DataView with the same cursor as the other sources: position starts at -1,
 * c_RM4 advances it and c_SM4 reads a named column of the current row. The count and the rows
 * follow the view, so its filter and sort order decide which rows are seen and in what order.
 * Column names come from the underlying table.
 */
using System.Data;

namespace ComponentPro.Word
{
    class DataViewSource : c_T0A
    {
        private int position = -1;
        private DataView view;
        private DataTable table;
        private DataRow row;
        private string[] columnNames;

        public DataViewSource(DataView dataView)
        {
            view = dataView;
            table = dataView.Table;
            LoadColumnNames(table);
        }

        public int c_OM4
        {
            get { return position; }
        }

        public int c_ZM2
        {
            get 
            {
                if (view == null)
                {
                    return 1;
                }
                return view.Count; 
            }
        }

        public string c_PM4
        {
            get 
            {
                if (view == null)
                {
                    return "";
                }
                return view.Table.TableName; 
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

        protected DataRow CurrentRow
        {
            get
            {
                if (position < c_ZM2)
                {
                    if (view == null)
                    {
                        return row;
                    }
                    // The view index is mapped back to the table row, so a filtered view at
                    // position 0 returns whichever table row the view lists first.
                    return view[position].Row;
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
        /// Returns null past the end; an unknown column name goes straight to the DataRow indexer,
        /// which throws for it.
        /// </summary>
        public object c_SM4(string columnName)
        {
            DataRow row = CurrentRow;
            if (row == null)
            {
                return null;
            }
            return row[columnName];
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
                columnNames[i] = table.Columns[i].ColumnName;
            }
        }
    }
}
