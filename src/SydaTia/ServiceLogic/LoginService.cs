/*
 * Talks to the login web endpoints and turns a successful reply into the application's session
 * state. Each login method posts a request model to its endpoint through a disposable BaseService.
 * TakeLoginResult then decides success and pulls out either the login data or the server's
 * message. The caller passes that data to SetUpUserInfo, which copies it into App's static
 * properties and saves the remembered-account settings that GetAutoLoginStatus reads back later.
 */
using SydaTia.Models.Request;
using SydaTia.Models.Response;
using SydaTia.Properties;
using SydaTia.Service;
using SydaTia.ViewModels;

namespace SydaTia.ServiceLogic
{
    /// <summary>
    /// Logging in (password, single sign-on, meeting number) and keeping the logged-in user's data
    /// </summary>
    public class LoginService : BaseService
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public LoginService()
        {
            // Runs each time a LoginService is constructed, before any request is made.
            Service.Bootstrap.Initialize();
        }

        #region Login

        /// <summary>
        /// Whether the app should log in by itself with the remembered account
        /// </summary>
        public bool GetAutoLoginStatus()
        {
            // Auto-login needs the flag plus a stored name and password; SetUpUserInfo clears both
            // when neither remember nor auto-login was chosen, which turns this off.
            return Settings.Default.AutoLogin
                && !string.IsNullOrEmpty(Settings.Default.StoredUserName)
                && !string.IsNullOrEmpty(Settings.Default.StoredPwd);
        }

        /// <summary>
        /// Password login
        /// </summary>
        /// <param name="hashedPassword">md5 of the password (as stored when remembered)</param>
        /// <param name="errorMessage">the server's message when the login is refused</param>
        public bool Login(string loginName, string hashedPassword, out LoginDataModel loginModel, out string errorMessage)
        {
            // The using block disposes the per-request service once the reply has been read.
            using (var service = new BaseService<ResultWithData<LoginDataModel>>("appapi/login"))
            {
                var result = service.PostData(new BaseTokenDataModel(loginName, hashedPassword));
                return TakeLoginResult(result, out loginModel, out errorMessage);
            }
        }

        /// <summary>
        /// Single sign-on with the parameters of the portal's /appsso link
        /// </summary>
        public bool SingleLoginByParameters(string uid, string siteSign, string uname, string timeStamp, string token, out LoginDataModel loginModel)
        {
            using (var service = new BaseService<ResultWithData<LoginDataModel>>("appapi/singleLogin"))
            {
                var result = service.PostData(new SingleLoginRequestModel
                {
                    Uid = uid,
                    SiteSign = siteSign,
                    UName = uname,
                    TimeStamp = timeStamp,
                    Token = token
                });
                // The server's message is discarded here; callers only learn whether the login
                // succeeded or failed.
                return TakeLoginResult(result, out loginModel, out _);
            }
        }

        /// <summary>
        /// Login as the host of the meeting with this number
        /// </summary>
        public bool LoginByMeetingNumber(string meetingNumber, out LoginDataModel loginModel)
        {
            using (var service = new BaseService<ResultWithData<LoginDataModel>>("appapi/loginByMeetingNumber"))
            {
                // Along with the meeting number, the request carries a current timestamp from
                // BaseTokenDataModel.
                var result = service.PostData(new GetJoinInfoModel
                {
                    MeetingNumber = meetingNumber,
                    TimeStamp = BaseTokenDataModel.GetActiveTimeStamp().ToString()
                });
                return TakeLoginResult(result, out loginModel, out _);
            }
        }

        private static bool TakeLoginResult(ResultWithData<LoginDataModel> result, out LoginDataModel loginModel, out string errorMessage)
        {
            loginModel = null;
            errorMessage = string.Empty;
            // Success needs both a positive HandleResult and non-null Data; a handled reply that
            // has no data counts as failure.
            if (result.HandleResult() && result.Data != null)
            {
                loginModel = result.Data;
                return true;
            }

            if (result != null)
            {
                // errorMessage stays empty unless the reply object exists, so a failure can report
                // no text.
                errorMessage = result.TryGetLanguageSpecificMessage();
            }
            return false;
        }

        #endregion

        #region User info

