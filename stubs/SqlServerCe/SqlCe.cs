// Stand-in for SQL Server Compact's ADO.NET provider (System.Data.SqlServerCe, Windows-only and not served): the
// connection, command, parameters and data adapter that samples 133 and 058's Northwind reports call. The database
// file (.sdf) is an SQLite database; queries run through Microsoft.Data.Sqlite. The SQL Server Compact forms those
// queries use and SQLite lacks are read as SQLite's: TOP(n) becomes LIMIT n and DATEPART(part, date) a function of
// the connection. A filled table gets the types SQL Server Compact gives: a column's declared type (int, smallint,
// money, real, datetime, nvarchar ...) sets its type; a computed column is Int32 for whole numbers and Decimal for
// others (as COUNT, DATEPART and sums of money are there).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : IDisposable
    {
        private readonly SqliteConnection _connection;

        static SqlCeConnection()
        {
            SQLitePCL.Batteries_V2.Init();
        }

        /// <summary>Takes "Data Source = file" (the file as a Windows path of the samples or this system's own).</summary>
        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
            string file = null;
            foreach (string pair in connectionString.Split(';'))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0 && pair.Substring(0, equals).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                {
                    file = pair.Substring(equals + 1).Trim();
                }
            }
            if (file == null) throw new ArgumentException("The connection string names no Data Source.", "connectionString");
            if (Path.DirectorySeparatorChar == '/') file = file.Replace('\\', '/');
            var builder = new SqliteConnectionStringBuilder { DataSource = file, Mode = SqliteOpenMode.ReadWrite };
            _connection = new SqliteConnection(builder.ToString());
        }

        public string ConnectionString { get; private set; }

        public ConnectionState State { get { return _connection.State; } }

        internal SqliteConnection Connection { get { return _connection; } }

        public void Open()
        {
            _connection.Open();
            _connection.CreateFunction("DATEPART", (string part, string value) => DatePart(part, value));
        }

        /// <summary>SQL Server Compact's DATEPART over SQLite's date text.</summary>
        private static int? DatePart(string part, string value)
        {
            if (value == null) return null;
            DateTime date = DateTime.Parse(value, CultureInfo.InvariantCulture);
            switch (part.ToLowerInvariant())
            {
                case "yyyy": case "yy": case "year": return date.Year;
                case "qq": case "q": case "quarter": return (date.Month + 2) / 3;
                case "mm": case "m": case "month": return date.Month;
                case "dd": case "d": case "day": return date.Day;
                case "dy": case "y": case "dayofyear": return date.DayOfYear;
                // Parts other than year, quarter, month, day and day of year throw here, whereas
                // SQL Server Compact's DATEPART also takes week, weekday, hour, minute, second and
                // millisecond.
                default: throw new SqlCeException("DATEPART does not take the part " + part + ".");
            }
        }

        public void Close()
        {
            _connection.Close();
        }

        public void Dispose()
        {
            _connection.Dispose();
        }
    }

    public class SqlCeException : Exception
    {
        public SqlCeException(string message) : base(message)
        {
        }

        public SqlCeException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public sealed class SqlCeParameter
    {
        public SqlCeParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public sealed class SqlCeParameterCollection : IEnumerable<SqlCeParameter>
    {
        private readonly List<SqlCeParameter> _items = new List<SqlCeParameter>();

        public SqlCeParameter AddWithValue(string parameterName, object value)
        {
            var parameter = new SqlCeParameter(parameterName, value);
            _items.Add(parameter);
            return parameter;
        }

        public int Count { get { return _items.Count; } }
        public SqlCeParameter this[int index] { get { return _items[index]; } }
        public IEnumerator<SqlCeParameter> GetEnumerator() { return _items.GetEnumerator(); }
        Collections.IEnumerator Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public sealed class SqlCeCommand : IDisposable
    {
        private static readonly Regex Top = new Regex(@"^(\s*SELECT\s+(?:DISTINCT\s+)?)TOP\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase);
        private static readonly Regex DatePart = new Regex(@"\bDATEPART\s*\(\s*([A-Za-z]+)\s*,", RegexOptions.IgnoreCase);
        private readonly SqlCeParameterCollection _parameters = new SqlCeParameterCollection();

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }
        public SqlCeConnection Connection { get; set; }
        public SqlCeParameterCollection Parameters { get { return _parameters; } }

        /// <summary>The command's text as SQLite reads it.</summary>
        internal static string ToSqlite(string commandText)
        {
            string text = DatePart.Replace(commandText, "DATEPART('$1',");
            Match top = Top.Match(text);
            if (top.Success)
            {
                text = top.Groups[1].Value + text.Substring(top.Length) + " LIMIT " + top.Groups[2].Value;
            }
            return text;
        }

        internal SqliteCommand Create()
        {
            SqliteCommand command = Connection.Connection.CreateCommand();
            command.CommandText = ToSqlite(CommandText);
            foreach (SqlCeParameter parameter in _parameters)
            {
                command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? DBNull.Value);
            }
            return command;
        }

        /// <summary>
        /// Does nothing in this stub, whereas SQL Server Compact's SqlCeCommand.Dispose releases
        /// the command's resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class SqlCeDataAdapter : IDisposable
    {
        private readonly SqlCeCommand _command;

        public SqlCeDataAdapter(string selectCommandText, SqlCeConnection connection)
            : this(new SqlCeCommand(selectCommandText, connection))
        {
        }

        public SqlCeDataAdapter(SqlCeCommand selectCommand)
        {
            _command = selectCommand;
        }

        public SqlCeCommand SelectCommand { get { return _command; } }

        /// <summary>Adds the query's rows to the table (its columns first, when it has none); returns the rows added.</summary>
        public int Fill(DataTable dataTable)
        {
            // The connection is used as the caller left it, so a closed one makes ExecuteReader
            // throw; an ADO.NET data adapter opens a closed connection for the fill and closes it
            // afterwards.
            using (SqliteCommand command = _command.Create())
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                var rows = new List<object[]>();
                Type[] types = null;
                while (reader.Read())
                {
                    if (types == null)
                    {
                        types = new Type[reader.FieldCount];
                        DataTable schema = reader.GetSchemaTable();
                        for (int i = 0; i < types.Length; i++) types[i] = ColumnType(reader, i, true.Equals(schema.Rows[i]["IsExpression"]));
                    }
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    rows.Add(values);
                }
                if (dataTable.Columns.Count == 0)
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // A query that returns no rows gives every new column the type string
                        // here, whereas an ADO.NET adapter takes each column's type from the
                        // result's schema.
                        dataTable.Columns.Add(reader.GetName(i), types == null ? typeof(string) : types[i]);
                    }
                }
                foreach (object[] values in rows)
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        // Values go to the table's columns by position, whereas an ADO.NET adapter
                        // matches them by column name and adds any columns the table lacks.
                        Type type = dataTable.Columns[i].DataType;
                        if (values[i] is DBNull || values[i].GetType() == type) continue;
                        values[i] = type == typeof(DateTime)
                            ? DateTime.Parse((string)values[i], CultureInfo.InvariantCulture)
                            : Convert.ChangeType(values[i], type, CultureInfo.InvariantCulture);
                    }
                    dataTable.Rows.Add(values);
                }
                return rows.Count;
            }
        }

        /// <summary>The type SQL Server Compact gives the column (see the file's head): a computed column's comes from
        /// its first value's storage class.</summary>
        private static Type ColumnType(SqliteDataReader reader, int ordinal, bool computed)
        {
            if (computed)
            {
                object value = reader.GetValue(ordinal);
                return value is long ? typeof(int) : value is double ? typeof(decimal) : value is byte[] ? typeof(byte[]) : typeof(string);
            }
            switch (reader.GetDataTypeName(ordinal).ToLowerInvariant())
            {
                case "int": case "integer": return typeof(int);
                case "smallint": return typeof(short);
                case "bigint": return typeof(long);
                case "tinyint": return typeof(byte);
                case "bit": return typeof(bool);
                case "money": case "numeric": case "decimal": return typeof(decimal);
                case "real": return typeof(float);
                case "float": return typeof(double);
                case "datetime": return typeof(DateTime);
                case "image": case "varbinary": return typeof(byte[]);
                default: return typeof(string);
            }
        }

        public void Dispose()
        {
        }
    }
}
