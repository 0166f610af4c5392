using System;
using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// Login lock-out: after three failed tries an account is refused for 180 seconds.
    /// </summary>
    public class AccountManagerTests
    {
        [Fact]
        public void FourthTryWithinThreeMinutesIsRefused()
        {
            var manager = new AccountManager();
            manager.Init();
            // A new GUID-based name starts with no tries recorded by other tests.
            string name = "user-" + Guid.NewGuid().ToString("N");

            Assert.True(manager.AddAccount(name));
            // The upper-case form counts as the same account: this is its second try, so Times
            // reaches 3 with the next call.
            Assert.True(manager.AddAccount(name.ToUpperInvariant()));
            Assert.True(manager.AddAccount(name));
            Assert.False(manager.AddAccount(name));

            Assert.Equal(3, manager.GetAccountByID(name).Times);
            Assert.Contains(name, manager.GetDisabledAccounts());
            // The lock-out is per account, so another name is still accepted.
            Assert.True(manager.AddAccount("other-" + Guid.NewGuid().ToString("N")));
        }
    }
}
