using System.Linq;
using SydaTia.ServiceLogic;
using SydaTia.ViewModels;
using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// Recent meeting numbers of the join box, kept in the user settings.
    /// </summary>
    public class MeetingHistoryTests
    {
        [Fact]
        public void KeepsTheTenNewestFirstAndFiltersByPrefix()
        {
            var service = new ConferenceService();
            // The history lives in the shared user settings, so each test clears it first.
            service.ClearMeetingIDHistory();
            for (int i = 0; i < 12; i++)
            {
                // i % 10 saves IDs ...00 and ...01 twice. Their second saves (topic10, topic11)
                // move them to the front and replace their names.
                ConferenceService.SaveHistoryMeetingID(new MeetingHistoryItem { MeetingID = "8100000000" + (i % 10), MeetingName = "topic" + i });
            }
            ConferenceService.SaveHistoryMeetingID(new MeetingHistoryItem { MeetingID = "72", MeetingName = "" });
            // An empty meeting ID is not saved.
            ConferenceService.SaveHistoryMeetingID(new MeetingHistoryItem { MeetingID = "", MeetingName = "ignored" });

            var all = service.GetHistoryConferenceIDs(null);
            // Eleven distinct IDs are cut to the ten newest. The order is 72, ...01, ...00, ...09
            // down to ...03, so ...02 is dropped.
            Assert.Equal(10, all.Count);
            Assert.Equal("72", all[0].MeetingID);
            // An empty name is kept as given.
            Assert.Equal("", all[0].MeetingName);
            Assert.Equal("topic11", all[1].MeetingName);
            Assert.Equal("72", service.GetLastSuccessStoredConferenceID());

            var filtered = service.GetHistoryConferenceIDs("81000000001");
            Assert.Equal(new[] { "topic11" }, filtered.Select(h => h.MeetingName));

            service.ClearMeetingIDHistory();
            Assert.Empty(service.GetHistoryConferenceIDs(null));
        }

        [Fact]
        public void SavingAKnownMeetingMovesItToTheFront()
        {
            var service = new ConferenceService();
            service.ClearMeetingIDHistory();
            ConferenceService.SaveHistoryMeetingID(new MeetingHistoryItem { MeetingID = "1", MeetingName = "a" });
            ConferenceService.SaveHistoryMeetingID(new MeetingHistoryItem { MeetingID = "2", MeetingName = "b" });
            ConferenceService.SaveHistoryMeetingID(new MeetingHistoryItem { MeetingID = "1", MeetingName = "a" });

            // Saving "1" again moves it ahead of "2" without adding a duplicate. An empty filter
            // returns everything.
            Assert.Equal(new[] { "1", "2" }, service.GetHistoryConferenceIDs("").Select(h => h.MeetingID));
        }
    }
}
