using System;
using System.Linq;
using System.Text.RegularExpressions;
using SydaTia.Models.Request;
using SydaTia.Service;
using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// RalbeVikWebAPI's calls that need no logged-in App, through BaseService, the native HTTP library and the API stand-in.
    /// </summary>
    [Collection("ApiServer")]
    public class RalbeVikWebAPITests
    {
        private readonly ApiServer.Server server;

        public RalbeVikWebAPITests(ApiServerFixture fixture)
        {
            server = fixture.Server;
        }

        /// <summary>A concurrent meeting of carol's (site acme, 50 seats in the pool) far from the seeded ones.</summary>
        private ApiServer.Meeting ConcurrentMeeting(int days, int seats)
        {
            // Each test builds its own meeting of carol's on a different day, so seeded meetings
            // stay untouched and meetings of separate tests never share the pool.
            var meeting = server.State.NewMeeting(server.State.FindUser("carol"), "concurrent");
            (meeting.ConfName, meeting.Start, meeting.Duration, meeting.Seats) = ("test", DateTime.UtcNow.Date.AddDays(days), 60, seats);
            return meeting;
        }

        [Fact]
        public void SiteADLoginCheckFollowsTheSite()
        {
            // The message is empty when the site allows domain login and carries the reason when
            // it does not.
            Assert.True(RalbeVikWebAPI.CheckSiteSupportADLogin("acme", out string message));
            Assert.Equal("", message);

            Assert.False(RalbeVikWebAPI.CheckSiteSupportADLogin("beta", out message));
            Assert.Equal("This site does not support domain account login", message);
        }

        [Fact]
        public void MeetingCommonInfoDescribesTheMeetingAndItsHost()
        {
            var info = RalbeVikWebAPI.GetMeetingCommonInfo("81234599002", "u1005");

            Assert.Equal("100", info.Status);
            Assert.Equal("Design sync", info.MeetingName);
            Assert.Equal(1u, info.IsConcurrentMode);
            Assert.Equal(1u, info.IsHost);
            Assert.Equal(10, info.Capacity);
            Assert.Equal("acme", info.SiteSign);
        }

        [Fact]
        public void ConcurrentMeetingLeftTimeCountsToTheEnd()
        {
            Assert.True(RalbeVikWebAPI.GetConcurrentMeetingLeftTime("81234599002", out int seconds));
            // The seeded meeting is expected to end 45 to 50 minutes from now; the range absorbs
            // time spent before the call.
            Assert.InRange(seconds, 45 * 60, 50 * 60);
        }

        [Fact]
        public void RemainingSeatsWithoutLoginLeaveOutOverlappingMeetings()
        {
            var meeting = ConcurrentMeeting(20, 7);
            // This meeting starts 30 minutes into the first one's 60 minutes, so the two overlap.
            ConcurrentMeeting(20, 4).Start = meeting.Start.AddMinutes(30);

            // Only the overlapping meeting's 4 seats are taken from the pool of 50, giving 46; the
            // queried meeting's own 7 are not subtracted.
            Assert.Equal(50 - 4, RalbeVikWebAPI.GetLeftConcurrentCountWithoutLogin(meeting.Number));
        }

        [Fact]
        public void IncreaseDurationAndCapacityExtendsTheMeeting()
        {
            var meeting = ConcurrentMeeting(10, 10);

            Assert.True(RalbeVikWebAPI.IncreaseMeetingDurationAndCapacity(meeting.Number, 30, 5, out var data));
            // 60 + 30 = 90 minutes and 10 + 5 = 15 seats.
            Assert.Equal(90, data.Duration);
            Assert.Equal(15, data.ConfParties);
            // The server's stored meeting must change as well, not just the returned data.
            Assert.Equal(15, meeting.Seats);
        }

        [Fact]
        public void IncreaseBeyondThePoolIsRefused()
        {
            var meeting = ConcurrentMeeting(11, 10);

            // 10 + 100 seats exceed the 50-seat pool; a refusal leaves data null and the seats
            // unchanged.
            Assert.False(RalbeVikWebAPI.IncreaseMeetingDurationAndCapacity(meeting.Number, 0, 100, out var data));
            Assert.Null(data);
            Assert.Equal(10, meeting.Seats);
        }

        [Fact]
        public void DialZeroWhenThePhoneIsOutsideTheGatewayCity()
        {
            // the host's site has its gateway in Shanghai; 1390... is Beijing, 1380... Shanghai
            Assert.True(RalbeVikWebAPI.CheckCellPhoneNumberNeedDialZero("81234599001", "13900001111"));
            Assert.False(RalbeVikWebAPI.CheckCellPhoneNumberNeedDialZero("81234599001", "13800001111"));
        }

        [Fact]
        public void SdkLoginInfoComesWithTheDecryptedPassword()
        {
            var sign = new BaseTokenDataModel("alice", BaseTokenDataModel.MD5Hash("alice123"));
            string token = sign.Token;

            var info = RalbeVikWebAPI.GetSdkLoginInfo("acme", "u1001", "alice", sign.TimeStamp, token, true);

            Assert.Equal("alice@acme", info.LoginName);
            Assert.Equal("Zpu1001", info.LoginPswd);
            Assert.Equal("zu1001", info.UserId);
        }

        [Fact]
        public void SdkLoginInfoWithABadTokenIsRefused()
        {
            // Signing with the hash of a wrong password makes the server reject the token, and the
            // call returns null instead of throwing.
            var sign = new BaseTokenDataModel("alice", BaseTokenDataModel.MD5Hash("wrong"));
            string token = sign.Token;

            Assert.Null(RalbeVikWebAPI.GetSdkLoginInfo("acme", "u1001", "alice", sign.TimeStamp, token, false));
        }

        [Fact]
        public void SmsCountryListIsServed()
        {
            var countries = RalbeVikWebAPI.GetSmsSupportedCountryList();

            Assert.Contains(countries, c => c.ISOCodes == "CHN" && c.CountryCode == "86");
        }

        [Fact]
        public void MobileBindingNeedsTheCodeFromTheSms()
        {
            const string phone = "13712345678";
            string erinHash = BaseTokenDataModel.MD5Hash("pass1234");
            Assert.False(RalbeVikWebAPI.GetUserByMobilePhoneNumber("CHN", phone));
            // Binding fails before a code has been verified.
            Assert.False(RalbeVikWebAPI.BindMobilePhoneNumber("erin", erinHash, "CHN", phone));

            Assert.True(RalbeVikWebAPI.SendVerificationCode("CHN", phone, out string codeId));
            // The six-digit code is taken from the last SMS the server sent to this phone.
            string code = Regex.Match(server.State.SmsOutbox.Last(s => s.Phone == phone).Text, @"\d{6}").Value;
            // A wrong code is refused first; the right one must still work afterwards.
            Assert.False(RalbeVikWebAPI.VerifyTheVerificationCode(codeId, "x" + code));
            Assert.True(RalbeVikWebAPI.VerifyTheVerificationCode(codeId, code));
            Assert.True(RalbeVikWebAPI.BindMobilePhoneNumber("erin", erinHash, "CHN", phone));

            Assert.True(RalbeVikWebAPI.GetUserByMobilePhoneNumber("CHN", phone));
            Assert.Equal(phone, server.State.FindUser("erin").Phone);
        }

        [Fact]
        public void WebcastInfoGivesTheMeetingsOwnStream()
        {
            var meeting = ConcurrentMeeting(12, 5);
            (meeting.DiyTuiliu, meeting.StreamUrl, meeting.StreamKey, meeting.LiveUrl) = (1, "rtmp://cdn.example/live", "key1", "https://cdn.example/w");

            var info = RalbeVikWebAPI.GetMeetingWebcastInfo(meeting.Number);

            Assert.Equal("rtmp://cdn.example/live", info.StreamUrl);
            Assert.Equal("key1", info.StreamKey);
            Assert.Equal("https://cdn.example/w", info.LiveUrl);
        }

        [Fact]
        public void NoServerListeningRaisesTheNetworkException()
        {
            // The port is read before stopping so that finally restarts the server where the later
            // tests in this collection expect it.
            int port = new Uri(Config.APIBaseUrl).Port;
            server.Stop();
            try
            {
                Assert.Throws<RalbeVikNetworkException>(() => RalbeVikWebAPI.GetMeetingCommonInfo("81234599002"));
            }
            finally
            {
                server.Start(port);
            }
        }
    }
}
