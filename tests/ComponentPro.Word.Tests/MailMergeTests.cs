using System.Collections;
using System.Collections.Generic;
using ComponentPro.Word;
using Xunit;

namespace ComponentPro.Word.Tests
{
    // The nested group merge (program 128) selects a group's child rows with "Property op Value" filters.
    public class MailMergeTests
    {
        public class Order
        {
            public int CustomerId { get; set; }
            public string Product { get; set; }
        }

        [Fact]
        public void ChildTableHoldsTheRowsWhosePropertyMatchesTheFilter()
        {
            var orders = new List<Order>
            {
                new Order { CustomerId = 5, Product = "Tea" },
                new Order { CustomerId = 7, Product = "Milk" },
                new Order { CustomerId = 5, Product = "Bread" },
            };
            var table = new MailMergeDataTable("Orders", orders);

            MailMergeDataTable child = table.FindChildTable("CustomerId = 5");
            Assert.Equal("Orders", child.GroupName);
            var products = new List<string>();
            IEnumerator rows = child.SourceData;
            while (rows.MoveNext())
                products.Add(((Order)rows.Current).Product);
            Assert.Equal(new[] { "Tea", "Bread" }, products);

            // The same table answers a second filter (its rows are read again from the start); no match gives none.
            Assert.NotNull(table.FindChildTable("CustomerId = 7"));
            Assert.Null(table.FindChildTable("CustomerId = 9"));
        }
    }
}
