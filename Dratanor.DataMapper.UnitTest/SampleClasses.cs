/*
 * Plain property classes the mapper fills from rows. A Customer holds its Orders, an Order holds
 * its LineItems, and an OrderDetail holds one Product.
 */
using System;
using System.Collections;

namespace Dratanor.DataMapper.UnitTest
{
    /// <summary>
    /// The sample database's rows as the mapping in Mapping.xml builds them.
    /// </summary>
    public class Customer
    {
        public string CustomerID { get; set; }
        public string CompanyName { get; set; }
        /// <summary>
        /// Starts as an empty ArrayList, so a customer whose orders are not loaded, such as under a
        /// lazy mapping, still has a list with Count 0.
        /// </summary>
        public IList Orders { get; set; } = new ArrayList();
    }

    public class Order
    {
        public int OrderID { get; set; }
        public string CustomerID { get; set; }
        public int? EmployeeID { get; set; }
        public DateTime? OrderDate { get; set; }
        public IList LineItems { get; set; } = new ArrayList();
    }

    public class OrderDetail
    {
        public int OrderID { get; set; }
        public short Quantity { get; set; }
        public Product ProductItem { get; set; }
    }

    public class Product
    {
        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public decimal UnitPrice { get; set; }
    }
}
