using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using SydaTia.Models.Request;
using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// OperationLog's posting thread sends queued events to appapi/saveEventLog. (LogAsync itself reads App.UserName and
    /// cannot be compiled under Mono, so the test queues the event as LogAsync does and runs the thread.)
    /// </summary>
    [Collection("ApiServer")]
    public class OperationLogTests
    {
        private readonly ApiServer.Server server;

        public OperationLogTests(ApiServerFixture fixture)
        {
            server = fixture.Server;
        }

        [Fact]
        public void QueuedEventReachesTheServersEventLog()
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            // Reflection reaches the private queue and thread method by name, so renaming either
            // breaks this test only at run time.
            var queue = (List<SaveEventLogModel>)typeof(OperationLog).GetField("eventLogs", flags).GetValue(null);
            var post = (ThreadStart)Delegate.CreateDelegate(typeof(ThreadStart), typeof(OperationLog).GetMethod("PostLogThread", flags));
            // A fresh Guid picks out this event among others the shared server may already hold.
            string detail = Guid.NewGuid().ToString();
            queue.Add(new SaveEventLogModel("alice", BaseTokenDataModel.MD5Hash("alice123"))
            {
                Device = "Windows", AppName = "BVPro", AppVersion = "1.0.0", EventType = "login", EventDetail = detail
            });

            // A background thread does not keep the test process alive if posting never finishes.
            new Thread(post) { IsBackground = true }.Start();
            ApiServer.EventLog entry = null;
            // Posting is asynchronous, so poll up to 100 times at 100 ms, about 10 seconds, before
            // giving up.
            for (int i = 0; i < 100 && entry == null; i++, Thread.Sleep(100))
            {
                // ToArray reads a copy, since the server may add entries during the search.
                entry = server.State.EventLogs.ToArray().FirstOrDefault(e => e.EventDetail == detail);
            }

            Assert.NotNull(entry);
            Assert.Equal("alice", entry.LoginName);
            Assert.Equal("login", entry.EventType);
        }
    }
}
