using System;
using AlvoDex.Business.Concrete;
using Xunit;

namespace AlvoDex.Tests
{
    public class LoggerManagerTests
    {
        [Fact]
        public void ErrorLogAndInfoLog_ReachTheServiceWithTheirText()
        {
            Session.Use("TIGER");
            string mark = Guid.NewGuid().ToString();
            LoggerManager.ErrorLog("disk full " + mark);
            LoggerManager.InfoLog("synced " + mark).Wait();
            Assert.Contains("error: disk full " + mark, Session.ServiceLog());
            Assert.Contains("info: synced " + mark, Session.ServiceLog());
        }
    }
}
