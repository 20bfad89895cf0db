/*
 * Checks that LoggerManager delivers error and info entries to the logging service, and that an
 * error log call still returns when the service never answers.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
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
            // A fresh GUID in each message makes the checks match only this run's entries, not
            // earlier ones in the shared service log.
            string mark = Guid.NewGuid().ToString();
            LoggerManager.ErrorLog("disk full " + mark);
            // InfoLog returns a task, and Wait makes its entry arrive before the log is read.
            // ErrorLog is not waited on, so its entry must already be delivered when it returns.
            LoggerManager.InfoLog("synced " + mark).Wait();
            Assert.Contains("error: disk full " + mark, Session.ServiceLog());
            Assert.Contains("info: synced " + mark, Session.ServiceLog());
        }

        [Fact]
        public void ErrorLog_GivesUpOnAServiceThatNeverAnswers()
        {
            // Port 0 gives a free port, and the listener accepts connections but never replies.
            // Running ErrorLog under Task.Run lets the test fail after 30 seconds instead of
            // hanging, and finally stops the listener either way.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                var call = Task.Run(() => LoggerManager.ErrorLog("disk full", "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port));
                Assert.True(call.Wait(TimeSpan.FromSeconds(30)));
            }
            finally
            {
                silent.Stop();
            }
        }
    }
}
