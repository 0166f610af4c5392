// Stand-in for the platform web API (SydaTia's appapi/clientapi endpoints): in-memory state seeded from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace ApiServer
{
    /// <summary>A site (tenant) with its feature flags and concurrency pool.</summary>
    public class Site
    {
        public string SiteSign, Name, Domain = "selnovias.example", GatewayCity = "";
        public bool AdLogin, Im = true, Pstn, CallOut, AutoIncreaseCapacity;
        public int CcCapacity, MaxCapacity = 500, InitCapacity, Watermark, LiveStreaming, EnterpriseWebcast, CustomWebcast,
            Interpretation, MobileVerification, ForceModifyPwd, DisableInviteBySMS;
        public string SiteUrl => SiteSign + "." + Domain;
    }

    /// <summary>A user; Password holds md5hex(password). Mode: exclusive, shared or concurrent.</summary>
    public class User
    {
        public string LoginName, Password, UserId, NickName, Email = "", Site, DeptId = "", Mode = "shared", Phone = "", CountryCode = "",
            ImAccid, ImToken, TUserId, TToken, ZoomLoginName, ZoomPassword, ZoomUserId, ZoomToken, Zak, PmiId = "", ImgFile = "";
        public int PersonalRoom, IsFirst, ForceModifyPwd, IsSupportCreateNewUser;
        public bool IsBindPhone => Phone != "";
    }

    public class Dept
    {
        public uint Id, Parent;
        public string DeptName, Site;
    }

    /// <summary>A meeting room: shared by the site (Owner null) or held by a user.</summary>
    public class Room
    {
        public int RoomId, RoomParties, BeforeTime, ShareFlag;
        public string RoomName, Site, Owner, TUserId, TToken;
    }

    public class Terminal
    {
        public string RegistrationCode, TerminalName, Site;
    }

    public class CountryEntry
    {
        public string CountryCode, Country, IsoCodes;
    }

    /// <summary>A newer version on offer; its installer is a file beside the seed, served at BaseUrl/downloads/InstallerFile.</summary>
    public class VersionInfo
    {
        public string SystemName, ProductName, NewVersionId, UpdateTitle, UpdateTitleEN, UpdateMessage, UpdateMessageEN,
            Remarks, InstallerFile, FileMd5, RemindLevel;
        public byte[] Installer;
    }

    /// <summary>A meeting. Mode exclusive (personal room), shared (site room) or concurrent (site seat pool).</summary>
    public class Meeting
    {
        public string Number, Host, Mode, ConfName = "", HostKey = "", StreamUrl = "", StreamKey = "", LiveUrl = "";
        public uint ConfId, VirConfId;
        public int RoomId, OptionJbh = 1, OptionVideoHost = 1, OptionVideoParticipants = 1, Watermark, Interpretation, IsTuiliu, DiyTuiliu,
            Duration, BeforeTime, Seats, ConfType = 1, StartOffsetMinutes;
        public DateTime Start;
        public bool Instant, Permanent, Cancelled, Live;
        public HashSet<string> Invitees = new HashSet<string>(), Terminals = new HashSet<string>();
        public DateTime End => Permanent ? DateTime.MaxValue : Start.AddMinutes(Duration);
        public DateTime WindowStart => Permanent ? DateTime.MinValue : Start.AddMinutes(-BeforeTime);
        /// <summary>In progress: seeded as live and not over. There is no meeting server to say when a host starts or leaves
        /// a meeting, so only the seed makes one live.</summary>
        public bool InProgress(DateTime now) => Live && !Cancelled && now < End;
        /// <summary>Wire value of ConfStatus: Start 0, Progressing 1, Ended 2, Cancelled 3.</summary>
        public int Status(DateTime now) => Cancelled ? 3 : InProgress(now) ? 1 : now >= End ? 2 : 0;
    }

    public class SmsCode
    {
        public string Id, Phone, CountryCode, Code, Type;
        public DateTime Expires, VerifiedAt;
    }

    public class SmsMessage
    {
        public string Phone, CountryCode, Text;
        public DateTime Time;
    }

    public class EventLog
    {
        public string LoginName, Device, System, AppName, AppVersion, EventType, EventDetail;
        public DateTime Time;
    }

    /// <summary>All data of the stand-in, readable by tests in process.</summary>
    public class State
    {
        public const string VirtualUserAuthKey = "YOUR_VIRTUAL_USER_AUTH_KEY", TokenSalt = "YOUR_TOKEN_SALT",
            PhoneLookupKey = "YOUR_PHONE_LOOKUP_KEY", AesKey = "YOUR_AES_KEY_16B";

        public List<Site> Sites = new List<Site>();
        public List<User> Users = new List<User>();
        public List<Dept> Departments = new List<Dept>();
        public List<Room> Rooms = new List<Room>();
        public List<Terminal> Terminals = new List<Terminal>();
        public List<CountryEntry> Countries = new List<CountryEntry>();
        public List<VersionInfo> Versions = new List<VersionInfo>();
        public List<Meeting> Meetings = new List<Meeting>();
        public Dictionary<string, string> PhoneAreas = new Dictionary<string, string>();
        public int ContactsPageSize = 5, RemindMinutes = 10, SmsDailyLimit = 10;
        public List<SmsCode> SmsCodes = new List<SmsCode>();
        public List<SmsMessage> SmsOutbox = new List<SmsMessage>();
        public List<EventLog> EventLogs = new List<EventLog>();
        public Dictionary<string, byte[]> Logos = new Dictionary<string, byte[]>();
        private long seq;

        /// <summary>Reads a seed file (JSON with the lists above, camelCase).</summary>
        public static State Load(string path)
        {
            var serializer = JsonSerializer.Create(new JsonSerializerSettings());
            State state;
            using (var reader = new JsonTextReader(new StreamReader(path, Encoding.UTF8)))
                state = serializer.Deserialize<State>(reader);
            DateTime now = DateTime.UtcNow;
            now = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerMinute));
            foreach (var user in state.Users)
            {
                user.ImAccid = user.ImAccid ?? "im_" + user.UserId;
                user.ImToken = user.ImToken ?? Md5("im|" + user.UserId);
                user.TUserId = user.TUserId ?? "t" + user.UserId;
                user.TToken = user.TToken ?? Md5("t|" + user.UserId);
                user.ZoomLoginName = user.ZoomLoginName ?? user.LoginName + "@" + user.Site;
                user.ZoomPassword = user.ZoomPassword ?? "Zp" + user.UserId;
                user.ZoomUserId = user.ZoomUserId ?? "z" + user.UserId;
                user.ZoomToken = user.ZoomToken ?? Md5("z|" + user.UserId);
                user.Zak = user.Zak ?? Md5("zak|" + user.UserId);
                if (user.PmiId != "" && !state.Meetings.Any(m => m.Number == user.PmiId))
                    state.Meetings.Add(new Meeting { Number = user.PmiId, Host = user.LoginName, Mode = "exclusive", Permanent = true, RoomId = user.PersonalRoom,
                        ConfName = user.NickName + "'s meeting room", Seats = state.Rooms.FirstOrDefault(r => r.RoomId == user.PersonalRoom)?.RoomParties ?? 0, Start = now });
            }
            foreach (var version in state.Versions)
            {
                version.Installer = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), version.InstallerFile));
                version.FileMd5 = Md5(version.Installer);
            }
            foreach (var meeting in state.Meetings)
            {
                if (!meeting.Permanent)
                    meeting.Start = now.AddMinutes(meeting.StartOffsetMinutes);
                meeting.ConfId = (uint)(1000 + ++state.seq);
                meeting.VirConfId = (uint)(500000 + state.seq);
            }
            return state;
        }

        public static string Md5(string text) => Md5(Encoding.UTF8.GetBytes(text));

        public static string Md5(byte[] bytes)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>AES-128-ECB/PKCS7 with the client's key, Base64 (as PasswordCryptoAES.Decrypt reads it).</summary>
        public static string Aes(string text)
        {
            using (var aes = System.Security.Cryptography.Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(AesKey);
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;
                var bytes = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        public User FindUser(string loginName) => Users.FirstOrDefault(u => string.Equals(u.LoginName, loginName, StringComparison.OrdinalIgnoreCase));
        public Site SiteOf(User user) => Sites.First(s => s.SiteSign == user.Site);
        public Meeting FindMeeting(string number) => Meetings.FirstOrDefault(m => m.Number == number && number != null);
        public Room FindRoom(int id) => Rooms.FirstOrDefault(r => r.RoomId == id);

        public Meeting NewMeeting(User host, string mode)
        {
            var meeting = new Meeting { Host = host.LoginName, Mode = mode, ConfId = (uint)(1000 + ++seq), VirConfId = (uint)(500000 + seq) };
            for (long number = 81234500000L + seq; meeting.Number == null || FindMeeting(meeting.Number) != null; number++)
                meeting.Number = number.ToString();
            Meetings.Add(meeting);
            return meeting;
        }

        public string NextId(string prefix) => prefix + (++seq);

        /// <summary>True when [start1, end1) and [start2, end2) intersect.</summary>
        public static bool Overlaps(DateTime start1, DateTime end1, DateTime start2, DateTime end2) => start1 < end2 && start2 < end1;

        /// <summary>Active (not cancelled) timed meetings whose lead-in..end window meets [from, to).</summary>
        public IEnumerable<Meeting> ActiveIn(DateTime from, DateTime to) =>
            Meetings.Where(m => !m.Cancelled && !m.Permanent && Overlaps(m.WindowStart, m.End, from, to));

        /// <summary>Seats left in the site's concurrency pool over [from, to), not counting one meeting.</summary>
        public int RemainingSeats(Site site, DateTime from, DateTime to, string exceptNumber) =>
            site.CcCapacity - ActiveIn(from, to).Where(m => m.Mode == "concurrent" && m.Number != exceptNumber
                && FindUser(m.Host)?.Site == site.SiteSign).Sum(m => m.Seats);
    }
}
