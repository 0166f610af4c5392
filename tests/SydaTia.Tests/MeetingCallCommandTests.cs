using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// The IM call signalling text: "session~command~meeting[~password]".
    /// </summary>
    public class MeetingCallCommandTests
    {
        [Fact]
        public void TextRoundTripsWithAndWithoutPassword()
        {
            var call = new MeetingCallCommand { SessionID = "s1", CommandType = CallType.CM, MeetingID = "81234567890", MeetingPswd = "pw12" };
            // The fields are joined by '~' in the order session, command name, meeting, password.
            Assert.Equal("s1~CM~81234567890~pw12", call.ToTextMessage());

            var parsed = new MeetingCallCommand();
            parsed.ParseMessage(call.ToTextMessage());
            Assert.Equal(CallType.CM, parsed.CommandType);
            Assert.Equal("81234567890", parsed.MeetingID);
            Assert.Equal("pw12", parsed.MeetingPswd);

            var open = new MeetingCallCommand { SessionID = "s2", CommandType = CallType.CSC, MeetingID = "1" };
            // With no password the fourth field is left out entirely, with no trailing '~'.
            Assert.Equal("s2~CSC~1", open.ToTextMessage());
        }

        [Fact]
        public void MalformedTextIsIgnoredAndUnknownCommandIsInvalid()
        {
            var tooShort = new MeetingCallCommand();
            // With fewer than three fields nothing is parsed: SessionID stays null and the command
            // stays invalid.
            tooShort.ParseMessage("s1~CM");
            Assert.Null(tooShort.SessionID);
            Assert.Equal(CallType.InvalidCallType, tooShort.CommandType);

            var unknown = new MeetingCallCommand();
            // With three fields the session is still read even though the command name is unknown.
            unknown.ParseMessage("s1~HELLO~123");
            Assert.Equal("s1", unknown.SessionID);
            Assert.Equal(CallType.InvalidCallType, unknown.CommandType);
        }
    }
}
