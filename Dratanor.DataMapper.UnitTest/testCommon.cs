/*
 * Checks two Dratanor.Common helpers: that an ERROR entry reaches Dratanor.log beside the tests,
 * and that the cache sets, gets, removes and expires entries.
 */
using System;
using System.IO;
using System.Threading;

using Dratanor.Common;

using NUnit.Framework;

namespace Dratanor.DataMapper.UnitTest
{
    [TestFixture]
    public class testCommon
    {
        [Test]
        public void testLoggingWritesThroughShippedConfiguration()
        {
            // A fresh GUID makes the marker unique, so an entry left by an earlier run cannot
            // satisfy the assertion.
            string marker = "marker " + Guid.NewGuid();
            DratanorLogging.Instance.Log(marker, DratanorLogging.LoggingType.ERROR);

            string log = Path.Combine(TestContext.CurrentContext.TestDirectory, "Dratanor.log");
            // FileShare.ReadWrite lets the log be opened while the logger may still hold it open
            // for writing.
            using (StreamReader reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                StringAssert.Contains("ERROR Dratanor.Common.DratanorLogging - " + marker, reader.ReadToEnd());
            }
        }

        [Test]
        public void testCacheSetGetRemoveAndExpiry()
        {
            Cache.SetCache("testCommon.key", "value");
            Assert.AreEqual("value", Cache.GetCache("testCommon.key"));
            // RemoveCache is expected to return the value it removed; the key must then read as
            // null.
            Assert.AreEqual("value", Cache.RemoveCache("testCommon.key"));
            Assert.IsNull(Cache.GetCache("testCommon.key"));

            Cache.SetCache("testCommon.key", "value", null, DateTime.Now.AddSeconds(1), System.Web.Caching.Cache.NoSlidingExpiration);
            Assert.AreEqual("value", Cache.GetCache("testCommon.key"));
            // Sleeping 1.5 s passes the 1 s absolute expiry set above, so the entry must be gone.
            Thread.Sleep(1500);
            Assert.IsNull(Cache.GetCache("testCommon.key"));
        }
    }
}
