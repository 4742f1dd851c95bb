/*
 * Tests the mapper's rules. An unknown command name raises MappingException, and a command mapped
 * with caching serves its rows from the cache. ObjectFactory groups flat rows into parents and
 * fills their subclass lists according to the relationship and the lazy-load flag. Each test gets
 * a fresh mapper from DataManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Dratanor.Common;
using Dratanor.Mapping;

using NUnit.Framework;

namespace Dratanor.DataMapper.UnitTest
{
    [TestFixture]
    public class testMapperRules
    {
        /// <summary>
        /// SetUp replaces this before every test, so work queued in one test never carries into the
        /// next.
        /// </summary>
        private IDataMapper mapper = null;

        [SetUp]
        public void SetUp()
        {
            mapper = DataManager.Instance.Create();
        }

        [Test]
        public void testUnknownCommandRaisesMappingException()
        {
            Criteria crit = new Criteria();
            crit.CommandName = "noSuchCommand";
            Assert.Throws<MappingException>(() => mapper.Find<Customer>(crit));
            // Load builds the name Product.Load, which is expected to be missing from the mapping
            // as well, so it fails the same way.
            Assert.Throws<MappingException>(() => mapper.Load(typeof(Product), 1));
        }

        [Test]
        public void testCachedCommandIsAnsweredFromCache()
        {
            Criteria crit = new Criteria();
            crit.CommandName = "getCustomers";
            // This Find fills the cache entry for getCustomers with no parameters, whose key
            // therefore has no parameter parts.
            int before = mapper.Find<Customer>(crit).Count;

            Criteria insert = new Criteria();
            insert.CommandName = "insert into customers (CustomerID, CompanyName) values (@CustomerID, 'Cache Test')";
            // Setting a CommandType makes BuildCommand run this text as given instead of looking
            // it up in the mapping.
            insert.CommandType = CommandType.Text;
            insert.AddParameter("@CustomerID", "CACHE");
            // ExecuteScalar runs the insert directly and does not touch the cached rows, which
            // therefore no longer match the table.
            mapper.ExecuteScalar(insert);
            try
            {
                // getCustomers is mapped with cache="true,15,M", so the new row is not seen yet
                Assert.AreEqual(before, mapper.Find<Customer>(crit).Count);
            }
            finally
            {
                // The same criteria is reused with its @CustomerID parameter, so the delete
                // removes the row added above.
                insert.CommandName = "delete from customers where CustomerID = @CustomerID";
                mapper.ExecuteScalar(insert);
            }
        }

        /// <summary>
        /// Rows are grouped into parents by contiguous runs of the class key; a subclass with a key
        /// takes one row per change of that key, a lazy root subclass is not loaded, and a
        /// many-to-many subclass is loaded for each parent.
        /// </summary>
        [Test]
        public void testGroupingAndLazyLoad()
        {
            ClassMapping order = new ClassMapping();
            order.ClassName = typeof(Order).FullName;
            order.ClassAssembly = "Dratanor.DataMapper.UnitTest";
            // Order's only field. The OrderID key that starts a new order comes from the Orders
            // mapping below.
            order.AddClassField(new PropertyMapping("OrderID", "OrderID", "", "", "", "", "", false, "SUBCLASS"));

            ClassMapping customer = new ClassMapping();
            customer.ClassName = typeof(Customer).FullName;
            customer.ClassAssembly = "Dratanor.DataMapper.UnitTest";
            customer.PrimaryKey = "CustomerID";
            customer.AddClassField(new PropertyMapping("CustomerID", "CustomerID", "", "", "", "", "", false, "ROOT"));
            // The fifth argument, OrderID, is the subclass key: within one customer, a new Order
            // starts only when OrderID changes from the previous row.
            customer.AddClassField(new PropertyMapping("Orders", null, "", order.ClassName, "OrderID", "", "ONE-TO-MANY", false, "ROOT"));
            customer.AddClassMapping(order.ClassName, order);

            IList rows = new ArrayList();
            // Five rows as (CustomerID, OrderID): A1, A1, A2, B3, A4.
            foreach (string[] row in new string[][] { new[] { "A", "1" }, new[] { "A", "1" }, new[] { "A", "2" }, new[] { "B", "3" }, new[] { "A", "4" } })
            {
                Hashtable data = new Hashtable();
                data["CustomerID"] = row[0];
                data["OrderID"] = row[1];
                rows.Add(data);
            }

            IList<Customer> customers = ObjectFactory.Instance.BuildGroupedCollections<Customer>(rows, customer);
            // Grouping follows contiguous runs, not distinct keys, so the last A row is not merged
            // into the first A run, giving A, B, A.
            Assert.AreEqual(new[] { "A", "B", "A" }, new[] { customers[0].CustomerID, customers[1].CustomerID, customers[2].CustomerID });
            // Rows A1, A1 and A2 give two orders, because the repeated OrderID 1 does not start a
            // new one.
            Assert.AreEqual(2, customers[0].Orders.Count);
            Assert.AreEqual(2, ((Order)customers[0].Orders[1]).OrderID);

            // Index 1 is the eager Orders mapping. It is replaced by the same mapping with
            // LazyLoad set to true.
            customer.ClassFields.RemoveAt(1);
            customer.AddClassField(new PropertyMapping("Orders", null, "", order.ClassName, "OrderID", "", "ONE-TO-MANY", true, "ROOT"));
            customers = ObjectFactory.Instance.BuildGroupedCollections<Customer>(rows, customer);
            // A lazy ROOT subclass is not loaded, so the list keeps its empty initial ArrayList.
            Assert.AreEqual(0, customers[0].Orders.Count);

            // every parent gets its many-to-many list, and the fields after that list are still set
            customer.ClassFields.Clear();
            // The list mapping comes before CustomerID, so the test shows whether the fields after
            // a many-to-many list are still set.
            customer.AddClassField(new PropertyMapping("Orders", null, "", order.ClassName, "OrderID", "", "MANY-TO-MANY", false, "ROOT"));
            customer.AddClassField(new PropertyMapping("CustomerID", "CustomerID", "", "", "", "", "", false, "ROOT"));
            customers = ObjectFactory.Instance.BuildGroupedCollections<Customer>(rows, customer);
            Assert.AreEqual("B", customers[1].CustomerID);
            // The B customer's many-to-many list holds the order from its own row, OrderID 3.
            Assert.AreEqual(3, ((Order)customers[1].Orders[0]).OrderID);
        }
    }
}
