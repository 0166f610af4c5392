// Stand-in for the platform web API: rooms and their bookings, and "BV" room terminals (API.md R1-R10).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    public partial class Server
    {
        private static JObject RoomJson(Room room) =>
            O("roomId", room.RoomId, "shareFlag", room.ShareFlag, "roomParties", room.RoomParties, "roomName", room.RoomName, "beforeTime", room.BeforeTime);

        private JArray RoomConfs(Room room, User viewer, DateTime from, DateTime to) =>
            new JArray(State.ActiveIn(from, to).Where(m => m.RoomId == room.RoomId).OrderBy(m => m.Start).Select(m => Basic(m, viewer)));

        private static JObject TerminalJson(Terminal t) => O("registrationCode", t.RegistrationCode, "terminalName", t.TerminalName);

        /// <summary>R1: per capacity of the site's shared rooms, how many are free over [start - beforeTime, start + duration).</summary>
        private JObject GetAvailableRooms(Req r)
        {
            var u = Auth(r);
            var start = NeedTime(r, "startTime");
            DateTime from = start.AddMinutes(-r.I("beforeTime")), to = start.AddMinutes(r.I("duration"));
            var classes = State.Rooms.Where(x => x.Site == u.Site && x.Owner == null).GroupBy(x => x.RoomParties).OrderBy(g => g.Key)
                .Select(g => O("num_partis", g.Key, "num_counts", g.Count(x => RoomFree(x, from, to, null))));
            return Ok("data", O("numParties", classes));
        }

        /// <summary>R2: the site's listed shared rooms (roomParties at least numberParticipant; free at expectedTime for duration when
        /// both are given), paged, each with its meetings in [startTime, endTime).</summary>
        private JObject GetRoomsAndConfs(Req r)
        {
            var u = Auth(r);
            DateTime from = NeedTime(r, "startTime"), to = NeedTime(r, "endTime");
            var expected = Time(r.S("expectedTime"));
            int duration = r.I("duration"), min = r.I("numberParticipant"), page = Math.Max(1, r.I("pageNo")), size = r.I("pageSize") > 0 ? r.I("pageSize") : 10;
            var rooms = State.Rooms.Where(x => x.Site == u.Site && x.Owner == null && x.ShareFlag == 0 && x.RoomParties >= min
                && (expected == null || duration <= 0 || RoomFree(x, expected.Value, expected.Value.AddMinutes(duration), null)))
                .OrderBy(x => x.RoomParties).ThenBy(x => x.RoomId).ToList();
            var data = rooms.Skip((page - 1) * size).Take(size).Select(x => { var o = RoomJson(x); o["confs"] = RoomConfs(x, u, from, to); return o; });
            return Ok("data", data, "totalPage", (rooms.Count + size - 1) / size, "totalNumber", rooms.Count, "currentPage", page, "pageSize", size);
        }

        /// <summary>R3: a site room (or the user's own) and its meetings in [startTime, endTime).</summary>
        private JObject GetConfsByRoomId(Req r)
        {
            var u = Auth(r);
            var room = State.FindRoom(r.I("roomId"));
            if (room == null || room.Site != u.Site) throw E("201", "Meeting room not found", "会议室不存在");
            if (room.Owner != null && !Eq(room.Owner, u.LoginName)) throw E("203", "This meeting room belongs to another user", "该会议室属于其他用户");
            return Ok("data", O("room", RoomJson(room), "confs", RoomConfs(room, u, NeedTime(r, "startTime"), NeedTime(r, "endTime"))));
        }

        /// <summary>R4: capacities of the rooms the user holds.</summary>
        private JObject GetRoomNumParties(Req r)
        {
            var u = Auth(r);
            return Ok("data", O("numParties", new JArray(State.Rooms.Where(x => Eq(x.Owner, u.LoginName)).Select(x => x.RoomParties))));
        }

        /// <summary>R5: a room of 10, 25, 50, 100, 200 or 500 seats held by the user.</summary>
        private JObject CreateRoom(Req r)
        {
            var u = Auth(r);
            int seats = r.I("roomParties");
            if (!new[] { 10, 25, 50, 100, 200, 500 }.Contains(seats)) throw E("103", "A room has 10, 25, 50, 100, 200 or 500 seats", "会议室容量须为10、25、50、100、200或500方");
            var room = new Room { RoomId = State.Rooms.Max(x => x.RoomId) + 1, RoomParties = seats, Site = u.Site, Owner = u.LoginName, ShareFlag = 1,
                RoomName = u.NickName + " (" + seats + ")" };
            State.Rooms.Add(room);
            return Ok("data", O("roomId", room.RoomId));
        }

        /// <summary>R6: all terminals of the user's site.</summary>
        private JObject GetAllBvRooms(Req r)
        {
            var u = Auth(r);
            return Ok("data", State.Terminals.Where(t => t.Site == u.Site).Select(TerminalJson));
        }

        /// <summary>R7: the site's terminals not invited to this meeting and not in another meeting in progress.</summary>
        private JObject GetBvRoomsByConfNo(Req r)
        {
            var u = Auth(r);
            var m = Need(r.S("confNo"));
            var busy = State.Meetings.Where(x => x != m && x.InProgress(Now)).SelectMany(x => x.Terminals);
            return Ok("data", State.Terminals.Where(t => t.Site == u.Site && !m.Terminals.Contains(t.RegistrationCode) && !busy.Contains(t.RegistrationCode)).Select(TerminalJson));
        }

        /// <summary>R8</summary>
        private JObject GetInvitedBvRooms(Req r)
        {
            Auth(r);
            var m = Need(r.S("confNo"));
            return Ok("data", State.Terminals.Where(t => m.Terminals.Contains(t.RegistrationCode)).Select(TerminalJson));
        }

        /// <summary>R9: data = [{code, autoCall}], codes of the host's site.</summary>
        private JObject InviteBvRooms(Req r)
        {
            var u = Auth(r);
            var m = Own(u, r.S("confNo"));
            var codes = (r.T("data") as JArray ?? new JArray()).OfType<JObject>().Select(i => (string)i.GetValue("code", StringComparison.OrdinalIgnoreCase)).ToList();
            if (codes.Count == 0 || codes.Any(c => !State.Terminals.Any(t => t.Site == u.Site && t.RegistrationCode == c)))
                throw E("103", "Unknown room terminal", "会议室终端不存在");
            m.Terminals.UnionWith(codes);
            return Ok();
        }

        /// <summary>R10: registrationcodes is comma-separated.</summary>
        private JObject DeleteBvRooms(Req r)
        {
            var m = Own(Auth(r), r.S("confNo"));
            m.Terminals.ExceptWith((r.S("registrationcodes") ?? "").Split(','));
            return Ok();
        }
    }
}
