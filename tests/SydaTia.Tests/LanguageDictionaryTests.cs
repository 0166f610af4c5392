using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// The language dictionaries src/Langs/zh_cn.xaml and en_us.xaml, read as XML from the source tree:
    /// every key the code looks up is in both, and both hold the same keys.
    /// </summary>
    public class LanguageDictionaryTests
    {
        /// <summary>Keys the code builds at run time (InviteInMeeting call-out states, MyAppointmentControl, ConferenceService).</summary>
        private static readonly string[] RuntimeKeys =
        {
            "inviteInMeeting_phoneCalling", "inviteInMeeting_phoneRinging", "inviteInMeeting_phoneAccepted", "inviteInMeeting_phoneSuccess",
            "inviteInMeeting_phoneFailedBusy", "inviteInMeeting_phoneFailedNotAvaiable", "inviteInMeeting_phoneFailedUserHangup",
            "inviteInMeeting_phoneFailedUnknownReason", "inviteInMeeting_phoneFailedNoAnswer", "inviteInMeeting_phoneFailedBlockNoHost",
            "inviteInMeeting_phoneFailedBlockHighRate", "inviteInMeeting_phoneFailedBlockTooFrequent", "inviteInMeeting_phoneCancelling",
            "inviteInMeeting_phoneCancelled", "inviteInMeeting_phoneCancelFailed", "inviteInMeeting_phoneTimeout",
            "inviteInMeeting_failedToCallout", "notAllowStartConf", "notAllowStartExpiredMeeting", "MeetingNumberNotExists",
        };

        /// <summary>
        /// x:Key is in the XAML language namespace, so the attribute must be looked up with it.
        /// </summary>
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        [Fact]
        public void BothDictionariesHoldEveryLookedUpKeyAndTheSameKeys()
        {
            string src = Path.Combine(FindRepoRoot(), "src");
            // Langs is left out because its x:Key definitions would land in definedInXaml and drop
            // every dictionary key from the wanted list. bin and obj hold build copies.
            var files = Directory.EnumerateFiles(src, "*.*", SearchOption.AllDirectories)
                .Where(f => (f.EndsWith(".cs") || f.EndsWith(".xaml")) && !Regex.IsMatch(f, @"[\\/](bin|obj|Langs)[\\/]"))
                .Select(File.ReadAllText).ToList();
            // Matches FindResource("key") in code and {DynamicResource key} in XAML. Only one
            // group matches per hit, so joining both groups gives the key.
            var lookup = new Regex(@"FindResource\(\s*""([^""]+)""\s*\)|\{DynamicResource\s+([^}\s]+)\s*\}");
            // Keys defined by an x:Key outside Langs are local resources, not language strings,
            // and are not required in the dictionaries.
            var definedInXaml = new HashSet<string>(files.SelectMany(t => Regex.Matches(t, @"x:Key=""([^""]+)""").Cast<Match>().Select(m => m.Groups[1].Value)));
            var wanted = files.SelectMany(t => lookup.Matches(t).Cast<Match>().Select(m => m.Groups[1].Value + m.Groups[2].Value))
                .Where(k => !definedInXaml.Contains(k)).Concat(RuntimeKeys).Distinct().ToList();
            // A floor of 150 catches a scan that quietly found almost nothing, for example after a
            // wrong src path or a broken pattern.
            Assert.True(wanted.Count > 150, "the scan found only " + wanted.Count + " keys");

            var zh = Load(Path.Combine(src, "Langs", "zh_cn.xaml"));
            var en = Load(Path.Combine(src, "Langs", "en_us.xaml"));
            var missing = wanted.Where(k => !zh.ContainsKey(k) || !en.ContainsKey(k)).ToList();
            Assert.True(missing.Count == 0, "missing from a dictionary: " + string.Join(", ", missing));
            // Both dictionaries must hold the same key set, so a key added to only one fails here.
            Assert.Equal(zh.Keys.OrderBy(k => k), en.Keys.OrderBy(k => k));
            // a string.Format template in one language is one in the other
            var formatMismatch = zh.Keys.Where(k => zh[k].Contains("{0}") != en[k].Contains("{0}")).ToList();
            Assert.True(formatMismatch.Count == 0, "{0} in one language only: " + string.Join(", ", formatMismatch));
        }

        private static Dictionary<string, string> Load(string path)
        {
            // Each top-level element's x:Key maps to its text. A repeated key makes ToDictionary
            // throw.
            return XDocument.Load(path).Root.Elements().ToDictionary(e => (string)e.Attribute(X + "Key"), e => e.Value);
        }

        /// <summary>
        /// Walks up from the test output folder to the first folder holding SydaTia.sln.
        /// </summary>
        private static string FindRepoRoot()
        {
            var dir = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "SydaTia.sln")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }
    }
}
