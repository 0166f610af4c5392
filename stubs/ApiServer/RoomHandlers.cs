// Stand-in for the platform web API: rooms and their bookings, and "BV" room terminals.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    public partial class Server
    {
        private static JObject RoomJson(Room room) =>
            Json("roomId", room.RoomId, "shareFlag", room.ShareFlag, "roomParties", room.RoomParties, "roomName", room.RoomName, "beforeTime", room.BeforeTime);

        private JArray RoomConfs(Room room, User viewer, DateTime from, DateTime to) =>
            new JArray(State.ActiveIn(from, to).Where(m => m.RoomId == room.RoomId).OrderBy(m => m.Start).Select(m => BasicData(m, viewer)));

        /// <summary>The site's listed shared rooms (neither a user's own nor hidden): the rooms getAvailableRooms, getRoomsAndConfs and shareUserconfReservation answer from.</summary>
        private IEnumerable<Room> SiteRooms(User user) => State.Rooms.Where(x => x.Site == user.Site && x.Owner == null && x.ShareFlag == 0);

        private static JObject TerminalJson(Terminal terminal) => Json("registrationCode", terminal.RegistrationCode, "terminalName", terminal.TerminalName);

        /// <summary>Per capacity of the site's rooms, how many are free over [start - beforeTime, start + duration).</summary>
        private JObject GetAvailableRooms(Request request)
        {
            var user = Authenticate(request);
            var start = RequireTime(request, "startTime");
            DateTime from = start.AddMinutes(-request.Int("beforeTime"));
            DateTime to = start.AddMinutes(request.Int("duration"));
            var classes = SiteRooms(user).GroupBy(x => x.RoomParties).OrderBy(g => g.Key)
                .Select(g => Json("num_partis", g.Key, "num_counts", g.Count(x => RoomFree(x, from, to, null))));
            return Success("data", Json("numParties", classes));
        }

        /// <summary>The site's listed shared rooms (roomParties at least numberParticipant; free at expectedTime for duration when
        /// both are given), paged, each with its meetings in [startTime, endTime).</summary>
        private JObject GetRoomsAndConfs(Request request)
        {
            var user = Authenticate(request);
            DateTime from = RequireTime(request, "startTime");
            DateTime to = RequireTime(request, "endTime");
            var expected = ParseTime(request.String("expectedTime"));
            int duration = request.Int("duration");
            int min = request.Int("numberParticipant");
            int page = Math.Max(1, request.Int("pageNo"));
            int size = request.Int("pageSize") > 0 ? request.Int("pageSize") : 10;
            var rooms = SiteRooms(user).Where(x => x.RoomParties >= min
                && (expected == null || duration <= 0 || RoomFree(x, expected.Value, expected.Value.AddMinutes(duration), null)))
                .OrderBy(x => x.RoomParties).ThenBy(x => x.RoomId).ToList();
            var data = rooms.Skip((page - 1) * size).Take(size).Select(x =>
            {
                var json = RoomJson(x);
                json["confs"] = RoomConfs(x, user, from, to);
                return json;
            });
            return Success("data", data, "totalPage", (rooms.Count + size - 1) / size, "totalNumber", rooms.Count, "currentPage", page, "pageSize", size);
        }

        /// <summary>A site room (or the user's own) and its meetings in [startTime, endTime).</summary>
        private JObject GetConfsByRoomId(Request request)
        {
            var user = Authenticate(request);
            var room = State.FindRoom(request.Int("roomId"));
            if (room == null || room.Site != user.Site)
                throw Error("201", "Meeting room not found", "会议室不存在");
            if (room.Owner != null && !SameText(room.Owner, user.LoginName))
                throw Error("203", "This meeting room belongs to another user", "该会议室属于其他用户");
            return Success("data", Json("room", RoomJson(room), "confs", RoomConfs(room, user, RequireTime(request, "startTime"), RequireTime(request, "endTime"))));
        }

        /// <summary>Capacities of the rooms the user holds.</summary>
        private JObject GetRoomNumParties(Request request)
        {
            var user = Authenticate(request);
            return Success("data", Json("numParties", new JArray(State.Rooms.Where(x => SameText(x.Owner, user.LoginName)).Select(x => x.RoomParties))));
        }

        /// <summary>A room of 10, 25, 50, 100, 200 or 500 seats held by the user.</summary>
        private JObject CreateRoom(Request request)
        {
            var user = Authenticate(request);
            int seats = request.Int("roomParties");
            if (!new[] { 10, 25, 50, 100, 200, 500 }.Contains(seats))
                throw Error("103", "A room has 10, 25, 50, 100, 200 or 500 seats", "会议室容量须为10、25、50、100、200或500方");
            var room = new Room { RoomId = State.Rooms.Max(x => x.RoomId) + 1, RoomParties = seats, Site = user.Site, Owner = user.LoginName, ShareFlag = 1,
                RoomName = user.NickName + " (" + seats + ")" };
            State.Rooms.Add(room);
            return Success("data", Json("roomId", room.RoomId));
        }

        /// <summary>All terminals of the user's site.</summary>
        private JObject GetAllBvRooms(Request request)
        {
            var user = Authenticate(request);
            return Success("data", State.Terminals.Where(t => t.Site == user.Site).Select(TerminalJson));
        }

        /// <summary>The site's terminals not invited to this meeting and not in another meeting in progress.</summary>
        private JObject GetBvRoomsByConfNo(Request request)
        {
            var user = Authenticate(request);
            var meeting = RequireMeeting(request.String("confNo"));
            var busy = State.Meetings.Where(x => x != meeting && x.InProgress(Now)).SelectMany(x => x.Terminals);
            return Success("data", State.Terminals.Where(t => t.Site == user.Site && !meeting.Terminals.Contains(t.RegistrationCode)
                && !busy.Contains(t.RegistrationCode)).Select(TerminalJson));
        }

        private JObject GetInvitedBvRooms(Request request)
        {
            Authenticate(request);
            var meeting = RequireMeeting(request.String("confNo"));
            return Success("data", State.Terminals.Where(t => meeting.Terminals.Contains(t.RegistrationCode)).Select(TerminalJson));
        }

        /// <summary>data = [{code, autoCall}], codes of the host's site.</summary>
        private JObject InviteBvRooms(Request request)
        {
            var user = Authenticate(request);
            var meeting = RequireOwnMeeting(user, request.String("confNo"));
            var codes = (request.Token("data") as JArray ?? new JArray()).OfType<JObject>()
                .Select(item => (string)item.GetValue("code", StringComparison.OrdinalIgnoreCase)).ToList();
            if (codes.Count == 0 || codes.Any(code => !State.Terminals.Any(t => t.Site == user.Site && t.RegistrationCode == code)))
                throw Error("103", "Unknown room terminal", "会议室终端不存在");
            meeting.Terminals.UnionWith(codes);
            return Success();
        }

        /// <summary>registrationcodes is comma-separated.</summary>
        private JObject DeleteBvRooms(Request request)
        {
            var meeting = RequireOwnMeeting(Authenticate(request), request.String("confNo"));
            meeting.Terminals.ExceptWith((request.String("registrationcodes") ?? "").Split(','));
            return Success();
        }
    }
}
