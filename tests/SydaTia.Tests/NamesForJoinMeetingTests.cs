using System.IO;
using SydaTia.Models.Request;
using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// The names a login joins meetings under, kept in NamesToJoinMeeting.json of the app folder.
    /// </summary>
    public class NamesForJoinMeetingTests
    {
        [Fact]
        public void SettingANameKeepsTheNamesSavedBefore()
        {
            // The file sits in the app folder and is overwritten here, so entries from an earlier
            // run are replaced.
            string profilePath = $"{BrisaLinInitTask.AppPath}\\NamesToJoinMeeting.json";
            // Ids are stored as the MD5 of the login name plus salt, so GetName("alice") can find
            // an entry written straight to the file.
            File.WriteAllText(profilePath, "[{\"Id\":\"" + BaseTokenDataModel.MD5Hash("alice" + "YOUR_SALT") + "\",\"Name\":\"Alice\"}]");

            NamesForJoinMeeting.SetName("bob", "Bob");

            // SetName rewrites the whole file and must carry earlier entries over rather than
            // replace them.
            Assert.Contains("\"Alice\"", File.ReadAllText(profilePath));
            Assert.Equal("Alice", NamesForJoinMeeting.GetName("alice"));
            Assert.Equal("Bob", NamesForJoinMeeting.GetName("bob"));
        }
    }
}
