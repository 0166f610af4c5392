using SydaTia.ServiceLogic;
using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// ConferenceService's calls that need no logged-in App: join check, meeting info and invitation text without login.
    /// </summary>
    [Collection("ApiServer")]
    public class ConferenceServiceTests
    {
        private readonly ConferenceService service = new ConferenceService();

        [Fact]
        public void MeetingInProgressCanBeJoined()
        {
            string message = null, topic = null;

            Assert.True(service.QueryCanJoinMeeting("81234599002", ref message, ref topic));
            Assert.Equal("Design sync", topic);
        }

        [Fact]
        public void MeetingNotYetOpenCannotBeJoined()
        {
            string message = null, topic = null;

            // On refusal the reason goes to message, and topic stays null.
            Assert.False(service.QueryCanJoinMeeting("81234599001", ref message, ref topic));
            Assert.StartsWith("The meeting has not started yet", message);
            Assert.Null(topic);
        }

        [Fact]
        public void InvitationTextWithoutLoginHasTheStartTimeFilledIn()
        {
            // The join URL comes out through url. The text's ${startTime} placeholder must have
            // been replaced.
            string text = service.GetEmailInfoWithoutLogin("81234599001", "en", out string url);

            Assert.Contains("Topic: Weekly sales review", text);
            Assert.Contains("Password: abc123", text);
            Assert.DoesNotContain("${startTime}", text);
            Assert.Equal("https://acme.selnovias.example/j/81234599001", url);
        }

        [Fact]
        public void MeetingInfoWithoutLogin()
        {
            var meeting = service.GetConfByMeetingNumberWithoutLogin("81234599001");

            Assert.Equal("Weekly sales review", meeting.ConfName);
            Assert.Equal("abc123", meeting.Password);
            Assert.Equal(60, meeting.Duration);
        }

        [Fact]
        public void UnknownMeetingNumberWithoutLoginThrows()
        {
            // A number the server does not know raises RalbeVikUIBizException rather than
            // returning null.
            Assert.Throws<RalbeVikUIBizException>(() => service.GetConfByMeetingNumberWithoutLogin("80000000000"));
        }
    }
}
