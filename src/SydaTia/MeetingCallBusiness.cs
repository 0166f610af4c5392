/*
 * Runs meeting calls over peer-to-peer IM text messages: it sends call, cancel, accept, reject and
 * busy commands, and turns received commands into an incoming call window on the callee side or
 * status changes in CallStatusList on the caller side. Received commands are parsed into
 * MeetingCallCommand. Until a server time sync after login sets IsReadyToHandleMessage, they are
 * queued in OfflineCommands, and HandleOfflineCommands replays them once LoginSyncServerTime is
 * known. Invitations stamped more than kCallTimeout_ms before that synced time are dropped.
 * StartCall turns UsersToCall into status entries, shows the status window and starts a 2 s timer
 * that marks unanswered calls NoResponse; timer and IM callbacks reach windows and lists through
 * the WPF dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Timers;
using SydaTia.ViewModels;

using FenreVio;
using NIM;
using System.Windows;
using System.Diagnostics;
using System.IO;
using NLog;

namespace SydaTia
{
    class MeetingCallBusiness
    {
        /// <summary>
        /// The two timeouts must stay equal: the seconds value is checked against local
        /// DateTime.Now for outgoing calls, and the millisecond value against server timestamps for
        /// incoming invitations.
        /// </summary>
        public const int kCallTimeout_s = 60;
        public const int kCallTimeout_ms = 60000;

        #region Logout result
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Wraps HandleIMLogoutResult in the IM client API's logout delegate type.
        /// </summary>
        public static ClientAPI.LogoutResultDelegate IMLogoutResultHandler = new ClientAPI.LogoutResultDelegate(HandleIMLogoutResult);

        static void HandleIMLogoutResult(NIMLogoutResult logoutResult)
        {
            string strOutput = String.Format("IM logout: result = {0}.", logoutResult.Code.ToString());
            logger.Debug(strOutput);

            // A successful logout clears the ready flag, so messages that arrive afterwards are
            // queued in OfflineCommands until the next server time sync replays them.
            if (logoutResult.Code == ResponseCode.kNIMResSuccess)
            {
                App.SupportIM = false;
                App.IMLoginSuccess = false;
                IsReadyToHandleMessage = false;
            }

            NativeMethods.OutputDebugStringW(strOutput);
        }
        #endregion

        #region Kickout event
        public static ClientAPI.KickoutResultHandler IMKickoutResultHandler = new ClientAPI.KickoutResultHandler(HandleKickoutEvent);

        static void HandleKickoutEvent(NIMKickoutResult kickoutResult)
        {
            string strOutput = String.Format("Client been kicked out: client = {0}, reason = {1}.", kickoutResult.ClientType.ToString(), kickoutResult.KickReason.ToString());
            logger.Debug(strOutput);
            NativeMethods.OutputDebugStringW(strOutput);

            // The message box is queued onto the UI thread, and is shown only when the
            // application's main window is a MainWindow.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                if (Application.Current.MainWindow is MainWindow)
                {
                    (Application.Current.MainWindow as MainWindow).ShowKickoutMessageBox();
                }
            }));
        }
        #endregion

        #region Get server time
        /// <summary>
        /// Installed as the server time callback by UpdateIMServerTime; its result is what turns
        /// message handling on.
        /// </summary>
        private static ClientAPI.GetServerTimeDelegate GetServerTimeDelegate = new ClientAPI.GetServerTimeDelegate(HandleGetServerTimeReturnedEvent);

        /// <summary>
        /// If received a message, and IsReadyToHandleMessage is false, then push this message into OfflineCommands
        /// </summary>
        private static List<MeetingCallCommand> OfflineCommands = new List<MeetingCallCommand>();

        public static EventHandler<NIM.NIMReceiveMessageEventArgs> ReceiveMessageHandler = new EventHandler<NIMReceiveMessageEventArgs>(HandleReceivedIMMessage);

        /// <summary>
        /// Implement the handling of received peer-to-peer message
        /// </summary>
        static void HandleReceivedIMMessage(object sender, NIMReceiveMessageEventArgs messageEventArgs)
        {
            // Only text messages carry call commands; any other type is logged as an error and
            // ignored.
            if (messageEventArgs.Message.MessageContent.MessageType == NIMMessageType.kNIMMessageTypeText)
            {
                NIMTextMessage textMessage = (NIMTextMessage)(messageEventArgs.Message.MessageContent);
                // The IM timestamp is milliseconds since the Unix epoch; here it is only turned
                // into a readable local time for the debug output.
                DateTime dtServer = new DateTime(1970, 1, 1, 0, 0, 0);
                dtServer = dtServer.AddMilliseconds(textMessage.TimeStamp);
                NativeMethods.OutputDebugStringW(String.Format("{0}, {1} sent: {2}", dtServer.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff"), textMessage.SenderID, textMessage.TextContent));

                MeetingCallCommand cmdReceived = new MeetingCallCommand();
                cmdReceived.ReceiverID = textMessage.ReceiverID;
                cmdReceived.SenderID = textMessage.SenderID;
                // If the text doesn't parse, CommandType keeps the constructor's InvalidCallType
                // and the message is dropped by the check below.
                cmdReceived.ParseMessage(textMessage.TextContent);
                cmdReceived.TimeStamp = textMessage.TimeStamp;

                if (cmdReceived.CommandType != CallType.InvalidCallType)
                {
                    // Before the server time is synced there is no reference time for the timeout
                    // check, so every valid command is queued instead of handled.
                    if (IsReadyToHandleMessage == true)
                    {
                        // Only new invitations are age-checked, against the server time captured
                        // at sync. The ulong difference is cast to long: a timestamp 70000 ms
                        // before it gives 70000 > 60000 and is dropped, while one later than the
                        // sync time wraps to a negative value and is kept.
                        if (cmdReceived.CommandType == CallType.CS || cmdReceived.CommandType == CallType.CM)
                        {
                            // for new coming calls, check the timeout
                            if ((long)(LoginSyncServerTime - cmdReceived.TimeStamp) > kCallTimeout_ms)
                            {
                                // discard timeout calls
                                NativeMethods.OutputDebugStringW("discard message.");
                                // A stale invitation is dropped without any reply to the caller.
                                return;
                            }
                            else
                            {
                                HandleMeetingCallCommand(cmdReceived);
                            }
                        }
                        else
                        {
                            HandleMeetingCallCommand(cmdReceived);
                        }
                    }
                    else
                    {
                        // Queued commands keep their arrival order, which HandleOfflineCommands
                        // relies on when it cuts the list.
                        OfflineCommands.Add(cmdReceived);
                    }
                }
            }
            else // non-text messages
            {
                string strError = string.Format("Received a non-text message: sender = {0}, message type = {1}",
                    messageEventArgs.Message.MessageContent.SenderID, messageEventArgs.Message.MessageContent.MessageType.ToString());
                logger.Error(strError);
            }
        }

        /// <summary>
        /// Before this function is called, one meeting call needs to be checked for call timeout when IsReadyToHandleMessage == false
        /// Call this function when logged in successfully, and meeting call / multi meeting call has been arranged into OfflineCommands.
        /// </summary>
        static void HandleOfflineCommands()
        {
            // Finds the first invitation still inside the timeout window. Example: [CSC, CS stale,
            // CS fresh, CSA] gives index 2.
            int nIndexToStartHandling = OfflineCommands.FindIndex((p) =>
            {
                if (p.CommandType == CallType.CS || p.CommandType == CallType.CM)
                {
                    if ((long)(LoginSyncServerTime - p.TimeStamp) <= kCallTimeout_ms)
                    {
                        // only for new coming calls, check the timeout
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            });

            // With no fresh invitation, the whole queue is dropped, notifications included.
            if (nIndexToStartHandling == -1) // none timeout message
            {
                OfflineCommands.Clear();
                return;
            }

            // Everything before the first fresh invitation is dropped; from it onward every queued
            // command is handled in order, including later ones that are not re-checked for age.
            // In the example above, CS fresh and CSA are handled.
            OfflineCommands.RemoveRange(0, nIndexToStartHandling);
            foreach (MeetingCallCommand cmd in OfflineCommands)
            {
                NativeMethods.OutputDebugStringW("handle offline command.");
                HandleMeetingCallCommand(cmd);
            }
            // The queue is emptied after the replay so a later sync can't handle the same commands
            // twice.
            OfflineCommands.Clear();
        }

        /// <summary>
        /// All command received has been checked with timeout.
        /// </summary>
        static void HandleMeetingCallCommand(MeetingCallCommand cmd)
        {
            // CS and CM are incoming invitations; when the user is already handling one or is in a
            // meeting, a busy reply goes back and no window is shown.
            if (cmd.CommandType == CallType.CS || cmd.CommandType == CallType.CM)
            {
                if (MeetingCallBusiness.IsHandingMessage == true || App.InMeetingProcess == true)
                {
                    string strError = "receive a meeting call, now is busy.";
                    logger.Info(strError);
                    NativeMethods.OutputDebugStringW(strError);

                    // The busy reply and the operation log entry run synchronously on the UI
                    // thread before this method returns.
                    Application.Current.Dispatcher.Invoke(new Action<MeetingCallCommand>((cmdReceived) => {
                        SendBusyResponse(cmdReceived);
                        OperationLog.LogAsync("CALL_FAIL_BUSY", ""); // busy count as failure
                    }), cmd);

                    return; // directly return
                }

                // The flag is set here, before the queued dispatcher work runs, so a second
                // invitation arriving in between already sees the user as busy.
                IsHandingMessage = true;
                Application.Current.Dispatcher.BeginInvoke(new Action<MeetingCallCommand>((cmdReceived) =>
                {
                    IsHandingMessage = true;
                    // create calling dialog
                    if (Application.Current.MainWindow is MainWindow)
                    {
                        // The new window becomes the single IncomingCallWindow; later cancel or
                        // notify commands compare against its command.
                        IncomingCallWindow = new IncomingMeetingCallWindow();
                        IncomingCallWindow.ShowInTaskbar = false;
                        IncomingCallWindow.CallCommand = cmdReceived;
                        MainWindow mw = Application.Current.MainWindow as MainWindow;
                        // activate the main window when it is in normal state
                        if (mw != null && mw.WindowState == WindowState.Normal)
                        {
                            mw.Activate();
                        }
                        IncomingCallWindow.SetCenterScreen(false);
                        IncomingCallWindow.Show();
                    }
                }), cmd);
            }
            else if (cmd.CommandType == CallType.CSC || cmd.CommandType == CallType.CSAN || cmd.CommandType == CallType.CSBN 
                || cmd.CommandType == CallType.CSRN || cmd.CommandType == CallType.CMC || cmd.CommandType == CallType.CMAN 
                || cmd.CommandType == CallType.CMBN || cmd.CommandType == CallType.CMRN)
            {
                NativeMethods.OutputDebugStringW("close meeting call window 1.");
                // call or multi call canceled
                Application.Current.Dispatcher.Invoke(new Action<MeetingCallCommand>((cmdReceived) =>
                {
                    NativeMethods.OutputDebugStringW("close meeting call window 2.");
                    IsHandingMessage = true;
                    // close the incoming call window
                    if (IncomingCallWindow != null)
                    {
                        MeetingCallCommand cmdOnWindow = IncomingCallWindow.CallCommand;
                        // A window is closed only when both the sender and the meeting ID match
                        // its own command.
                        if (cmdOnWindow.SenderID == cmdReceived.SenderID && cmdOnWindow.MeetingID == cmdReceived.MeetingID)
                        {
                            IncomingCallWindow.Close();
                            IncomingCallWindow = null;
                        }
                        else
                        {
                            return; // not the same session, then return
                        }
                    }
                    // Reached after closing the matching window or when no window was open; the
                    // busy flag is cleared so new invitations are accepted.
                    IsHandingMessage = false;
                }), cmd);
            }
            else if (cmd.CommandType == CallType.CSA || cmd.CommandType == CallType.CMA)
            {
                // On the caller side a CSA/CMA answer is acknowledged back to the callee and
                // reflected in the status list; reject and busy below follow the same pattern.
                SendAcceptNotify(cmd);
                UpdateCallStatus(cmd.SenderID, cmd.SessionID, CallStatus.Accepted);
            }
            else if (cmd.CommandType == CallType.CSR || cmd.CommandType == CallType.CMR)
            {
                SendRejectNotify(cmd);
                UpdateCallStatus(cmd.SenderID, cmd.SessionID, CallStatus.Rejected);
            }
            else if (cmd.CommandType == CallType.CSB || cmd.CommandType == CallType.CMB)
            {
                SendBusyNotify(cmd);
                UpdateCallStatus(cmd.SenderID, cmd.SessionID, CallStatus.Busy);
            }
        }
        #endregion

        #region Send calling messages
        /// <summary>
        /// Sends a single-person invitation (CS) from the logged-in IM account; a non-empty
        /// password is carried in the message text.
        /// </summary>
        public static void SendMeetingCall(string ImAccid, string SessionID, string MeetingID, string MeetingPswd)
        {
            NativeMethods.OutputDebugStringW("SendMeetingCall: " + ImAccid);
            NIM.TalkAPI.SendMessage(CreateTextMessage(new MeetingCallCommand()
            {
                SenderID = App.IMAccount,
                ReceiverID = ImAccid,
                SessionID = SessionID,
                CommandType = CallType.CS,
                MeetingID = MeetingID,
                MeetingPswd = MeetingPswd
            }));
        }

        public static void SendCallCancel(string ImAccid)
        {
            try
            {
                // First throws InvalidOperationException when no status entry exists for the
                // account; that case is logged and nothing is sent.
                MeetingCallStatusListItemModel item = CallStatusList.First(p => p.ImAccid == ImAccid);
                
                MeetingCallCommand cmd = new MeetingCallCommand();

                // The entry is marked Canceled before the message goes out, so it no longer counts
                // as Calling for the timeout timer or ClearCallList.
                item.Status = CallStatus.Canceled;
                cmd.SenderID = App.IMAccount;
                cmd.ReceiverID = ImAccid;
                cmd.SessionID = item.SessionID;
                cmd.CommandType = CallType.CSC;
                cmd.MeetingID = item.MeetingID;

                NIM.TalkAPI.SendMessage(MeetingCallBusiness.CreateTextMessage(cmd));
            }
            catch(InvalidOperationException e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Caller-side acknowledgement: answers a received CSA with CSAN, and any other command
        /// type with CMAN, reusing the session and meeting IDs.
        /// </summary>
        public static void SendAcceptNotify(MeetingCallCommand cmdReceived)
        {
            MeetingCallCommand cmd = new MeetingCallCommand();
            cmd.SenderID = App.IMAccount;
            cmd.ReceiverID = cmdReceived.SenderID;
            cmd.SessionID = cmdReceived.SessionID;
            cmd.CommandType = cmdReceived.CommandType == CallType.CSA ? CallType.CSAN : CallType.CMAN;
            cmd.MeetingID = cmdReceived.MeetingID;

            NativeMethods.OutputDebugStringW(string.Format("SendAcceptNotify, receiver = {0}", cmd.ReceiverID));

            NIM.TalkAPI.SendMessage(MeetingCallBusiness.CreateTextMessage(cmd));
        }

        /// <summary>
        /// Anything other than CSB maps to CMBN.
        /// </summary>
        public static void SendBusyNotify(MeetingCallCommand cmdReceived)
        {
            MeetingCallCommand cmd = new MeetingCallCommand();
            cmd.SenderID = App.IMAccount;
            cmd.ReceiverID = cmdReceived.SenderID;
            cmd.SessionID = cmdReceived.SessionID;
            cmd.CommandType = cmdReceived.CommandType == CallType.CSB ? CallType.CSBN : CallType.CMBN;
            cmd.MeetingID = cmdReceived.MeetingID;

            NativeMethods.OutputDebugStringW(string.Format("SendBusyNotify, receiver = {0}", cmd.ReceiverID));

            NIM.TalkAPI.SendMessage(MeetingCallBusiness.CreateTextMessage(cmd));
        }

        /// <summary>
        /// Anything other than CSR maps to CMRN.
        /// </summary>
        public static void SendRejectNotify(MeetingCallCommand cmdReceived)
        {
            MeetingCallCommand cmd = new MeetingCallCommand();
            cmd.SenderID = App.IMAccount;
            cmd.ReceiverID = cmdReceived.SenderID;
            cmd.SessionID = cmdReceived.SessionID;
            cmd.CommandType = cmdReceived.CommandType == CallType.CSR ? CallType.CSRN : CallType.CMRN;
            cmd.MeetingID = cmdReceived.MeetingID;

            NativeMethods.OutputDebugStringW(string.Format("SendRejectNotify, receiver = {0}", cmd.ReceiverID));

            NIM.TalkAPI.SendMessage(MeetingCallBusiness.CreateTextMessage(cmd));
        }

        /// <summary>
        /// Callee-side answers to an invitation swap the received sender and receiver; a CS becomes
        /// CSA, and any other type the CM variant.
        /// </summary>
        public static void SendAcceptResponse(MeetingCallCommand cmdReceived)
        {
            MeetingCallCommand cmd = new MeetingCallCommand();
            cmd.SenderID = cmdReceived.ReceiverID;
            cmd.ReceiverID = cmdReceived.SenderID;
            cmd.SessionID = cmdReceived.SessionID;
            cmd.CommandType = cmdReceived.CommandType == CallType.CS ? CallType.CSA : CallType.CMA;
            cmd.MeetingID = cmdReceived.MeetingID;

            NativeMethods.OutputDebugStringW(string.Format("SendAcceptResponse, receiver = {0}", cmd.ReceiverID));

            NIM.TalkAPI.SendMessage(MeetingCallBusiness.CreateTextMessage(cmd));
        }

        /// <summary>
        /// Called from HandleMeetingCallCommand when the user is busy; CS becomes CSB, anything
        /// else CMB.
        /// </summary>
        public static void SendBusyResponse(MeetingCallCommand cmdReceived)
        {
            MeetingCallCommand cmd = new MeetingCallCommand();
            cmd.SenderID = cmdReceived.ReceiverID;
            cmd.ReceiverID = cmdReceived.SenderID;
            cmd.SessionID = cmdReceived.SessionID;
            cmd.CommandType = cmdReceived.CommandType == CallType.CS ? CallType.CSB : CallType.CMB;
            cmd.MeetingID = cmdReceived.MeetingID;

            NativeMethods.OutputDebugStringW(string.Format("SendBusyResponse, receiver = {0}", cmd.ReceiverID));

            NIM.TalkAPI.SendMessage(MeetingCallBusiness.CreateTextMessage(cmd));
        }

        public static void SendRejectResponse(MeetingCallCommand cmdReceived)
        {
            MeetingCallCommand cmd = new MeetingCallCommand();
            cmd.SenderID = cmdReceived.ReceiverID;
            cmd.ReceiverID = cmdReceived.SenderID;
            cmd.SessionID = cmdReceived.SessionID;
            cmd.CommandType = cmdReceived.CommandType == CallType.CS ? CallType.CSR : CallType.CMR;
            cmd.MeetingID = cmdReceived.MeetingID;

            NativeMethods.OutputDebugStringW(string.Format("SendRejectResponse, receiver = {0}", cmd.ReceiverID));

            NIM.TalkAPI.SendMessage(MeetingCallBusiness.CreateTextMessage(cmd));
        }

        /// <summary>
        /// Every command goes as a peer-to-peer text message with a fresh GUID client ID and
        /// without roaming, multi-device sync or server history.
        /// </summary>
        private static NIMTextMessage CreateTextMessage(MeetingCallCommand cmd)
        {
            NIMTextMessage textMsg = new NIMTextMessage();
            textMsg.ReceiverID = cmd.ReceiverID;
            textMsg.SessionType = NIM.Session.NIMSessionType.kNIMSessionTypeP2P;
            textMsg.ClientMsgID = Guid.NewGuid().ToString();
            textMsg.TextContent = cmd.ToTextMessage();
            textMsg.Roaming = false;
            textMsg.MultiSync = false;
            textMsg.ServerSaveHistory = false;

            // Only invitations request a push notification, built from the user's nickname and a
            // localized template resource.
            if (cmd.CommandType == CallType.CS || cmd.CommandType == CallType.CM) // need push for calling
            {
                textMsg.NeedPush = true;
                textMsg.PushContent = App.NickName + ":" + Application.Current.TryFindResource("MeetingCallWindow_InviteTemplate").ToString();
                textMsg.NeedPushNick = false;
            }
            else
            {
                textMsg.NeedPush = false;
            }

            return textMsg;
        }
        #endregion

        #region Call business logic
        /// <summary>
        /// Used for create a new instant meeting, or join a running meeting
        /// </summary>
        public static string MeetingIDToCall { get; set; }

        /// <summary>
        /// The password of the meeting, may be null
        /// </summary>
        public static string MeetingPswdForJoin { get; set; }

        /// <summary>
        /// Returns the lowercase 32-character MD5 hex of a new GUID string, or the GUID string
        /// itself when hashing fails and MD5Hash returns null.
        /// </summary>
        public static string CreateSessionID()
        {
            string strSessionID = Guid.NewGuid().ToString();
            string strMD5 = MD5Hash(strSessionID);
            return string.IsNullOrEmpty(strMD5) ? strSessionID : strMD5;
        }

        private static string MD5Hash(string text)
        {
            try
            {
                using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                {
                    //使用utf-8编码将字符串转为字节数组
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    byte[] hashBytes = md5.ComputeHash(bytes);
                    // BitConverter gives pairs such as "0A-1B", so removing dashes and lowercasing
                    // yields plain lowercase hex.
                    return BitConverter.ToString(hashBytes).Replace("-", string.Empty).ToLower();
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            return null;
        }

        #endregion

        /// <summary>
        /// All meeting call status is displayed here
        /// </summary>
        public static ObservableCollection<MeetingCallStatusListItemModel> CallStatusList = new ObservableCollection<MeetingCallStatusListItemModel>();

        /// <summary>
        /// Every entry still in Calling is cancelled with a CSC message before the list is emptied,
        /// then the status window is hidden and its button turned off.
        /// </summary>
        public static void ClearCallList()
        {
            foreach (MeetingCallStatusListItemModel item in CallStatusList)
            {
                if (item.Status == CallStatus.Calling)
                {
                    // cancel the meeting call
                    SendCallCancel(item.ImAccid);
                }
            }
            CallStatusList.Clear();
            // reset UI status
            if (StatusListWindow != null)
            {
                StatusListWindow.Hide();
            }
            SafeNativeMethods.SetCallStatusListButtonVisibility(0);
        }

        /// <summary>
        /// Before start call, create this list firstly
        /// </summary>
        public static ObservableCollection<ContactsListItemModel> UsersToCall = new ObservableCollection<ContactsListItemModel>();

        /// <summary>
        /// Empties the pending list that StartCall reads; StartCall also clears it when done.
        /// </summary>
        public static void ClearCallPendingList()
        {
            UsersToCall.Clear();
        }

        public static void AddUserToCallPendingList(ContactsListItemModel user)
        {
            UsersToCall.Add(user);
        }

        #region Call status list window
        /// <summary>
        /// Created on the first StartCall with users and reused afterwards; it is only shown and
        /// hidden, never replaced.
        /// </summary>
        static CallStatusListWindow StatusListWindow = null;

        /// <summary>
        /// Created once on the first StartCall with users and left running for later calls.
        /// </summary>
        static Timer MeetingCallTimeoutTimer = null;

        /// <summary>
        /// Each pending user either reuses their status entry or gets a new one with a fresh
        /// session ID, and is then sent an invitation.
        /// </summary>
        public static void StartCall()
        {
            for (int i = 0; i < UsersToCall.Count; i++)
            {
                ContactsListItemModel user = UsersToCall[i];
                MeetingCallStatusListItemModel callStatusModel = null;
                try
                {
                    // find exist item or create a new instance
                    callStatusModel = CallStatusList.First(p => p.ImAccid == user.ImAccid);
                }
                catch (InvalidOperationException)
                {
                }

                if (callStatusModel != null)
                {
                    // A user whose earlier call is still ringing is skipped so they are not
                    // invited twice.
                    if (callStatusModel.Status == CallStatus.Calling)
                    {
                        continue; // continue next user
                    }

                    // reset status
                    callStatusModel.Status = CallStatus.Calling;
                    // A reused entry keeps its old session and meeting IDs; only the status and
                    // the timestamp that the timeout timer measures from are reset.
                    callStatusModel.TimeStamp = DateTime.Now;
                }
                else
                {
                    callStatusModel = new MeetingCallStatusListItemModel();
                    callStatusModel.ImAccid = user.ImAccid;
                    callStatusModel.MeetingID = MeetingIDToCall;
                    callStatusModel.MeetingPassword = MeetingPswdForJoin;
                    callStatusModel.SessionID = MeetingCallBusiness.CreateSessionID();
                    callStatusModel.ContactName = user.ContactName;
                    callStatusModel.AvatarImage = user.AvatarImage;
                    callStatusModel.FirstLetterBackground = user.FirstLetterBackground;
                    callStatusModel.Status = CallStatus.Calling;
                    callStatusModel.TimeStamp = DateTime.Now;
                    CallStatusList.Add(callStatusModel);
                }

                // The password sent is the current MeetingPswdForJoin, not the one stored on a
                // reused entry.
                SendMeetingCall(callStatusModel.ImAccid, callStatusModel.SessionID, callStatusModel.MeetingID, MeetingPswdForJoin);
            }

            if (UsersToCall.Count > 0)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Display the list window
                    if (StatusListWindow == null)
                    {
                        StatusListWindow = new CallStatusListWindow();
                    }
                    StatusListWindow.Show();
                    StatusListWindow.Activate();
                    SafeNativeMethods.SetCallStatusListButtonVisibility(1);
                }));

                // Start the timer for timeout    
                if (MeetingCallTimeoutTimer == null)
                {
                    MeetingCallTimeoutTimer = new Timer();
                    // Every 2 s the list is checked, so a call is marked NoResponse between 60 and
                    // about 62 s after it started.
                    MeetingCallTimeoutTimer.Interval = 2000;
                    MeetingCallTimeoutTimer.Elapsed += MeetingCallTimeoutTimer_Elapsed;
                    MeetingCallTimeoutTimer.Start();
                }
            }

            // clear pending list
            UsersToCall.Clear();
        }

        private static void MeetingCallTimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The elapsed event runs on a thread-pool thread; the status entries are updated on
            // the UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                UpdateCallStatusListAsTimeout();                
            }));
        }

        private static void UpdateCallStatusListAsTimeout()
        {
            foreach (MeetingCallStatusListItemModel item in CallStatusList)
            {
                if (item.Status == CallStatus.Calling)
                {
                    // Example: an entry stamped 61 s ago is still Calling, so 61 >= 60 and it
                    // becomes NoResponse.
                    if ((DateTime.Now - item.TimeStamp).TotalSeconds >= kCallTimeout_s)
                    {
                        item.Status = CallStatus.NoResponse;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the first entry for the given account through the UI thread; when there is no
        /// entry, First throws and the update is skipped.
        /// </summary>
        private static void UpdateCallStatus(string ImAccid, string SessionID, CallStatus status)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    MeetingCallStatusListItemModel item = CallStatusList.First(p => p.ImAccid == ImAccid);
                    item.Status = status;
                }
                catch (InvalidOperationException)
                {
                }
            }));
        }

        /// <summary>
        /// Does nothing until StartCall has created the status window.
        /// </summary>
        public static void OnShowCallStatusListWindow()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (StatusListWindow != null)
                {
                    StatusListWindow.Show();
                    StatusListWindow.Activate();
                }
            }));
        }

        public static void HideCallStatusListWindow()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (StatusListWindow != null)
                {
                    StatusListWindow.Hide();
                }
            }));
        }

        #endregion

        /// <summary>
        /// IsReadyToHandleMessage is false until the server time sync after login and goes back to
        /// false on logout. IsHandingMessage is true while an incoming call window is being shown,
        /// and is cleared when a cancel or notify closes the matching one.
        /// </summary>
        private static bool IsReadyToHandleMessage = false;
        public static bool IsHandingMessage = false;

        public static IncomingMeetingCallWindow IncomingCallWindow = null;
        
        /// <summary>
        /// Server time in milliseconds since the Unix epoch, captured once per sync; it stays 0
        /// until the first sync.
        /// </summary>
        private static ulong LoginSyncServerTime = 0;
        static void HandleGetServerTimeReturnedEvent(int resultCode, bool calcAccordingLocal, ulong time)
        {
            // Only used to print the synced time; the raw millisecond value is what gets stored.
            DateTime dtServer = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dtServer = dtServer.AddMilliseconds(time);

            string strOutput = "sync server time: " + dtServer.ToString("yyyy-MM-dd HH:mm:ss.fff");
            NativeMethods.OutputDebugStringW(strOutput);

            // The flag and the reference time are set before the replay, because
            // HandleOfflineCommands filters by LoginSyncServerTime.
            IsReadyToHandleMessage = true;
            LoginSyncServerTime = time;
            HandleOfflineCommands();
        }

        /// <summary>
        /// The function is called after IM logged in successfully.
        /// </summary>
        public static void UpdateIMServerTime()
        {
            NativeMethods.OutputDebugStringW("start sync time.");
            // The callback is installed before the request so the asynchronous result reaches
            // HandleGetServerTimeReturnedEvent.
            ClientAPI.GetServerTimeHandler = GetServerTimeDelegate;
            ClientAPI.GetServerCurrentTimeAsync();
        }

        /// <summary>
        /// Counts every entry whose status is not Accepted, including ones still Calling; an empty
        /// list gives 0.
        /// </summary>
        public static int GetNotSuccessItemCountInCallList()
        {
            int ret = 0;
            foreach (MeetingCallStatusListItemModel item in CallStatusList)
            {
                if (item.Status != CallStatus.Accepted)
                {
                    ret++;
                }
            }

            return ret;
        }
    }
}
