using System;
using System.Collections.Generic;
using System.Threading;
using FenreVio;
using SydaTia.Service;
using SydaTia.ServiceLogic;
using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// The meeting engine paths of Meeting and ConferenceService on the video SDK stand-in (stubs/bVideoSDK).
    /// The SDK state is process-wide and its callbacks come later from its own thread: each test initialises
    /// (waiting for the auth result, which follows every earlier callback), waits for what it expects, and leaves at the end.
    /// Callbacks are recorded as "status s r", "auth r", "phone s r", "h323 s", "pairing r".
    /// </summary>
    public class MeetingTests : ICallbackNotificator, IDisposable
    {
        private const string MeetingNo = "81234567890";

        /// <summary>
        /// Filled by callbacks on the SDK's thread and read by the test thread, always under its
        /// own lock.
        /// </summary>
        private static readonly List<string> Events = new List<string>();

        // delegates passed to native code are kept in static fields, as App does
        private static readonly SafeNativeMethods.MeetingStatusChangedCallback StatusCallback = (s, r) => Record("status " + s + " " + r);
        private static readonly SafeNativeMethods.CallbackDelegateAuthenticationReturn AuthCallback = r => Record("auth " + r);

        // the call-out callbacks App.SetVideoSdkCallbacks registers: they fan out to CallbackRegister's receivers
        private static readonly SafeNativeMethods.OnParingH323Result PairH323Callback = r => CallbackRegister.Instance.Receivers.ForEach(n => n.ParseH323Callback(r));
        private static readonly SafeNativeMethods.OnCalloutStatusNotify CalloutStatusNotifier = s => CallbackRegister.Instance.Receivers.ForEach(n => n.CalloutStatusNotifyCallback(s));
        private static readonly SafeNativeMethods.OnInviteCalloutUserStatus CalloutPhoneStatusNotifier = (s, r) => CallbackRegister.Instance.Receivers.ForEach(n => n.CalloutUserStatusChanged(s, r));

        /// <summary>
        /// xUnit builds a new instance for every test, so the call-out setters and the receiver
        /// registration run again each time.
        /// </summary>
        public MeetingTests()
        {
            SafeNativeMethods.SetParingH323ResultFunc(PairH323Callback);
            SafeNativeMethods.SetCalloutStatusNotifyFunc(CalloutStatusNotifier);
            SafeNativeMethods.SetInviteCallOutUserStatus(CalloutPhoneStatusNotifier);
            // This instance receives the call-outs through the fan-out above. Dispose removes it,
            // so later tests do not report into it.
            CallbackRegister.Instance.Register(this);
        }

        public void Dispose()
        {
            // Dispose also runs after a failed test, so the next test starts outside a meeting.
            SafeNativeMethods.LeaveMeeting(LeaveCommand.LeaveMeeting);
            CallbackRegister.Instance.UnRegister(this);
        }

        public void ParseH323Callback(int parsingResult) => Record("pairing " + parsingResult);

        public void CalloutStatusNotifyCallback(int callOutStatus) => Record("h323 " + callOutStatus);

        public void CalloutUserStatusChanged(int phoneStatus, int failedReason) => Record("phone " + phoneStatus + " " + failedReason);

        private static void Record(string e)
        {
            lock (Events)
            {
                Events.Add(e);
                // Wakes Until, which waits on the same lock.
                Monitor.PulseAll(Events);
            }
        }

        /// <summary>
        /// Waits (5 s at most) until <paramref name="last"/> has arrived; returns and clears what arrived.
        /// </summary>
        private static List<string> Until(string last)
        {
            lock (Events)
            {
                var end = DateTime.UtcNow.AddSeconds(5);
                while (!Events.Contains(last) && DateTime.UtcNow < end)
                {
                    // Wait releases the lock for up to 100 ms so Record can add. The fixed
                    // deadline caps the whole wait at about 5 s.
                    Monitor.Wait(Events, 100);
                }
                // Everything recorded is returned, even on timeout, so a failing assertion shows
                // what did arrive. Clearing leaves only newer events for the next wait.
                var got = new List<string>(Events);
                Events.Clear();
                return got;
            }
        }

        /// <summary>
        /// Initialises as App.OnStartup does and waits for the auth result (earlier tests' late callbacks come before it).
        /// </summary>
        private static void Initialize(string language = "en-us")
        {
            Assert.Equal(0, Meeting.SharedInstance.Initialize(language, StatusCallback, AuthCallback, null, null));
            var got = Until("auth 0");
            // The auth result must come last. Late callbacks from earlier tests arrive before it
            // and are cleared along with it.
            Assert.Equal("auth 0", got[got.Count - 1]);
        }

        /// <summary>
        /// The SDK call Meeting.JoinMeeting makes: that method reads App.UserEmail, and a method touching App can't be
        /// JIT-compiled under Mono, so the tests make the same JoinMeeting2 call (name, number, video off, audio off,
        /// uid, cuid, password, webinar token).
        /// </summary>
        private static int Join(string meetingNo, string password = null)
        {
            return SafeNativeMethods.JoinMeeting2("Tester", meetingNo, false, false, null, null, password, null);
        }

        private static void JoinAndWait(string password = null)
        {
            Assert.Equal(SafeNativeMethods.SUCCESS, Join(MeetingNo, password));
            // Discards everything up to status 3 (in meeting), so the test sees only later events.
            Until("status 3 0");
        }

        [Fact]
        public void InitializeAuthenticatesAndAWrapperInitialisesAgainAfterRelease()
        {
            Initialize();
            Assert.True(Meeting.SharedInstance.Initialized);

            Meeting.SharedInstance.ReleaseSDK();
            Assert.False(Meeting.SharedInstance.Initialized);

            // Any ConferenceService call that reaches the SDK initialises it again.
            // GetH323Password serves only to trigger that here.
            new ConferenceService().GetH323Password();
            Assert.True(Meeting.SharedInstance.Initialized);
            // Exactly one event arrives, and it matches "auth 0", so SDKAUTHRESULT_SUCCESS is 0.
            Assert.Equal(new[] { "auth " + SafeNativeMethods.SDKAUTHRESULT_SUCCESS }, Until("auth 0"));
        }

        [Fact]
        public void JoinReportsConnectingThenInMeetingAndLeaveReportsEnded()
        {
            Initialize();
            Assert.Equal(SafeNativeMethods.SUCCESS, Join(MeetingNo));
            // Connecting (1) comes before in meeting (3), both with result 0.
            Assert.Equal(new[] { "status 1 0", "status 3 0" }, Until("status 3 0"));
            Assert.Equal((int)MeetingStatus.MEETING_STATUS_INMEETING, new ConferenceService().GetMeetingStatus());

            Assert.True(SafeNativeMethods.LeaveMeeting(LeaveCommand.LeaveMeeting));
            // Leaving reports status 7 (ended).
            Assert.Equal(new[] { "status 7 0" }, Until("status 7 0"));
        }

        [Fact]
        public void SdkRefusalsGiveTheirCodeAndMeetingRaisesThem()
        {
            Initialize();
            // A non-numeric meeting number is refused at once with code 3.
            Assert.Equal(3, Join("8123abc"));

            // the refused join left no meeting: a phone call-out is refused (wrong usage) and Meeting throws its code
            var ex = Assert.Throws<RalbeVikSDKException>(() => new ConferenceService().InviteCallOutUser("+86", "13800000000", "Li"));
            // The SDK's code is carried as the exception message.
            Assert.Equal("2", ex.Message);

            // after Meeting.ReleaseSDK the SDK is no longer authenticated ("8": App shows SDKNotAuthenticate)
            Meeting.SharedInstance.ReleaseSDK();
            Assert.Equal(8, Join(MeetingNo));
        }

        [Fact]
        public void InvitationCarriesTheBrandNameOfTheLanguage()
        {
            // The brand follows the language given at initialisation: fr-fr gives SelnoVias Pro,
            // zh-cn gives drabevik Pro.
            Initialize("fr-fr");
            JoinAndWait();
            var service = new ConferenceService();
            Assert.Contains("SelnoVias Pro", service.GetInviteEmailTitle());
            Assert.Contains(MeetingNo, service.GetInviteEmailTeamplate());

            Initialize("zh-cn");
            Assert.Contains("drabevik Pro", service.GetInviteEmailTitle());
        }

        [Fact]
        public void H323AddressesAreSplitAndEmptyOutsideAMeeting()
        {
            Initialize();
            var service = new ConferenceService();
            // Outside a meeting the list is empty, not null.
            Assert.Empty(service.GetH323Address());

            JoinAndWait("pw12");
            // Two addresses are expected, split apart by the service.
            Assert.Equal(new[] { "h323-1.selnovias.example", "h323-2.selnovias.example" }, service.GetH323Address());
            // The H.323 password is the meeting password given at join.
            Assert.Equal("pw12", service.GetH323Password());
        }

        [Fact]
        public void PhoneCallOutReportsItsStatusesToTheReceivers()
        {
            Initialize();
            JoinAndWait();
            var service = new ConferenceService();
            service.InviteCallOutUser("+86", "13800000000", "Li");
            // calling, ringing, accepted, success
            Assert.Equal(new[] { "phone 1 0", "phone 2 0", "phone 3 0", "phone 4 0" }, Until("phone 4 0"));
            // Cancels the call-out so it does not carry into the next test.
            service.CancelCallOut();
        }

        [Fact]
        public void RoomSystemCallOutAndPairingReportToTheReceivers()
        {
            Initialize();
            JoinAndWait();
            var service = new ConferenceService();
            Assert.Equal(0, service.CallOutH323("room1.selnovias.example", 1));
            // The room call-out reports status 2, then 1, through the receivers registered in the
            // constructor.
            Assert.Equal(new[] { "h323 2", "h323 1" }, Until("h323 1"));

            // The meeting number is passed as a ulong.
            service.SendMeetingParingCode(ulong.Parse(MeetingNo), "123456");
            Assert.Equal(new[] { "pairing 1" }, Until("pairing 1"));
        }
    }
}
