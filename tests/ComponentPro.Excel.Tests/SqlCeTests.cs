/*
 * Opens the Northwind database file shipped with the sample framework through the SqlCeConnection
 * the samples use. It checks that the samples' SQL text, parameters and result column types come
 * back as they expect. Query is the one read path: it fills a fresh DataTable through a
 * SqlCeDataAdapter, and each value is then read by column name and cast to an exact CLR type.
 * Every cast doubles as a type check, because unboxing to a different type throws. The last test
 * builds its connections by hand because it expects them to fail.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using Xunit;

namespace ComponentPro.Excel.Tests
{
    /// <summary>The SQL Server Compact replacement over the shipped Northwind file: its reading of the samples' SQL, parameters and column types.</summary>
    public class SqlCeTests
    {
        /// <summary>
        /// Fills a new DataTable with every row of the command's result; the caller keeps ownership
        /// of the command and its connection.
        /// </summary>
        private static DataTable Query(SqlCeCommand command)
        {
            var table = new DataTable();
            using (var adapter = new SqlCeDataAdapter(command))
            {
                adapter.Fill(table);
            }
            return table;
        }

        private static SqlCeConnection Open()
        {
            // A Windows path, as the samples join it.
            var connection = new SqlCeConnection("Data Source = " + ExcelTestSupport.TreePath("build/SampleFramework/ExcelCommonData") + "\\NorthwindIO.sdf");
            // The caller owns and disposes the open connection returned here.
            connection.Open();
            return connection;
        }

        [Fact]
        public void TopAndDatePartAreReadAsSqliteAndGiveSqlCompactTypes()
        {
            using (SqlCeConnection connection = Open())
            {
                // Sorting by OrderID descending and keeping two rows gives the two highest ids in
                // the file, 10253 then 10252.
                DataTable top = Query(new SqlCeCommand("SELECT DISTINCT top(2) OrderID FROM Orders ORDER BY OrderID DESC", connection));
                Assert.Equal(new[] { 10253, 10252 }, new[] { (int)top.Rows[0][0], (int)top.Rows[1][0] });

                DataTable years = Query(new SqlCeCommand(
                    "SELECT DISTINCT COUNT(Orders.OrderID) AS Orders, SUM([Order Subtotals].Subtotal) AS Sales, " +
                    "DATEPART(yyyy, ORDERS.SHIPPEDDATE) AS Year, DATEPART(qq, ORDERS.SHIPPEDDATE) AS Quarter " +
                    "FROM Orders INNER JOIN [Order Subtotals] ON Orders.OrderID = [Order Subtotals].OrderID " +
                    "WHERE (orders.shippeddate IS NOT NULL) GROUP BY DATEPART(yyyy, ORDERS.SHIPPEDDATE), DATEPART(qq, ORDERS.SHIPPEDDATE) " +
                    "ORDER BY Year, Quarter", connection));
                // Groups are ordered by Year then Quarter, so row 0 is the earliest: 1996 Q3, two
                // orders with subtotals of 266 and 1863.4. COUNT must come back as int and SUM as
                // decimal for the casts to hold.
                Assert.Equal(4, years.Rows.Count);
                DataRow first = years.Rows[0];
                Assert.Equal(2, (int)first["Orders"]);
                Assert.Equal(266m + 1863.4m, (decimal)first["Sales"]);
                Assert.Equal(1996, (int)first["Year"]);
                Assert.Equal(3, (int)first["Quarter"]);
                // The next group in order is Q4.
                Assert.Equal(4, (int)years.Rows[1]["Quarter"]);
            }
        }

        [Fact]
        public void ParametersAreBoundAndDeclaredTypesKept()
        {
            using (SqlCeConnection connection = Open())
            {
                var command = new SqlCeCommand("SELECT DISTINCT Invoices.* FROM Invoices WHERE Invoices.OrderID=@OrderID", connection);
                // AddWithValue takes the parameter type from the boxed int.
                command.Parameters.AddWithValue("@OrderID", 10250);
                DataTable invoice = Query(command);
                // The Invoices view gives two rows for order 10250, and the joined customer column
                // keeps its table-qualified name.
                Assert.Equal(2, invoice.Rows.Count);
                DataRow line = invoice.Rows[1];
                Assert.Equal("Hanari Carnes", (string)line["Customers.CompanyName"]);
                Assert.Equal(new DateTime(1996, 10, 8), (DateTime)line["OrderDate"]);
                // Quantity must be short, UnitPrice decimal and Discount float, as declared; any
                // other type makes the unboxing cast throw.
                Assert.Equal((short)15, (short)line["Quantity"]);
                Assert.Equal(16.8m, (decimal)line["UnitPrice"]);
                Assert.Equal(0.15f, (float)line["Discount"]);

                // A value that only looks like SQL stays a value.
                var injected = new SqlCeCommand("SELECT OrderID FROM Orders WHERE CustomerID=@Customer", connection);
                // The quotes and OR travel inside the value, so they match no CustomerID and the
                // query returns no rows instead of every row.
                injected.Parameters.AddWithValue("@Customer", "VINET' OR '1'='1");
                Assert.Equal(0, Query(injected).Rows.Count);
            }
        }

        [Fact]
        public void AMissingDatabaseFileIsAnError()
        {
            // NewFolder gives a folder with no database in it, so the failure shows at Open rather
            // than at construction.
            var connection = new SqlCeConnection("Data Source = " + ExcelTestSupport.NewFolder() + "/none.sdf");
            Assert.ThrowsAny<Exception>(() => connection.Open());
            // A connection string with no Data Source is rejected as soon as the connection is
            // constructed.
            Assert.Throws<ArgumentException>(() => new SqlCeConnection("Persist Security Info = False"));
        }
    }
}
