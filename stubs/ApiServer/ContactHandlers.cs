// Stand-in for the platform web API: contacts, departments and invitations (API.md C1-C7), SMS codes, mobile binding,
// SMS invitations into an in-memory outbox and the dial-zero check (S1-S8).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    public partial class Server
    {
        private readonly Random random = new Random();

        private static JObject Contact(User x) => O("nickName", x.NickName, "imAccid", x.ImAccid, "deptId", x.DeptId, "userId", x.UserId, "imgFile", x.ImgFile);

        /// <summary>The other users of the user's site.</summary>
        private IEnumerable<User> Contacts(User u) => State.Users.Where(x => x.Site == u.Site && x != u).OrderBy(x => x.NickName);

        /// <summary>ContactListModel; page 0 counts as 1.</summary>
        private JObject Page(IEnumerable<User> users, int page)
        {
            var list = users.ToList();
            int size = State.ContactsPageSize, p = Math.Max(1, page);
            return Ok("data", list.Skip((p - 1) * size).Take(size).Select(Contact), "currentPage", p,
                "totalPages", Math.Max(1, (list.Count + size - 1) / size), "totolContacts", list.Count);
        }

        /// <summary>"Sends" an SMS: into the outbox, and to the log when one is set.</summary>
        private void Sms(SmsMessage message)
        {
            State.SmsOutbox.Add(message);
            Log?.WriteLine("SMS to {0}: {1}", message.Phone, message.Text);
        }

        private Meeting ByVirtualId(string id) =>
            State.Meetings.FirstOrDefault(m => !m.Cancelled && m.VirConfId.ToString() == id) ?? throw E("201", "Meeting not found or cancelled", "会议不存在或已取消");

        /// <summary>C1: the site's department tree as one root ("perent" as the client spells it; children never null).</summary>
        private JObject GetDeptTree(Req r)
        {
            var u = Auth(r);
            var depts = State.Departments.Where(d => d.Site == u.Site).ToList();
            JObject Node(Dept d, int level) => O("id", d.Id, "deptName", d.DeptName, "level", level.ToString(), "perent", d.Parent,
                "children", new JArray(depts.Where(c => c.Parent == d.Id).Select(c => Node(c, level + 1))));
            return Ok("data", depts.Where(d => d.Parent == 0).Take(1).Select(d => Node(d, 1)));
        }

        /// <summary>C2</summary>
        private JObject GetImContacts(Req r) => Ok("data", Contacts(Auth(r)).Select(Contact));

        /// <summary>C3: users directly in deptId; the root ("0", empty or the root id) also shows users without a department.</summary>
        private JObject GetContactsByPage(Req r)
        {
            var u = Auth(r);
            string dept = r.S("deptId") ?? "", root = State.Departments.FirstOrDefault(d => d.Site == u.Site && d.Parent == 0)?.Id.ToString();
            bool isRoot = dept == "" || dept == "0" || dept == root;
            return Page(Contacts(u).Where(x => x.DeptId == dept || isRoot && (x.DeptId == "" || x.DeptId == root)), r.I("page"));
        }

        /// <summary>C4: case-insensitive substring of name, login name, phone or e-mail.</summary>
        private JObject SearchContactsByPage(Req r)
        {
            var u = Auth(r);
            string k = (r.S("keyWords") ?? "").Trim();
            bool Has(string s) => (s ?? "").IndexOf(k, StringComparison.OrdinalIgnoreCase) >= 0;
            return Page(Contacts(u).Where(x => Has(x.NickName) || Has(x.LoginName) || Has(x.Phone) || Has(x.Email)), r.I("page"));
        }

        /// <summary>C5</summary>
        private JObject GetImIcon(Req r)
        {
            Auth(r);
            var x = State.Users.FirstOrDefault(y => y.ImAccid == r.S("accid")) ?? throw E("201", "User not found", "用户不存在");
            return Ok("data", O("nickName", x.NickName, "imgFile", x.ImgFile));
        }

        /// <summary>C6: the host adds site users (comma-separated userIds) as invitees.</summary>
        private JObject AddInviters(Req r)
        {
            var u = Auth(r);
            var m = ByVirtualId(r.S("virConfId", "virtualMeetingId"));
            if (!Eq(m.Host, u.LoginName)) throw E("203", "You are not the host of this meeting", "您不是该会议的主持人");
            var ids = (r.S("contacts") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
            if (ids.Count == 0 || ids.Any(id => !State.Users.Any(x => x.Site == u.Site && x.UserId == id))) throw E("103", "Unknown contact", "联系人不存在");
            m.Invitees.UnionWith(ids);
            return Ok();
        }

        /// <summary>C7: the invitees, for the host or an invitee.</summary>
        private JObject GetAttendeeList(Req r)
        {
            var u = Auth(r);
            var m = ByVirtualId(r.S("virConfId", "virtualMeetingId"));
            if (!Eq(m.Host, u.LoginName) && !m.Invitees.Contains(u.UserId)) throw E("203", "No permission", "无权限");
            return Ok("data", State.Users.Where(x => m.Invitees.Contains(x.UserId)).Select(Contact));
        }

        /// <summary>S1</summary>
        private JObject GetAllCountryCode(Req r) => Ok("data", State.Countries.Select(c => O("countryCode", c.CountryCode, "country", c.Country, "isoCodes", c.IsoCodes)));

        /// <summary>S2: token = md5(mobile|PHONE_LOOKUP_KEY|timeStamp); 100 when some user is bound to the phone.</summary>
        private JObject GetBindUserByMobile(Req r)
        {
            string mobile = r.S("mobile");
            Keyed(r, mobile + "|" + State.PhoneLookupKey + "|" + r.S("timeStamp"));
            if (!State.Users.Any(x => x.Phone == mobile && Eq(x.CountryCode, r.S("countryCode")))) throw E("201", "No user is bound to this number", "该号码未绑定用户");
            return Ok();
        }

        /// <summary>S3: a 6-digit code valid 5 minutes, "sent" to the outbox.</summary>
        private JObject SendSmsByPhone(Req r)
        {
            string mobile = r.S("mobile", "phoneNumber", "phone") ?? "", iso = r.S("countryCode", "isoCountryCode");
            if (mobile.Length < 5 || mobile.Length > 15 || !mobile.All(char.IsDigit)) throw E("103", "Invalid phone number", "手机号码格式不正确");
            if (!State.Countries.Any(c => Eq(c.IsoCodes, iso))) throw E("103", "SMS is not supported for this country", "不支持该国家或地区的短信");
            var code = new SmsCode { Id = State.NextId("sms"), Phone = mobile, CountryCode = iso, Code = random.Next(0, 1000000).ToString("D6"),
                Type = r.S("type"), Expires = Now.AddMinutes(5) };
            State.SmsCodes.Add(code);
            Sms(new SmsMessage { Phone = mobile, CountryCode = iso, Time = Now,
                Text = "Your verification code is " + code.Code + ", valid for 5 minutes. 您的验证码是" + code.Code + "，5分钟内有效。" });
            return Ok("smsCodeId", code.Id);
        }

        /// <summary>S4: a right, unexpired code marks the phone verified.</summary>
        private JObject CheckSmsCode(Req r)
        {
            var c = State.SmsCodes.FirstOrDefault(x => x.Id == r.S("smsCodeId", "verificationCodeId", "id")) ?? throw E("201", "Verification code not found", "验证码不存在");
            if (Now > c.Expires) throw E("103", "The verification code has expired", "验证码已过期");
            if (c.Code != r.S("smsCode", "verificationCode", "code")) throw E("103", "The verification code is wrong", "验证码错误");
            c.VerifiedAt = Now;
            return Ok();
        }

        /// <summary>S5: needs a code for this phone verified in the last 10 minutes and a phone not bound to another user.</summary>
        private JObject BindMobile(Req r)
        {
            var u = Auth(r);
            string mobile = r.S("mobile"), iso = r.S("countryCode");
            var c = State.SmsCodes.LastOrDefault(x => x.Phone == mobile && Eq(x.CountryCode, iso) && x.VerifiedAt > Now.AddMinutes(-10))
                ?? throw E("203", "Verify the phone number first", "请先验证手机号码");
            if (State.Users.Any(x => x != u && x.Phone == mobile && Eq(x.CountryCode, iso))) throw E("203", "This number is bound to another user", "该号码已绑定其他用户");
            (u.Phone, u.CountryCode, c.VerifiedAt) = (mobile, iso, DateTime.MinValue);
            return Ok("smsCodeId", c.Id);
        }

        /// <summary>S6</summary>
        private JObject GetSmsInfo(Req r)
        {
            Auth(r);
            var m = Need(r.S("meetingNumber"));
            return Ok("data", O("content", Invitation(m, r.S("language"), true), "startTime", m.Permanent ? Now : m.Start));
        }

        /// <summary>S7: one message per phone (start time in the sender's offset, ms); at most SmsDailyLimit per phone and day.</summary>
        private JObject SendMsm(Req r)
        {
            var u = Auth(r);
            var m = Need(r.S("meetingNumber"));
            if (State.SiteOf(u).DisableInviteBySMS == 1) throw E("203", "SMS invitations are disabled", "短信邀请已禁用");
            var phones = (r.S("phoneNumbers") ?? "").Split(',').Select(p => p.Trim()).Where(p => p != "").ToList();
            if (phones.Count == 0) throw E("103", "No phone number", "没有手机号码");
            var offset = TimeSpan.FromMilliseconds(r.D("offset"));
            string time = (m.Permanent ? Now : m.Start).Add(offset).ToString("HH:mm") + " (UTC" + (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString("hh\\:mm") + ")";
            string text = (r.I("messagesType") == 1 ? "[In progress] " : "") + Invitation(m, r.S("language"), true).Replace("${startTime}", time);
            int sent = 0;
            foreach (var p in phones.Where(p => State.SmsOutbox.Count(x => x.Phone == p && x.Time.Date == Now.Date) < State.SmsDailyLimit))
            {
                Sms(new SmsMessage { Phone = p, Text = text, Time = Now });
                sent++;
            }
            if (sent == 0) throw E("203", "Daily SMS limit reached for these numbers", "这些号码今日短信已达上限");
            return Ok("data", O("resultMessage", sent + " of " + phones.Count + " sent"));
        }

        /// <summary>S8: token = md5(confNumber|phone|TOKEN_SALT|timeStamp); true when the number's home area (PhoneAreas, longest
        /// prefix) differs from the dial-out gateway city of the host's site.</summary>
        private JObject GetConfCallerLoc(Req r)
        {
            string number = r.S("confNumber", "meetingNumber"), phone = r.S("phone") ?? "";
            Keyed(r, number + "|" + phone + "|" + State.TokenSalt + "|" + r.S("timeStamp"));
            var site = State.SiteOf(State.FindUser(Need(number).Host));
            string city = State.PhoneAreas.Where(a => phone.TrimStart('+', '0').StartsWith(a.Key)).OrderByDescending(a => a.Key.Length).Select(a => a.Value).FirstOrDefault();
            return Ok("needDialZero", city != null && site.GatewayCity != "" && city != site.GatewayCity);
        }
    }
}
