// Stand-in for the platform web API: account and login endpoints and the misc ones (version check, event log).
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    public partial class Server
    {
        private static bool SameText(string first, string second) => string.Equals(first, second, StringComparison.OrdinalIgnoreCase);

        /// <summary>What LoginDataModel holds; loginPass is the md5 every later token is signed with.</summary>
        private JObject LoginData(User user)
        {
            var site = State.SiteOf(user);
            return Json("loginName", user.LoginName, "loginPass", user.Password, "nickName", user.NickName,
                "isseetuiliuoption", site.LiveStreaming, "isseetuiliu", site.EnterpriseWebcast, "isseediytuiliu", site.CustomWebcast,
                "isShareUser", user.Mode == "shared", "isSupportCreateNewUser", user.IsSupportCreateNewUser == 1,
                "personalRoom", user.PersonalRoom == 0 ? "" : user.PersonalRoom.ToString(), "numParties", State.FindRoom(user.PersonalRoom)?.RoomParties ?? 0,
                "pmiId", user.PmiId, "t_userId", user.TUserId, "t_token", user.TToken, "imgFile", user.ImgFile, "site_url", site.SiteUrl, "isFirst", user.IsFirst,
                "phone", user.Phone, "isSupportIm", site.Im ? 1 : 0, "imAccid", user.ImAccid, "imToken", user.ImToken, "isConcurrency", user.Mode == "concurrent",
                "ccCapacity", site.CcCapacity, "maxCapacity", site.MaxCapacity, "deptId", user.DeptId, "watermark", site.Watermark,
                "zoomLoginName", user.ZoomLoginName, "zoomLoginPass", State.Aes(user.ZoomPassword), "zoomUserId", user.ZoomUserId, "userEmail", user.Email,
                "forceModifyPwd", user.ForceModifyPwd, "mobileVerification", site.MobileVerification, "isBindPhone", user.IsBindPhone ? 1 : 0,
                "disableInviteBySMS", site.DisableInviteBySMS, "isseeinterpretation", site.Interpretation,
                "autoIncreaseCapacity", site.AutoIncreaseCapacity, "initCapacity", site.InitCapacity);
        }

        /// <summary>Password login: the token trio signed with md5(password).</summary>
        private JObject Login(Request request)
        {
            User user;
            try
            {
                user = Authenticate(request);
            }
            catch (ApiError)
            {
                throw Error("102", "Wrong user name or password", "用户名或密码错误");
            }
            return Success("data", LoginData(user));
        }

        /// <summary>Single sign-on: token = md5(uid|siteSign|VIRTUAL_USER_AUTH_KEY|timeStamp).</summary>
        private JObject SingleLogin(Request request)
        {
            string uid = request.String("uid");
            string siteSign = request.String("siteSign");
            CheckKeyedToken(request, uid + "|" + siteSign + "|" + State.VirtualUserAuthKey + "|" + request.String("timeStamp"));
            var user = State.Users.FirstOrDefault(x => x.UserId == uid && SameText(x.Site, siteSign))
                ?? throw Error("201", "User not found on this site", "该站点下用户不存在");
            return Success("data", LoginData(user));
        }

        /// <summary>Login as the host of a meeting: token = md5(meetingNumber|VIRTUAL_USER_AUTH_KEY|timeStamp).</summary>
        private JObject LoginByMeetingNumber(Request request)
        {
            string number = request.String("meetingNumber");
            CheckKeyedToken(request, number + "|" + State.VirtualUserAuthKey + "|" + request.String("timeStamp"));
            return Success("data", LoginData(State.FindUser(RequireMeeting(number).Host)));
        }

        /// <summary>Display name 1-32 characters, e-mail well formed and not used by another user of the site.</summary>
        private JObject ModifyUserInfo(Request request)
        {
            var user = Authenticate(request);
            string name = (request.String("nickName") ?? "").Trim();
            string email = (request.String("email") ?? "").Trim();
            if (name.Length == 0 || name.Length > 32)
                throw Error("103", "The display name must have 1 to 32 characters", "姓名须为1到32个字符");
            if (email != "" && !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                throw Error("103", "Invalid e-mail address", "邮箱格式不正确");
            if (email != "" && State.Users.Any(x => x != user && x.Site == user.Site && SameText(x.Email, email)))
                throw Error("103", "This e-mail address is used by another user", "该邮箱已被其他用户使用");
            user.NickName = name;
            user.Email = email;
            return Success("data", new JObject());
        }

        /// <summary>oldPassword is md5(old), newPassword plain (6-32 characters); afterwards tokens use md5(new).</summary>
        private JObject ChangePassword(Request request)
        {
            var user = Authenticate(request);
            if (!SameText(request.String("oldPassword"), user.Password))
                throw Error("103", "The old password is wrong", "原密码错误");
            string password = request.String("newPassword") ?? "";
            if (password.Length < 6 || password.Length > 32)
                throw Error("103", "The new password must have 6 to 32 characters", "新密码须为6到32个字符");
            user.Password = State.Md5(password);
            user.IsFirst = 0;
            user.ForceModifyPwd = 0;
            return Success("data", new JObject());
        }

        /// <summary>Stores the image (PNG, JPEG, GIF or BMP) and serves it at BaseUrl/logos/...</summary>
        private JObject UploadUserLogo(Request request)
        {
            var user = Authenticate(request);
            var bytes = request.File;
            bool image = bytes != null && bytes.Length > 3
                && (bytes[0] == 0x89 && bytes[1] == 'P' || bytes[0] == 0xFF && bytes[1] == 0xD8 || bytes[0] == 'G' && bytes[1] == 'I' || bytes[0] == 'B' && bytes[1] == 'M');
            if (!image)
                throw Error("103", "No image received", "未收到图片");
            string id = user.UserId + "-" + State.NextId("") + "." + ImageType(bytes).Substring(6);
            State.Logos[id] = bytes;
            user.ImgFile = BaseUrl + "/logos/" + id;
            return Success("data", Json("imgFile", user.ImgFile));
        }

        private JObject GetUserLogo(Request request) => Success("data", Json("imgFile", Authenticate(request).ImgFile));

        /// <summary>token = md5(siteSign|VIRTUAL_USER_AUTH_KEY|timeStamp); 100 when the site allows domain accounts.</summary>
        private JObject CheckSiteSignAD(Request request)
        {
            string siteSign = request.String("siteSign");
            CheckKeyedToken(request, siteSign + "|" + State.VirtualUserAuthKey + "|" + request.String("timeStamp"));
            var site = State.Sites.FirstOrDefault(s => SameText(s.SiteSign, siteSign))
                ?? throw Error("201", "Site not found", "站点不存在");
            if (!site.AdLogin)
                throw Error("203", "This site does not support domain account login", "该站点不支持域账号登录");
            return Success();
        }

        /// <summary>The user's video-SDK account; token = md5(loginName|md5(password)|timeStamp).</summary>
        private JObject GetLoginInfoByUserAndSite(Request request)
        {
            var user = Authenticate(request);
            if (!SameText(user.Site, request.String("siteSign")) || user.UserId != request.String("userId"))
                throw Error("201", "User not found on this site", "该站点下用户不存在");
            return Success("loginName", user.ZoomLoginName, "pass", State.Aes(user.ZoomPassword), "zoomId", user.ZoomUserId,
                "zoomToken", user.ZoomToken, "zak", user.Zak);
        }

        /// <summary>Data only when a newer version exists for (systemName, productName); otherwise 201.</summary>
        private JObject CheckVersion(Request request)
        {
            var version = State.Versions.FirstOrDefault(x => SameText(x.SystemName, request.String("systemName"))
                && SameText(x.ProductName, request.String("productName")));
            bool newer = version != null && (!Version.TryParse(request.String("versionId") ?? "", out var mine)
                || !Version.TryParse(version.NewVersionId, out var latest) || latest > mine);
            if (!newer)
                throw Error("201", "You have the latest version", "当前已是最新版本");
            return Success("data", Json("newVersionId", version.NewVersionId, "updateTitle", version.UpdateTitle, "updateTitleEN", version.UpdateTitleEN,
                "updateMessage", version.UpdateMessage, "updateMessageEN", version.UpdateMessageEN, "remarks", version.Remarks,
                "updateUrl", BaseUrl + "/downloads/" + version.InstallerFile, "fileMd5", version.FileMd5, "remindLevel", version.RemindLevel));
        }

        /// <summary>Keeps the event when its token checks out (also before login).</summary>
        private JObject SaveEventLog(Request request)
        {
            AuthenticateOrAnonymous(request);
            State.EventLogs.Add(new EventLog { LoginName = request.String("loginName"), Device = request.String("device"), System = request.String("system"),
                AppName = request.String("appName"), AppVersion = request.String("appVersion"), EventType = request.String("eventType"),
                EventDetail = request.String("eventDetail"), Time = DateTime.UtcNow });
            return Success();
        }
    }
}
