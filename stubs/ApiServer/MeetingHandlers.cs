// Stand-in for the platform web API: meeting endpoints (API.md M1-M19) -- booking with the 104 topic, 202 overlap and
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

        private Meeting Need(string number)
        {
            var m = State.FindMeeting(number);
            if (m == null || m.Cancelled) throw E("201", "Meeting not found or cancelled", "会议不存在或已取消");
            return m;
        }

        private Meeting Own(User u, string number)
        {
            var m = Need(number);
            if (!Eq(m.Host, u.LoginName)) throw E("203", "You are not the host of this meeting", "您不是该会议的主持人");
            return m;
        }

        private static void NotInProgress(Meeting m)
        {
            if (m.InProgress(Now)) throw E("105", "The meeting is in progress", "会议正在进行中");
        }

        private static void CheckHostKey(string key)
        {
            if (!string.IsNullOrEmpty(key) && !Regex.IsMatch(key, "^[a-zA-Z0-9]{6,10}$"))
                throw E("103", "The meeting password must have 6 to 10 letters or digits", "会议密码须为6到10位字母或数字");
        }

        /// <summary>Validates topic (104), password, time and duration, and the host's own overlap (202); keeps the stored
        /// time when an edit sends no start or a zero duration.</summary>
        private (DateTime start, int duration, int before) Slot(User u, Req r, bool instant, Meeting existing)
        {
            string name = r.S("confName");
            if (string.IsNullOrWhiteSpace(name) || name.Length > 128 || name.IndexOfAny("\\/:*?\"<>|".ToCharArray()) >= 0)
                throw E("104", "The meeting topic is empty, longer than 128 characters or contains \\ / : * ? \" < > |", "会议主题为空、超过128个字符或含有非法字符");
            CheckHostKey(r.S("hostKey"));
            int before = r.T("spanStartAhead", "beforeTime") != null ? Math.Max(0, r.I("spanStartAhead", "beforeTime")) : existing?.BeforeTime ?? 0;
            if (existing != null && (r.S("startTime") == null || r.I("duration") == 0)) return (existing.Start, existing.Duration, before);
            DateTime start = NeedTime(r, "startTime"), now = Now.AddTicks(-(Now.Ticks % TimeSpan.TicksPerSecond));
            int duration = r.I("duration");
            if (instant && start < now) start = now;
            else if (start < now.AddMinutes(-5)) throw E("103", "The start time has passed", "开始时间已过");
            if (duration <= 0 || duration > 24 * 60) throw E("103", "The duration must be 1 to 1440 minutes", "会议时长须为1到1440分钟");
            if (State.ActiveIn(start.AddMinutes(-before), start.AddMinutes(duration)).Any(m => Eq(m.Host, u.LoginName) && m != existing))
                throw E("202", "You already have a meeting at this time", "该时间段内您已有会议");
            return (start, duration, before);
        }

        private static void ApplyOptions(Meeting m, Req r)
        {
            m.ConfName = r.S("confName");
            m.HostKey = r.S("hostKey") ?? "";
            m.OptionJbh = r.I("optionJbh") == 1 ? 1 : 0;
            m.OptionVideoHost = r.I("optionVideoHost") == 2 ? 2 : 1;
            m.OptionVideoParticipants = r.I("optionVideoParticipants") == 2 ? 2 : 1;
            m.Watermark = r.I("watermark");
            m.Interpretation = r.I("interpretation");
            m.IsTuiliu = r.I("isTuiliu");
            m.DiyTuiliu = r.I("diyTuiliu");
            m.StreamUrl = r.S("streamUrl") ?? "";
            m.StreamKey = r.S("streamKey") ?? "";
            m.LiveUrl = r.S("liveUrl") ?? "";
        }

        private bool RoomFree(Room room, DateTime from, DateTime to, Meeting except) =>
            !State.ActiveIn(from, to).Any(m => m.RoomId == room.RoomId && m != except);

        /// <summary>Video-SDK start credentials: the site room's host account, else the host user's.</summary>
        private (string id, string token) Creds(Meeting m)
        {
            var room = State.FindRoom(m.RoomId);
            var host = State.FindUser(m.Host);
            return room?.TUserId != null ? (room.TUserId, room.TToken) : (host.TUserId, host.TToken);
        }

        /// <summary>ConfigDataModel.</summary>
        private JObject ConfigData(Meeting m)
        {
            var c = Creds(m);
            return O("meetingNumber", m.Number, "confName", m.ConfName, "hostKey", m.HostKey, "optionJbh", m.OptionJbh,
                "optionVideoHost", m.OptionVideoHost, "optionVideoParticipants", m.OptionVideoParticipants, "startTime", m.Start,
                "duration", m.Duration, "conf_status", m.Status(Now), "confType", m.ConfType, "beforeTime", m.BeforeTime, "confNumParties", m.Seats,
                "watermark", m.Watermark, "interpretation", m.Interpretation, "isTuiliu", m.IsTuiliu, "diyTuiliu", m.DiyTuiliu,
                "streamUrl", m.StreamUrl, "streamKey", m.StreamKey, "liveUrl", m.LiveUrl, "virConfId", m.VirConfId, "t_userId", c.id, "t_token", c.token);
        }

        /// <summary>MeetingBasicDataModel.</summary>
        private JObject Basic(Meeting m, User viewer) =>
            O("confName", m.ConfName, "hostName", State.FindUser(m.Host).NickName, "startTime", m.Start, "endTime", m.End, "duration", m.Duration,
                "beforeTime", m.BeforeTime, "isMe", Eq(m.Host, viewer.LoginName));

        /// <summary>MeetingDataModel; start credentials only for the host's own meetings.</summary>
        private JObject MeetingData(Meeting m, User viewer)
        {
            bool mine = Eq(m.Host, viewer.LoginName);
            var c = mine ? Creds(m) : ("", "");
            var o = Basic(m, viewer);
            o.Merge(O("meetingNumber", m.Number, "conf_status", m.Status(Now), "confType", m.ConfType, "t_userId", c.Item1, "t_token", c.Item2,
                "confId", m.ConfId, "virConfId", m.VirConfId, "beInvited", mine ? 0 : 1, "password", m.HostKey, "confNumParties", m.Seats, "watermark", m.Watermark));
            return o;
        }

        private string JoinUrl(Meeting m) => "https://" + State.SiteOf(State.FindUser(m.Host)).SiteUrl + "/j/" + m.Number;

        /// <summary>Invitation text (language zh, en or enzh) with the ${startTime} placeholder the client fills in.</summary>
        private string Invitation(Meeting m, string language, bool sms)
        {
            string host = State.FindUser(m.Host).NickName, n = m.Number, url = JoinUrl(m);
            string num = n.Length == 11 ? n.Substring(0, 3) + " " + n.Substring(3, 4) + " " + n.Substring(7) : n;
            string pwEn = m.HostKey == "" ? "" : (sms ? ", password " : "\r\nPassword: ") + m.HostKey, pwCn = m.HostKey == "" ? "" : (sms ? "，密码 " : "\r\n会议密码：") + m.HostKey;
            string en = sms ? $"{host} invites you to the meeting \"{m.ConfName}\" at ${{startTime}}, meeting number {num}{pwEn}. Join: {url}"
                : $"{host} invites you to a video meeting.\r\nTopic: {m.ConfName}\r\nTime: ${{startTime}}\r\nMeeting number: {num}{pwEn}\r\nJoin: {url}";
            string cn = sms ? $"{host}邀请您参加会议“{m.ConfName}”，时间 ${{startTime}}，会议号 {num}{pwCn}。加入：{url}"
                : $"{host}邀请您参加视频会议。\r\n会议主题：{m.ConfName}\r\n会议时间：${{startTime}}\r\n会议号：{num}{pwCn}\r\n加入会议：{url}";
            return language == "enzh" ? en + "\r\n\r\n" + cn : (language ?? "").StartsWith("zh") ? cn : en;
        }

        #endregion

        /// <summary>M1: own meetings meeting the window, and those the user is invited to.</summary>
        private JObject GetConfsByLoginNameAndTime(Req r)
        {
            var u = Auth(r);
            var all = State.ActiveIn(NeedTime(r, "startTime"), NeedTime(r, "endTime")).OrderBy(m => m.Start).ToList();
            return Ok("data", all.Where(m => Eq(m.Host, u.LoginName)).Select(m => MeetingData(m, u)),
                "meetingsToJoin", all.Where(m => m.Invitees.Contains(u.UserId) && !Eq(m.Host, u.LoginName)).Select(m => MeetingData(m, u)));
        }

        /// <summary>M2 (host only; the personal meeting number resolves too).</summary>
        private JObject GetConfByMeetingNumber(Req r) => Ok("data", ConfigData(Own(Auth(r), r.S("meetingNumber"))));

        /// <summary>M3: exclusive accounts book in their personal room; isCycle gives confType 2.</summary>
        private JObject ConfReservation(Req r)
        {
            var u = Auth(r);
            if (u.Mode != "exclusive") throw E("203", "Only exclusive accounts book in a personal room", "仅专属账号可预约个人会议室");
            var (start, duration, before) = Slot(u, r, false, null);
            var m = State.NewMeeting(u, "exclusive");
            ApplyOptions(m, r);
            m.RoomId = u.PersonalRoom;
            m.Seats = State.FindRoom(u.PersonalRoom)?.RoomParties ?? 0;
            (m.Start, m.Duration, m.BeforeTime, m.ConfType) = (start, duration, before, r.B("isCycle") ? 2 : 1);
            return Ok("data", ConfigData(m));
        }

        /// <summary>M4: shared accounts take a free site room of the chosen size; concurrent accounts take seats from the site pool (101).</summary>
        private JObject ShareUserConfReservation(Req r)
        {
            var u = Auth(r);
            if (u.Mode == "exclusive") throw E("203", "Exclusive accounts book in their personal room", "专属账号请在个人会议室预约");
            bool instant = r.I("isInstantMeeting") == 1;
            var (start, duration, before) = Slot(u, r, instant, null);
            int seats = r.I("confNumParties", "numPartis");
            DateTime from = start.AddMinutes(-before), to = start.AddMinutes(duration);
            var site = State.SiteOf(u);
            Room room = null;
            if (u.Mode == "shared")
            {
                room = State.Rooms.Where(x => x.Site == u.Site && x.Owner == null && x.RoomParties == seats).FirstOrDefault(x => RoomFree(x, from, to, null))
                    ?? throw E("201", "No meeting room of this size is free at that time", "该时间段没有此容量的空闲会议室");
            }
            else
            {
                if (seats < 2 || seats > site.MaxCapacity) throw E("103", "The number of participants must be 2 to " + site.MaxCapacity, "参会人数须为2到" + site.MaxCapacity);
                if (State.RemainingSeats(site, from, to, null) < seats) throw E("101", "Not enough concurrent seats at that time", "该时间段剩余并发数不足");
            }
            var m = State.NewMeeting(u, u.Mode);
            ApplyOptions(m, r);
            (m.RoomId, m.Seats, m.Start, m.Duration, m.BeforeTime, m.Instant, m.ConfType) = (room?.RoomId ?? 0, seats, start, duration, before, instant, r.B("isCycle") ? 2 : 1);
            return Ok("data", ConfigData(m));
        }

        /// <summary>M5 confModify and M6 shareconfModify: host only, not while in progress (105); concurrent meetings re-check seats (101).</summary>
        private JObject Modify(Req r)
        {
            var u = Auth(r);
            var m = Own(u, r.S("meetingNumber"));
            if (m.Permanent) throw E("203", "The personal meeting is changed in the personal room settings", "个人会议请在个人会议室设置中修改");
            NotInProgress(m);
            var (start, duration, before) = Slot(u, r, false, m);
            DateTime from = start.AddMinutes(-before), to = start.AddMinutes(duration);
            int seats = m.Seats;
            var room = State.FindRoom(m.RoomId);
            if (room != null && room.Owner == null && !RoomFree(room, from, to, m))
                throw E("201", "The meeting room is not free at that time", "该时间段会议室已被占用");
            if (m.Mode == "concurrent")
            {
                var site = State.SiteOf(u);
                if (r.T("numPartis", "confNumParties") != null) seats = r.I("numPartis", "confNumParties");
                if (seats < 2 || seats > site.MaxCapacity) throw E("103", "The number of participants must be 2 to " + site.MaxCapacity, "参会人数须为2到" + site.MaxCapacity);
                if (State.RemainingSeats(site, from, to, m.Number) < seats) throw E("101", "Not enough concurrent seats at that time", "该时间段剩余并发数不足");
            }
            ApplyOptions(m, r);
            (m.Start, m.Duration, m.BeforeTime, m.Seats) = (start, duration, before, seats);
            return Ok("data", O("meetingNumber", m.Number));
        }

        /// <summary>M7: personal meeting options (optionJbh 1/0, video 1 on / 2 off, hostKey).</summary>
        private JObject ZsConfModify(Req r)
        {
            var m = Own(Auth(r), r.S("meetingNumber"));
            if (!m.Permanent) throw E("103", "Not a personal meeting number", "不是个人会议号");
            CheckHostKey(r.S("hostKey"));
            m.HostKey = r.S("hostKey") ?? "";
            m.OptionJbh = r.I("optionJbh") == 1 ? 1 : 0;
            m.OptionVideoHost = r.I("optionVideoHost") == 2 ? 2 : 1;
            m.OptionVideoParticipants = r.I("optionVideoParticipants") == 2 ? 2 : 1;
            return Ok();
        }

        /// <summary>M8: host only; 105 while in progress; frees the room or seats.</summary>
        private JObject CancelConf(Req r)
        {
            var u = Auth(r);
            var existing = State.FindMeeting(r.S("meetingNumber"));
            if (existing != null && existing.Cancelled && Eq(existing.Host, u.LoginName)) return Ok("data", new JObject());
            var m = Own(u, r.S("meetingNumber"));
            if (m.Permanent) throw E("203", "The personal meeting cannot be cancelled", "个人会议不能取消");
            NotInProgress(m);
            m.Cancelled = true;
            return Ok("data", new JObject());
        }

        /// <summary>M9 (read raw by the client): confName on success, message_cn/message_en otherwise.</summary>
        private JObject CheckIsTimeOn(Req r)
        {
            string number = r.S("meetingNumber");
            Keyed(r, number + "|" + State.VirtualUserAuthKey + "|" + r.S("timeStamp"));
            var m = Need(number);
            if (!m.Permanent && !m.Instant && !m.InProgress(Now))
            {
                if (Now < m.WindowStart) throw E("204", "The meeting has not started yet; it opens at " + D(m.WindowStart) + " UTC", "会议尚未开始，开放时间（UTC）：" + D(m.WindowStart));
                if (Now >= m.End) throw E("205", "The meeting has ended", "会议已结束");
            }
            return Ok("confName", m.ConfName);
        }

        /// <summary>M10: token = md5(meetingNumber|hostId|TOKEN_SALT|timeStamp).</summary>
        private JObject GetConfInfoByMeetingNumber(Req r)
        {
            string number = r.S("meetingNumber"), hostId = r.S("hostId") ?? "";
            Keyed(r, number + "|" + hostId + "|" + State.TokenSalt + "|" + r.S("timeStamp"));
            var m = Need(number);
            var host = State.FindUser(m.Host);
            var site = State.SiteOf(host);
            return Ok("watermark", m.Watermark, "isBingfa", m.Mode == "concurrent" ? 1 : 0, "isHost", hostId != "" && (hostId == host.UserId || hostId == host.TUserId) ? 1 : 0,
                "numPartis", m.Seats, "isPstn", site.Pstn ? 1 : 0, "callOut", site.CallOut ? 1 : 0, "siteSign", site.SiteSign, "userEmail", host.Email,
                "loginName", host.LoginName, "confName", m.ConfName, "startTime", m.Start, "duration", m.Duration, "beforeTime", m.BeforeTime,
                "maxCapacity", site.MaxCapacity);
        }

        /// <summary>M11 (no login): the invitation and the host site's abilities.</summary>
        private JObject GetEmailInfoAndAccountAbility(Req r)
        {
            var m = Need(r.S("meetingNumber"));
            var site = State.SiteOf(State.FindUser(m.Host));
            return Ok("data", O("startTime", m.Permanent ? (object)null : m.Start, "content", Invitation(m, r.S("language"), false), "joinUrl", JoinUrl(m),
                "confName", m.ConfName, "password", m.HostKey, "pstn", site.Pstn, "callOut", site.CallOut, "im", site.Im, "duration", m.Duration));
        }

        /// <summary>M12</summary>
        private JObject GetEmailInfo(Req r)
        {
            Auth(r);
            var m = Need(r.S("meetingNumber"));
            return Ok("data", O("content", Invitation(m, r.S("language"), false), "startTime", m.Permanent ? Now : m.Start, "joinUrl", JoinUrl(m)));
        }

        /// <summary>M13</summary>
        private JObject GetAccountAbility(Req r)
        {
            Auth(r);
            var site = State.SiteOf(State.FindUser(Need(r.S("meetingNumber")).Host));
            return Ok("data", O("pstn", site.Pstn, "callOut", site.CallOut, "im", site.Im));
        }

        /// <summary>M14 (no token): seconds until the reminder, minutes left then; isStart "true" marks the meeting in progress.</summary>
        private JObject GetConfRemaindTime(Req r)
        {
            var m = Need(r.S("meetingNumber"));
            if (r.S("isStart") == "true") m.Live = true;
            int seconds = m.Permanent ? 0 : (int)Math.Max(0, (m.End.AddMinutes(-State.RemindMinutes) - Now).TotalSeconds);
            return Ok("remaind_time", seconds, "excess_time", State.RemindMinutes);
        }

        /// <summary>M15 (no token): seconds until the end.</summary>
        private JObject GetConfRemaindTimeBf(Req r)
        {
            var m = Need(r.S("meetingNumber"));
            return Ok("leftTime", m.Permanent ? int.MaxValue : (int)Math.Max(0, (m.End - Now).TotalSeconds));
        }

        /// <summary>M16: site pool minus the seats of concurrent meetings meeting [start - beforeTime, start + duration), confNumber excluded.</summary>
        private JObject GetRemainNumPartis(Req r)
        {
            var u = Auth(r);
            var start = NeedTime(r, "startTime");
            int left = State.RemainingSeats(State.SiteOf(u), start.AddMinutes(-r.I("beforeTime")), start.AddMinutes(r.I("duration")), r.S("confNumber"));
            return Ok("remainNumPartis", Math.Max(0, left));
        }

        /// <summary>M17: as M16 over the meeting's own window; token = md5(confNumber|hostId|TOKEN_SALT|timeStamp).</summary>
        private JObject GetConfRemainNumPartis(Req r)
        {
            string number = r.S("confNumber", "meetingNumber");
            Keyed(r, number + "|" + (r.S("hostId") ?? "") + "|" + State.TokenSalt + "|" + r.S("timeStamp"));
            var m = Need(number);
            return Ok("remainNumPartis", Math.Max(0, State.RemainingSeats(State.SiteOf(State.FindUser(m.Host)), m.WindowStart, m.End, m.Number)));
        }

        /// <summary>M18: adds minutes and seats to a concurrent meeting (101 when the pool or maxCapacity does not allow it).</summary>
        private JObject ShareOpeningConfModify(Req r)
        {
            string number = r.S("meetingNumber");
            var m = r.S("loginName") != null ? Own(Auth(r), number) : Need(number);
            int addMinutes = r.I("duration"), addSeats = r.I("capacity");
            if (m.Mode != "concurrent") throw E("103", "Only concurrent meetings can be extended", "仅并发会议可延长或扩容");
            if (addMinutes < 0 || addSeats < 0) throw E("103", "Invalid increment", "增加量无效");
            var site = State.SiteOf(State.FindUser(m.Host));
            int seats = m.Seats + addSeats, duration = m.Duration + addMinutes;
            if (seats > site.MaxCapacity || State.RemainingSeats(site, m.WindowStart, m.Start.AddMinutes(duration), m.Number) < seats)
                throw E("101", "Not enough concurrent seats", "剩余并发数不足");
            (m.Seats, m.Duration) = (seats, duration);
            var data = O("duration", duration, "startTime", m.Start, "confParties", seats);
            return Ok("data1", data, "data", data.DeepClone());
        }

        /// <summary>M19: the meeting's own stream (diyTuiliu), a platform stream (isTuiliu), or empty strings.</summary>
        private JObject GetWebinarTuiliu(Req r)
        {
            var m = Need(r.S("webinarNo", "meetingNumber"));
            string site = State.SiteOf(State.FindUser(m.Host)).SiteUrl;
            return Ok("data", m.DiyTuiliu == 1 ? O("streamUrl", m.StreamUrl, "streamKey", m.StreamKey, "liveUrl", m.LiveUrl)
                : m.IsTuiliu == 1 ? O("streamUrl", "rtmp://live." + site + "/live", "streamKey", "k" + State.Md5(m.Number).Substring(0, 12), "liveUrl", "https://" + site + "/live/" + m.Number)
                : O("streamUrl", "", "streamKey", "", "liveUrl", ""));
        }
    }
}
