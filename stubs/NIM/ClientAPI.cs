// Stand-in for the NetEase IM SDK (NIM.ClientAPI): only the members SydaTia calls;
// carried between the clients on one machine through local folders (see Mailbox), no network.
using System;
using System.Threading;

namespace NIM
{
    /// <summary>
    /// Client state of the IM stand-in: init, login, logout, kick-out handler and server time.
    /// A login takes the account's folder over (Mailbox) and receives the messages left there, including those sent while
    /// nobody was logged in as it. A client logged in as the same account earlier, in this or another process on this
    /// machine, then stops receiving and gets the kick-out handler called once, on a pool thread, with
    /// KickReason = kNIMKickReasonLoggedInElsewhere. Logout, Cleanup and the kick-out end the receiving.
    /// </summary>
    public static class ClientAPI
    {
        public delegate void LoginResultDelegate(NIMLoginResult result);
        public delegate void LogoutResultDelegate(NIMLogoutResult result);
        public delegate void KickoutResultHandler(NIMKickoutResult result);
        public delegate void GetServerTimeDelegate(int resultCode, bool calcAccordingLocal, ulong time);

        private static readonly object sync = new object();
        private static bool initialized;
        private static Mailbox mailbox;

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
                // The SDK uses appDataDir and the other arguments, but this stub ignores them and
                // only checks appKey.
                initialized = !string.IsNullOrEmpty(appKey);
                return initialized;
            }
        }

        /// <summary>
        /// Logs in (ending this process's earlier login) and reports the result asynchronously; fails when not initialised,
        /// when account or token is empty, or when the account's folder can't be written.
        /// </summary>
        public static void Login(string appKey, string account, string token, LoginResultDelegate handler = null)
        {
            ResponseCode code;
            lock (sync)
            {
                // Any non-empty token is accepted here, whereas the real SDK has the server check
                // the account and token.
                code = initialized && !string.IsNullOrEmpty(appKey) && !string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(token)
                    ? ResponseCode.kNIMResSuccess : ResponseCode.kNIMResUidPassError;
                if (code == ResponseCode.kNIMResSuccess)
                {
                    EndLogin();
                    var box = new Mailbox(account);
                    try
                    {
                        box.Open();
                        mailbox = box;
                        LoggedInAccount = account;
                    }
                    catch (Exception e) when (Mailbox.IsFileError(e))
                    {
                        box.Stop();
                        code = ResponseCode.kNIMResLocalFolderError;
                    }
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

        /// <summary>Logs out synchronously (waits at most timeout seconds): no more messages are received.</summary>
        public static void Logout(NIMLogoutType type, int timeout)
        {
            lock (sync)
            {
                EndLogin();
            }
        }

        /// <summary>Logs out and forgets the init and the kick-out handler.</summary>
        public static void Cleanup()
        {
            lock (sync)
            {
                EndLogin();
                initialized = false;
                KickoutHandler = null;
            }
        }

        /// <summary>Called by a mailbox that found its account taken over: ends that login and calls the kick-out handler.</summary>
        internal static void OnKickedOut(Mailbox kicked)
        {
            KickoutResultHandler handler;
            lock (sync)
            {
                if (mailbox != kicked)
                {
                    return; // that login had already ended
                }
                mailbox = null;
                LoggedInAccount = null;
                handler = KickoutHandler;
            }
            if (handler != null)
            {
                handler(new NIMKickoutResult
                {
                    ClientType = NIMClientType.kNIMClientTypeDesktop,
                    KickReason = NIMKickReason.kNIMKickReasonLoggedInElsewhere
                });
            }
        }

        /// <summary>Stops receiving for the current login, if any (call holding sync).</summary>
        private static void EndLogin()
        {
            if (mailbox != null)
            {
                mailbox.Stop();
                mailbox = null;
            }
            LoggedInAccount = null;
        }

        /// <summary>Answers through GetServerTimeHandler, asynchronously, with the current time in ms since 1970 (UTC).</summary>
        public static void GetServerCurrentTimeAsync()
        {
            GetServerTimeDelegate handler = GetServerTimeHandler;
            if (handler != null)
            {
                // The time comes from the local clock, whereas the real SDK asks the server for
                // it.
                ThreadPool.QueueUserWorkItem(_ => handler((int)ResponseCode.kNIMResSuccess, false, ServerTimeNow()));
            }
        }
    }
}
