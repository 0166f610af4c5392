// Stand-in for the platform web API: contacts, departments and invitations, SMS codes, mobile binding,
// SMS invitations into an in-memory outbox and the dial-zero check.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    public partial class Server
    {
        private readonly Random random = new Random();

        private static JObject ContactJson(User contact) =>
            Json("nickName", contact.NickName, "imAccid", contact.ImAccid, "deptId", contact.DeptId, "userId", contact.UserId, "imgFile", contact.ImgFile);

        /// <summary>The other users of the user's site.</summary>
        private IEnumerable<User> Contacts(User user) => State.Users.Where(x => x.Site == user.Site && x != user).OrderBy(x => x.NickName);

        /// <summary>ContactListModel; page 0 counts as 1.</summary>
        private JObject ContactPage(IEnumerable<User> users, int page)
        {
            var list = users.ToList();
            int size = State.ContactsPageSize;
            int current = Math.Max(1, page);
            return Success("data", list.Skip((current - 1) * size).Take(size).Select(ContactJson), "currentPage", current,
                "totalPages", Math.Max(1, (list.Count + size - 1) / size), "totolContacts", list.Count);
        }

        /// <summary>"Sends" an SMS: into the outbox, and to the log when one is set.</summary>
        private void SendSms(SmsMessage message)
        {
            State.SmsOutbox.Add(message);
            Log?.WriteLine("SMS to {0}: {1}", message.Phone, message.Text);
        }

        private Meeting MeetingByVirtualId(string id) =>
            State.Meetings.FirstOrDefault(m => !m.Cancelled && m.VirConfId.ToString() == id)
            ?? throw Error("201", "Meeting not found or cancelled", "会议不存在或已取消");

        /// <summary>The site's department tree as one root ("perent" as the client spells it; children never null).</summary>
        private JObject GetDeptTree(Request request)
        {
            var user = Authenticate(request);
            var departments = State.Departments.Where(d => d.Site == user.Site).ToList();
            JObject Node(Dept department, int level) =>
                Json("id", department.Id, "deptName", department.DeptName, "level", level.ToString(), "perent", department.Parent,
                    "children", new JArray(departments.Where(child => child.Parent == department.Id).Select(child => Node(child, level + 1))));
            return Success("data", departments.Where(d => d.Parent == 0).Take(1).Select(d => Node(d, 1)));
        }

        private JObject GetImContacts(Request request) => Success("data", Contacts(Authenticate(request)).Select(ContactJson));

        /// <summary>Users directly in deptId; the root ("0", empty or the root id) also shows users without a department.</summary>
        private JObject GetContactsByPage(Request request)
        {
            var user = Authenticate(request);
            string dept = request.String("deptId") ?? "";
            string root = State.Departments.FirstOrDefault(d => d.Site == user.Site && d.Parent == 0)?.Id.ToString();
            bool isRoot = dept == "" || dept == "0" || dept == root;
            return ContactPage(Contacts(user).Where(x => x.DeptId == dept || isRoot && (x.DeptId == "" || x.DeptId == root)), request.Int("page"));
        }

        /// <summary>Case-insensitive substring of name, login name, phone or e-mail.</summary>
        private JObject SearchContactsByPage(Request request)
        {
            var user = Authenticate(request);
            string keyWords = (request.String("keyWords") ?? "").Trim();
            bool Has(string text) => (text ?? "").IndexOf(keyWords, StringComparison.OrdinalIgnoreCase) >= 0;
            return ContactPage(Contacts(user).Where(x => Has(x.NickName) || Has(x.LoginName) || Has(x.Phone) || Has(x.Email)), request.Int("page"));
        }

        private JObject GetImIcon(Request request)
        {
            Authenticate(request);
            var contact = State.Users.FirstOrDefault(x => x.ImAccid == request.String("accid")) ?? throw Error("201", "User not found", "用户不存在");
            return Success("data", Json("nickName", contact.NickName, "imgFile", contact.ImgFile));
        }

        /// <summary>The host adds site users (comma-separated userIds) as invitees.</summary>
        private JObject AddInviters(Request request)
        {
            var user = Authenticate(request);
            var meeting = MeetingByVirtualId(request.String("virConfId", "virtualMeetingId"));
            if (!SameText(meeting.Host, user.LoginName))
                throw Error("203", "You are not the host of this meeting", "您不是该会议的主持人");
            var ids = (request.String("contacts") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
            if (ids.Count == 0 || ids.Any(id => !State.Users.Any(x => x.Site == user.Site && x.UserId == id)))
                throw Error("103", "Unknown contact", "联系人不存在");
            meeting.Invitees.UnionWith(ids);
            return Success();
        }

        /// <summary>The invitees, for the host or an invitee.</summary>
        private JObject GetAttendeeList(Request request)
        {
            var user = Authenticate(request);
            var meeting = MeetingByVirtualId(request.String("virConfId", "virtualMeetingId"));
            if (!SameText(meeting.Host, user.LoginName) && !meeting.Invitees.Contains(user.UserId))
                throw Error("203", "No permission", "无权限");
            return Success("data", State.Users.Where(x => meeting.Invitees.Contains(x.UserId)).Select(ContactJson));
        }

        private JObject GetAllCountryCode(Request request) =>
            Success("data", State.Countries.Select(c => Json("countryCode", c.CountryCode, "country", c.Country, "isoCodes", c.IsoCodes)));

        /// <summary>token = md5(mobile|PHONE_LOOKUP_KEY|timeStamp); 100 when some user is bound to the phone.</summary>
        private JObject GetBindUserByMobile(Request request)
        {
            string mobile = request.String("mobile");
            CheckKeyedToken(request, mobile + "|" + State.PhoneLookupKey + "|" + request.String("timeStamp"));
            if (!State.Users.Any(x => x.Phone == mobile && SameText(x.CountryCode, request.String("countryCode"))))
                throw Error("201", "No user is bound to this number", "该号码未绑定用户");
            return Success();
        }

        /// <summary>A 6-digit code valid 5 minutes, "sent" to the outbox.</summary>
        private JObject SendSmsByPhone(Request request)
        {
            string mobile = request.String("mobile", "phoneNumber", "phone") ?? "";
            string isoCode = request.String("countryCode", "isoCountryCode");
            if (mobile.Length < 5 || mobile.Length > 15 || !mobile.All(char.IsDigit))
                throw Error("103", "Invalid phone number", "手机号码格式不正确");
            if (!State.Countries.Any(c => SameText(c.IsoCodes, isoCode)))
                throw Error("103", "SMS is not supported for this country", "不支持该国家或地区的短信");
            var code = new SmsCode { Id = State.NextId("sms"), Phone = mobile, CountryCode = isoCode, Code = random.Next(0, 1000000).ToString("D6"),
                Type = request.String("type"), Expires = Now.AddMinutes(5) };
            State.SmsCodes.Add(code);
            SendSms(new SmsMessage { Phone = mobile, CountryCode = isoCode, Time = Now,
                Text = "Your verification code is " + code.Code + ", valid for 5 minutes. 您的验证码是" + code.Code + "，5分钟内有效。" });
            return Success("smsCodeId", code.Id);
        }

        /// <summary>A right, unexpired code marks the phone verified.</summary>
        private JObject CheckSmsCode(Request request)
        {
            var code = State.SmsCodes.FirstOrDefault(x => x.Id == request.String("smsCodeId", "verificationCodeId", "id"))
                ?? throw Error("201", "Verification code not found", "验证码不存在");
            if (Now > code.Expires)
                throw Error("103", "The verification code has expired", "验证码已过期");
            if (code.Code != request.String("smsCode", "verificationCode", "code"))
                throw Error("103", "The verification code is wrong", "验证码错误");
            code.VerifiedAt = Now;
            return Success();
        }

        /// <summary>Needs a code for this phone verified in the last 10 minutes and a phone not bound to another user.</summary>
        private JObject BindMobile(Request request)
        {
            var user = Authenticate(request);
            string mobile = request.String("mobile");
            string isoCode = request.String("countryCode");
            var code = State.SmsCodes.LastOrDefault(x => x.Phone == mobile && SameText(x.CountryCode, isoCode) && x.VerifiedAt > Now.AddMinutes(-10))
                ?? throw Error("203", "Verify the phone number first", "请先验证手机号码");
            if (State.Users.Any(x => x != user && x.Phone == mobile && SameText(x.CountryCode, isoCode)))
                throw Error("203", "This number is bound to another user", "该号码已绑定其他用户");
            (user.Phone, user.CountryCode, code.VerifiedAt) = (mobile, isoCode, DateTime.MinValue);
            return Success("smsCodeId", code.Id);
        }

        private JObject GetSmsInfo(Request request)
        {
            Authenticate(request);
            var meeting = RequireMeeting(request.String("meetingNumber"));
            return Success("data", Json("content", Invitation(meeting, request.String("language"), true), "startTime", meeting.Permanent ? Now : meeting.Start));
        }

        /// <summary>One message per phone (start time in the sender's offset, ms); at most SmsDailyLimit per phone and day.</summary>
        private JObject SendMsm(Request request)
        {
            var user = Authenticate(request);
            var meeting = RequireMeeting(request.String("meetingNumber"));
            if (State.SiteOf(user).DisableInviteBySMS == 1)
                throw Error("203", "SMS invitations are disabled", "短信邀请已禁用");
            var phones = (request.String("phoneNumbers") ?? "").Split(',').Select(p => p.Trim()).Where(p => p != "").ToList();
            if (phones.Count == 0)
                throw Error("103", "No phone number", "没有手机号码");
            var offset = TimeSpan.FromMilliseconds(request.Double("offset"));
            string time = (meeting.Permanent ? Now : meeting.Start).Add(offset).ToString("HH:mm")
                + " (UTC" + (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString("hh\\:mm") + ")";
            string text = (request.Int("messagesType") == 1 ? "[In progress] " : "") + Invitation(meeting, request.String("language"), true).Replace("${startTime}", time);
            int sent = 0;
            foreach (var phone in phones.Where(p => State.SmsOutbox.Count(x => x.Phone == p && x.Time.Date == Now.Date) < State.SmsDailyLimit))
            {
                SendSms(new SmsMessage { Phone = phone, Text = text, Time = Now });
                sent++;
            }
            if (sent == 0)
                throw Error("203", "Daily SMS limit reached for these numbers", "这些号码今日短信已达上限");
            return Success("data", Json("resultMessage", sent + " of " + phones.Count + " sent"));
        }

        /// <summary>token = md5(confNumber|phone|TOKEN_SALT|timeStamp); true when the number's home area (PhoneAreas, longest
        /// prefix) differs from the dial-out gateway city of the host's site.</summary>
        private JObject GetConfCallerLoc(Request request)
        {
            string number = request.String("confNumber", "meetingNumber");
            string phone = request.String("phone") ?? "";
            CheckKeyedToken(request, number + "|" + phone + "|" + State.TokenSalt + "|" + request.String("timeStamp"));
            var site = State.SiteOf(State.FindUser(RequireMeeting(number).Host));
            string city = State.PhoneAreas.Where(a => phone.TrimStart('+', '0').StartsWith(a.Key)).OrderByDescending(a => a.Key.Length)
                .Select(a => a.Value).FirstOrDefault();
            return Success("needDialZero", city != null && site.GatewayCity != "" && city != site.GatewayCity);
        }
    }
}
