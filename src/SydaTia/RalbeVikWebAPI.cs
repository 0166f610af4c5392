/*
 * Wraps server endpoints as static blocking calls. Each method fills a request model, posts it
 * (or, for the country list, gets it) through a BaseService bound to one endpoint path, and
 * disposes the service when its using block ends. A reply counts as success only when it is
 * non-null and its Status string equals the numeric RALBEVIK_SUCCESS code written as text. Any
 * other reply maps to null, false, 0, -1 or an empty list, depending on the method. Several
 * requests carry App.UserName and App.Password, so those must be set before these methods are
 * called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using static SydaTia.RalbeVikHttpClientWrapper;
using SydaTia.Models.Request;
using SydaTia.Models.Response;
using SydaTia.Service;

namespace SydaTia
{
    class RalbeVikWebAPI
    {
        #region 判断站点是否支持域账号登录

        public static bool CheckSiteSupportADLogin(string siteName, out string message)
        {
            // The using block disposes the service on every path, including the returns made from
            // inside it.
            using (BaseService<SimpleResult> service = new BaseService<SimpleResult>("appapi/checkSiteSignAD"))
            {
                CheckSiteSupportADRequestModel data = new CheckSiteSupportADRequestModel();
                data.SiteSign = siteName;
                SimpleResult result = service.PostData(data);
                if (result != null)
                {
                    // A success gives true with an empty message. A null reply falls through to
                    // false, also with an empty message.
                    if (result.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                    {
                        message = string.Empty;
                        return true;
                    }
                    else
                    {

                        // The comparison is exact and case-sensitive, so only "zh-cn" selects
                        // MessageCH. "zh-CN" or any other value gets MessageEN.
                        if(Properties.Settings.Default.Culture == "zh-cn")
                        {
                            message = result.MessageCH;
                        }
                        else
                        {
                            message = result.MessageEN;
                        }

                        return false;
                    }
                }

                message = string.Empty;
                return false;
            }
        }

        #endregion

        #region 检测并发定制会议剩余时间

        /// <summary>
        /// On success, leftSeconds is the server's LeftTime, or 0 when that field is null, and true
        /// is returned. On a null or non-success reply it is -1 with false, so -1 marks failure,
        /// while 0 is a success with no time left or none given.
        /// </summary>
        public static bool GetConcurrentMeetingLeftTime(string meetingNumber, out int leftSeconds)
        {
            using (BaseService<ConcurrentMeetingLeftTimeModel> service = new BaseService<ConcurrentMeetingLeftTimeModel>("appapi/getConfRemaindTimeBf"))
            {
                GetConcurrentMeetingLeftTimeModel model = new GetConcurrentMeetingLeftTimeModel();
                model.MeetingNumber = meetingNumber;
                ConcurrentMeetingLeftTimeModel result = service.PostData(model);
                if (result != null)
                {
                    if (result.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                    {
                        leftSeconds = result.LeftTime.GetValueOrDefault();
                        return true;
                    }
                }

                leftSeconds = -1;
                return false;
            }
        }

        #endregion

        #region 通讯录相关网络请求

        /// <summary>
        /// 获取部门结构
        /// </summary>
        /// <returns>获取部门结构</returns>
        public static List<OrganizationStructure> GetOrganizationStructure()
        {
            using (BaseService<ResultWithListData<OrganizationStructure>> service = new BaseService<ResultWithListData<OrganizationStructure>>("appapi/getDepttreeByLoginName"))
            {
                // The login name and password held in App travel with the request. The same
                // GetContactsModel type also serves GetContacts.
                GetContactsModel model = new GetContactsModel(App.UserName, App.Password);
                ResultWithListData<OrganizationStructure> result = service.PostData(model);
                // Returns null for a missing reply or for any non-success status, so callers treat
                // null as failure.
                if (result != null && result.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                {
                    return result.Data;
                }
            }

            return null;
        }

        /// <summary>
        /// 从服务器获取所有联系人
        /// </summary>
        /// <returns>如果从服务器获取成功，则返回联系人列表，否则返回null</returns>
        public static List<ContactsItemModel> GetContacts()
        {
            using (BaseService<ResultWithListData<ContactsItemModel>> service = new BaseService<ResultWithListData<ContactsItemModel>>("appapi/getImContacts"))
            {
                GetContactsModel model = new GetContactsModel(App.UserName, App.Password);
                ResultWithListData<ContactsItemModel> result = service.PostData(model);
                if (result != null && result.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                {
                    return result.Data;
                }
            }

            return null;
        }

        /// <summary>
        /// 获取指定部门下的联系人
        /// </summary>
        public static ContactListModel GetContactsByDeptId(string DeptId, uint PageIndex)
        {
            using (BaseService<ContactListModel> service = new BaseService<ContactListModel>("appapi/getImContactsByPage"))
            {
                GetContactsByDeptIdModel model = new GetContactsByDeptIdModel(App.UserName, App.Password);
                // PageIndex selects one page of the department's contacts. The whole
                // ContactListModel is returned rather than just its items, so the caller sees
                // every field of the reply.
                model.PageIndex = PageIndex;
                model.DeptId = DeptId;
                ContactListModel result = service.PostData(model);
                if (result != null && result.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// 从服务器搜索联系人
        /// </summary>
        public static ContactListModel SearchContactsInServer(string searchText, uint pageIndex)
        {
            using (BaseService<ContactListModel> service = new BaseService<ContactListModel>("appapi/searchContactsByPage"))
            {
                SearchContactsModel model = new SearchContactsModel(App.UserName, App.Password);
                model.PageIndex = pageIndex;
                // The search text goes into KeyWords as given, with no trimming. A null or empty
                // string is sent unchanged.
                model.KeyWords = searchText;
                ContactListModel result = service.PostData(model);
                if (result != null && result.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                {
                    return result;
                }
            }

            return null;
        }

        #endregion

        /// <summary>
        /// 根据IM 账号获取IM账号对应的用户名
        /// </summary>
        public static ImUserNameModel GetImUserName(string imAccountId)
        {
            using (BaseService<ResultWithData<ImUserNameModel>> service = new BaseService<ResultWithData<ImUserNameModel>>("appapi/getImIcon"))
            {
                GetUserNameByImIdModel model = new GetUserNameByImIdModel(App.UserName, App.Password);
                // The IM account id is sent as Accid. The single ImUserNameModel wrapped in Data
                // is returned on success, and null otherwise.
                model.Accid = imAccountId;
                ResultWithData<ImUserNameModel> result = service.PostData(model);
                if (result != null && result.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                {
                    return result.Data;
                }
            }

            return null;
        }

        #region 获取定制会议剩余可用并发数

        /// <summary>
        /// 获取定制会议剩余可用并发数
        /// </summary>
        public static int GetLeftConcurrentCount(DateTime startTime, int duration, int spanStartAhead = 0, string meetingNumber = null)
        {
            using (BaseService<LeftConcurrentCountModel> service = new BaseService<LeftConcurrentCountModel>("appapi/getReMainNumPartis"))
            {
                GetLeftConcurrentCountModel model = new GetLeftConcurrentCountModel(App.UserName, App.Password);
                // The start time is converted to UTC and formatted with the invariant culture as
                // year-month-day and 24-hour time, so the request text does not vary with the
                // user's locale or time zone. A DateTime of kind Unspecified is treated as local
                // by ToUniversalTime, and one already of kind Utc is left as is.
                model.StartTime = startTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                model.Duration = duration;
                // spanStartAhead is sent as BeforeTime and defaults to 0. meetingNumber defaults
                // to null and is sent as ConfNumber unchanged.
                model.BeforeTime = spanStartAhead;
                model.ConfNumber = meetingNumber;
                LeftConcurrentCountModel result = service.PostData(model);
                if (result != null && result.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                {
                    return result.LeftConcurrentCount;
                }
            }

            // 0 is returned both on failure and when the server reports nothing left, so a 0
            // result alone does not say which of the two happened.
            return 0;
        }

        /// <summary>
        /// Web SDK专用，用于获取定制会议剩余可用并发数
        /// </summary>
        public static int GetLeftConcurrentCountWithoutLogin(string meetingNumber, string hostId = "")
        {
            using (BaseService<LeftConcurrentCountModel> service = new BaseService<LeftConcurrentCountModel>("appapi/getConfReMainNumPartis"))
            {
                // Unlike GetLeftConcurrentCount, this request carries no App credentials. It sends
                // only the meeting number and an optional host id that defaults to an empty
                // string.
                GetLeftConcurrentCountWithoutLoginModel model = new GetLeftConcurrentCountWithoutLoginModel();
                model.MeetingNumber = meetingNumber;
                model.HostId = hostId;
                LeftConcurrentCountModel result = service.PostData(model);
                if (result != null && result.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                {
                    return result.LeftConcurrentCount;
                }
            }

            return 0;
        }
        #endregion

        #region 延长当前会议时长，增加当前会议的容量
        /// <summary>
        /// 延长当前会议时长，增加当前会议的容量
        /// </summary>
        /// <param name="duration">延长时长，单位：分钟</param>
        /// <param name="capacity">新的会议容量</param>
        public static bool IncreaseMeetingDurationAndCapacity(string meetingNumber, int duration, int capacity,
            out IncreaseMeetingDurationAndCapacityResponseData responseData)
        {
            using (BaseService<IncreaseMeetingDurationAndCapacityResult> service =
                    new BaseService<IncreaseMeetingDurationAndCapacityResult>("appapi/shareOpeningconfModify"))
            {
                IncreaseMeetingDurationAndCapacityModel model = new IncreaseMeetingDurationAndCapacityModel
                {
                    MeetingNumber = meetingNumber,
                    Duration = duration,
                    Capacity = capacity
                };

                // responseData receives Data1 only on success. After a null or failed reply it is
                // null and false is returned, so callers read it only after checking the result.
                IncreaseMeetingDurationAndCapacityResult result = service.PostData(model);
                if (result != null)
                {
                    if (result.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                    {
                        responseData = result.Data1;
                        return true;
                    }
                }

                responseData = null;
                return false;
            }
        }

        #endregion

        #region 邀请通讯录联系人加入会议

        /// <summary>
        /// 邀请通讯录联系人加入会议
        /// </summary>
        public static bool InviteContactsToJoinMeeting(string virtualMeetingId, List<string> contactList)
        {
            using (BaseService<InviteContactsToJoinMeetingResponse> service = new BaseService<InviteContactsToJoinMeetingResponse>("appapi/addInviters"))
            {
                InviteContactsToJoinMeetingRequest request = new InviteContactsToJoinMeetingRequest(App.UserName, App.Password);
                request.VirtualMeetingId = virtualMeetingId;
                // Contacts are sent as one comma-separated string. For example, ["a","b"] builds
                // "a,b," and the trim turns it into "a,b". A null or empty list sends an empty
                // string.
                string contacts = string.Empty;
                if (contactList != null)
                {
                    foreach (string contact in contactList)
                    {
                        contacts += contact + ",";
                    }

                    if (contacts.Length > 0)
                    {
                        if (contacts.Last() == ',')
                        {
                            // TrimEnd removes every trailing comma, not just the last one. A list
                            // ending in empty entries, such as ["a","",""], builds "a,,," and
                            // becomes "a".
                            contacts = contacts.TrimEnd(new char[] { ',' });
                        }
                    }
                }

                request.Contacts = contacts;
                InviteContactsToJoinMeetingResponse result = service.PostData(request);
                // Only the status decides the result, and nothing from the reply body is passed
                // back.
                if (result != null && result.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region 获取会议已邀请的联系人

        /// <summary>
        /// 获取会议已邀请的联系人
        /// </summary>
        public static List<ContactsItemModel> GetMeetingHaveInvitedContacts(uint virtualMeetingId)
        {
            using (BaseService<ResultWithListData<ContactsItemModel>> service = new BaseService<ResultWithListData<ContactsItemModel>>("appapi/getAttendeeList"))
            {
                GetMeetingHasInvitedContactsRequestModel request = new GetMeetingHasInvitedContactsRequestModel(App.UserName, App.Password);
                // This request takes the virtual meeting id as a uint, while
                // InviteContactsToJoinMeeting sends it as a string.
                request.VirtualMeetingId = virtualMeetingId;
                ResultWithListData<ContactsItemModel> result = service.PostData(request);
                if (result != null && result.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                {
                    return result.Data;
                }
            }

            return null;
        }

        #endregion

        #region 获取当前团队会议的公共信息

        /// <summary>
        /// 获取当前团队会议的公共信息
        /// </summary>
        public static MeetingCommonInfo GetMeetingCommonInfo(string meetingNumber, string hostId = "")
        {
            using (BaseService<MeetingCommonInfo> service = new BaseService<MeetingCommonInfo>("appapi/getConfInfoBymeetingNumber"))
            {
                GetMeetingCommonInfoRequestModel request = new GetMeetingCommonInfoRequestModel();
                request.MeetingNumber = meetingNumber;
                request.HostId = hostId;
                // The raw reply is returned without a status check, so it may be null or may carry
                // a non-success Status. Callers must check both.
                return service.PostData(request);
            }
        }

        #endregion

        #region 检测当前会议密码输入的手机号码是否需要前置0

        /// <summary>
        /// 检查手机号码是否需要在前置0
        /// </summary>
        public static bool CheckCellPhoneNumberNeedDialZero(string meetingNumber, string cellPhoneNumber)
        {
            using (BaseService<CheckCellPhoneNumberNeedDialZeroResponse> service = new BaseService<CheckCellPhoneNumberNeedDialZeroResponse>("appapi/getConfCallerLoc"))
            {
                CheckCellPhoneNumberNeedDialZeroRequest request = new CheckCellPhoneNumberNeedDialZeroRequest();
                request.MeetingNumber = meetingNumber;
                request.CellPhoneNumber = cellPhoneNumber;
                CheckCellPhoneNumberNeedDialZeroResponse result = service.PostData(request);
                if (result != null && result.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                {
                    return result.NeedDialZero;
                }

                // false covers both a failed request and a server answer that no leading zero is
                // needed.
                return false;

            }
        }
        #endregion

        #region 获取Blink登录账户及密码

        /// <summary>
        /// 获取Blink登录账户及密码
        /// </summary>
        public static SdkLoginInfoModel GetSdkLoginInfo(string site, string userId, string loginName, 
            string timestamp, string token, bool isStartMeeting)
        {
            using (BaseService<SdkLoginInfoModel> service = new BaseService<SdkLoginInfoModel>("appapi/getLoginInfoByUserAndSite"))
            {
                GetVideoSdkLoginInfoRequestModel requestModel = new GetVideoSdkLoginInfoRequestModel();
                requestModel.SiteSign = site;
                requestModel.UserId = userId;
                requestModel.LoginName = loginName;
                requestModel.TimeStamp = timestamp;
                requestModel.Token = token;
                // isStartMeeting is sent as 1 or 0 rather than as a boolean.
                requestModel.IsStart = isStartMeeting ? 1U : 0U;

                SdkLoginInfoModel result = service.PostData(requestModel);
                if (result != null && result.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                {
                    // The password field is replaced in place with the output of
                    // PasswordCryptoAES.Decrypt, so the returned model holds the decrypted form.
                    // When the call fails, null is returned and nothing is decrypted.
                    result.LoginPswd = PasswordCryptoAES.Decrypt(result.LoginPswd);
                    return result;
                }
            }

            return null;
        }
        #endregion

        #region 获取支持短信服务的国家列表
        public static List<CountryCodeModel> GetSmsSupportedCountryList()
        {
            using (BaseService<ResultWithListData<CountryCodeModel>> service = new BaseService<ResultWithListData<CountryCodeModel>>("appapi/getAllCountryCode"))
            {
                // This endpoint is read with GetData and no request model, unlike the other
                // methods here, which post one.
                ResultWithListData<CountryCodeModel> result = service.GetData(null);
                if (result != null && result.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                {
                    return result.Data;
                }
            }

            return null;
        }

        #endregion

        #region 检查手机号码是否已经被绑定
        /// <summary>
        /// 检查手机号码是否已经被绑定
        /// </summary>
        /// <returns>true:手机号码没有被绑定    false:当前手机号码已经被绑定或网络请求异常</returns>
        public static bool GetUserByMobilePhoneNumber(string ISOCountryCode, string phoneNumber)
        {
            using (BaseService<SimpleResult> service = new BaseService<SimpleResult>("appapi/getBindUserByMobile"))
            {
                var requestModel = new GetUserByPhoneNumberReqeustModel();
                requestModel.PhoneNumber = phoneNumber;
                // The ISO country code and the number go in separate fields, and the number is not
                // joined with any country prefix here.
                requestModel.ISOCountryCode = ISOCountryCode;

                SimpleResult response = service.PostData(requestModel);

                if (response != null && response.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region 发送短信验证码
        /// <summary>
        /// 向目标手机上发送短信验证码
        /// </summary>
        /// <returns>true:短信已经成功发送，请等待短信收取   false:短信发送失败</returns>
        public static bool SendVerificationCode(string ISOCountryCode, string phoneNumber, out string verificationCodeId)
        {
            using (BaseService<SendVerificationCodeResponseModel> service = new BaseService<SendVerificationCodeResponseModel>("appapi/sendSmsByPhone"))
            {
                var requestModel = new SendVerificationCodeRequestModel();
                requestModel.PhoneNumber = phoneNumber;
                requestModel.ISOCountryCode = ISOCountryCode;
                // The verification type is always "mobile_binding" for this call.
                requestModel.Type = "mobile_binding";

                SendVerificationCodeResponseModel response = service.PostData(requestModel);

                if (response != null && response.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                {
                    // On success the server's VerificationCodeId is handed out.
                    // VerifyTheVerificationCode takes an id of this kind together with the code
                    // itself. On failure the id is an empty string.
                    verificationCodeId = response.VerificationCodeId;
                    return true;
                }
            }

            verificationCodeId = string.Empty;
            return false;
        }
        #endregion

        #region 验证短信验证码
        /// <summary>
        /// 检测验证码是否正确
        /// </summary>
        public static bool VerifyTheVerificationCode(string verificationCodeId, string verificationCode)
        {
            using (BaseService<SimpleResult> service = new BaseService<SimpleResult>("appapi/checkSmsCodeByPhone"))
            {
                var requestModel = new VerifyTheVerificationCodeRequestModel();
                requestModel.VerificationCodeId = verificationCodeId;
                requestModel.VerificationCode = verificationCode;

                // true only when the server accepts the id and code pair. A null reply and a
                // rejected code both give false.
                SimpleResult response = service.PostData(requestModel);

                if (response != null && response.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region 绑定手机号

        public static bool BindMobilePhoneNumber(string loginName, string hashedPswd, string ISOCountryCode, string phoneNumber)
        {
            using (BaseService<SendVerificationCodeResponseModel> service = new BaseService<SendVerificationCodeResponseModel>("appapi/bindMobile"))
            {
                // The account is named by the loginName and hashedPswd passed in, not read from
                // App. The reply is parsed as SendVerificationCodeResponseModel, but only its
                // Status is used.
                var requestModel = new BindMobilePhoneNumberRequestModel(loginName, hashedPswd);
                requestModel.ISOCountryCode = ISOCountryCode;
                requestModel.MobilePhoneNumber = phoneNumber;

                SendVerificationCodeResponseModel response = service.PostData(requestModel);

                if (response != null && response.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        public static MeetingWebcastInfoModel GetMeetingWebcastInfo(string meetingNumber)
        {
            using (BaseService<ResultWithData<MeetingWebcastInfoModel>> service = new BaseService<ResultWithData<MeetingWebcastInfoModel>>("appapi/webinarApi/getWebinarTuiliu"))
            {
                GetWebcastInfoRequestModel requestModel = new GetWebcastInfoRequestModel();
                // The meeting number is sent as WebinarNo. Data from the reply is returned on
                // success, and null otherwise.
                requestModel.WebinarNo = meetingNumber;
                ResultWithData<MeetingWebcastInfoModel> response = service.PostData(requestModel);
                if (response != null && response.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                {
                    return response.Data;
                }
                return null;
            }
        }

        public static List<RoomsTerminalInfoBaseModel> GetAllRoomsForMeeting(string meetingNumber)
        {
            using (BaseService<ResultWithListData<RoomsTerminalInfoBaseModel>> service =
                new BaseService<ResultWithListData<RoomsTerminalInfoBaseModel>>("appapi/getAllBVRoomsByRoomid"))
            {
                GetRoomsTerminalForMeetingRequestModel requestModel = new GetRoomsTerminalForMeetingRequestModel(App.UserName, App.Password);
                requestModel.ConfNo = meetingNumber;

                ResultWithListData<RoomsTerminalInfoBaseModel> response = service.PostData(requestModel);
                if (response != null && response.Status == ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
                {
                    return response.Data;
                }

                // Failure returns a new empty list rather than null. Callers can iterate the
                // result without a null check, but cannot tell failure apart from a meeting with
                // no rooms.
                return new List<RoomsTerminalInfoBaseModel>();
            }
        }
    }
}
