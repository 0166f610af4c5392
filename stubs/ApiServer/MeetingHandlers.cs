// Stand-in for the platform web API: meeting endpoints -- booking with the 104 topic, 202 overlap and
// 101 concurrent-seat rules, edits, cancellation (105 while in progress), join checks, invitation texts, reminders, extension.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    public partial class Server
    {
        #region Rules and shapes

        private static DateTime Now => DateTime.UtcNow;

        private Meeting RequireMeeting(string number)
        {
            var meeting = State.FindMeeting(number);
            if (meeting == null || meeting.Cancelled)
                throw Error("201", "Meeting not found or cancelled", "会议不存在或已取消");
            return meeting;
        }

        private Meeting RequireOwnMeeting(User user, string number)
        {
            var meeting = RequireMeeting(number);
            if (!SameText(meeting.Host, user.LoginName))
                throw Error("203", "You are not the host of this meeting", "您不是该会议的主持人");
            return meeting;
        }

        private static void CheckNotInProgress(Meeting meeting)
        {
            if (meeting.InProgress(Now))
                throw Error("105", "The meeting is in progress", "会议正在进行中");
        }

        private static void CheckHostKey(string key)
        {
            if (!string.IsNullOrEmpty(key) && !Regex.IsMatch(key, "^[a-zA-Z0-9]{6,10}$"))
                throw Error("103", "The meeting password must have 6 to 10 letters or digits", "会议密码须为6到10位字母或数字");
        }

        /// <summary>Validates topic (104), password, time and duration, and the host's own overlap (202); keeps the stored
        /// time when an edit sends no start or a zero duration.</summary>
        private (DateTime start, int duration, int before) CheckSlot(User user, Request request, bool instant, Meeting existing)
        {
            string name = request.String("confName");
            if (string.IsNullOrWhiteSpace(name) || name.Length > 128 || name.IndexOfAny("\\/:*?\"<>|".ToCharArray()) >= 0)
                throw Error("104", "The meeting topic is empty, longer than 128 characters or contains \\ / : * ? \" < > |", "会议主题为空、超过128个字符或含有非法字符");
            CheckHostKey(request.String("hostKey"));
            int before = request.Token("spanStartAhead", "beforeTime") != null
                ? Math.Max(0, request.Int("spanStartAhead", "beforeTime"))
                : existing?.BeforeTime ?? 0;
            if (existing != null && (request.String("startTime") == null || request.Int("duration") == 0))
                return (existing.Start, existing.Duration, before);
            DateTime start = RequireTime(request, "startTime");
            DateTime now = Now.AddTicks(-(Now.Ticks % TimeSpan.TicksPerSecond));
            int duration = request.Int("duration");
            if (instant && start < now)
                start = now;
            else if (start < now.AddMinutes(-5))
                throw Error("103", "The start time has passed", "开始时间已过");
            if (duration <= 0 || duration > 24 * 60)
                throw Error("103", "The duration must be 1 to 1440 minutes", "会议时长须为1到1440分钟");
            if (State.ActiveIn(start.AddMinutes(-before), start.AddMinutes(duration)).Any(m => SameText(m.Host, user.LoginName) && m != existing))
                throw Error("202", "You already have a meeting at this time", "该时间段内您已有会议");
            return (start, duration, before);
        }

        private static void ApplyOptions(Meeting meeting, Request request)
        {
            meeting.ConfName = request.String("confName");
            meeting.HostKey = request.String("hostKey") ?? "";
            meeting.OptionJbh = request.Int("optionJbh") == 1 ? 1 : 0;
            meeting.OptionVideoHost = request.Int("optionVideoHost") == 2 ? 2 : 1;
            meeting.OptionVideoParticipants = request.Int("optionVideoParticipants") == 2 ? 2 : 1;
            meeting.Watermark = request.Int("watermark");
            meeting.Interpretation = request.Int("interpretation");
            meeting.IsTuiliu = request.Int("isTuiliu");
            meeting.DiyTuiliu = request.Int("diyTuiliu");
            meeting.StreamUrl = request.String("streamUrl") ?? "";
            meeting.StreamKey = request.String("streamKey") ?? "";
            meeting.LiveUrl = request.String("liveUrl") ?? "";
        }

        private bool RoomFree(Room room, DateTime from, DateTime to, Meeting except) =>
            !State.ActiveIn(from, to).Any(m => m.RoomId == room.RoomId && m != except);

        /// <summary>Video-SDK start credentials: the site room's host account, else the host user's.</summary>
        private (string id, string token) StartCredentials(Meeting meeting)
        {
            var room = State.FindRoom(meeting.RoomId);
            var host = State.FindUser(meeting.Host);
            return room?.TUserId != null ? (room.TUserId, room.TToken) : (host.TUserId, host.TToken);
        }

        /// <summary>ConfigDataModel.</summary>
        private JObject ConfigData(Meeting meeting)
        {
            var credentials = StartCredentials(meeting);
            return Json("meetingNumber", meeting.Number, "confName", meeting.ConfName, "hostKey", meeting.HostKey, "optionJbh", meeting.OptionJbh,
                "optionVideoHost", meeting.OptionVideoHost, "optionVideoParticipants", meeting.OptionVideoParticipants, "startTime", meeting.Start,
                "duration", meeting.Duration, "conf_status", meeting.Status(Now), "confType", meeting.ConfType, "beforeTime", meeting.BeforeTime,
                "confNumParties", meeting.Seats, "watermark", meeting.Watermark, "interpretation", meeting.Interpretation, "isTuiliu", meeting.IsTuiliu,
                "diyTuiliu", meeting.DiyTuiliu, "streamUrl", meeting.StreamUrl, "streamKey", meeting.StreamKey, "liveUrl", meeting.LiveUrl,
                "virConfId", meeting.VirConfId, "t_userId", credentials.id, "t_token", credentials.token);
        }

        /// <summary>MeetingBasicDataModel.</summary>
        private JObject BasicData(Meeting meeting, User viewer) =>
            Json("confName", meeting.ConfName, "hostName", State.FindUser(meeting.Host).NickName, "startTime", meeting.Start, "endTime", meeting.End,
                "duration", meeting.Duration, "beforeTime", meeting.BeforeTime, "isMe", SameText(meeting.Host, viewer.LoginName));

        /// <summary>MeetingDataModel; start credentials only for the host's own meetings.</summary>
        private JObject MeetingData(Meeting meeting, User viewer)
        {
            bool mine = SameText(meeting.Host, viewer.LoginName);
            (string id, string token) credentials = mine ? StartCredentials(meeting) : ("", "");
            var json = BasicData(meeting, viewer);
            json.Merge(Json("meetingNumber", meeting.Number, "conf_status", meeting.Status(Now), "confType", meeting.ConfType,
                "t_userId", credentials.id, "t_token", credentials.token, "confId", meeting.ConfId, "virConfId", meeting.VirConfId,
                "beInvited", mine ? 0 : 1, "password", meeting.HostKey, "confNumParties", meeting.Seats, "watermark", meeting.Watermark));
            return json;
        }

        private string JoinUrl(Meeting meeting) => "https://" + State.SiteOf(State.FindUser(meeting.Host)).SiteUrl + "/j/" + meeting.Number;

        /// <summary>Invitation text (language zh, en or enzh) with the ${startTime} placeholder the client fills in.</summary>
        private string Invitation(Meeting meeting, string language, bool sms)
        {
            string host = State.FindUser(meeting.Host).NickName;
            string number = meeting.Number;
            string url = JoinUrl(meeting);
            string spaced = number.Length == 11 ? number.Substring(0, 3) + " " + number.Substring(3, 4) + " " + number.Substring(7) : number;
            string passwordEnglish = meeting.HostKey == "" ? "" : (sms ? ", password " : "\r\nPassword: ") + meeting.HostKey;
            string passwordChinese = meeting.HostKey == "" ? "" : (sms ? "，密码 " : "\r\n会议密码：") + meeting.HostKey;
            string english = sms
                ? $"{host} invites you to the meeting \"{meeting.ConfName}\" at ${{startTime}}, meeting number {spaced}{passwordEnglish}. Join: {url}"
                : $"{host} invites you to a video meeting.\r\nTopic: {meeting.ConfName}\r\nTime: ${{startTime}}\r\nMeeting number: {spaced}{passwordEnglish}\r\nJoin: {url}";
            string chinese = sms
                ? $"{host}邀请您参加会议“{meeting.ConfName}”，时间 ${{startTime}}，会议号 {spaced}{passwordChinese}。加入：{url}"
                : $"{host}邀请您参加视频会议。\r\n会议主题：{meeting.ConfName}\r\n会议时间：${{startTime}}\r\n会议号：{spaced}{passwordChinese}\r\n加入会议：{url}";
            return language == "enzh" ? english + "\r\n\r\n" + chinese : (language ?? "").StartsWith("zh") ? chinese : english;
        }

        #endregion

        /// <summary>Own meetings meeting the window, and those the user is invited to.</summary>
        private JObject GetConfsByLoginNameAndTime(Request request)
        {
            var user = Authenticate(request);
            var all = State.ActiveIn(RequireTime(request, "startTime"), RequireTime(request, "endTime")).OrderBy(m => m.Start).ToList();
            return Success("data", all.Where(m => SameText(m.Host, user.LoginName)).Select(m => MeetingData(m, user)),
                "meetingsToJoin", all.Where(m => m.Invitees.Contains(user.UserId) && !SameText(m.Host, user.LoginName)).Select(m => MeetingData(m, user)));
        }

        /// <summary>Host only; the personal meeting number resolves too.</summary>
        private JObject GetConfByMeetingNumber(Request request) =>
            Success("data", ConfigData(RequireOwnMeeting(Authenticate(request), request.String("meetingNumber"))));

        /// <summary>Exclusive accounts book in their personal room; isCycle gives confType 2.</summary>
        private JObject ConfReservation(Request request)
        {
            var user = Authenticate(request);
            if (user.Mode != "exclusive")
                throw Error("203", "Only exclusive accounts book in a personal room", "仅专属账号可预约个人会议室");
            var (start, duration, before) = CheckSlot(user, request, false, null);
            var meeting = State.NewMeeting(user, "exclusive");
            ApplyOptions(meeting, request);
            meeting.RoomId = user.PersonalRoom;
            meeting.Seats = State.FindRoom(user.PersonalRoom)?.RoomParties ?? 0;
            (meeting.Start, meeting.Duration, meeting.BeforeTime, meeting.ConfType) = (start, duration, before, request.Bool("isCycle") ? 2 : 1);
            return Success("data", ConfigData(meeting));
        }

        /// <summary>Shared accounts take a free site room of the chosen size; concurrent accounts take seats from the site pool (101).</summary>
        private JObject ShareUserConfReservation(Request request)
        {
            var user = Authenticate(request);
            if (user.Mode == "exclusive")
                throw Error("203", "Exclusive accounts book in their personal room", "专属账号请在个人会议室预约");
            bool instant = request.Int("isInstantMeeting") == 1;
            var (start, duration, before) = CheckSlot(user, request, instant, null);
            int seats = request.Int("confNumParties", "numPartis");
            DateTime from = start.AddMinutes(-before);
            DateTime to = start.AddMinutes(duration);
            var site = State.SiteOf(user);
            Room room = null;
            if (user.Mode == "shared")
            {
                room = SiteRooms(user).Where(x => x.RoomParties == seats).FirstOrDefault(x => RoomFree(x, from, to, null))
                    ?? throw Error("201", "No meeting room of this size is free at that time", "该时间段没有此容量的空闲会议室");
            }
            else
            {
                if (seats < 2 || seats > site.MaxCapacity)
                    throw Error("103", "The number of participants must be 2 to " + site.MaxCapacity, "参会人数须为2到" + site.MaxCapacity);
                if (State.RemainingSeats(site, from, to, null) < seats)
                    throw Error("101", "Not enough concurrent seats at that time", "该时间段剩余并发数不足");
            }
            var meeting = State.NewMeeting(user, user.Mode);
            ApplyOptions(meeting, request);
            (meeting.RoomId, meeting.Seats, meeting.Start, meeting.Duration, meeting.BeforeTime, meeting.Instant, meeting.ConfType) =
                (room?.RoomId ?? 0, seats, start, duration, before, instant, request.Bool("isCycle") ? 2 : 1);
            return Success("data", ConfigData(meeting));
        }

        /// <summary>confModify and shareconfModify: host only, not while in progress (105); concurrent meetings re-check seats (101).</summary>
        private JObject Modify(Request request)
        {
            var user = Authenticate(request);
            var meeting = RequireOwnMeeting(user, request.String("meetingNumber"));
            if (meeting.Permanent)
                throw Error("203", "The personal meeting is changed in the personal room settings", "个人会议请在个人会议室设置中修改");
            CheckNotInProgress(meeting);
            var (start, duration, before) = CheckSlot(user, request, false, meeting);
            DateTime from = start.AddMinutes(-before);
            DateTime to = start.AddMinutes(duration);
            int seats = meeting.Seats;
            var room = State.FindRoom(meeting.RoomId);
            if (room != null && room.Owner == null && !RoomFree(room, from, to, meeting))
                throw Error("201", "The meeting room is not free at that time", "该时间段会议室已被占用");
            if (meeting.Mode == "concurrent")
            {
                var site = State.SiteOf(user);
                if (request.Token("numPartis", "confNumParties") != null)
                    seats = request.Int("numPartis", "confNumParties");
                if (seats < 2 || seats > site.MaxCapacity)
                    throw Error("103", "The number of participants must be 2 to " + site.MaxCapacity, "参会人数须为2到" + site.MaxCapacity);
                if (State.RemainingSeats(site, from, to, meeting.Number) < seats)
                    throw Error("101", "Not enough concurrent seats at that time", "该时间段剩余并发数不足");
            }
            ApplyOptions(meeting, request);
            (meeting.Start, meeting.Duration, meeting.BeforeTime, meeting.Seats) = (start, duration, before, seats);
            return Success("data", Json("meetingNumber", meeting.Number));
        }

        /// <summary>Personal meeting options (optionJbh 1/0, video 1 on / 2 off, hostKey).</summary>
        private JObject ZsConfModify(Request request)
        {
            var meeting = RequireOwnMeeting(Authenticate(request), request.String("meetingNumber"));
            if (!meeting.Permanent)
                throw Error("103", "Not a personal meeting number", "不是个人会议号");
            CheckHostKey(request.String("hostKey"));
            meeting.HostKey = request.String("hostKey") ?? "";
            meeting.OptionJbh = request.Int("optionJbh") == 1 ? 1 : 0;
            meeting.OptionVideoHost = request.Int("optionVideoHost") == 2 ? 2 : 1;
            meeting.OptionVideoParticipants = request.Int("optionVideoParticipants") == 2 ? 2 : 1;
            return Success();
        }

        /// <summary>Host only; 105 while in progress; frees the room or seats.</summary>
        private JObject CancelConf(Request request)
        {
            var user = Authenticate(request);
            var existing = State.FindMeeting(request.String("meetingNumber"));
            if (existing != null && existing.Cancelled && SameText(existing.Host, user.LoginName))
                return Success("data", new JObject());
            var meeting = RequireOwnMeeting(user, request.String("meetingNumber"));
            if (meeting.Permanent)
                throw Error("203", "The personal meeting cannot be cancelled", "个人会议不能取消");
            CheckNotInProgress(meeting);
            meeting.Cancelled = true;
            return Success("data", new JObject());
        }

        /// <summary>Read raw by the client: confName on success, message_cn/message_en otherwise.</summary>
        private JObject CheckIsTimeOn(Request request)
        {
            string number = request.String("meetingNumber");
            CheckKeyedToken(request, number + "|" + State.VirtualUserAuthKey + "|" + request.String("timeStamp"));
            var meeting = RequireMeeting(number);
            if (!meeting.Permanent && !meeting.Instant && !meeting.InProgress(Now))
            {
                if (Now < meeting.WindowStart)
                    throw Error("204", "The meeting has not started yet; it opens at " + FormatTime(meeting.WindowStart) + " UTC",
                        "会议尚未开始，开放时间（UTC）：" + FormatTime(meeting.WindowStart));
                if (Now >= meeting.End)
                    throw Error("205", "The meeting has ended", "会议已结束");
            }
            return Success("confName", meeting.ConfName);
        }

        /// <summary>token = md5(meetingNumber|hostId|TOKEN_SALT|timeStamp).</summary>
        private JObject GetConfInfoByMeetingNumber(Request request)
        {
            string number = request.String("meetingNumber");
            string hostId = request.String("hostId") ?? "";
            CheckKeyedToken(request, number + "|" + hostId + "|" + State.TokenSalt + "|" + request.String("timeStamp"));
            var meeting = RequireMeeting(number);
            var host = State.FindUser(meeting.Host);
            var site = State.SiteOf(host);
            return Success("watermark", meeting.Watermark, "isBingfa", meeting.Mode == "concurrent" ? 1 : 0,
                "isHost", hostId != "" && (hostId == host.UserId || hostId == host.TUserId) ? 1 : 0,
                "numPartis", meeting.Seats, "isPstn", site.Pstn ? 1 : 0, "callOut", site.CallOut ? 1 : 0, "siteSign", site.SiteSign, "userEmail", host.Email,
                "loginName", host.LoginName, "confName", meeting.ConfName, "startTime", meeting.Start, "duration", meeting.Duration,
                "beforeTime", meeting.BeforeTime, "maxCapacity", site.MaxCapacity);
        }

        /// <summary>Login not needed: the invitation and the host site's abilities.</summary>
        private JObject GetEmailInfoAndAccountAbility(Request request)
        {
            AuthenticateOrAnonymous(request);
            var meeting = RequireMeeting(request.String("meetingNumber"));
            var site = State.SiteOf(State.FindUser(meeting.Host));
            return Success("data", Json("startTime", meeting.Permanent ? (object)null : meeting.Start,
                "content", Invitation(meeting, request.String("language"), false), "joinUrl", JoinUrl(meeting), "confName", meeting.ConfName,
                "password", meeting.HostKey, "pstn", site.Pstn, "callOut", site.CallOut, "im", site.Im, "duration", meeting.Duration));
        }

        private JObject GetEmailInfo(Request request)
        {
            Authenticate(request);
            var meeting = RequireMeeting(request.String("meetingNumber"));
            return Success("data", Json("content", Invitation(meeting, request.String("language"), false),
                "startTime", meeting.Permanent ? Now : meeting.Start, "joinUrl", JoinUrl(meeting)));
        }

        private JObject GetAccountAbility(Request request)
        {
            Authenticate(request);
            var site = State.SiteOf(State.FindUser(RequireMeeting(request.String("meetingNumber")).Host));
            return Success("data", Json("pstn", site.Pstn, "callOut", site.CallOut, "im", site.Im));
        }

        /// <summary>No token: seconds until the reminder, minutes left then.</summary>
        private JObject GetConfRemaindTime(Request request)
        {
            var meeting = RequireMeeting(request.String("meetingNumber"));
            int seconds = meeting.Permanent ? 0 : (int)Math.Max(0, (meeting.End.AddMinutes(-State.RemindMinutes) - Now).TotalSeconds);
            return Success("remaind_time", seconds, "excess_time", State.RemindMinutes);
        }

        /// <summary>No token: seconds until the end.</summary>
        private JObject GetConfRemaindTimeBf(Request request)
        {
            var meeting = RequireMeeting(request.String("meetingNumber"));
            return Success("leftTime", meeting.Permanent ? int.MaxValue : (int)Math.Max(0, (meeting.End - Now).TotalSeconds));
        }

        /// <summary>Site pool minus the seats of concurrent meetings meeting [start - beforeTime, start + duration), confNumber excluded.</summary>
        private JObject GetRemainNumPartis(Request request)
        {
            var user = Authenticate(request);
            var start = RequireTime(request, "startTime");
            int left = State.RemainingSeats(State.SiteOf(user), start.AddMinutes(-request.Int("beforeTime")), start.AddMinutes(request.Int("duration")),
                request.String("confNumber"));
            return Success("remainNumPartis", Math.Max(0, left));
        }

        /// <summary>As getReMainNumPartis over the meeting's own window; token = md5(confNumber|hostId|TOKEN_SALT|timeStamp).</summary>
        private JObject GetConfRemainNumPartis(Request request)
        {
            string number = request.String("confNumber", "meetingNumber");
            CheckKeyedToken(request, number + "|" + (request.String("hostId") ?? "") + "|" + State.TokenSalt + "|" + request.String("timeStamp"));
            var meeting = RequireMeeting(number);
            var site = State.SiteOf(State.FindUser(meeting.Host));
            return Success("remainNumPartis", Math.Max(0, State.RemainingSeats(site, meeting.WindowStart, meeting.End, meeting.Number)));
        }

        /// <summary>Adds minutes and seats to a concurrent meeting (101 when the pool or maxCapacity does not allow it).</summary>
        private JObject ShareOpeningConfModify(Request request)
        {
            string number = request.String("meetingNumber");
            var meeting = request.String("loginName") != null ? RequireOwnMeeting(Authenticate(request), number) : RequireMeeting(number);
            int addMinutes = request.Int("duration");
            int addSeats = request.Int("capacity");
            if (meeting.Mode != "concurrent")
                throw Error("103", "Only concurrent meetings can be extended", "仅并发会议可延长或扩容");
            if (addMinutes < 0 || addSeats < 0)
                throw Error("103", "Invalid increment", "增加量无效");
            var site = State.SiteOf(State.FindUser(meeting.Host));
            int seats = meeting.Seats + addSeats;
            int duration = meeting.Duration + addMinutes;
            if (seats > site.MaxCapacity || State.RemainingSeats(site, meeting.WindowStart, meeting.Start.AddMinutes(duration), meeting.Number) < seats)
                throw Error("101", "Not enough concurrent seats", "剩余并发数不足");
            (meeting.Seats, meeting.Duration) = (seats, duration);
            var data = Json("duration", duration, "startTime", meeting.Start, "confParties", seats);
            return Success("data1", data, "data", data.DeepClone());
        }

        /// <summary>The meeting's own stream (diyTuiliu), a platform stream (isTuiliu), or empty strings.</summary>
        private JObject GetWebinarTuiliu(Request request)
        {
            var meeting = RequireMeeting(request.String("webinarNo", "meetingNumber"));
            string siteUrl = State.SiteOf(State.FindUser(meeting.Host)).SiteUrl;
            return Success("data", meeting.DiyTuiliu == 1 ? Json("streamUrl", meeting.StreamUrl, "streamKey", meeting.StreamKey, "liveUrl", meeting.LiveUrl)
                : meeting.IsTuiliu == 1 ? Json("streamUrl", "rtmp://live." + siteUrl + "/live", "streamKey", "k" + State.Md5(meeting.Number).Substring(0, 12),
                    "liveUrl", "https://" + siteUrl + "/live/" + meeting.Number)
                : Json("streamUrl", "", "streamKey", "", "liveUrl", ""));
        }
    }
}
