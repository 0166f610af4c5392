// Stand-in for the platform web API (SydaTia's appapi/clientapi endpoints): HttpListener on a loopback port, routing,
// the uploaded logos and the offered installer as files, request parsing (JSON body with "$type", query string, form or
// multipart, keys case-insensitive) and JSON replies.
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
        public readonly string Code, English, Chinese;

        public ApiError(string code, string english, string chinese) : base(english)
        {
            Code = code;
            English = english;
            Chinese = chinese;
        }
    }

    /// <summary>The fields of one request, matched case-insensitively; "$"-keys are dropped.</summary>
    class Request
    {
        public readonly Dictionary<string, JToken> Fields = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
        public byte[] File;

        public void Merge(JObject json)
        {
            foreach (var property in json.Properties())
            {
                if (!property.Name.StartsWith("$"))
                    Fields[property.Name] = property.Value;
            }
        }

        public void Add(string key, string value)
        {
            if (key == null || key.StartsWith("$"))
                return;
            var json = value != null && value.TrimStart().StartsWith("{") ? Server.ParseJson(value) as JObject : null;
            if (json != null)
                Merge(json);
            else
                Fields[key] = value;
        }

        public JToken Token(params string[] names)
        {
            foreach (var name in names)
            {
                if (Fields.TryGetValue(name, out var value) && value != null && value.Type != JTokenType.Null)
                    return value;
            }
            return null;
        }

        public string String(params string[] names)
        {
            var token = Token(names);
            return token == null ? null : token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        public int Int(params string[] names) => (int)Double(names);

        public double Double(params string[] names)
        {
            var text = String(names);
            if (text == "true")
                return 1;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : 0;
        }

        public bool Bool(params string[] names)
        {
            var text = String(names);
            return text == "true" || text == "1";
        }
    }

    /// <summary>The stand-in server: start it on a loopback port, point APIBaseUrl at BaseUrl.</summary>
    public partial class Server
    {
        private HttpListener listener;
        private readonly Dictionary<string, (Func<Request, JObject> handler, bool list)> routes;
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
            routes = new Dictionary<string, (Func<Request, JObject>, bool)>(StringComparer.OrdinalIgnoreCase);
            // account and login
            Route("modifyUserInfoStrict", ModifyUserInfo);
            Route("changePassword", ChangePassword);
            Route("uploadUserLogo", UploadUserLogo);
            Route("getUserLogo", GetUserLogo);
            Route("checkSiteSignAD", CheckSiteSignAD);
            Route("getLoginInfoByUserAndSite", GetLoginInfoByUserAndSite);
            Route("login", Login);
            Route("singleLogin", SingleLogin);
            Route("loginByMeetingNumber", LoginByMeetingNumber);
            // meetings
            Route("getConfsByLoginNameAndTime", GetConfsByLoginNameAndTime, true);
            Route("getConfBymeetingNumber", GetConfByMeetingNumber);
            Route("confReservation", ConfReservation);
            Route("shareUserconfReservation", ShareUserConfReservation);
            Route("confModify", Modify);
            Route("shareconfModify", Modify);
            Route("zsconfModify", ZsConfModify);
            Route("cancelConf", CancelConf);
            Route("checkIstimeOn", CheckIsTimeOn);
            Route("getConfInfoBymeetingNumber", GetConfInfoByMeetingNumber);
            Route("getEmailInfoandAccountAbility", GetEmailInfoAndAccountAbility);
            Route("getEmailInfo", GetEmailInfo);
            Route("getAccountAbility", GetAccountAbility);
            Route("getConfRemaindTime", GetConfRemaindTime);
            Route("getConfRemaindTimeBf", GetConfRemaindTimeBf);
            Route("getReMainNumPartis", GetRemainNumPartis);
            Route("getConfReMainNumPartis", GetConfRemainNumPartis);
            Route("shareOpeningconfModify", ShareOpeningConfModify);
            Route("webinarApi/getWebinarTuiliu", GetWebinarTuiliu);
            // rooms and room terminals
            Route("getAvailableRooms", GetAvailableRooms);
            Route("getRoomsAndConfs", GetRoomsAndConfs, true);
            Route("getConfsByRoomId", GetConfsByRoomId);
            Route("getRoomNumParties", GetRoomNumParties);
            Route("creatRoom", CreateRoom);
            Route("getAllBVRoomsByRoomid", GetAllBvRooms, true);
            Route("getBVRoomsByConfNo", GetBvRoomsByConfNo, true);
            Route("getInvitedBvRooms", GetInvitedBvRooms, true);
            Route("inviteBvRooms", InviteBvRooms);
            Route("deleteBvRooms", DeleteBvRooms);
            // contacts
            Route("getDepttreeByLoginName", GetDeptTree, true);
            Route("getImContacts", GetImContacts, true);
            Route("getImContactsByPage", GetContactsByPage, true);
            Route("searchContactsByPage", SearchContactsByPage, true);
            Route("getImIcon", GetImIcon);
            Route("addInviters", AddInviters);
            Route("getAttendeeList", GetAttendeeList, true);
            // SMS and mobile binding
            Route("getAllCountryCode", GetAllCountryCode, true);
            Route("getBindUserByMobile", GetBindUserByMobile);
            Route("sendSmsByPhone", SendSmsByPhone);
            Route("checkSmsCodeByPhone", CheckSmsCode);
            Route("bindMobile", BindMobile);
            Route("getSMSInfo", GetSmsInfo);
            Route("sendMSM", SendMsm);
            Route("getConfCallerLoc", GetConfCallerLoc);
            // misc
            routes["clientapi/checkVersion"] = (CheckVersion, false);
            Route("saveEventLog", SaveEventLog);
        }

        private void Route(string path, Func<Request, JObject> handler, bool list = false) => routes["appapi/" + path] = (handler, list);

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
                    try
                    {
                        var context = listener.GetContext();
                        ThreadPool.QueueUserWorkItem(_ => Serve(context));
                    }
                    catch (Exception)
                    {
                    }
                }
            }) { IsBackground = true, Name = "ApiServer" }.Start();
        }

        public void Stop()
        {
            var stopping = listener;
            listener = null;
            if (stopping != null)
            {
                stopping.Stop();
                stopping.Close();
            }
        }

        private void Serve(HttpListenerContext context)
        {
            int statusCode = 200;
            string status = "";
            try
            {
                string path = context.Request.Url.AbsolutePath.Trim('/');
                if (path.StartsWith("logos/", StringComparison.OrdinalIgnoreCase))
                {
                    byte[] image;
                    lock (sync)
                        State.Logos.TryGetValue(path.Substring(6), out image);
                    if (image == null)
                        statusCode = 404;
                    else
                        Write(context.Response, image, ImageType(image));
                    return;
                }
                if (path.StartsWith("downloads/", StringComparison.OrdinalIgnoreCase))
                {
                    var version = State.Versions.FirstOrDefault(x => SameText(x.InstallerFile, path.Substring(10)));
                    if (version == null)
                        statusCode = 404;
                    else
                        Write(context.Response, version.Installer, "application/octet-stream");
                    return;
                }
                if (!routes.TryGetValue(path, out var route))
                {
                    statusCode = 404;
                    return;
                }
                JObject reply;
                var request = Parse(context.Request);
                lock (sync)
                {
                    try
                    {
                        reply = route.handler(request);
                    }
                    catch (ApiError error)
                    {
                        reply = ErrorReply(error.Code, error.English, error.Chinese);
                    }
                }
                if (route.list && reply["data"] == null)
                    reply["data"] = new JArray();
                status = (string)reply["status"];
                Write(context.Response, Encoding.UTF8.GetBytes(reply.ToString(Formatting.Indented)), "application/json; charset=utf-8");
            }
            catch (Exception exception)
            {
                statusCode = 500;
                status = exception.GetType().Name + ": " + exception.Message;
            }
            finally
            {
                if (statusCode != 200)
                {
                    context.Response.StatusCode = statusCode;
                    context.Response.Close();
                }
                Log?.WriteLine("{0} {1} -> {2} {3}", context.Request.HttpMethod, context.Request.Url.AbsolutePath, statusCode, status);
            }
        }

        private static void Write(HttpListenerResponse response, byte[] body, string contentType)
        {
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        private static string ImageType(byte[] bytes) =>
            bytes.Length > 3 && bytes[0] == 0x89 && bytes[1] == 'P' ? "image/png"
            : bytes.Length > 2 && bytes[0] == 'G' && bytes[1] == 'I' ? "image/gif"
            : bytes.Length > 1 && bytes[0] == 'B' && bytes[1] == 'M' ? "image/bmp" : "image/jpeg";

        #region Parsing

        public static JToken ParseJson(string text)
        {
            try
            {
                using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                    return JToken.ReadFrom(reader);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>Credential headers, then the query string, then the body (JSON, form or multipart; raw bytes are an upload).</summary>
        private static Request Parse(HttpListenerRequest http)
        {
            var request = new Request();
            foreach (var header in new[] { "loginName", "userName", "login_name", "token", "timeStamp" })
            {
                if (http.Headers[header] != null)
                    request.Fields[header] = http.Headers[header];
            }
            string query = http.Url.Query.TrimStart('?');
            if (WebUtility.UrlDecode(query).TrimStart().StartsWith("{"))
                request.Add("", WebUtility.UrlDecode(query));
            else
                AddForm(request, query);
            byte[] body;
            using (var stream = new MemoryStream())
            {
                http.InputStream.CopyTo(stream);
                body = stream.ToArray();
            }
            if (body.Length == 0)
                return request;
            string type = http.ContentType ?? "";
            if (type.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
                ParseMultipart(request, body, type);
            else if (type.StartsWith("image/") || type.StartsWith("application/octet-stream"))
                request.File = body;
            else
            {
                string text = Encoding.UTF8.GetString(body).Trim('\uFEFF', ' ', '\r', '\n', '\t');
                if (text.StartsWith("{") && ParseJson(text) is JObject json)
                    request.Merge(json);
                else if (text.Contains("=") && !text.Contains("\0"))
                    AddForm(request, text);
                else
                    request.File = body;
            }
            return request;
        }

        private static void AddForm(Request request, string form)
        {
            foreach (var pair in form.Split('&'))
            {
                int separator = pair.IndexOf('=');
                if (pair.Length > 0)
                    request.Add(WebUtility.UrlDecode(separator < 0 ? pair : pair.Substring(0, separator)),
                        separator < 0 ? "" : WebUtility.UrlDecode(pair.Substring(separator + 1)));
            }
        }

        /// <summary>Fields become values; the first part with a file name (or a non-text type) is the upload.</summary>
        private static void ParseMultipart(Request request, byte[] body, string contentType)
        {
            string boundary = contentType.Split(';').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase));
            if (boundary == null)
                return;
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary.Substring(9).Trim('"'));
            int position = IndexOf(body, delimiter, 0);
            while (position >= 0)
            {
                int start = position + delimiter.Length + 2;
                int next = IndexOf(body, delimiter, start);
                if (next < 0 || start >= body.Length)
                    break;
                int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headEnd > 0 && headEnd < next)
                {
                    string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                    int dataStart = headEnd + 4;
                    int dataLength = Math.Max(0, next - 2 - dataStart);
                    string name = HeadAttribute(head, "name");
                    string fileName = HeadAttribute(head, "filename");
                    bool isText = !head.ToLowerInvariant().Contains("content-type:") || head.ToLowerInvariant().Contains("content-type: text/");
                    if (fileName != null || !isText)
                    {
                        if (request.File == null)
                            request.File = body.Skip(dataStart).Take(dataLength).ToArray();
                    }
                    else if (name != null)
                        request.Add(name, Encoding.UTF8.GetString(body, dataStart, dataLength));
                }
                position = next;
            }
        }

        private static string HeadAttribute(string head, string key)
        {
            int index = head.IndexOf("; " + key + "=\"", StringComparison.OrdinalIgnoreCase);
            if (index < 0)
                return null;
            index += key.Length + 4;
            return head.Substring(index, head.IndexOf('"', index) - index);
        }

        private static int IndexOf(byte[] haystack, byte[] needle, int from)
        {
            for (int i = from; i <= haystack.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && haystack[i + j] == needle[j])
                    j++;
                if (j == needle.Length)
                    return i;
            }
            return -1;
        }

        /// <summary>Parses a UTC time sent as yyyy-MM-dd HH:mm[:ss] (also with 'T', '.' as time separator or a trailing Z).</summary>
        private static DateTime? ParseTime(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            text = text.Trim().TrimEnd('Z').Replace('T', ' ');
            if (text.Length > 10)
                text = text.Substring(0, 10) + text.Substring(10).Replace('.', ':');
            return DateTime.TryParseExact(text, new[] { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd H:mm:ss", "yyyy-MM-dd H:mm", "yyyy-MM-dd" },
                CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var time) ? time : (DateTime?)null;
        }

        private static DateTime RequireTime(Request request, params string[] names) =>
            ParseTime(request.String(names)) ?? throw new ApiError("103", "Invalid time: " + names[0], "时间格式错误：" + names[0]);

        #endregion

        #region Replies

        /// <summary>UTC time on the wire.</summary>
        private static string FormatTime(DateTime time) => time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

        /// <summary>A JSON object from name/value pairs (DateTime as UTC text; lists of JToken as arrays; null values skipped).</summary>
        private static JObject Json(params object[] namesAndValues)
        {
            var json = new JObject();
            for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
            {
                object value = namesAndValues[i + 1];
                if (value == null)
                    continue;
                json[(string)namesAndValues[i]] = value is JToken token ? token
                    : value is DateTime time ? FormatTime(time)
                    : value is IEnumerable<JToken> list ? new JArray(list)
                    : new JValue(value);
            }
            return json;
        }

        private static JObject Success(params object[] namesAndValues)
        {
            var json = Json("status", "100", "message", "", "messageEN", "", "messageCH", "");
            json.Merge(Json(namesAndValues));
            return json;
        }

        private static JObject ErrorReply(string code, string english, string chinese) =>
            Json("status", code, "message", english, "messageEN", english, "messageCH", chinese, "message_en", english, "message_cn", chinese);

        private static ApiError Error(string code, string english, string chinese) => new ApiError(code, english, chinese);

        #endregion

        #region Authentication

        /// <summary>token = md5(loginName|md5(password)|timeStamp), checked against the stored hash.</summary>
        private User Authenticate(Request request)
        {
            string name = request.String("loginName", "userName", "login_name");
            string timeStamp = request.String("timeStamp");
            string token = request.String("token");
            var user = name == null ? null : State.FindUser(name);
            if (user == null || timeStamp == null || !string.Equals(token, State.Md5(name + "|" + user.Password + "|" + timeStamp), StringComparison.OrdinalIgnoreCase))
                throw Error("102", "Invalid or expired token, please log in again", "令牌无效，请重新登录");
            return user;
        }

        /// <summary>Authenticate when a login name is sent; before login, the token the client signs with empty credentials, md5("||"+timeStamp).</summary>
        private void AuthenticateOrAnonymous(Request request)
        {
            if (request.String("loginName", "userName", "login_name") != null)
                Authenticate(request);
            else
                CheckKeyedToken(request, "||" + request.String("timeStamp"));
        }

        /// <summary>A keyed token: md5 of the given text.</summary>
        private static void CheckKeyedToken(Request request, string text)
        {
            if (!string.Equals(request.String("token"), State.Md5(text), StringComparison.OrdinalIgnoreCase))
                throw Error("102", "Invalid token", "令牌无效");
        }

        #endregion
    }
}
