using System;

using Dratanor.Common;
using Dratanor.Mapping;

using NUnit.Framework;

namespace Dratanor.DataMapper.UnitTest
{
    /// <summary>
    /// Under Mono, once System.Web's cache has started, a test AppDomain reads the runner's config
    /// instead of this assembly's. The mapper's connection and mapping are therefore read before any
    /// test runs, and the working folder is the test folder, where Dratanor.log4net lies.
    /// </summary>
    [SetUpFixture]
    public class MonoSetUp
    {
        [OneTimeSetUp]
        public void ReadConfiguration()
        {
            Environment.CurrentDirectory = TestContext.CurrentContext.TestDirectory;
            Criteria crit = new Criteria();
            crit.CommandName = "getCustomers";
            DataManager.Instance.Create().Find<Customer>(crit);
        }
    }
}
