// Stand-in for the platform web API: account and login endpoints (API.md A1-A9) and the misc ones (X1 version check, X2 event log).
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    public partial class Server
    {
        private static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        /// <summary>What LoginDataModel holds; loginPass is the md5 every later token is signed with.</summary>
        private JObject LoginData(User u)
        {
            var s = State.SiteOf(u);
            return O("loginName", u.LoginName, "loginPass", u.Password, "nickName", u.NickName,
                "isseetuiliuoption", s.LiveStreaming, "isseetuiliu", s.EnterpriseWebcast, "isseediytuiliu", s.CustomWebcast,
                "isShareUser", u.Mode == "shared", "isSupportCreateNewUser", u.IsSupportCreateNewUser == 1,
                "personalRoom", u.PersonalRoom == 0 ? "" : u.PersonalRoom.ToString(), "numParties", State.FindRoom(u.PersonalRoom)?.RoomParties ?? 0,
                "pmiId", u.PmiId, "t_userId", u.TUserId, "t_token", u.TToken, "imgFile", u.ImgFile, "site_url", s.SiteUrl, "isFirst", u.IsFirst,
                "phone", u.Phone, "isSupportIm", s.Im ? 1 : 0, "imAccid", u.ImAccid, "imToken", u.ImToken, "isConcurrency", u.Mode == "concurrent",
                "ccCapacity", s.CcCapacity, "maxCapacity", s.MaxCapacity, "deptId", u.DeptId, "watermark", s.Watermark,
                "zoomLoginName", u.ZoomLoginName, "zoomLoginPass", State.Aes(u.ZoomPassword), "zoomUserId", u.ZoomUserId, "userEmail", u.Email,
                "forceModifyPwd", u.ForceModifyPwd, "mobileVerification", s.MobileVerification, "isBindPhone", u.IsBindPhone ? 1 : 0,
                "disableInviteBySMS", s.DisableInviteBySMS, "isseeinterpretation", s.Interpretation,
                "autoIncreaseCapacity", s.AutoIncreaseCapacity, "initCapacity", s.InitCapacity);
        }

        /// <summary>A7 password login: the token trio signed with md5(password).</summary>
        private JObject Login(Req r)
        {
            User u;
            try { u = Auth(r); }
            catch (ApiError) { throw E("102", "Wrong user name or password", "用户名或密码错误"); }
            return Ok("data", LoginData(u));
        }

        /// <summary>A8 single sign-on: token = md5(uid|siteSign|VIRTUAL_USER_AUTH_KEY|timeStamp).</summary>
        private JObject SingleLogin(Req r)
        {
            string uid = r.S("uid"), site = r.S("siteSign");
            Keyed(r, uid + "|" + site + "|" + State.VirtualUserAuthKey + "|" + r.S("timeStamp"));
            var u = State.Users.FirstOrDefault(x => x.UserId == uid && Eq(x.Site, site)) ?? throw E("201", "User not found on this site", "该站点下用户不存在");
            return Ok("data", LoginData(u));
        }

        /// <summary>A9 login as the host of a meeting: token = md5(meetingNumber|VIRTUAL_USER_AUTH_KEY|timeStamp).</summary>
        private JObject LoginByMeetingNumber(Req r)
        {
            string number = r.S("meetingNumber");
            Keyed(r, number + "|" + State.VirtualUserAuthKey + "|" + r.S("timeStamp"));
            return Ok("data", LoginData(State.FindUser(Need(number).Host)));
        }

        /// <summary>A1: display name 1-32 characters, e-mail well formed and not used by another user of the site.</summary>
        private JObject ModifyUserInfo(Req r)
        {
            var u = Auth(r);
            string name = (r.S("nickName") ?? "").Trim(), email = (r.S("email") ?? "").Trim();
            if (name.Length == 0 || name.Length > 32) throw E("103", "The display name must have 1 to 32 characters", "姓名须为1到32个字符");
            if (email != "" && !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) throw E("103", "Invalid e-mail address", "邮箱格式不正确");
            if (email != "" && State.Users.Any(x => x != u && x.Site == u.Site && Eq(x.Email, email)))
                throw E("103", "This e-mail address is used by another user", "该邮箱已被其他用户使用");
            u.NickName = name;
            u.Email = email;
            return Ok("data", new JObject());
        }

        /// <summary>A2: oldPassword is md5(old), newPassword plain (6-32 characters); afterwards tokens use md5(new).</summary>
        private JObject ChangePassword(Req r)
        {
            var u = Auth(r);
            if (!Eq(r.S("oldPassword"), u.Password)) throw E("103", "The old password is wrong", "原密码错误");
            string pw = r.S("newPassword") ?? "";
            if (pw.Length < 6 || pw.Length > 32) throw E("103", "The new password must have 6 to 32 characters", "新密码须为6到32个字符");
            u.Password = State.Md5(pw);
            u.IsFirst = 0;
            u.ForceModifyPwd = 0;
            return Ok("data", new JObject());
        }

        /// <summary>A3: stores the image (PNG, JPEG, GIF or BMP) and serves it at BaseUrl/logos/...</summary>
        private JObject UploadUserLogo(Req r)
        {
            var u = Auth(r);
            var b = r.File;
            bool image = b != null && b.Length > 3 && (b[0] == 0x89 && b[1] == 'P' || b[0] == 0xFF && b[1] == 0xD8 || b[0] == 'G' && b[1] == 'I' || b[0] == 'B' && b[1] == 'M');
            if (!image) throw E("103", "No image received", "未收到图片");
            string id = u.UserId + "-" + State.NextId("") + "." + ImageType(b).Substring(6);
            State.Logos[id] = b;
            u.ImgFile = BaseUrl + "/logos/" + id;
            return Ok("data", O("imgFile", u.ImgFile));
        }

        /// <summary>A4</summary>
        private JObject GetUserLogo(Req r) => Ok("data", O("imgFile", Auth(r).ImgFile));

        /// <summary>A5: token = md5(siteSign|VIRTUAL_USER_AUTH_KEY|timeStamp); 100 when the site allows domain accounts.</summary>
        private JObject CheckSiteSignAD(Req r)
        {
            string sign = r.S("siteSign");
            Keyed(r, sign + "|" + State.VirtualUserAuthKey + "|" + r.S("timeStamp"));
            var site = State.Sites.FirstOrDefault(s => Eq(s.SiteSign, sign)) ?? throw E("201", "Site not found", "站点不存在");
            if (!site.AdLogin) throw E("203", "This site does not support domain account login", "该站点不支持域账号登录");
            return Ok();
        }

        /// <summary>A6: the user's video-SDK account; the token follows rule A (md5(loginName|md5(password)|timeStamp)).</summary>
        private JObject GetLoginInfoByUserAndSite(Req r)
        {
            var u = Auth(r);
            if (!Eq(u.Site, r.S("siteSign")) || u.UserId != r.S("userId")) throw E("201", "User not found on this site", "该站点下用户不存在");
            return Ok("loginName", u.ZoomLoginName, "pass", State.Aes(u.ZoomPassword), "zoomId", u.ZoomUserId, "zoomToken", u.ZoomToken, "zak", u.Zak);
        }

        /// <summary>X1: data only when a newer version exists for (systemName, productName); otherwise 201.</summary>
        private JObject CheckVersion(Req r)
        {
            var v = State.Versions.FirstOrDefault(x => Eq(x.SystemName, r.S("systemName")) && Eq(x.ProductName, r.S("productName")));
            bool newer = v != null && (!Version.TryParse(r.S("versionId") ?? "", out var mine) || !Version.TryParse(v.NewVersionId, out var latest) || latest > mine);
            if (!newer) throw E("201", "You have the latest version", "当前已是最新版本");
            return Ok("data", O("newVersionId", v.NewVersionId, "updateTitle", v.UpdateTitle, "updateTitleEN", v.UpdateTitleEN,
                "updateMessage", v.UpdateMessage, "updateMessageEN", v.UpdateMessageEN, "remarks", v.Remarks, "updateUrl", v.UpdateUrl,
                "fileMd5", v.FileMd5, "remindLevel", v.RemindLevel));
        }

        /// <summary>X2: always 100; entries whose token does not check out (also md5("||"+ts) before login) are kept as unverified.</summary>
        private JObject SaveEventLog(Req r)
        {
            string name = r.S("loginName");
            bool verified;
            if (name == null) verified = Eq(r.S("token"), State.Md5("||" + r.S("timeStamp")));
            else try { Auth(r); verified = true; } catch (ApiError) { verified = false; }
            State.EventLogs.Add(new EventLog { LoginName = name, Verified = verified, Device = r.S("device"), System = r.S("system"), AppName = r.S("appName"),
                AppVersion = r.S("appVersion"), EventType = r.S("eventType"), EventDetail = r.S("eventDetail"), Time = DateTime.UtcNow });
            return Ok();
        }
    }
}
