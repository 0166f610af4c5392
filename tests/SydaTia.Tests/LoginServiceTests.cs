using SydaTia.Models.Request;
using SydaTia.ServiceLogic;
using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// LoginService's three logins against the API stand-in (the part of the login job that does not reach App).
    /// </summary>
    [Collection("ApiServer")]
    public class LoginServiceTests
    {
        private readonly LoginService service = new LoginService();

        [Fact]
        public void PasswordLogin()
        {
            // The password is sent as its MD5 hash, and the user keeps that hash as LoginPass.
            string hash = BaseTokenDataModel.MD5Hash("alice123");

            Assert.True(service.Login("alice", hash, out var user, out string error));
            Assert.Equal(hash, user.LoginPass);
            Assert.Equal("Alice Chen", user.NickName);
            Assert.Equal("81200000001", user.PmiId);
            Assert.False(user.IsShareUser);
            // On success the error is empty, not null.
            Assert.Equal("", error);
        }

        [Fact]
        public void WrongPasswordIsRefusedWithTheServersMessage()
        {
            Assert.False(service.Login("alice", BaseTokenDataModel.MD5Hash("alice124"), out var user, out string error));
            // A refusal gives no user and passes the server's message through unchanged.
            Assert.Null(user);
            Assert.Equal("Wrong user name or password", error);
        }

        [Fact]
        public void SingleSignOn()
        {
            // The token is the MD5 of "uid|company|key|timestamp". GetActiveTimeStamp supplies a
            // current timestamp.
            string timeStamp = BaseTokenDataModel.GetActiveTimeStamp().ToString();
            string token = BaseTokenDataModel.MD5Hash("u1002|acme|YOUR_VIRTUAL_USER_AUTH_KEY|" + timeStamp);

            Assert.True(service.SingleLoginByParameters("u1002", "acme", "Bob Li", timeStamp, token, out var user));
            Assert.Equal("bob", user.LoginName);
            Assert.True(user.IsShareUser);
        }

        [Fact]
        public void LoginByMeetingNumberLogsInItsHost()
        {
            // The meeting number resolves to its host's account, which logs in in concurrent mode.
            Assert.True(service.LoginByMeetingNumber("81234599002", out var user));
            Assert.Equal("frank", user.LoginName);
            Assert.True(user.IsConcurrentMode);
        }
    }
}
