/*
 * Reads customers through the mapper and walks the loaded object graph. Load fetches one Customer
 * by key, and Find<Customer> runs a named command. displayCustomerInfo prints each customer's
 * orders, their line items and the product data. testLoad also asserts the company name returned
 * for key ALFKI.
 */
using System;
using System.Collections;
using System.Collections.Generic;


using Dratanor.Common;
using Dratanor.Mapping;

using NUnit.Framework;


namespace Dratanor.DataMapper.UnitTest
{
    [TestFixture]
    public class testQuery
    {
        private IDataMapper mapper = null;

        [SetUp]
        public void SetUp()
        {
            mapper = DataManager.Instance.Create();
        }

        [Test]
        public void testLoad()
        {
            Customer customer = (Customer)mapper.Load(typeof(Customer), "ALFKI");
            Assert.AreEqual("Alfreds Futterkiste", customer.CompanyName);
            displayCustomerInfo(customer);
        }

        [Test]
        public void testFind() 
        {
            Criteria crit = new Criteria();
            // Only CommandName is set; CommandType keeps whatever default Criteria gives it.
            crit.CommandName = "getCustomers";
            IList<Customer> customers = mapper.Find<Customer>(crit);
            foreach ( Customer customer in customers )
            {
                displayCustomerInfo(customer);
            }
        }

        private void displayCustomerInfo(Customer customer)
        {
            IList orders = customer.Orders;
            Console.WriteLine(" CustomerID: " + customer.CustomerID);
            Console.WriteLine(" CompanyName: " + customer.CompanyName);

            foreach (Order order in customer.Orders)
            {
                Console.WriteLine("\t OrderId: " + order.OrderID);
                // OrderDate is nullable, so it is checked before .Value, which would throw for an
                // order with no date.
                if (order.OrderDate != null)
                {
                    Console.WriteLine("\t OrderDate: " + order.OrderDate.Value.ToShortDateString());
                }

                // ProductItem is dereferenced with no check, so a line item without a product
                // throws NullReferenceException here.
                foreach (OrderDetail line in order.LineItems)
                {
                    Console.WriteLine("\t\t ProductID: " + line.ProductItem.ProductId);
                    Console.WriteLine("\t\t ProductName: " + line.ProductItem.ProductName);
                    Console.WriteLine("\t\t Quantity: " + line.Quantity);
                    Console.WriteLine("\t\t Price: " + line.ProductItem.UnitPrice);
                    Console.WriteLine("");
                }
            }
        }
    }
}
