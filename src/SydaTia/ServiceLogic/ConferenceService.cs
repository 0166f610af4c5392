/*
 * Wraps conference operations for the desktop client in three groups: a local history of meeting
 * IDs, calls to the `appapi/...` endpoints, and pass-throughs to `Meeting.SharedInstance`. The
 * history lives in `Settings.Default.HistoryConferenceIDs` as "ID#Name" strings, with the newest
 * at the end, and is trimmed by `SaveHistoryMeetingID` and read back newest-first by
 * `GetHistoryConferenceIDs`. Each remote call builds a request model, usually from `App.UserName`
 * and `App.Password`, and writes local times as UTC invariant-culture strings. It sends the
 * request through a `BaseService<T>` disposed by `using`, and on `HandleResult` success converts
 * returned start times back to local time. The class keeps no fields; all shared state is in
 * `Settings.Default` and the static `App` members.
 */
using SydaTia.Models;
using SydaTia.Models.Request;
using SydaTia.Models.Response;
using SydaTia.Properties;
using SydaTia.Service;
using SydaTia.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace SydaTia.ServiceLogic
{
    /// <summary>
    /// Every endpoint method creates, uses and disposes its own `BaseService&lt;T&gt;`, so an
    /// instance can be reused across calls without carrying state between them.
    /// </summary>
    public class ConferenceService : BaseService
    {
        public ConferenceService()
            : base()
        {
            // Runs on every construction, so each new `ConferenceService` triggers
            // `Bootstrap.Initialize` before any of its methods are used.
            Bootstrap.Initialize();
        }

        /// <summary>
        /// The value is written by `SaveHistoryMeetingID`; both an unset (null) and an empty
        /// setting come back as "", so callers only need to test for empty.
        /// </summary>
        public string GetLastSuccessStoredConferenceID()
        {
            if (!string.IsNullOrEmpty(Settings.Default.LastSuccessStoredConferenceID))
            {
                return Settings.Default.LastSuccessStoredConferenceID;
            }
            return "";
        }

        public void DisplaySystemTimeZoneDialog()
        {
            // Opens the Windows Date and Time control panel applet through the shell;
            // `Process.Start` returns at once and does not wait for the dialog to close.
            Process.Start("timedate.cpl");
        }

        /// <summary>
        /// Maps each `TimeZoneInfo.Id` to a label of `StandardName` followed by the leading part of
        /// `DisplayName` up to and including the first ')'. For example, a `DisplayName`
        /// "(UTC+08:00) Beijing, ..." with `StandardName` "China Standard Time" gives "China
        /// Standard Time (UTC+08:00)".
        /// </summary>
        public Dictionary<string, string> GetSystemTimeZones()
        {
            var timeZoneInfoRecords = new Dictionary<string, string>();
            var systemTimeZones = TimeZoneInfo.GetSystemTimeZones();

            foreach (var info in systemTimeZones)
            {
                var stardarName = info.StandardName;
                // If `DisplayName` has no ')', `IndexOf` returns -1, the length becomes 0 and the
                // prefix is empty, so the label is just `StandardName` plus a trailing space.
                var displayName = info.DisplayName.Substring(0, info.DisplayName.IndexOf(')') + 1);
                // Writing through the indexer means a repeated `Id` would overwrite the earlier
                // entry instead of throwing as `Add` would.
                timeZoneInfoRecords[info.Id] = stardarName + " " + displayName;
            }

            return timeZoneInfoRecords;
        }

        public void ShowSettingDlg(IntPtr hParent, int top, int left, bool bShow)
        {
            // Forwards the parent window handle, position and visibility flag unchanged to the
            // shared `Meeting` instance.
            Meeting.SharedInstance.ShowSettingDlg(hParent, top, left, bShow);
        }

        /// <summary>
        /// Splits a stored "ID#Name" history string at its first '#'. For example, "123#Team" gives
        /// ID "123" and Name "Team"; "123#" gives ID "123" and an empty Name; "123" gives ID "123";
        /// and "1#a#b" gives ID "1" and Name "a#b", because only the first '#' splits.
        /// </summary>
        private MeetingHistoryItem ParseHistoryItemString(string strItem)
        {
            if (string.IsNullOrEmpty(strItem))
            {
                // Null or empty input still yields an item, with both fields "", so callers never
                // receive null.
                return new MeetingHistoryItem { MeetingName = "", MeetingID = "" };
            }
            int pos = strItem.IndexOf('#');
            if (pos < 0)
            {
                return new MeetingHistoryItem { MeetingName = "", MeetingID = strItem };
            }
            else if (pos == strItem.Length - 1)
            {
                // A trailing '#' is handled apart from the general case; it would give the same
                // empty name, but this branch makes that outcome explicit.
                return new MeetingHistoryItem { MeetingName = "", MeetingID = strItem.Substring(0, pos) };
            }
            else
            {
                int startPos = pos + 1;
                return new MeetingHistoryItem { MeetingName = strItem.Substring(startPos, strItem.Length - startPos), MeetingID = strItem.Substring(0, pos) };
            }
        }

        /// <summary>
        /// Returns the stored history newest-first. `SaveHistoryMeetingID` appends the latest entry
        /// at the end, so `Reverse` puts it at index 0. A null collection gives an empty list,
        /// never null.
        /// </summary>
        public List<MeetingHistoryItem> GetHistoryConferenceIDs(string filter)
        {
            if (Settings.Default.HistoryConferenceIDs != null)
            {
                List<string> items = null;
                if (string.IsNullOrEmpty(filter))
                {
                    items = Settings.Default.HistoryConferenceIDs.Cast<string>().Reverse().ToList();
                }
                else
                {
                    // The filter is matched with `StartsWith` against the whole "ID#Name" string,
                    // so in practice it matches a prefix of the meeting ID.
                    // `string.StartsWith(string)` compares using the current culture. An empty or
                    // null filter skips filtering altogether.
                    items = Settings.Default.HistoryConferenceIDs.Cast<string>().Reverse().Where(c => c.StartsWith(filter)).ToList();
                }
                List<MeetingHistoryItem> result = new List<MeetingHistoryItem>();
                foreach (var item in items)
                {
                    result.Add(ParseHistoryItemString(item));
                }
                return result;
            }
            return new List<MeetingHistoryItem>();
        }

        /// <summary>
        /// Records a meeting as the last successful ID and moves it to the newest position of the
        /// history, keeping at most ten entries when new ones are added. Entries are compared as
        /// the full "ID#Name" string, so the same ID saved under a different name counts as a
        /// separate entry.
        /// </summary>
        public static void SaveHistoryMeetingID(MeetingHistoryItem item)
        {
            // An item without an ID changes nothing, including `LastSuccessStoredConferenceID`.
            if (string.IsNullOrEmpty(item.MeetingID))
            {
                return;
            }
            // This assignment is persisted by the `Save` call in either branch below, since both
            // branches end with `Save`.
            Settings.Default.LastSuccessStoredConferenceID = item.MeetingID;

            string historyInfo = item.MeetingID + "#" + item.MeetingName;
            if (Settings.Default.HistoryConferenceIDs == null)
            {
                Settings.Default.HistoryConferenceIDs = new StringCollection();
            }
            // Trims only when the list holds exactly ten entries and the entry is new. Re-saving
            // an existing entry does not change the count, so nothing is dropped. For example,
            // with ten entries and a new ID, index 0 (the oldest) is removed before the append,
            // leaving ten.
            if (Settings.Default.HistoryConferenceIDs.Count == 10 && !Settings.Default.HistoryConferenceIDs.Contains(historyInfo))
            {
                Settings.Default.HistoryConferenceIDs.RemoveAt(0);
            }
            if (!Settings.Default.HistoryConferenceIDs.Contains(historyInfo))
            {
                Settings.Default.HistoryConferenceIDs.Add(historyInfo);
                Settings.Default.Save();
            }
            else
            {
                // An existing entry is removed from its old position and appended again, making it
                // the newest without creating a duplicate.
                Settings.Default.HistoryConferenceIDs.RemoveAt(Settings.Default.HistoryConferenceIDs.IndexOf(historyInfo));
                Settings.Default.HistoryConferenceIDs.Add(historyInfo);
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// When the collection was never created, nothing is cleared and `Save` is not called.
        /// </summary>
        public void ClearMeetingIDHistory()
        {
            if (Settings.Default.HistoryConferenceIDs != null)
            {
                Settings.Default.HistoryConferenceIDs.Clear();
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Starts a meeting in the user's personal meeting number using the logged-in `App`
        /// identity. It returns false without any meeting calls when the user ID, nick name, token
        /// or personal meeting number is empty.
        /// </summary>
        public bool ExclusiveUserQuickStartConference()
        {
            if (string.IsNullOrEmpty(App.UserID) || string.IsNullOrEmpty(App.NickName) || string.IsNullOrEmpty(App.TokenID) || string.IsNullOrEmpty(App.PrivateMeetingNumber))
            {
                return false;
            }
            // `PrepareMeeting` must run before `StartMeeting`. On a failed start, `ReleaseMeeting`
            // is called so every prepare is paired with a release on the failure path.
            App.PrepareMeeting("");
            bool result = App.StartMeeting(App.UserID, App.NickName, App.TokenID, App.PrivateMeetingNumber, "", null);
            if (!result)
            {
                App.ReleaseMeeting();
            }
            return result;
        }

        /// <summary>
        /// Fetches the user's meetings in a time window and normalizes them for display. Start
        /// times become local, `EndTime` is recomputed, and `BeInvited` is set to 0 for the user's
        /// own meetings and to 1 for entries from `MeetingsToJoin`. A failed call gives an empty
        /// list, never null.
        /// </summary>
        public List<MeetingDataModel> GetConfsByLoginNameAndTime(DateTime startTime, DateTime endTime, bool combineMeetingsToJoin = false)
        {
            using (var service = new BaseService<GetMeetingsByLoginNameAndTimeResponse>("appapi/getConfsByLoginNameAndTime"))
            {
                var param = new QueryConfsModel(App.UserName, App.Password);
                // Times are sent in UTC to the minute using the invariant culture, so the text
                // does not depend on the user's locale settings.
                param.StartTime = startTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
                param.EndTime = endTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);

                var result = service.GetData(param);
                if (result.HandleResult() && result.Data != null)
                {
                    foreach (MeetingDataModel data in result.Data)
                    {
                        // `ToLocalTime` treats a `DateTime` of Unspecified kind as UTC, so server
                        // times are read as UTC here.
                        data.StartTime = data.StartTime.ToLocalTime();
                        // `EndTime` is derived from the converted start instead of being taken
                        // from the server. For example, a local start of 09:00 with `Duration` 90
                        // gives an end of 10:30.
                        data.EndTime = data.StartTime.AddMinutes(data.Duration);
                        data.BeInvited = 0;
                    }
                    if (combineMeetingsToJoin)
                    {
                        // `allList` is the same list object as `result.Data`, so the invited
                        // meetings are appended to the response's own list, which is then
                        // returned.
                        List<MeetingDataModel> allList = result.Data;
                        if (result.MeetingsToJoin != null)
                        {
                            foreach (MeetingDataModel data in result.MeetingsToJoin)
                            {
                                data.StartTime = data.StartTime.ToLocalTime();
                                data.EndTime = data.StartTime.AddMinutes(data.Duration);
                                data.BeInvited = 1;
                            }
                            allList.AddRange(result.MeetingsToJoin);
                        }
                        return allList;
                    }
                    else
                    {
                        return result.Data;
                    }
                }
                else
                {
                    return new List<MeetingDataModel>();
                }
            }
        }

        /// <summary>
        /// Fetches the user's meetings over two whole UTC days starting at the UTC date of
        /// `startDate`, sent with seconds precision. Only `StartTime` is converted back to local;
        /// `EndTime` and `BeInvited` are left as received.
        /// </summary>
        public List<MeetingDataModel> GetRoomConfs(DateTime startDate)
        {
            using (var service = new BaseService<ResultWithListData<MeetingDataModel>>("appapi/getConfsByLoginNameAndTime"))
            {
                var param = new QueryConfsModel(App.UserName, App.Password);

                // Conversion happens before `.Date`, so the window aligns to UTC midnight, not
                // local midnight. For example, at UTC+8 a local 07:00 is 23:00 UTC of the previous
                // day, so the window starts at the previous UTC day.
                startDate = startDate.ToUniversalTime();

                param.StartTime = startDate.Date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                // For a start day D, the end is D+2 at 00:00:00 minus one second, which is D+1 at
                // 23:59:59, so both bounds fall inside the two-day window.
                param.EndTime = startDate.Date.AddDays(2).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                var result = service.GetData(param);

                if (result.HandleResult() && result.Data != null)
                {
                    foreach (MeetingDataModel data in result.Data)
                    {
                        data.StartTime = data.StartTime.ToLocalTime();
                    }
                    return result.Data;
                }
                else
                {
                    return new List<MeetingDataModel>();
                }
            }
        }

        /// <summary>
        /// Same two-UTC-day window as the overload above, but queries one room by `roomId` and
        /// returns the meetings list of the room's response. A failed call gives an empty list.
        /// </summary>
        public List<MeetingBasicDataModel> GetRoomConfs(string roomId, DateTime startDate)
        {
            using (var service = new BaseService<ResultWithData<RoomMeetingListDataModel>>("appapi/getConfsByRoomId"))
            {
                var param = new QueryConfsByRoomIDModel(App.UserName, App.Password);
                param.RoomId = roomId;

                startDate = startDate.ToUniversalTime();

                param.StartTime = startDate.Date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                param.EndTime = startDate.Date.AddDays(2).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                var result = service.GetData(param);

                if (result.HandleResult() && result.Data != null)
                {
                    foreach (MeetingBasicDataModel data in result.Data.Confs)
                    {
                        data.StartTime = data.StartTime.ToLocalTime();
                    }
                    return result.Data.Confs;
                }
                else
                {
                    return new List<MeetingBasicDataModel>();
                }
            }
        }

        /// <summary>
        /// Queries the room's meetings for the two UTC days starting today and returns only the
        /// room record from the response; null on failure. The meetings' start times are converted
        /// to local on the response objects before the room is returned.
        /// </summary>
        public RoomBasicDataModel GetRoomDetails(string roomId)
        {
            using (var service = new BaseService<ResultWithData<RoomMeetingListDataModel>>("appapi/getConfsByRoomId"))
            {
                var param = new QueryConfsByRoomIDModel(App.UserName, App.Password);
                param.RoomId = roomId;

                var date = DateTime.Now.ToUniversalTime();
                param.StartTime = date.Date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                param.EndTime = date.Date.AddDays(2).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

                var result = service.GetData(param);

                if (result.HandleResult() && result.Data != null)
                {
                    foreach (MeetingBasicDataModel data in result.Data.Confs)
                    {
                        data.StartTime = data.StartTime.ToLocalTime();
                    }
                    return result.Data.Room;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Searches rooms with their meetings for one page. The window runs from `theStartTime` to
        /// the next local midnight after its date. Optional filters are sent only when given:
        /// `DateTime.MinValue` omits `expectedTime`, and a `duration` or `numberParticipant` of
        /// zero or less omits that field.
        /// </summary>
        public ResultWithListPagerData<RoomBasicMeetingListDataModel> GetRoomsAndConfs(DateTime theStartTime, DateTime expectedTime, int duration, int pageIndex, int pageSize, int numberParticipant = 0)
        {
            using (var service = new BaseService<ResultWithListPagerData<RoomBasicMeetingListDataModel>>("appapi/getRoomsAndConfs"))
            {
                var param = new QueryRoomsWithConfsModel(App.UserName, App.Password);

                // `.Date` keeps the caller's kind, so the end is local midnight when the input is
                // local. For example, a local `theStartTime` of 14:30 gives an end at the
                // following local 00:00, and both are then sent as UTC.
                var endTime = theStartTime.Date.AddHours(24);
                param.StartTime = theStartTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                param.EndTime = endTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

                if (expectedTime != DateTime.MinValue)
                {
                    param.ExpectedTime = expectedTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                }
                if (duration > 0)
                {
                    param.Duration = duration;
                }
                param.PageNo = pageIndex;
                param.PageSize = pageSize;
                if (numberParticipant > 0)
                {
                    param.NumberParticipant = numberParticipant.ToString();
                }
                var result = service.GetData(param);

                if (result.HandleResult() && result.Data != null)
                {
                    foreach (RoomBasicMeetingListDataModel roomWithConf in result.Data)
                    {
                        foreach (MeetingBasicDataModel conf in roomWithConf.Confs)
                        {
                            conf.StartTime = conf.StartTime.ToLocalTime();
                        }
                    }

                    // Sorts the page by room capacity in ascending order. `List.Sort` is not
                    // stable, so rooms with equal `RoomParties` may change their relative order.
                    // On success the whole result is returned, so paging data stays available to
                    // the caller; a failed call gives a new, empty pager result.
                    result.Data.Sort(new RoomComparer());
                    return result;
                }
                else
                {
                    return new ResultWithListPagerData<RoomBasicMeetingListDataModel>();
                }
            }
        }

        /// <summary>
        /// Orders rooms by `RoomParties` ascending. It can sort the list of derived
        /// room-with-meetings models because `IComparer&lt;T&gt;` is contravariant in T.
        /// </summary>
        private class RoomComparer : IComparer<RoomBasicDataModel>
        {
            public int Compare(RoomBasicDataModel d1, RoomBasicDataModel d2)
            {
                return d1.RoomParties.CompareTo(d2.RoomParties);
            }
        }

        /// <summary>
        /// Same endpoint as `GetRoomsAndConfs`, but with a caller-chosen window, no optional
        /// filters and no sorting, so rooms keep the server's order.
        /// </summary>
        public ResultWithListPagerData<RoomBasicMeetingListDataModel> GetAllConfsByRoomInSite(DateTime startTime, DateTime endTime, int pageIndex, int pageSize)
        {
            using (var service = new BaseService<ResultWithListPagerData<RoomBasicMeetingListDataModel>>("appapi/getRoomsAndConfs"))
            {
                var param = new QueryRoomsWithConfsModel(App.UserName, App.Password);

                param.StartTime = startTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                param.EndTime = endTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                param.PageNo = pageIndex;
                param.PageSize = pageSize;

                var result = service.GetData(param);

                if (result.HandleResult() && result.Data != null)
                {
                    foreach (RoomBasicMeetingListDataModel roomWithConf in result.Data)
                    {
                        foreach (MeetingBasicDataModel conf in roomWithConf.Confs)
                        {
                            conf.StartTime = conf.StartTime.ToLocalTime();
                        }
                    }
                    return result;
                }
                else
                {
                    return new ResultWithListPagerData<RoomBasicMeetingListDataModel>();
                }
            }
        }

        /// <summary>
        /// Returns a default-constructed `RoomNumParties` on failure instead of null, so callers
        /// can read it without a null check.
        /// </summary>
        public RoomNumParties GetRoomNumParties()
        {
            using (var service = new BaseService<ResultWithData<RoomNumParties>>("appapi/getRoomNumParties"))
            {
                var param = new BaseTokenDataModel(App.UserName, App.Password);
                var result = service.GetData(param);

                if (result.HandleResult() && result.Data != null)
                {
                    return result.Data;
                }
                else
                {
                    return new RoomNumParties();
                }
            }
        }

        /// <summary>
        /// Posts a room creation with the requested party count and returns the new room's ID, or
        /// -1 when the call fails or carries no data.
        /// </summary>
        public int CreateRoom(int roomParties)
        {
            using (var service = new BaseService<ResultWithData<RoomLightBasicDataModel>>("appapi/creatRoom"))
            {
                var param = new CreateRoomModel(App.UserName, App.Password);
                param.RoomParties = roomParties;
                var result = service.PostData(param);

                if (result.HandleResult() && result.Data != null)
                {
                    return result.Data.RoomId;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Convenience overload returning only the meeting number. `meetingNumber` is overwritten
        /// only on success; on failure it keeps the caller's value.
        /// </summary>
        public bool ShareUserConfReservation(AppointmentDetails info, ref string meetingNumber, out string errorNumber, out string errorMessage)
        {
            ConfigDataModel conf;
            bool result = ShareUserConfReservation(info, out conf, out errorNumber, out errorMessage);
            if (result)
            {
                meetingNumber = conf.MeetingNumber;
            }
            return result;
        }

        /// <summary>
        /// Books a shared-mode reservation from the appointment details. The out parameters take
        /// `Data`, `Status` and the localized message whenever a response object exists, whether or
        /// not `HandleResult` succeeded, so `conf` may be set on a failed call as well.
        /// </summary>
        public bool ShareUserConfReservation(AppointmentDetails info, out ConfigDataModel conf, out string errorNumber, out string errorMessage)
        {
            using (var service = new BaseService<ResultWithData<ConfigDataModel>>("appapi/shareUserconfReservation"))
            {
                var param = new ShareUserConfReservationModel(App.UserName, App.Password);
                param.ConfName = info.ConfName;
                param.HostKey = info.HostKey;
                param.StartTime = info.StartTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                // Duration is whole minutes from `Days`, `Hours` and `Minutes`, with seconds
                // dropped. For example, 1 day 2 h 30 min gives (24 + 2) * 60 + 30 = 1590.
                param.Duration = (info.Duration.Days * 24 + info.Duration.Hours) * 60 + info.Duration.Minutes;
                param.OptionJbh = info.OptionJbh;
                param.OptionVideoHost = info.OptionVideoHost;
                param.OptionVideoParticipants = info.OptionVideoParticipants;
                param.ConfNumParties = info.ConfNumParties;
                param.SpanStartAhead = info.SpanStartAhead;

                // Booleans are sent as 1 or 0; here `EnableWatermark` is cast to `uint` to match
                // this request model's field type.
                param.EnableWatermark = (uint)(info.EnableWatermark ? 1 : 0);
                param.EnableInterpretation = info.EnableInterpretation ? 1 : 0;
                param.EnableEnterpriseWebcast = info.EnableEnterpriseWebcast ? 1 : 0;
                param.EnableCustomWebcast = info.EnableCustomWebcast ? 1 : 0;
                param.StreamUrl = info.StreamUrl;
                param.StreamKey = info.StreamKey;
                param.LiveUrl = info.StreamWatchUrl;
                param.IsInstantMeeting = info.IsInstantMeeting;

                var result = service.PostData(param);
                bool ret = result.HandleResult();
                if (result != null)
                {
                    conf = result.Data;
                    errorNumber = result.Status;
                    errorMessage = result.TryGetLanguageSpecificMessage();
                }
                else
                {
                    conf = new ConfigDataModel();
                    errorNumber = string.Empty;
                    errorMessage = string.Empty;
                }

                return ret;
            }
        }

        /// <summary>
        /// Books an exclusive-mode reservation. Unlike `ShareUserConfReservation`, it sends
        /// `IsCycle` and does not send `ConfNumParties`, `SpanStartAhead` or `IsInstantMeeting`.
        /// </summary>
        public bool ConfReservation(AppointmentDetails info, ref string meetingNumber, out string errorNumber, out string errorMessage)
        {
            using (var service = new BaseService<ResultWithData<ConfigDataModel>>("appapi/confReservation"))
            {
                var param = new ConfReservationModel(App.UserName, App.Password);
                param.ConfName = info.ConfName;
                param.HostKey = info.HostKey;
                param.StartTime = info.StartTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                param.Duration = (info.Duration.Days * 24 + info.Duration.Hours) * 60 + info.Duration.Minutes;
                param.OptionJbh = info.OptionJbh;
                param.IsCycle = info.IsCycle;
                param.OptionVideoHost = info.OptionVideoHost;
                param.OptionVideoParticipants = info.OptionVideoParticipants;

                param.EnableWatermark = (uint)(info.EnableWatermark ? 1 : 0);
                param.EnableInterpretation = info.EnableInterpretation ? 1 : 0;
                param.EnableEnterpriseWebcast = info.EnableEnterpriseWebcast ? 1 : 0;
                param.EnableCustomWebcast = info.EnableCustomWebcast ? 1 : 0;
                param.StreamUrl = info.StreamUrl;
                param.StreamKey = info.StreamKey;
                param.LiveUrl = info.StreamWatchUrl;

                var result = service.PostData(param);

                // The status and localized message are captured before `HandleResult`, so the
                // caller receives them on both success and failure.
                if (result != null)
                {
                    errorNumber = result.Status;
                    errorMessage = result.TryGetLanguageSpecificMessage();
                }
                else
                {
                    errorNumber = string.Empty;
                    errorMessage = string.Empty;
                }
                bool ret = result.HandleResult();
                // `meetingNumber` is written only on success; otherwise the caller's value is left
                // unchanged.
                if (ret)
                {
                    meetingNumber = result.Data.MeetingNumber;
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns the raw `Status` string in every case. `HandleResult` is called, but its boolean
        /// is not used to choose the return value.
        /// </summary>
        public string CancelConf(string meetingNumber)
        {
            using (var service = new BaseService<ResultWithData<DataModel>>("appapi/cancelConf"))
            {
                var param = new QueryConfModel(App.UserName, App.Password);
                param.MeetingNumber = meetingNumber;
                var result = service.PostData(param);
                result.HandleResult();
                return result.Status;
            }
        }

        /// <summary>
        /// On success the meeting's `StartTime` is converted to local before the model is returned;
        /// any failure gives null.
        /// </summary>
        public ConfigDataModel GetConfBymeetingNumber(string meetingNumber)
        {
            using (var service = new BaseService<ResultWithData<ConfigDataModel>>("appapi/getConfBymeetingNumber"))
            {
                var param = new QueryConfModel(App.UserName, App.Password);
                param.MeetingNumber = meetingNumber;
                var result = service.GetData(param);

                if (result.HandleResult())
                {
                    result.Data.StartTime = result.Data.StartTime.ToLocalTime();
                    return result.Data;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Looks up a meeting without the user's credentials, since the request model is built
        /// without `UserName` or `Password`. The language is "en" when the culture setting starts
        /// with "en" and "zh" for every other culture.
        /// </summary>
        public MeetingWithoutLoginModel GetConfByMeetingNumberWithoutLogin(string meetingNumber)
        {
            using (var service = new BaseService<ResultWithData<MeetingWithoutLoginModel>>("appapi/getEmailInfoandAccountAbility"))
            {
                var param = new QueryConfWithoutLoginModel
                {
                    MeetingNumber = meetingNumber,
                    Language = Settings.Default.Culture.StartsWith("en") ? "en" : "zh"
                };
                var token = param.Token;
                var result = service.PostData(param);
                if (result.HandleResult())
                {
                    return result.Data;
                }
                else
                {
                    // Failure is reported by throwing with the "MeetingNumberNotExists" key rather
                    // than by returning null, so callers must catch this exception.
                    throw new RalbeVikUIBizException("MeetingNumberNotExists");
                }
            }
        }

        /// <summary>
        /// Modifies an exclusive-mode meeting with the same field mapping as `ConfReservation`,
        /// except `IsCycle`, plus the meeting number. Status and message are filled before the
        /// success check, and the result of `HandleResult` is returned.
        /// </summary>
        public bool ModifyExclusiveModeMeeting(AppointmentDetails info, out string errorNumber, out string errorMessage)
        {
            using (var service = new BaseService<ResultWithData<MeetingNumberBasicDataModel>>("appapi/confModify"))
            {
                var param = new ConfModifyModel(App.UserName, App.Password);
                param.MeetingNumber = info.MeetingNumber;
                param.ConfName = info.ConfName;
                param.HostKey = info.HostKey;
                param.StartTime = info.StartTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                param.Duration = (info.Duration.Days * 24 + info.Duration.Hours) * 60 + info.Duration.Minutes;
                param.OptionJbh = info.OptionJbh;
                param.OptionVideoHost = info.OptionVideoHost;
                param.OptionVideoParticipants = info.OptionVideoParticipants;
                param.EnableWatermark = info.EnableWatermark ? 1 : 0;
                param.EnableInterpretation = info.EnableInterpretation ? 1 : 0;
                param.EnableEnterpriseWebcast = info.EnableEnterpriseWebcast ? 1 : 0;
                param.EnableCustomWebcast = info.EnableCustomWebcast ? 1 : 0;
                param.StreamUrl = info.StreamUrl;
                param.StreamKey = info.StreamKey;
                param.LiveUrl = info.StreamWatchUrl;

                var result = service.PostData(param);

                if (result != null)
                {
                    errorNumber = result.Status;
                    errorMessage = result.TryGetLanguageSpecificMessage();
                }
                else
                {
                    errorNumber = string.Empty;
                    errorMessage = string.Empty;
                }
                return result.HandleResult();
            }
        }

        /// <summary>
        /// Modifies a shared-mode meeting. No `StartTime` or `Duration` is sent; only the name,
        /// host key, options and webcast fields change.
        /// </summary>
        public bool ModifyShareModeMeeting(AppointmentDetails info, out string status, out string errorMessage)
        {
            using (var service = new BaseService<ResultWithData<MeetingNumberBasicDataModel>>("appapi/shareconfModify"))
            {
                var param = new ConfModifyModel(App.UserName, App.Password);
                param.MeetingNumber = info.MeetingNumber;
                param.ConfName = info.ConfName;

                param.HostKey = info.HostKey;
                param.OptionJbh = info.OptionJbh;
                param.OptionVideoHost = info.OptionVideoHost;
                param.OptionVideoParticipants = info.OptionVideoParticipants;

                param.EnableWatermark = info.EnableWatermark ? 1 : 0;
                param.EnableInterpretation = info.EnableInterpretation ? 1 : 0;
                param.EnableEnterpriseWebcast = info.EnableEnterpriseWebcast ? 1 : 0;
                param.EnableCustomWebcast = info.EnableCustomWebcast ? 1 : 0;
                param.StreamUrl = info.StreamUrl;
                param.StreamKey = info.StreamKey;
                param.LiveUrl = info.StreamWatchUrl;

                var result = service.PostData(param);

                if (result != null)
                {
                    status = result.Status;
                    errorMessage = result.TryGetLanguageSpecificMessage();
                }
                else
                {
                    status = string.Empty;
                    errorMessage = string.Empty;
                }

                return result.HandleResult();
            }
        }

        /// <summary>
        /// Uses the same shareconfModify endpoint as `ModifyShareModeMeeting` but with a request
        /// model that also carries time, duration, start-ahead span and capacity.
        /// </summary>
        public bool ModifyConcurrentModeMeeting(AppointmentDetails info, out string status, out string errorMessage)
        {
            using (var service = new BaseService<ResultWithData<MeetingNumberBasicDataModel>>("appapi/shareconfModify"))
            {
                var param = new ConcurrentModeUserModifyMeetingModel(App.UserName, App.Password);
                param.MeetingNumber = info.MeetingNumber;
                param.ConfName = info.ConfName;
                param.StartTime = info.StartTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                // `TotalMinutes` truncated to `int` gives the same whole minutes as the
                // Days/Hours/Minutes formula used elsewhere. For example, 90 min 40 s gives 90.
                param.Duration = (int)info.Duration.TotalMinutes;
                param.SpanStartAhead = info.SpanStartAhead;
                // The capacity is taken from `ConfNumParties`, the value that reservation requests
                // send under the name `ConfNumParties`.
                param.MeetingCapacity = info.ConfNumParties;
                param.HostKey = info.HostKey;
                param.OptionJbh = info.OptionJbh;
                param.OptionVideoHost = info.OptionVideoHost;
                param.OptionVideoParticipants = info.OptionVideoParticipants;
                param.EnableEnterpriseWebcast = info.EnableEnterpriseWebcast ? 1 : 0;
                param.EnableCustomWebcast = info.EnableCustomWebcast ? 1 : 0;
                param.StreamUrl = info.StreamUrl;
                param.StreamKey = info.StreamKey;
                param.LiveUrl = info.StreamWatchUrl;
                param.EnableWatermark = info.EnableWatermark ? 1 : 0;
                param.EnableInterpretation = info.EnableInterpretation ? 1 : 0;

                var result = service.PostData(param);

                if (result != null)
                {
                    status = result.Status;
                    errorMessage = result.TryGetLanguageSpecificMessage();
                }
                else
                {
                    status = string.Empty;
                    errorMessage = string.Empty;
                }
                return result.HandleResult();
            }
        }

        /// <summary>
        /// Returns the SMS text for a meeting with its start-time placeholder filled in by
        /// `FormatEmailContent`, or "" on failure.
        /// </summary>
        public string SMSInfo(string meetingNum, string language)
        {
            using (var service = new BaseService<ResultWithData<ContentModel>>("appapi/getSMSInfo"))
            {
                var param = new QuerySMSInfoModel(App.UserName, App.Password);
                param.MeetingNumber = meetingNum;
                param.Language = language;
                var result = service.GetData(param);

                if (result.HandleResult())
                {
                    return FormatEmailContent(result.Data.StartTime, result.Data.Content);
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Sends meeting SMS messages to all given numbers as one comma-separated field; an empty
        /// list sends an empty string.
        /// </summary>
        public bool SendMSM(string meetingNum, string language, Models.Response.ConfStatus confStatus, List<string> phoneNumberList)
        {
            using (var service = new BaseService<ResultWithData<ResultMessageModel>>("appapi/sendMSM"))
            {
                var param = new SendSMSModel(App.UserName, App.Password);
                param.Language = language;
                param.MeetingNumber = meetingNum;
                // The offset is that of the local zone at the current instant, in milliseconds.
                // For example, UTC+8 gives 28,800,000. Using `UtcNow` means daylight saving in
                // effect now, not at the meeting time, decides the value.
                var offset = System.TimeZoneInfo.Local.GetUtcOffset(System.DateTime.UtcNow);
                param.Offset = offset.TotalMilliseconds;
                // `ConfStatus.Start` maps to message type 0; every other status maps to 1.
                param.MessagesType = confStatus == Models.Response.ConfStatus.Start ? 0 : 1;
                param.PhoneNumbers = string.Join(",", phoneNumberList);

                var result = service.PostData(param);
                return result.HandleResult();
            }
        }

        /// <summary>
        /// Replaces every "${startTime}" in the text with the local clock time and the local zone's
        /// display prefix. For example, 01:30 UTC on a machine at UTC+8 gives "09:30 (UTC+08:00)".
        /// The zone is always this machine's, not the meeting's.
        /// </summary>
        private string FormatEmailContent(DateTime startTime, string content)
        {
            DateTime time = startTime.ToLocalTime();

            string timeZoneID = TimeZoneInfo.Local.DisplayName;
            int index = timeZoneID.IndexOf(')');
            // When the display name has no ')' (or starts with one), the full display name is
            // kept.
            if (index > 0)
            {
                timeZoneID = timeZoneID.Substring(0, index + 1);
            }
            string st = time.ToString("HH:mm") + " " + timeZoneID;

            content = content.Replace("${startTime}", st);

            return content;
        }

        /// <summary>
        /// Returns invitation email text and, on success, the join URL; `meetingUrl` stays empty on
        /// failure. With `useCurrentTime`, the placeholder shows the current time instead of the
        /// meeting's start.
        /// </summary>
        public string EmailInfo(string meetingNum, string language, out string meetingUrl, bool useCurrentTime = false)
        {
            meetingUrl = string.Empty;
            using (var service = new BaseService<ResultWithData<ContentModel>>("appapi/getEmailInfo"))
            {
                var param = new SendSMSModel(App.UserName, App.Password);
                param.Language = language;
                param.MeetingNumber = meetingNum;
                var result = service.GetData(param);

                if (result.HandleResult())
                {
                    meetingUrl = result.Data.JoinUrl;
                    if (useCurrentTime)
                    {
                        return FormatEmailContent(DateTime.UtcNow, result.Data.Content);
                    }
                    else
                    {
                        return FormatEmailContent(result.Data.StartTime, result.Data.Content);
                    }
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Fetches invitation email text without login credentials. A missing start time falls back
        /// to the current UTC time.
        /// </summary>
        public string GetEmailInfoWithoutLogin(string meetingNum, string language, out string meetingUrl)
        {
            meetingUrl = string.Empty;
            using (var service = new BaseService<ResultWithData<MeetingWithoutLoginModel>>("appapi/getEmailInfoandAccountAbility"))
            {
                var param = new QueryConfWithoutLoginModel
                {
                    MeetingNumber = meetingNum,
                    Language = language,
                };
                var token = param.Token;
                var result = service.PostData(param);

                if (result.HandleResult())
                {
                    meetingUrl = result.Data.JoinUrl;
                    var startTime = result.Data.StartTime ?? DateTime.UtcNow;
                    // The ticks are re-stamped as UTC kind so that `ToLocalTime` inside
                    // `FormatEmailContent` always converts them. A value of Local kind would
                    // otherwise be left as is.
                    var utcStartTime = new DateTime(startTime.Ticks, DateTimeKind.Utc);
                    return FormatEmailContent(utcStartTime, result.Data.Content);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns the account ability data for the meeting, or null when the call fails.
        /// </summary>
        public GetAccountAblityResult GetAccountAblityResult(string meetingNumber)
        {
            using (var service = new BaseService<ResultWithData<GetAccountAblityResult>>("appapi/getAccountAbility"))
            {
                var param = new QueryConfModel(App.UserName, App.Password);
                param.MeetingNumber = meetingNumber;
                var result = service.PostData(param);

                if (result.HandleResult())
                {
                    return result.Data;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Lists the room capacities available for a slot, sorted by `Capacity` ascending. `ahead`
        /// is sent as `BeforeTime`. On success a null `NumParties` is returned as null, while a
        /// failed call gives an empty list.
        /// </summary>
        public List<RoomCapacityModel> GetMeetingRoomsAvailability(DateTime startTime, int duration, int ahead = 0)
        {
            using (var service = new BaseService<ResultWithData<RoomCapacityResponseModel>>("appapi/getAvailableRooms"))
            {
                var param = new GetAvailableRoomsModel(App.UserName, App.Password);

                param.StartTime = startTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                param.Duration = duration;
                param.BeforeTime = ahead;

                var result = service.GetData(param);

                if (result.HandleResult() && result.Data != null)
                {
                    if (result.Data.NumParties != null)
                    {
                        result.Data.NumParties.Sort(delegate (RoomCapacityModel x, RoomCapacityModel y) { return x.Capacity - y.Capacity; });
                    }
                    return result.Data.NumParties;
                }
                else
                {
                    return new List<RoomCapacityModel>();
                }
            }
        }

        /// <summary>
        /// Checks whether a meeting can be joined now, using a timestamped request without
        /// credentials and parsing the raw JSON reply itself. On success only `meetingTopic` is
        /// set; on a non-success status only `message` is set; an empty reply returns false and
        /// leaves both untouched.
        /// </summary>
        public bool QueryCanJoinMeeting(string meetingNumber, ref string message, ref string meetingTopic)
        {
            using (var service = new BaseService<SimpleResult>("appapi/checkIstimeOn"))
            {
                var param = new GetJoinInfoModel();
                param.MeetingNumber = meetingNumber;
                param.TimeStamp = BaseTokenDataModel.GetActiveTimeStamp().ToString();

                var result = service.PostDataEx(param);
                if (string.IsNullOrEmpty(result))
                {
                    return false;
                }
                else
                {
                    var json = Newtonsoft.Json.Linq.JObject.Parse(result);
                    // Success is decided by comparing the "status" text with the numeric success
                    // code turned into a string.
                    if (json["status"].ToString() == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                    {
                        meetingTopic = json["confName"].ToString();

                        return true;
                    }
                    else
                    {
                        // The Chinese message is chosen only when the trimmed, lower-cased culture
                        // is exactly "zh-cn"; every other culture gets "message_en".
                        if (Settings.Default.Culture.Trim().ToLower() == "zh-cn")
                        {
                            message = json["message_cn"].ToString();
                        }
                        else
                        {
                            message = json["message_en"].ToString();
                        }
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the response's `Data` whenever a response object exists, without checking its
        /// status, so a failed call yields whatever `Data` holds. Only a null response is replaced
        /// by an empty list.
        /// </summary>
        public List<RoomsTerminalInfoBaseModel> GetAvailableRoomsForMeeting(string meetingNumber)
        {
            using (var service = new BaseService<ResultWithListData<RoomsTerminalInfoBaseModel>>("appapi/getBVRoomsByConfNo"))
            {
                var param = new GetRoomsTerminalForMeetingRequestModel(App.UserName, App.Password);
                param.ConfNo = meetingNumber;

                var result = service.PostData(param);
                if (result != null)
                {
                    return result.Data;
                }
                else
                {
                    return new List<RoomsTerminalInfoBaseModel>();
                }
            }
        }

        /// <summary>
        /// Same request and null handling as `GetAvailableRoomsForMeeting`, but against the
        /// invited-rooms endpoint.
        /// </summary>
        public List<RoomsTerminalInfoBaseModel> GetInvitedRoomsForMeeting(string meetingNumber)
        {
            using (var service = new BaseService<ResultWithListData<RoomsTerminalInfoBaseModel>>("appapi/getInvitedBvRooms"))
            {
                var param = new GetRoomsTerminalForMeetingRequestModel(App.UserName, App.Password);
                param.ConfNo = meetingNumber;

                var result = service.PostData(param);
                if (result != null)
                {
                    return result.Data;
                }
                else
                {
                    return new List<RoomsTerminalInfoBaseModel>();
                }
            }
        }

        /// <summary>
        /// Invites each terminal code with `AutoCall` set to 1. Success is judged by comparing
        /// `Status` with the success code string directly, not by `HandleResult`; a null response
        /// returns false.
        /// </summary>
        public bool InviteRoomsPro(string meetingNumber, List<string> terminalList)
        {
            using (var service = new BaseService<SimpleResult>("appapi/inviteBvRooms"))
            {
                var param = new InviteRoomsTerminalRequestModel(App.UserName, App.Password);
                param.ConfNo = meetingNumber;
                param.Data = new List<InviteRoomsProItem>();
                foreach (var item in terminalList)
                {
                    var roomTer = new InviteRoomsProItem();
                    roomTer.Code = item;
                    roomTer.AutoCall = 1;

                    param.Data.Add(roomTer);
                }

                var result = service.PostData(param);
                if (result != null)
                {
                    return result.Status.Equals(((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString());
                }

                return false;
            }
        }

        /// <summary>
        /// Removes invitations for the given terminal codes. Success is judged the same way as in
        /// `InviteRoomsPro`.
        /// </summary>
        public bool CancelRoomsProInvitation(string meetingNumber, List<string> terminalList)
        {
            using (var service = new BaseService<SimpleResult>("appapi/deleteBvRooms"))
            {
                var param = new CancelRoomsTerminalInvitationRequestModel(App.UserName, App.Password);
                param.ConfNo = meetingNumber;
                var strTermList = "";
                // Builds a comma-separated code list, equivalent to `string.Join(",",
                // terminalList)`. For example, ["A", "B"] gives "A,B", and an empty list gives "".
                for (int i = 0; i < terminalList.Count(); ++i)
                {
                    if (i > 0)
                    {
                        strTermList += ",";
                    }
                    strTermList += terminalList[i];
                }
                param.Registrationcodes = strTermList;
                var result = service.PostData(param);
                if (result != null)
                {
                    return result.Status.Equals(((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString());
                }

                return false;
            }
        }

        public void SendMeetingParingCode(System.UInt64 meetingNum, string paringCode)
        {
            // This method and those below forward their arguments unchanged to
            // `Meeting.SharedInstance` and return its result, if any, without extra handling.
            Meeting.SharedInstance.SendMeetingParingCode(meetingNum, paringCode);
        }

        public string GetInviteEmailTeamplate()
        {
            return Meeting.SharedInstance.GetInviteEmailTeamplate();
        }

        public string GetInviteEmailTitle()
        {
            return Meeting.SharedInstance.GetInviteEmailTitle();
        }

        public void InviteCallOutUser(string countryCode, string phoneNumber, string name)
        {
            Meeting.SharedInstance.InviteCallOutUser(countryCode, phoneNumber, name);
        }

        public void CancelCallOut()
        {
            Meeting.SharedInstance.CancelCallOut();
        }

        public void CallMe(string countryCode, string phoneNumber)
        {
            Meeting.SharedInstance.CallMe(countryCode, phoneNumber);
        }

        public void Hangup()
        {
            Meeting.SharedInstance.Hangup();
        }

        public int CallOutH323(string IPOrE164num, int type)
        {
            // Passes the fixed identifier "ID_H323_INVITE" and null as the third argument, with
            // the caller's address and type.
            return Meeting.SharedInstance.CallOutH323(@"ID_H323_INVITE", IPOrE164num, null, type);
        }

        public int CancelCallOutH323()
        {
            return Meeting.SharedInstance.CancelCallOutH323();
        }

        public List<string> GetH323Address()
        {
            return Meeting.SharedInstance.GetH323Address();
        }

        public string GetH323Password()
        {
            return Meeting.SharedInstance.GetH323Password();
        }

        public int GetMeetingStatus()
        {
            return Meeting.SharedInstance.GetMeetingStatus();
        }
    }
}
