// Stand-in for the NetEase IM SDK (NIM.ClientAPI): only the members SydaTia calls; in-process, no network.
using System;
using System.Threading;

namespace NIM
{
    /// <summary>
    /// Client state of the IM stand-in: init, login (records the account), logout, kick-out handler and server time.
    /// </summary>
    public static class ClientAPI
    {
        public delegate void LoginResultDelegate(NIMLoginResult result);
        public delegate void LogoutResultDelegate(NIMLogoutResult result);
        public delegate void KickoutResultHandler(NIMKickoutResult result);
        public delegate void GetServerTimeDelegate(int resultCode, bool calcAccordingLocal, ulong time);

        private static readonly object sync = new object();
        private static bool initialized;

        /// <summary>Handler answering GetServerCurrentTimeAsync.</summary>
        public static GetServerTimeDelegate GetServerTimeHandler;

        /// <summary>Kick-out handler registered by RegKickoutCb.</summary>
        internal static KickoutResultHandler KickoutHandler { get; private set; }

        /// <summary>Account logged in, null when logged out.</summary>
        internal static string LoggedInAccount { get; private set; }

        /// <summary>Server time: milliseconds since 1970-01-01 UTC.</summary>
        internal static ulong ServerTimeNow()
        {
            return (ulong)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        public static bool Init(string appKey, string appDataDir, string appInstallDir, NimUtility.NimConfig config)
        {
            lock (sync)
            {
                initialized = !string.IsNullOrEmpty(appKey);
                return initialized;
            }
        }

        /// <summary>Logs in asynchronously; fails when not initialised or account/token is empty.</summary>
        public static void Login(string appKey, string account, string token, LoginResultDelegate handler = null)
        {
            ResponseCode code;
            lock (sync)
            {
                code = initialized && !string.IsNullOrEmpty(appKey) && !string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(token)
                    ? ResponseCode.kNIMResSuccess : ResponseCode.kNIMResUidPassError;
                if (code == ResponseCode.kNIMResSuccess)
                {
                    LoggedInAccount = account;
                }
            }
            if (handler != null)
            {
                ThreadPool.QueueUserWorkItem(_ => handler(new NIMLoginResult { Code = code }));
            }
        }

        public static void RegKickoutCb(KickoutResultHandler handler)
        {
            KickoutHandler = handler;
        }

        /// <summary>Logs out and reports the result asynchronously.</summary>
        public static void Logout(NIMLogoutType type, LogoutResultDelegate handler)
        {
            Logout(type, 0);
            if (handler != null)
            {
                ThreadPool.QueueUserWorkItem(_ => handler(new NIMLogoutResult { Code = ResponseCode.kNIMResSuccess }));
            }
        }

        /// <summary>Logs out synchronously (waits at most timeout seconds).</summary>
        public static void Logout(NIMLogoutType type, int timeout)
        {
            lock (sync)
            {
                LoggedInAccount = null;
            }
        }

        public static void Cleanup()
        {
            lock (sync)
            {
                LoggedInAccount = null;
                initialized = false;
                KickoutHandler = null;
            }
        }

        /// <summary>Answers through GetServerTimeHandler, asynchronously, with the current time in ms since 1970 (UTC).</summary>
        public static void GetServerCurrentTimeAsync()
        {
            GetServerTimeDelegate handler = GetServerTimeHandler;
            if (handler != null)
            {
                ThreadPool.QueueUserWorkItem(_ => handler((int)ResponseCode.kNIMResSuccess, false, ServerTimeNow()));
            }
        }
    }
}
