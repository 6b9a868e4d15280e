/*
 * Copies every row of a data reader into memory as strings when constructed, then serves them
 * through a cursor: c_RM4 moves position forward from -1, c_SM4 reads a named column of the
 * current row, and c_YXB rewinds. Column names come from the reader's field names. The reader is
 * read through once in the constructor; after that it is only asked for the schema table name and
 * column ordinals.
 */
using System.Collections.Generic;
using System.Data;

namespace ComponentPro.Word
{
    class DataReaderSource : c_T0A
    {
        private int position = -1;
        private IDataReader reader;
        private List<List<string>> rows;
        private string[] columnNames;

        public DataReaderSource(IDataReader idataReader)
        {
            reader = idataReader;
            rows = new List<List<string>>();
            columnNames = new string[reader.FieldCount];
            for (int i = 0; i < reader.FieldCount; i++)
            {
                columnNames[i] = reader.GetName(i);
            }
            // Reads to the end and stores each value as its ToString text, so callers get strings
            // whatever the column type.
            while (reader.Read())
            {
                List<string> valueList =
                    new List<string>();
                for (int j = 0; j < reader.FieldCount; j++)
                {
                    valueList.Add(reader[j].ToString());
                }
                rows.Add(valueList);
            }
        }

        public int c_OM4
        {
            get { return position; }
        }

        public int c_ZM2
        {
            get { return rows.Count; }
        }

        public string c_PM4
        {
            get 
            {
                DataTable dataTable = reader.GetSchemaTable();
                return dataTable.TableName;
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

        protected List<string> CurrentRow
        {
            get
            {
                // Callers read only after c_RM4 has returned true; this check covers only
                // positions past the end.
                if (position < c_ZM2)
                {
                    if (rows == null)
                    {
                        return null;
                    }
                    return rows[position];
                }

                return null;
            }
        }

        public void c_YXB()
        {
            position = -1;
        }

        /// <summary>
        /// Moves at most one past the last row and returns whether a row is current. With 2 rows:
        /// -1→0 true, 0→1 true, 1→2 false, and then it stays at 2 and keeps returning false.
        /// </summary>
        public bool c_RM4()
        {
            if (position < c_ZM2)
            {
                position += 1;
            }
            return !c_JGG;
        }

        public object c_SM4(string columnName)
        {
            List<string> row = CurrentRow;
            if (row == null)
            {
                return null;
            }

            return row[reader.GetOrdinal(columnName)];
        }

        public string[] c_CGT
        {
            get { return columnNames; }
        }
    }
}
