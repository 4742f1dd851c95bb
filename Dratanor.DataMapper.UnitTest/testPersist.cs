/*
 * Tests hand Order and Customer objects to Create, Update or Delete and then call Persist, so each
 * write path is exercised together with a Persist call. SetUp builds a new mapper for every test.
 * Several tests reuse the customer key AAAAA. testBatch and testBatchDueTime issue all three
 * operations on that key before a single Persist.
 */
using System;

using Dratanor.Common;
using Dratanor.Mapping;

using NUnit.Framework;

namespace Dratanor.DataMapper.UnitTest
{
    [TestFixture]
    public class testPersist
    {
        private IDataMapper mapper = null;

        [SetUp]
        public void SetUp()
        {
            mapper = DataManager.Instance.Create();
        }

        [Test]
        public void testBulkInsert() 
        {
            // Controls how many Order objects are passed to Create before the one Persist; with
            // 100, the timed span covers 100 Create calls plus one Persist.
            int recordCount = 100;

            // Get start time
            DateTime dtStart = DateTime.Now;

            // Create and insert data here

            for (int i = 0; i < recordCount; i++)
            {
                Order rec = new Order();
                rec.CustomerID = "ALFKI";
                rec.EmployeeID = 7;
                // The date is read inside the loop, so the records can carry slightly different
                // times.
                rec.OrderDate = System.DateTime.Now;
                mapper.Create(rec);
            }

            // Persist is called once, after the loop, so the measured duration covers every Create
            // call and this one Persist.
            mapper.Persist();

            // Get end time
            DateTime dtEnd = DateTime.Now;

            // The two DateTime.Now readings give wall-clock time, so the figure also includes
            // anything else that ran in between.
            TimeSpan duration = dtEnd - dtStart; //Duration
            double dTimeInSeconds = duration.TotalSeconds; // Duration in seconds


            Console.WriteLine(recordCount + " records have been inserted");
            Console.WriteLine("Start Time: " + dtStart.ToLongTimeString());
            Console.WriteLine("End Time: " + dtEnd.ToLongTimeString());
            Console.WriteLine("Time Span: " + dTimeInSeconds + " seconds.");
            Console.WriteLine("---------------------------------------");
        }

        [Test]
        public void testNullable()
        {
            // Only CustomerID is set, so OrderDate (nullable, as testQuery's use of .Value shows)
            // stays unset when the record is persisted.
            Order record = new Order();
            record.CustomerID = "ALFKI";
            mapper.Create(record);
            mapper.Persist();
        }

        [Test]
        public void testInsert()
        {
            Customer record = new Customer();
            record.CustomerID = "AAAAA";
            record.CompanyName = "Sample Trading Company";

            mapper.Create(record);
            mapper.Persist();
        }
        [Test]
        public void testUpdate()
        {
            // A new object with the key from testInsert goes straight to Update with no Load
            // first, so it carries only the fields set here.
            Customer record = new Customer();
            record.CustomerID = "AAAAA";
            record.CompanyName = "Just for Fun, Inc.";

            mapper.Update(record);
            mapper.Persist();
        }
        [Test]
        public void testDelete()
        {
            // Delete takes the type and the key value rather than an object instance.
            mapper.Delete(typeof(Customer), "AAAAA");
            mapper.Persist();
        }

        [Test]
        public void testBatch()
        {
            Customer record = new Customer();
            record.CustomerID = "AAAAA";
            record.CompanyName = "Sample Trading Company";

            mapper.Create(record);

            // The same instance passed to Create is changed and then passed to Update, so both
            // calls refer to one object.
            record.CompanyName = "Sample Trading";
            mapper.Update(record);

            mapper.Delete(typeof(Customer), "AAAAA");
            mapper.Persist();
        }

        [Test]
        public void testBatchDueTime()
        {
            Customer record = new Customer();
            record.CustomerID = "AAAAA";
            record.CompanyName = "Sample Trading Company";

            mapper.Create(record);

            record.CompanyName = "Just For Fun, Inc.";
            mapper.Update(record);

            mapper.Delete(typeof(Customer), "AAAAA");

            // This overload passes a TimeSpan of 30 seconds (hours, minutes, seconds) along with
            // the Persist call.
            mapper.Persist(new TimeSpan(0,0,30));
        }
    }
}
