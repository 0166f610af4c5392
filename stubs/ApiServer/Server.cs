// Stand-in for the platform web API (SydaTia's appapi/clientapi endpoints): HttpListener on a loopback port, routing,
// request parsing (JSON body with "$type", query string, form or multipart, keys case-insensitive) and JSON replies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    /// <summary>A business failure: answered with HTTP 200 and this status and messages.</summary>
    class ApiError : Exception
    {
        public readonly string Code, En, Cn;
        public ApiError(string code, string en, string cn) : base(en) { Code = code; En = en; Cn = cn; }
    }

    /// <summary>The fields of one request, matched case-insensitively; "$"-keys are dropped.</summary>
    class Req
    {
        public readonly Dictionary<string, JToken> F = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
        public byte[] File;

        public void Merge(JObject o) { foreach (var p in o.Properties()) if (!p.Name.StartsWith("$")) F[p.Name] = p.Value; }
        public void Add(string key, string value)
        {
            if (key == null || key.StartsWith("$")) return;
            var t = value != null && value.TrimStart().StartsWith("{") ? Server.ParseJson(value) as JObject : null;
            if (t != null) Merge(t); else F[key] = value;
        }
        public JToken T(params string[] names)
        {
            foreach (var n in names) if (F.TryGetValue(n, out var v) && v != null && v.Type != JTokenType.Null) return v;
            return null;
        }
        public string S(params string[] names)
        {
            var t = T(names);
            return t == null ? null : t.Type == JTokenType.String ? (string)t : t.ToString(Formatting.None);
        }
        public int I(params string[] names) => (int)D(names);
        public double D(params string[] names)
        {
            var s = S(names);
            if (s == "true") return 1;
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
        }
        public bool B(params string[] names) { var s = S(names); return s == "true" || s == "1"; }
    }

    /// <summary>The stand-in server: start it on a loopback port, point APIBaseUrl at BaseUrl.</summary>
    public partial class Server
    {
        private HttpListener listener;
        private readonly Dictionary<string, (Func<Req, JObject> handler, bool list)> routes;
        private readonly object sync = new object();

        /// <summary>The data served; readable (and adjustable) by tests.</summary>
        public State State { get; private set; }
        public string BaseUrl { get; private set; }
        /// <summary>When set, one line per request is written here.</summary>
        public TextWriter Log { get; set; }

        /// <summary>Loads the seed file (default: seed.json beside this assembly).</summary>
        public Server(string seedPath = null)
        {
            State = State.Load(seedPath ?? Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "seed.json"));
            routes = new Dictionary<string, (Func<Req, JObject>, bool)>(StringComparer.OrdinalIgnoreCase);
            void R(string path, Func<Req, JObject> h, bool list = false) => routes["appapi/" + path] = (h, list);
            // A. account and login
            R("modifyUserInfoStrict", ModifyUserInfo); R("changePassword", ChangePassword); R("uploadUserLogo", UploadUserLogo);
            R("getUserLogo", GetUserLogo); R("checkSiteSignAD", CheckSiteSignAD); R("getLoginInfoByUserAndSite", GetLoginInfoByUserAndSite);
            R("login", Login); R("singleLogin", SingleLogin); R("loginByMeetingNumber", LoginByMeetingNumber);
            // M. meetings
            R("getConfsByLoginNameAndTime", GetConfsByLoginNameAndTime, true); R("getConfBymeetingNumber", GetConfByMeetingNumber);
            R("confReservation", ConfReservation); R("shareUserconfReservation", ShareUserConfReservation); R("confModify", Modify);
            R("shareconfModify", Modify); R("zsconfModify", ZsConfModify); R("cancelConf", CancelConf); R("checkIstimeOn", CheckIsTimeOn);
            R("getConfInfoBymeetingNumber", GetConfInfoByMeetingNumber); R("getEmailInfoandAccountAbility", GetEmailInfoAndAccountAbility);
            R("getEmailInfo", GetEmailInfo); R("getAccountAbility", GetAccountAbility); R("getConfRemaindTime", GetConfRemaindTime);
            R("getConfRemaindTimeBf", GetConfRemaindTimeBf); R("getReMainNumPartis", GetRemainNumPartis);
            R("getConfReMainNumPartis", GetConfRemainNumPartis); R("shareOpeningconfModify", ShareOpeningConfModify);
            R("webinarApi/getWebinarTuiliu", GetWebinarTuiliu);
            // R. rooms and room terminals
            R("getAvailableRooms", GetAvailableRooms); R("getRoomsAndConfs", GetRoomsAndConfs, true); R("getConfsByRoomId", GetConfsByRoomId);
            R("getRoomNumParties", GetRoomNumParties); R("creatRoom", CreateRoom); R("getAllBVRoomsByRoomid", GetAllBvRooms, true);
            R("getBVRoomsByConfNo", GetBvRoomsByConfNo, true); R("getInvitedBvRooms", GetInvitedBvRooms, true);
            R("inviteBvRooms", InviteBvRooms); R("deleteBvRooms", DeleteBvRooms);
            // C. contacts
            R("getDepttreeByLoginName", GetDeptTree, true); R("getImContacts", GetImContacts, true); R("getImContactsByPage", GetContactsByPage, true);
            R("searchContactsByPage", SearchContactsByPage, true); R("getImIcon", GetImIcon); R("addInviters", AddInviters);
            R("getAttendeeList", GetAttendeeList, true);
            // S. SMS and mobile binding
            R("getAllCountryCode", GetAllCountryCode, true); R("getBindUserByMobile", GetBindUserByMobile); R("sendSmsByPhone", SendSmsByPhone);
            R("checkSmsCodeByPhone", CheckSmsCode); R("bindMobile", BindMobile); R("getSMSInfo", GetSmsInfo); R("sendMSM", SendMsm);
            R("getConfCallerLoc", GetConfCallerLoc);
            // X. misc
            routes["clientapi/checkVersion"] = (CheckVersion, false);
            R("saveEventLog", SaveEventLog);
        }

        /// <summary>Starts listening on http://127.0.0.1:port/ (and localhost).</summary>
        public void Start(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port;
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener != null && listener.IsListening)
                {
                    try { var ctx = listener.GetContext(); ThreadPool.QueueUserWorkItem(_ => Serve(ctx)); }
                    catch (Exception) { }
                }
            }) { IsBackground = true, Name = "ApiServer" }.Start();
        }

        public void Stop()
        {
            var l = listener;
            listener = null;
            if (l != null) { l.Stop(); l.Close(); }
        }

        private void Serve(HttpListenerContext ctx)
        {
            int code = 200;
            string status = "";
            try
            {
                string path = ctx.Request.Url.AbsolutePath.Trim('/');
                if (path.StartsWith("logos/", StringComparison.OrdinalIgnoreCase))
                {
                    byte[] img;
                    lock (sync) State.Logos.TryGetValue(path.Substring(6), out img);
                    if (img == null) code = 404; else Write(ctx.Response, img, ImageType(img));
                    return;
                }
                if (!routes.TryGetValue(path, out var route)) { code = 404; return; }
                JObject reply;
                var req = Parse(ctx.Request);
                lock (sync)
                {
                    try { reply = route.handler(req); }
                    catch (ApiError e) { reply = Err(e.Code, e.En, e.Cn); }
                }
                if (route.list && reply["data"] == null) reply["data"] = new JArray();
                status = (string)reply["status"];
                Write(ctx.Response, Encoding.UTF8.GetBytes(reply.ToString(Formatting.Indented)), "application/json; charset=utf-8");
            }
            catch (Exception e)
            {
                code = 500;
                status = e.GetType().Name + ": " + e.Message;
            }
            finally
            {
                if (code != 200) { ctx.Response.StatusCode = code; ctx.Response.Close(); }
                Log?.WriteLine("{0} {1} -> {2} {3}", ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, code, status);
            }
        }

        private static void Write(HttpListenerResponse response, byte[] body, string contentType)
        {
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        private static string ImageType(byte[] b) =>
            b.Length > 3 && b[0] == 0x89 && b[1] == 'P' ? "image/png" : b.Length > 2 && b[0] == 'G' && b[1] == 'I' ? "image/gif"
            : b.Length > 1 && b[0] == 'B' && b[1] == 'M' ? "image/bmp" : "image/jpeg";

        #region Parsing

        public static JToken ParseJson(string text)
        {
            try
            {
                using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                    return JToken.ReadFrom(reader);
            }
            catch (JsonException) { return null; }
        }

        /// <summary>Credential headers, then the query string, then the body (JSON, form or multipart; raw bytes are an upload).</summary>
        private static Req Parse(HttpListenerRequest http)
        {
            var req = new Req();
            foreach (var h in new[] { "loginName", "userName", "login_name", "token", "timeStamp" })
                if (http.Headers[h] != null) req.F[h] = http.Headers[h];
            string query = http.Url.Query.TrimStart('?');
            if (WebUtility.UrlDecode(query).TrimStart().StartsWith("{")) req.Add("", WebUtility.UrlDecode(query));
            else AddForm(req, query);
            byte[] body;
            using (var ms = new MemoryStream()) { http.InputStream.CopyTo(ms); body = ms.ToArray(); }
            if (body.Length == 0) return req;
            string type = http.ContentType ?? "";
            if (type.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase)) ParseMultipart(req, body, type);
            else if (type.StartsWith("image/") || type.StartsWith("application/octet-stream")) req.File = body;
            else
            {
                string text = Encoding.UTF8.GetString(body).Trim('\uFEFF', ' ', '\r', '\n', '\t');
                if (text.StartsWith("{") && ParseJson(text) is JObject o) req.Merge(o);
                else if (text.Contains("=") && !text.Contains("\0")) AddForm(req, text);
                else req.File = body;
            }
            return req;
        }

        private static void AddForm(Req req, string form)
        {
            foreach (var pair in form.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (pair.Length > 0) req.Add(WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq)), eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1)));
            }
        }

        /// <summary>Fields become values; the first part with a file name (or a non-text type) is the upload.</summary>
        private static void ParseMultipart(Req req, byte[] body, string contentType)
        {
            string boundary = contentType.Split(';').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase));
            if (boundary == null) return;
            byte[] delim = Encoding.ASCII.GetBytes("--" + boundary.Substring(9).Trim('"'));
            int pos = IndexOf(body, delim, 0);
            while (pos >= 0)
            {
                int start = pos + delim.Length + 2, next = IndexOf(body, delim, start);
                if (next < 0 || start >= body.Length) break;
                int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headEnd > 0 && headEnd < next)
                {
                    string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                    int dataStart = headEnd + 4, dataLen = Math.Max(0, next - 2 - dataStart);
                    string name = Attr(head, "name"), file = Attr(head, "filename");
                    bool text = !head.ToLowerInvariant().Contains("content-type:") || head.ToLowerInvariant().Contains("content-type: text/");
                    if (file != null || !text) { if (req.File == null) req.File = body.Skip(dataStart).Take(dataLen).ToArray(); }
                    else if (name != null) req.Add(name, Encoding.UTF8.GetString(body, dataStart, dataLen));
                }
                pos = next;
            }
        }

        private static string Attr(string head, string key)
        {
            int i = head.IndexOf("; " + key + "=\"", StringComparison.OrdinalIgnoreCase);
            if (i < 0) return null;
            i += key.Length + 4;
            return head.Substring(i, head.IndexOf('"', i) - i);
        }

        private static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = from; i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }

        /// <summary>Parses a UTC time sent as yyyy-MM-dd HH:mm[:ss] (also with 'T', '.' as time separator or a trailing Z).</summary>
        private static DateTime? Time(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;
            s = s.Trim().TrimEnd('Z').Replace('T', ' ');
            if (s.Length > 10) s = s.Substring(0, 10) + s.Substring(10).Replace('.', ':');
            return DateTime.TryParseExact(s, new[] { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd H:mm:ss", "yyyy-MM-dd H:mm", "yyyy-MM-dd" },
                CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var d) ? d : (DateTime?)null;
        }

        private static DateTime NeedTime(Req r, params string[] names) =>
            Time(r.S(names)) ?? throw new ApiError("103", "Invalid time: " + names[0], "时间格式错误：" + names[0]);

        #endregion

        #region Replies

        /// <summary>UTC time on the wire.</summary>
        private static string D(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

        /// <summary>A JSON object from name/value pairs (DateTime as UTC text; lists of JToken as arrays; null values skipped).</summary>
        private static JObject O(params object[] kv)
        {
            var o = new JObject();
            for (int i = 0; i + 1 < kv.Length; i += 2)
            {
                object v = kv[i + 1];
                if (v == null) continue;
                o[(string)kv[i]] = v is JToken t ? t : v is DateTime d ? D(d) : v is IEnumerable<JToken> list ? new JArray(list) : new JValue(v);
            }
            return o;
        }

        private static JObject Ok(params object[] kv)
        {
            var o = O("status", "100", "message", "", "messageEN", "", "messageCH", "");
            o.Merge(O(kv));
            return o;
        }

        private static JObject Err(string code, string en, string cn) =>
            O("status", code, "message", en, "messageEN", en, "messageCH", cn, "message_en", en, "message_cn", cn);

        private static ApiError E(string code, string en, string cn) => new ApiError(code, en, cn);

        #endregion

        #region Authentication

        /// <summary>Rule A: token = md5(loginName|md5(password)|timeStamp), checked against the stored hash.</summary>
        private User Auth(Req r)
        {
            string name = r.S("loginName", "userName", "login_name"), ts = r.S("timeStamp"), token = r.S("token");
            var u = name == null ? null : State.FindUser(name);
            if (u == null || ts == null || !string.Equals(token, State.Md5(name + "|" + u.Password + "|" + ts), StringComparison.OrdinalIgnoreCase))
                throw E("102", "Invalid or expired token, please log in again", "令牌无效，请重新登录");
            return u;
        }

        /// <summary>Rule B: a keyed token, md5 of the given text.</summary>
        private static void Keyed(Req r, string text)
        {
            if (!string.Equals(r.S("token"), State.Md5(text), StringComparison.OrdinalIgnoreCase))
                throw E("102", "Invalid token", "令牌无效");
        }

        #endregion
    }
}