        /// <summary>
        /// Makes the logged-in user current: fills the App statics from the login data and remembers the account
        /// (name and password hash) when asked to remember it or to log in automatically
        /// </summary>
        public void SetUpUserInfo(LoginDataModel model, string loginName, string loginPass, bool rememberMe, bool autoLogin)
        {
            App.UserName = loginName;
            App.Password = loginPass;
            App.NickName = model.NickName;
            App.SiteURL = model.SiteURL;
            App.UserID = model.UserId;
            App.TokenID = model.Token;
            App.UserEmail = model.UserEmail;
            App.MobilePhoneNumber = model.MobilePhoneNumber;
            App.MyDepartmentId = model.DeptId;

            // Concurrent mode wins over sharing. If IsConcurrentMode is true, the account is
            // Concurrent even when IsShareUser is also true. If it is null or false and
            // IsShareUser is true, the account is Shared. Otherwise it is Exclusive.
            App.AccountType = model.IsConcurrentMode == true ? AccountType.Concurrent
                : model.IsShareUser ? AccountType.Shared : AccountType.Exclusive;
            App.IsSupportCreateNewUser = model.IsSupportCreateNewUser;
            App.PrivateMeetingNumber = model.PmiId;
            App.PrivateRoomID = model.PersonalRoom;
            App.PrivateMeetingRoomCapacity = model.NumParties;
            // Cached private meeting objects are set to null rather than carried over from an
            // earlier session.
            App.PrivateMeeting = null;
            App.PrivateMeetingRoom = null;

            // Missing counts fall back to defaults: no concurrent count gives 0, and no maximum
            // capacity gives App.kDefaultMeetingMaxCapacity.
            App.SiteConcurrentCount = model.SiteConcurrentCount ?? 0;
            App.MeetingMaxCapacity = model.MeetingMaxCapacity ?? App.kDefaultMeetingMaxCapacity;
            App.IsMeetingAutoIncreaseCapacity = model.AutoIncreaseCapacity;
            App.MeetingInitCapacity = model.InitCapacity;

            // These server flags are integers, and only exactly 1 turns a feature on; any other
            // value leaves it off.
            App.SupportLiveStreaming = model.SupportLiveStreaming == 1;
            App.SupportEnterpriseWebcast = model.SupportEnterpriseWebcast == 1;
            App.SupportCustomWebcast = model.SupportCustomWebcast == 1;
            // Unlike the other flags, the watermark is on for any non-zero value such as 2, and
            // off when null.
            App.IsSiteSupportWatermark = model.IsSiteSupportWatermark.GetValueOrDefault() != 0;
            App.IsSupportInterpretation = model.IsSupportInterpretation == 1;
            App.DisableInviteBySMS = model.DisableInviteBySMS == 1;

            App.PasswordNotChanged = model.PswdNotChanged == 1;
            App.ForceModifyPswd = model.ForceModifyPswd == 1;
            App.SiteNeedBindMobilePhoneNumber = model.SiteNeedBindMobilePhoneNumber == 1;
            App.UserHasBoundMobilePhoneNumber = model.UserHasBoundMobilePhoneNumber == 1;

            App.SupportIM = model.IsSupportIm == 1;
            App.IMAccount = model.ImAccid;
            App.IMToken = model.ImToken;

            App.ZoomAccountName = model.ZoomAccountName;
            App.ZoomAccountPswd = PasswordCryptoAES.Decrypt(model.ZoomAccountPswd); // sent AES-encrypted, as getLoginInfoByUserAndSite's pass
            App.ZoomUserId = model.ZoomUserId;

            App.HeadPictureUrl = model.ImgFile;
            // The picture is refreshed and the avatar rebuilt at once so the UI shows this user's
            // image.
            App.RefreshHeadPicture(model.ImgFile);
            App.CreateAvatarImage();

            // Auto-login alone also stores the account, because it cannot work without the stored
            // name and password.
            bool storeAccount = rememberMe || autoLogin;
            Settings.Default.StoredUserName = storeAccount ? loginName : string.Empty;
            Settings.Default.StoredPwd = storeAccount ? loginPass : string.Empty;
            Settings.Default.AutoLogin = autoLogin;
            // A single Save persists all three values together.
            Settings.Default.Save();

            logger.Info("user {0} logged in, account type {1}", loginName, App.AccountType);
        }

        #endregion
    }
}
