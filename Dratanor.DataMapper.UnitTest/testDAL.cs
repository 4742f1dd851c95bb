/*
 * Exercises the mapper's raw command paths. Each test builds a Criteria that names a stored
 * procedure or SQL text and binds @CustomerID, then runs it through ExecuteReader, ExecuteDataSet
 * or ExecuteScalar. SetUp gives every test a fresh mapper from DataManager.Instance.Create. Only
 * the scalar test asserts a value; the other two just print the returned rows.
 */
using System;
using System.Data;
using NUnit.Framework;

using Dratanor.Common;
using Dratanor.Mapping;

namespace Dratanor.DataMapper.UnitTest
{
    [TestFixture]
    public class testDAL
    {
        private IDataMapper mapper = null;

        [SetUp]
        public void SetUp()
        {
            mapper = DataManager.Instance.Create();
        }


        [Test]
        public void testExecuteReader()
        {
            Criteria crit = new Criteria();
            // CommandName holds a procedure name here because CommandType is StoredProcedure; in
            // testExecuteScalar the same property holds SQL text instead.
            crit.CommandName = "Customers_GetSingle";
            crit.CommandType = CommandType.StoredProcedure;
            // The parameter name keeps its @ prefix, the same form the SQL text in
            // testExecuteScalar references.
            crit.AddParameter("@CustomerID", "ALFKI");

            // Disposing the reader closes it and, through CommandBehavior.CloseConnection, its
            // connection, also when reading a column throws.
            using (IDataReader result = mapper.ExecuteReader(crit))
            {
                while (result.Read())
                {
                    Console.Write("\tCustomer ID: " + result["CustomerId"]);
                    Console.Write("\tOrderID: " + result["OrderID"]);
                    Console.Write(Environment.NewLine);
                }
            }
        }

        [Test]
        public void testExecuteDataSet()
        {
            Criteria crit = new Criteria();
            crit.CommandName = "Customers_GetSingle";
            crit.CommandType = CommandType.StoredProcedure;
            crit.AddParameter("@CustomerID", "ALFKI");

            DataSet ds = mapper.ExecuteDataSet(crit);

            // Only the first table is read, and Tables[0] throws if the DataSet came back with no
            // tables.
            DataTable table = ds.Tables[0];
            foreach (DataRow row in table.Rows)
            {
                Console.Write("Customer ID: " + row["CustomerID"]);
                Console.Write("OrderID: " + row["OrderID"]);
                Console.Write(Environment.NewLine);
            }
        }

        [Test]
        public void testExecuteScalar() 
        {
            Criteria crit = new Criteria();
            crit.CommandName = "select companyname from customers where customerid = @CustomerID";
            crit.CommandType = CommandType.Text;
            crit.AddParameter("@CustomerID", "ALFKI");

            // The direct cast throws InvalidCastException if the value returned is DBNull; a null
            // result casts fine and then fails the assertion instead.
            string companyName = (string)mapper.ExecuteScalar(crit);
            Assert.AreEqual("Alfreds Futterkiste", companyName);
        }

    }
}
