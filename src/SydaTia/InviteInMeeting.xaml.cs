/*
 * Provides the window for inviting people into a running meeting, with four tabs: email, phone
 * callout, room system (a pairing code or an outgoing H.323/SIP device call) and contacts.
 * InitializeMeetingInvitation resets the inputs and starts LoadData on a thread-pool task.
 * LoadData fetches the meeting and its common info into App-wide state, then calls LoadUIWithData,
 * which posts all UI setup to the dispatcher. The isLoadingData and finishLoading flags let
 * Window_IsVisibleChanged start a load only when none has finished or is running. The phone and
 * device buttons toggle between invite and cancel, and native callbacks delivered after
 * Window_Loaded registers the window update them through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using SydaTia.Controls;
using SydaTia.ViewModels;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FenreVio;
using System.Runtime.InteropServices;
using SydaTia;
using System.Diagnostics;
using System.Net.Mail;
using System.IO;
using SydaTia.ServiceLogic;
using SydaTia.Models.Response;
using SydaTia.Service;
using System.Windows.Input;
using NLog;
using System.Threading.Tasks;
using Ical.Net;



namespace SydaTia
{
    public partial class InviteInMeeting : Window, ICallbackNotificator
    {
        /// <summary>
        /// Shared by LoadData, btnCopyInviteInfo_Click and the callbacks. Other methods call
        /// NLog.LogManager.GetCurrentClassLogger() inline, which gives a logger named after this
        /// same class.
        /// </summary>
        private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// True only while LoadData is running. Window_IsVisibleChanged checks it together with
        /// finishLoading so that showing the window during a load does not start a second one.
        /// </summary>
        private bool isLoadingData;
        /// <summary>
        /// Set to true only after LoadData completes without an exception, and nothing in this
        /// class resets it. After that, Window_IsVisibleChanged no longer loads, and the CurrentTab
        /// setter starts ignoring assignments of the tab that is already current.
        /// </summary>
        private bool finishLoading;
        /// <summary>
        /// Computed in LoadUIWithData as "at least one H.323 call-in address exists". When false,
        /// the room system tab button is collapsed.
        /// </summary>
        private bool IsMeetingSupportRoomSystem;
        /// <summary>
        /// Holds all H.323 addresses joined by the localized "orString" resource. With addresses A
        /// and B and an orString of "or", it becomes "A or B". It stays empty when the service
        /// returns no addresses.
        /// </summary>
        private string CallInIPAddress = string.Empty;
        /// <summary>
        /// Holds the H.323 password from the conference service. An empty value hides both the
        /// device password container and its label in the room system tab.
        /// </summary>
        private string H323Password = string.Empty;
        /// <summary>
        /// Lists flag image file names in the form "&lt;ISO code&gt;.PNG", the same form
        /// InitCountryList builds from each CountryInfo.ISOCountryCode when it loads images from
        /// /images/Country/.
        /// </summary>
        private string[] CountryImageList = {
                                                "AD.PNG",
                                                "AE.PNG",
                                                "AF.PNG",
                                                "AG.PNG",
                                                "AI.PNG",
                                                "AL.PNG",
                                                "AM.PNG",
                                                "AO.PNG",
                                                "AR.PNG",
                                                "AS.PNG",
                                                "AT.PNG",
                                                "AU.PNG",
                                                "AW.PNG",
                                                "AX.PNG",
                                                "AZ.PNG",
                                                "BA.PNG",
                                                "BB.PNG",
                                                "BD.PNG",
                                                "BE.PNG",
                                                "BF.PNG",
                                                "BG.PNG",
                                                "BH.PNG",
                                                "BI.PNG",
                                                "BJ.PNG",
                                                "BL.PNG",
                                                "BM.PNG",
                                                "BN.PNG",
                                                "BO.PNG",
                                                "BR.PNG",
                                                "BS.PNG",
                                                "BT.PNG",
                                                "BV.PNG",
                                                "BW.PNG",
                                                "BY.PNG",
                                                "BZ.PNG",
                                                "CA.PNG",
                                                "CC.PNG",
                                                "CD.PNG",
                                                "CF.PNG",
                                                "CG.PNG",
                                                "CH.PNG",
                                                "CI.PNG",
                                                "CK.PNG",
                                                "CL.PNG",
                                                "CM.PNG",
                                                "CN.PNG",
                                                "CO.PNG",
                                                "CR.PNG",
                                                "CU.PNG",
                                                "CV.PNG",
                                                "CW.PNG",
                                                "CX.PNG",
                                                "CY.PNG",
                                                "CZ.PNG",
                                                "DE.PNG",
                                                "DJ.PNG",
                                                "DK.PNG",
                                                "DM.PNG",
                                                "DO.PNG",
                                                "DZ.PNG",
                                                "EC.PNG",
                                                "EE.PNG",
                                                "EG.PNG",
                                                "ER.PNG",
                                                "ES.PNG",
                                                "ET.PNG",
                                                "EU.PNG",
                                                "FI.PNG",
                                                "FJ.PNG",
                                                "FK.PNG",
                                                "FM.PNG",
                                                "FO.PNG",
                                                "FR.PNG",
                                                "GA.PNG",
                                                "GB.PNG",
                                                "GD.PNG",
                                                "GE.PNG",
                                                "GF.PNG",
                                                "GG.PNG",
                                                "GH.PNG",
                                                "GI.PNG",
                                                "GL.PNG",
                                                "GM.PNG",
                                                "GN.PNG",
                                                "GP.PNG",
                                                "GQ.PNG",
                                                "GR.PNG",
                                                "GS.PNG",
                                                "GT.PNG",
                                                "GU.PNG",
                                                "GW.PNG",
                                                "GY.PNG",
                                                "HK.PNG",
                                                "HM.PNG",
                                                "HN.PNG",
                                                "HR.PNG",
                                                "HT.PNG",
                                                "HU.PNG",
                                                "ID.PNG",
                                                "IE.PNG",
                                                "IL.PNG",
                                                "IM.PNG",
                                                "IN.PNG",
                                                "IO.PNG",
                                                "IQ.PNG",
                                                "IR.PNG",
                                                "IS.PNG",
                                                "IT.PNG",
                                                "JE.PNG",
                                                "JM.PNG",
                                                "JO.PNG",
                                                "JP.PNG",
                                                "KE.PNG",
                                                "KG.PNG",
                                                "KH.PNG",
                                                "KI.PNG",
                                                "KM.PNG",
                                                "KN.PNG",
                                                "KP.PNG",
                                                "KR.PNG",
                                                "KW.PNG",
                                                "KY.PNG",
                                                "KZ.PNG",
                                                "LA.PNG",
                                                "LB.PNG",
                                                "LC.PNG",
                                                "LI.PNG",
                                                "LK.PNG",
                                                "LR.PNG",
                                                "LS.PNG",
                                                "LT.PNG",
                                                "LU.PNG",
                                                "LV.PNG",
                                                "LY.PNG",
                                                "MA.PNG",
                                                "MC.PNG",
                                                "MD.PNG",
                                                "ME.PNG",
                                                "MG.PNG",
                                                "MH.PNG",
                                                "MK.PNG",
                                                "ML.PNG",
                                                "MM.PNG",
                                                "MN.PNG",
                                                "MO.PNG",
                                                "MP.PNG",
                                                "MQ.PNG",
                                                "MR.PNG",
                                                "MS.PNG",
                                                "MT.PNG",
                                                "MU.PNG",
                                                "MV.PNG",
                                                "MW.PNG",
                                                "MX.PNG", 
                                                "MY.PNG",
                                                "MZ.PNG",
                                                "NA.PNG",
                                                "NC.PNG",
                                                "NE.PNG",
                                                "NF.PNG",
                                                "NG.PNG",
                                                "NI.PNG",
                                                "NL.PNG",
                                                "NO.PNG",
                                                "NP.PNG",
                                                "NR.PNG",
                                                "NU.PNG",
                                                "NZ.PNG",
                                                "OM.PNG",
                                                "PA.PNG",
                                                "PE.PNG",
                                                "PF.PNG",
                                                "PG.PNG",
                                                "PH.PNG",
                                                "PK.PNG",
                                                "PL.PNG",
                                                "PM.PNG",
                                                "PN.PNG",
                                                "PR.PNG",
                                                "PS.PNG",
                                                "PT.PNG",
                                                "PW.PNG",
                                                "PY.PNG",
                                                "QA.PNG",
                                                "RE.PNG",
                                                "RO.PNG",
                                                "RS.PNG",
                                                "RU.PNG",
                                                "RW.PNG",
                                                "SA.PNG",
                                                "SB.PNG",
                                                "SC.PNG",
                                                "SD.PNG",
                                                "SE.PNG",
                                                "SG.PNG",
                                                "SI.PNG",
                                                "SJ.PNG",
                                                "SK.PNG",
                                                "SL.PNG",
                                                "SM.PNG",
                                                "SN.PNG",
                                                "SO.PNG",
                                                "SR.PNG",
                                                "SS.PNG",
                                                "ST.PNG",
                                                "SV.PNG",
                                                "SX.PNG",
                                                "SY.PNG",
                                                "SZ.PNG",
                                                "TC.PNG",
                                                "TD.PNG",
                                                "TF.PNG",
                                                "TG.PNG",
                                                "TH.PNG",
                                                "TJ.PNG",
                                                "TK.PNG",
                                                "TL.PNG",
                                                "TM.PNG",
                                                "TN.PNG",
                                                "TO.PNG",
                                                "TR.PNG",
                                                "TT.PNG",
                                                "TV.PNG",
                                                "TW.PNG",
                                                "TZ.PNG",
                                                "UA.PNG",
                                                "UG.PNG",
                                                "UM.PNG",
                                                "US.PNG",
                                                "UY.PNG",
                                                "UZ.PNG",
                                                "VA.PNG",
                                                "VC.PNG",
                                                "VE.PNG",
                                                "VG.PNG",
                                                "VI.PNG",
                                                "VN.PNG",
                                                "VU.PNG",
                                                "WF.PNG",
                                                "WS.PNG",
                                                "XK.PNG",
                                                "YE.PNG",
                                                "YT.PNG",
                                                "ZA.PNG",
                                                "ZM.PNG",
                                                "ZW.PNG",
                                        };

        /// <summary>
        /// Starts empty and is replaced by InitCountryList only when the phone feature is
        /// supported. It is then handed to countryComboBox.SetCountrySource, so the combo box shows
        /// the natively supported callout countries sorted by name.
        /// </summary>
        private List<CountryInfo> countryList = new List<CountryInfo>();
        /// <summary>
        /// These brushes are parsed once per window from ARGB hex strings and reused by the
        /// handlers. The `as` cast leaves a field null if the converter returns a different type.
        /// </summary>
        private Brush activeBrush = new BrushConverter().ConvertFrom("#ff279aff") as SolidColorBrush;
        private Brush inactiveBrush = new BrushConverter().ConvertFrom("#00279aff") as SolidColorBrush;
        /// <summary>
        /// These are the backgrounds for the Incoming and Outgoing sub-tabs. The
        /// CurrentRoomSystemTab setter swaps them so that the selected sub-tab uses the active
        /// brush.
        /// </summary>
        private Brush activeRoomSysBrush = new BrushConverter().ConvertFrom("#ffffffff") as SolidColorBrush;
        private Brush inactiveRoomSysBrush = new BrushConverter().ConvertFrom("#ffbdbdbd") as SolidColorBrush;
        /// <summary>
        /// The foreground and background pairs mark the phone, room system and device call buttons
        /// as enabled or disabled in the check*Input methods. The border brush is shown on hover,
        /// and the clicked background is shown while a mouse button is held down.
        /// </summary>
        private Brush activeBtnFGColorBrush = new BrushConverter().ConvertFromString("#ffffffff") as Brush;
        private Brush activeBtnBGColorBrush = new BrushConverter().ConvertFromString("#ff00BE3C") as Brush;
        private Brush activeBtnBorderBrush = new BrushConverter().ConvertFromString("#ff00823C") as Brush;
        private Brush activeBtnBGClickedBrush = new BrushConverter().ConvertFromString("#FF00A03C") as Brush;
        private Brush inactiveBtnFGColorBrush = new BrushConverter().ConvertFromString("#ff565656") as Brush;
        private Brush inactiveBtnBGColorBrush = new BrushConverter().ConvertFromString("#FFDCDCDC") as Brush;
        /// <summary>
        /// This background is set on btnInvitePhone or btnCall while a call is in progress and the
        /// button's content reads as Cancel. The button returns to activeBtnBGColorBrush when the
        /// call ends or is cancelled.
        /// </summary>
        private Brush cancelBtnBGBrush = Brushes.Red;

        /// <summary>
        /// Only sets up the controls here. Meeting data is loaded later, either by
        /// InitializeMeetingInvitation or when the window becomes visible.
        /// </summary>
        public InviteInMeeting()
        {
            // Must run first, because the next lines use ContactsContent, which is created from
            // the XAML.
            InitializeComponent();

            // Configures the contacts control so that it can place calls while this client is
            // already in a meeting, with single call mode turned off.
            ContactsContent.DisableSingleCallMode();
            ContactsContent.EnableCallWhenInMeeting = true;
        }

        /// <summary>
        /// provide one way to initialize Meeting Invitation Window
        /// </summary>
        /// <param name="meetingNumber">meeting invitation number</param>
        public void InitializeMeetingInvitation(string meetingNumber)
        {
            // make checked by default: email tab
            EmailTabBtn.IsChecked = true;
            // Each initialization starts the room system tab on Incoming. Assigning the property
            // runs its setter, which paints the sub-tab backgrounds and shows only the incoming
            // container.
            CurrentRoomSystemTab = RoomSystemTabEnum.Incoming;

            // MeetingID is a dependency property. This call passes meetingNumber straight to
            // LoadData, but InviteByEmail, btnInviteRoomSys_Click and Window_IsVisibleChanged read
            // MeetingID later, so it must be set here.
            MeetingID = meetingNumber;
            // FindResource throws if the key is missing. For a meeting number "123456" the title
            // becomes the localized prefix, a space, then "123456".
            Title = Application.Current.FindResource("inviteInMeeting_windowTitle").ToString() + " " + meetingNumber;
            lbMeetingRoom.Text = meetingNumber;


            // The contacts tab button is shown only when App.SupportIM is true. Its visibility
            // also feeds the last-tab styling loop in LoadUIWithData.
            if (!App.SupportIM)
            {
                ContactsTabBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                ContactsTabBtn.Visibility = Visibility.Visible;
            }
          
            // Clears the phone, pairing code and device address inputs. If a field held text, the
            // resulting TextChanged event re-runs the matching check method, which disables its
            // button. An already empty field raises no event.
            name.Text = string.Empty;
            txtPhoneNum.Text = string.Empty;
            txtCode.Text = string.Empty;
            txtIpAddr.Text = string.Empty;

            // The meeting number is passed as the task state and cast back inside. LoadData and
            // its LoadUIWithData callback both run on the pool thread, which is why LoadUIWithData
            // posts its UI work through the Dispatcher. LoadData catches its own exceptions, so
            // the task does not fault from them.
            Task.Factory.StartNew((mid) =>
            {
                LoadData(mid as string, () => {
                    LoadUIWithData();
                });
            }, meetingNumber);
        }

        #region phone invitation

        /// <summary>
        /// Uses a two-call native buffer pattern. The first call, with a one-character buffer, is
        /// expected to return ERROR_MORE_DATA and write the needed length into bufferLength. The
        /// second call fills a buffer of that size. Any other first result, including
        /// ERROR_SUCCESS, is logged and yields an empty list. A failed second call does the same.
        /// </summary>
        private List<CountryInfo> GetSupportedCalloutCountryList()
        {
            List<CountryInfo> list = new List<CountryInfo>();
            StringBuilder supportedCountryList = new StringBuilder(1);
            int bufferLength = 1;
            uint error = SafeNativeMethods.GetSupportedCalloutCountry(supportedCountryList, ref bufferLength);
            if (error == (uint)WindowsSystemErrorCode.ERROR_MORE_DATA)
            {
                // The buffer is one slot larger than the length the native code reported.
                supportedCountryList = new StringBuilder(bufferLength + 1);
                error = SafeNativeMethods.GetSupportedCalloutCountry(supportedCountryList, ref bufferLength);
                if (error == (uint)WindowsSystemErrorCode.ERROR_SUCCESS)
                {
                    // The native text is ';'-separated groups of "ISO,prefix,name". For example,
                    // "US,+1,United States;CN,+86,China" gives two entries. A group that does not
                    // split into exactly three parts, such as an empty trailing group, is skipped.
                    string[] groups = supportedCountryList.ToString().Split(';');
                    foreach (var group in groups)
                    {
                        string[] info = group.Split(',');
                        if (info.Length == 3)
                        {
                            list.Add(new CountryInfo { ISOCountryCode = info[0], PhonePrefix = info[1], CountryName = info[2] });
                        }
                    }
                }
                else
                {
                    string err = string.Format(System.Globalization.CultureInfo.InvariantCulture, "failed to get supported callout country 2nd time, error is {0}", error);
                    NLog.LogManager.GetCurrentClassLogger().Error(err);
                }
            }
            else
            {
                string err = string.Format(System.Globalization.CultureInfo.InvariantCulture, "failed to get supported callout country, error is {0}", error);
                NLog.LogManager.GetCurrentClassLogger().Error(err);
            }

            // Sorts by country name using the current culture, so the order follows the user's
            // locale. The example above becomes China, then United States. Sorting an empty list
            // does nothing.
            list.Sort((x, y) => String.Compare(x.CountryName, y.CountryName, StringComparison.CurrentCulture));

            return list;
        }

        /// <summary>
        /// Cached meeting data. LoadData fetches it only while it is null, so a retried load reuses
        /// an earlier result. The email, copy and UI-setup paths all read it and are meant to run
        /// only after a load.
        /// </summary>
        private MeetingWithoutLoginModel Meeting { get; set; }

        /// <summary>
        /// Loads the meeting, then updates App-wide meeting state (JoinUrl into MeetingLink,
        /// capacity, concurrent mode). It then invokes the callback and updates the loading flags.
        /// Any exception, including from the callback, clears isLoadingData, is logged, and shows a
        /// connection warning if the window is visible.
        /// </summary>
        private void LoadData(string meetingID, Action finishLoadingCallback = null)
        {
            // set state to loading
            isLoadingData = true;

            try
            {
                // get meeting basic info
                if (Meeting == null)
                {
                    // Fetches meeting data by number without a logged-in session. The result may
                    // be null, which the next check treats as a failure.
                    Meeting = App.ConferenceService.GetConfByMeetingNumberWithoutLogin(meetingID);
                }
                if (Meeting == null)
                {
                    // A null meeting is turned into an exception so that the catch block below
                    // reports it the same way as other failures.
                    throw new RalbeVikNetworkException();
                }
                else
                {
                    MeetingLink = Meeting.JoinUrl;
                    // Missing common info forces IsConcurrentModeMeeting to false but leaves
                    // App.CurrentMeetingCapacity unchanged. Any nonzero IsConcurrentMode counts as
                    // concurrent. LoadUIWithData branches on this flag for the capacity button and
                    // the time reminder.
                    var meetingCommonInfo = RalbeVikWebAPI.GetMeetingCommonInfo(meetingID, "");
                    if (null != meetingCommonInfo)
                    {
                        App.CurrentMeetingCapacity = meetingCommonInfo.Capacity;
                        App.IsConcurrentModeMeeting = meetingCommonInfo.IsConcurrentMode != 0;
                    }
                    else
                    {
                        App.IsConcurrentModeMeeting = false;
                    }
                }

                // make sure we won't change UI before UI is initiated
                if (finishLoadingCallback != null)
                {
                    // Runs before the flags are updated. If it throws, the catch block runs and
                    // finishLoading stays false. Since Meeting is non-null at this point,
                    // LoadUIWithData only queues work on the dispatcher here.
                    finishLoadingCallback();
                }

                // set to finish loading
                isLoadingData = false;
                // Becomes true as soon as the UI work is queued, which can be before the
                // dispatcher has applied it.
                finishLoading = true;
            }
            catch (Exception exp)
            {
                // A failed load leaves finishLoading false, so the next time the window becomes
                // visible, Window_IsVisibleChanged tries again.
                isLoadingData = false;
                logger.Error(exp);
                // Posted to the dispatcher because LoadData may run on a pool thread. IsVisible is
                // checked when the posted action runs, so a window hidden by then shows no
                // message.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (this.IsVisible)
                    {
                        System.Windows.MessageBox.Show(this.TryFindResource("common_connectionFailed").ToString(), "RalbeVik Video Pro", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }));
            }
        }

        /// <summary>
        /// Throws if Meeting is null. Otherwise it queues one action that sets the password label,
        /// sets up the phone tab and country list, and builds the H.323 address text. The same
        /// action styles the tab edges, shows or hides the device password, passes the password to
        /// contacts, and configures the capacity button and time reminder for concurrent or
        /// non-concurrent meetings.
        /// </summary>
        private void LoadUIWithData()
        {
            if (Meeting == null)
            {
                throw new RalbeVikUIBizException(this.TryFindResource("common_connectionFailed").ToString());
            }

            Action loadUI = new Action(() => {
                // init meeting password
                if (!String.IsNullOrEmpty(Meeting.Password))
                {
                    lblMeetingPassword.Text = this.TryFindResource("inviteInMeeting_meetingPassword").ToString() + " " + Meeting.Password;
                }

                // init tab
                EmailTabBtn.IsFirstTab = true;

                // check phone invitation is supported
                if (SafeNativeMethods.IsSupportPhoneFeature())
                {
                    // init phone
                    InitCountryList();

                    // init country code combobox
                    countryComboBox.SetCountrySource(countryList);
                }
                else
                {
                    PhoneTabBtn.Visibility = Visibility.Collapsed;
                }

                // init room system
                List<string> h323Address = App.ConferenceService.GetH323Address();
                string orString = this.TryFindResource("orString").ToString();
                string strCallInIPAddress = string.Empty;
                int ipcnt = 0;

                foreach (var addr in h323Address)
                {
                    if (ipcnt > 0)
                    {
                        strCallInIPAddress = strCallInIPAddress + " " + orString + " " + addr;
                    }
                    else
                    {
                        strCallInIPAddress = addr;
                    }
                    ipcnt++;
                }
                CallInIPAddress = strCallInIPAddress;
                H323Password = App.ConferenceService.GetH323Password();
                IsMeetingSupportRoomSystem = string.IsNullOrEmpty(CallInIPAddress) ? false : true;

                if (!IsMeetingSupportRoomSystem)
                {
                    RoomSystemTabBtn.Visibility = Visibility.Collapsed;
                }

                #region this setting makes the tab button draw nicely
                // Tab buttons can be collapsed above, so the loop clears IsLastTab on every
                // visible InvitationWindowTopTabButton and remembers the last one in child order.
                // Only that button then gets IsLastTab set to true. Hidden buttons keep their
                // previous flag.
                InvitationWindowTopTabButton lastShownTabBtn = null;
                for (int i = 0; i < TabBtnContainer.Children.Count; i++)
		        {
                    UIElement btn = TabBtnContainer.Children[i];
                    if ((Visibility.Visible == btn.Visibility) && (btn is InvitationWindowTopTabButton))
                    {
                        lastShownTabBtn = btn as InvitationWindowTopTabButton;
                        lastShownTabBtn.IsLastTab = false;
                    } 
                }

                if (null != lastShownTabBtn)
                {
                    lastShownTabBtn.IsLastTab = true;
                }
                #endregion

                // The address text is shown in the incoming section as is, even when it is empty.
                txtIPAddress.Text = CallInIPAddress;
                // The password container and its label are shown or hidden together. The password
                // text gets a leading space to separate it from the label.
                if (string.IsNullOrEmpty(H323Password))
                {
                    devicePasswordContainer.Visibility = Visibility.Collapsed;
                    txtBlockItemPassword.Visibility = Visibility.Collapsed;
                }
                else
                {
                    lblDevicePassword.Text = " " + H323Password;
                    devicePasswordContainer.Visibility = Visibility.Visible;
                    txtBlockItemPassword.Visibility = Visibility.Visible;
                }

                // init contact
                ContactsContent.MeetingPswdForJoin = Meeting.Password;

                // Host status is decided natively by comparing against this client's own ID. It
                // controls the capacity button and the reminder flag below.
                bool isHost = SafeNativeMethods.IsHost(SafeNativeMethods.GetMyID());
                // In a concurrent meeting, only the host sees the increase duration and capacity
                // button and gets App.PrepareConcurrentMeetingPrompt. In a non-concurrent meeting,
                // the button is hidden for everyone, a running reminder timer is stopped, and the
                // reminder is set again for App.CurrentMeetingNumber with "true" for the host and
                // "false" otherwise.
                if (App.IsConcurrentModeMeeting)
                {
                    if (isHost)
                    {
                        SafeNativeMethods.SetIncreaseDurationAndCapacityButtonVisibility(SafeNativeMethods.INCREASEDURATIONANDCAPACITYBTN_VISIBLE);
                        App.PrepareConcurrentMeetingPrompt();
                    }
                    else
                    {
                        SafeNativeMethods.SetIncreaseDurationAndCapacityButtonVisibility(SafeNativeMethods.INCREASEDURATIONANDCAPACITYBTN_INVISIBLE);
                    }
                }
                else
                {
                    SafeNativeMethods.SetIncreaseDurationAndCapacityButtonVisibility(SafeNativeMethods.INCREASEDURATIONANDCAPACITYBTN_INVISIBLE);
                    // Stops the timer only if it exists and is running, so that
                    // SetConfTimeReminderForNoneConcurrentMeeting starts from a stopped state.
                    if (App.ConfRemaindTimer != null && App.ConfRemaindTimer.IsEnabled)
                    {
                        App.ConfRemaindTimer.Stop();
                    }
                    
                    if (isHost)
                    {
                        App.SetConfTimeReminderForNoneConcurrentMeeting(App.CurrentMeetingNumber, "true");
                    }
                    else
                    {
                        App.SetConfTimeReminderForNoneConcurrentMeeting(App.CurrentMeetingNumber, "false");
                    }
                }
            });
            // BeginInvoke queues the action and returns at once, so LoadData marks the load
            // finished before these UI changes appear.
            this.Dispatcher.BeginInvoke(loadUI, null);
        }

        private void InitCountryList()
        {
            countryList = GetSupportedCalloutCountryList();

            foreach (var country in countryList)
            {
                string icon = country.ISOCountryCode + ".PNG";
                string countryInfoPath = @"pack://application:,,,/images/Country/" + icon;
                country.Image = new BitmapImage(new Uri(countryInfoPath));
            }
        }

        #region invitation tabs

        /// <summary>
        /// The numeric values follow the tab order: email, phone, room system, contacts.
        /// </summary>
        public enum InviteTabEnum
        {
            Email = 0,
            Phone = 1,
            RoomSystem = 2,
            Contacts = 3
        }

        /// <summary>
        /// Starts as Email (0), the enum default. This matches the EmailTabBtn check in
        /// InitializeMeetingInvitation, which is why the setter applies the same value until
        /// loading has finished.
        /// </summary>
        private InviteTabEnum _CurrentTab;
        public InviteTabEnum CurrentTab
        {
            get { return this._CurrentTab; }
            set {
                // until loading has finished, the tab is always applied
                if (value == _CurrentTab && finishLoading) return;

                // Every tab switch hides the phone and device call status panels. The call buttons
                // keep their state, so a call in progress still shows Cancel.
                notificatorContainer.Visibility = Visibility.Collapsed;
                deviceNotificatorContainer.Visibility = Visibility.Collapsed;

                _CurrentTab = value;
                switch (value)
                {
                    case InviteTabEnum.Email:
                        // email tab related
                        emailContainer.Visibility = Visibility.Visible;
                        // Inactive tabs are set to Hidden rather than Collapsed, so they keep
                        // their layout space and the window does not resize between tabs.
                        phoneContainer.Visibility = Visibility.Hidden;
                        RoomSysContainer.Visibility = Visibility.Hidden;
                        ContactsContainer.Visibility = Visibility.Hidden;
                        break;
                    case InviteTabEnum.Phone:
                        // phone tab related
                        emailContainer.Visibility = Visibility.Hidden;
                        phoneContainer.Visibility = Visibility.Visible;
                        RoomSysContainer.Visibility = Visibility.Hidden;
                        ContactsContainer.Visibility = Visibility.Hidden;
                        break;
                    case InviteTabEnum.RoomSystem:
                        // room system tab related
                        emailContainer.Visibility = Visibility.Hidden;
                        phoneContainer.Visibility = Visibility.Hidden;
                        RoomSysContainer.Visibility = Visibility.Visible;
                        ContactsContainer.Visibility = Visibility.Hidden;

                        break;
                    case InviteTabEnum.Contacts:
                        // contacts tab related
                        emailContainer.Visibility = Visibility.Hidden;
                        phoneContainer.Visibility = Visibility.Hidden;
                        RoomSysContainer.Visibility = Visibility.Hidden;
                        ContactsContainer.Visibility = Visibility.Visible;
                        break;
                    default: break;
                }
                // Any pending "copied" message is dropped on a tab switch. A running
                // RefreshNotification timer still fires later and sets the same values again.
                copyURLSuccessContainer.Visibility = Visibility.Collapsed;
                copyButtonContainer.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The meeting number backing MeetingID, with a default of an empty string until
        /// InitializeMeetingInvitation sets it.
        /// </summary>
        public static readonly DependencyProperty MeetingIDProperty = DependencyProperty.Register("MeetingID", typeof(string), typeof(InviteInMeeting), new PropertyMetadata(""));

        public string MeetingID
        {
            get { return (string)GetValue(MeetingIDProperty); }
            set { SetValue(MeetingIDProperty, value); }
        }

        /// <summary>
        /// Set from Meeting.JoinUrl in LoadData and null until then. btnCopyURL_Click puts this
        /// value on the clipboard.
        /// </summary>
        public string MeetingLink { get; set; }

        /// <summary>
        /// Each tab toggle button's Checked event selects its tab through the CurrentTab setter.
        /// </summary>
        private void EmailTabBtn_Checked(object sender, RoutedEventArgs e)
        {
            CurrentTab = InviteTabEnum.Email;
        }

        private void PhoneTabBtn_Checked(object sender, RoutedEventArgs e)
        {
            CurrentTab = InviteTabEnum.Phone;
        }

        private void RoomSystemTabBtn_Checked(object sender, RoutedEventArgs e)
        {
            CurrentTab = InviteTabEnum.RoomSystem;
        }

        /// <summary>
        /// The contacts control is initialized every time its tab is checked, not only the first
        /// time.
        /// </summary>
        private void ContactsTabBtn_Checked(object sender, RoutedEventArgs e)
        {
            CurrentTab = InviteTabEnum.Contacts;
            ((IControlBase)ContactsContent).Init();
        }



        /// <summary>
        /// Sub-tabs of the room system tab: incoming shows the call-in address and password, and
        /// outgoing shows the device call inputs.
        /// </summary>
        public enum RoomSystemTabEnum
        {
            Incoming = 0,
            Outgoing = 1
        }

        // room system tab related
        private RoomSystemTabEnum _CurrentRoomSystemTab;
        /// <summary>
        /// Unlike CurrentTab, this setter has no same-value check, so it repaints every time it is
        /// assigned.
        /// </summary>
        public RoomSystemTabEnum CurrentRoomSystemTab
        {
            get { return this._CurrentRoomSystemTab; }
            set {
                _CurrentRoomSystemTab = value;
                switch (value)
                {
                    case RoomSystemTabEnum.Incoming:
                        // room system tab related
                        incomingTab.Background = activeRoomSysBrush;
                        outgoingTab.Background = inactiveRoomSysBrush;
                        incomingContainer.Visibility = Visibility.Visible;
                        outgoingContainer.Visibility = Visibility.Collapsed;
                        break;
                    case RoomSystemTabEnum.Outgoing:
                        // room system tab related
                        incomingTab.Background = inactiveRoomSysBrush;
                        outgoingTab.Background = activeRoomSysBrush;
                        incomingContainer.Visibility = Visibility.Collapsed;
                        outgoingContainer.Visibility = Visibility.Visible;
                        break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Clicking a sub-tab header switches the room system sub-tab.
        /// </summary>
        private void incomingTab_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CurrentRoomSystemTab = RoomSystemTabEnum.Incoming;
        }

        private void outgoingTab_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CurrentRoomSystemTab = RoomSystemTabEnum.Outgoing;
        }

        /// <summary>
        /// A Tag of 1, written by the check*Input methods, marks an enabled button, which gets a
        /// 2-pixel hover border. A null Tag exits early, and a Tag that does not parse leaves
        /// readyForClick at 0. The hand cursor depends only on txtCode holding non-blank text.
        /// </summary>
        private void btnInvitePhone_MouseEnter(object sender, MouseEventArgs e)
        {
            Button btn = sender as Button;
            // Without a Tag the handler does nothing, which includes leaving the cursor unchanged.
            if (btn.Tag == null) return;

            int readyForClick = 0;
            int.TryParse(btn.Tag.ToString(), out readyForClick);
            if (readyForClick == 1)
            {
                btn.BorderThickness = new Thickness(2);
                btn.BorderBrush = activeBtnBorderBrush;
            }

            if (txtCode.Text.Trim().Length > 0)
            {
                Mouse.OverrideCursor = Cursors.Hand;
            }
        }

        /// <summary>
        /// The border is removed only for enabled buttons, but the cursor override is cleared for
        /// any button that has a Tag.
        /// </summary>
        private void btnInvitePhone_MouseLeave(object sender, MouseEventArgs e)
        {
            Button btn = sender as Button;
            if (btn.Tag == null) return;

            int readyForClick = 0;
            int.TryParse(btn.Tag.ToString(), out readyForClick);
            if (readyForClick == 1)
            {
                btn.BorderThickness = new Thickness(0);
                btn.BorderBrush = Brushes.Transparent;
            }

            Mouse.OverrideCursor = null;
        }

        #endregion

        /// <summary>
        /// copy url to clip board
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCopyURL_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A clipboard failure, or a MeetingLink that is still null, throws. The catch
                // block logs it, and no success message is shown.
                Clipboard.SetDataObject(MeetingLink);
                copySuccessInfo.Text = this.FindResource("inviteInMeeting_copyInviteURLSuccess").ToString();
                RefreshNotification();
            }
            catch (System.Exception exp)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(exp);
            }
        }

        /// <summary>
        /// Swaps the copy buttons for the success text and starts a new 3-second DispatcherTimer on
        /// each call. Timer_Tick restores the buttons and stops that timer. If the user copies
        /// twice within 3 seconds, two timers run, and the first to fire restores the buttons
        /// early.
        /// </summary>
        private void RefreshNotification()
        { 
            copyButtonContainer.Visibility = Visibility.Collapsed;
            copyURLSuccessContainer.Visibility = Visibility.Visible;
            System.Windows.Threading.DispatcherTimer t = new System.Windows.Threading.DispatcherTimer();
            t.Tick += new EventHandler(Timer_Tick);
            t.Interval = new TimeSpan(0,0,3);
            t.Start();
        }

        /// <summary>
        /// Stops the timer that raised the tick, so each timer fires only once.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            copyButtonContainer.Visibility = Visibility.Visible;
            copyURLSuccessContainer.Visibility = Visibility.Collapsed;
            ((System.Windows.Threading.DispatcherTimer)sender).Stop();
        }


        /// <summary>
        /// copy invite info to clip board
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCopyInviteInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // check local time meeting content
                string meetingContent = Meeting.Content;
                // The meeting content is reformatted against Meeting.StartTime in local time
                // before it is copied. An empty result copies nothing and shows no message. A null
                // Meeting throws, and the catch block below only logs it.
                meetingContent = RalbeVikUtil.FormatMeetingContentByLocalTime(meetingContent, Meeting.StartTime, true);

                bool isContentNotEmpty = !string.IsNullOrEmpty(meetingContent);
                if (isContentNotEmpty)
                {
                    Clipboard.SetDataObject(meetingContent);
                    copySuccessInfo.Text = this.FindResource("inviteInMeeting_copyInviteContentSuccess").ToString();
                    RefreshNotification();
                }
            }
            catch (System.Exception exp)
            {
                logger.Error(exp);
            }
        }

        /// <summary>
        /// Invite by chinese email
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSendChineseEmail_Click(object sender, RoutedEventArgs e)
        {
            // The language code is passed through InviteByEmail to OpenEmailInvitation and the
            // email service. "zh" and "en" use a mailto link when Outlook is not used.
            InviteByEmail("zh");
        }

        /// <summary>
        /// Invite by English email
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSendEnglishEmail_Click(object sender, RoutedEventArgs e)
        {
            InviteByEmail("en");
        }

        /// <summary>
        /// Invite by bilingual email
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSendChineseEnglishEmail_Click(object sender, RoutedEventArgs e)
        {
            // "enzh" is the only language that creates an .ics calendar file when Outlook is not
            // used.
            InviteByEmail("enzh");
        }

        /// <summary>
        /// emial invitation
        /// </summary>
        /// <param name="language"></param>
        private void InviteByEmail(string language)
        {
            if (Meeting == null)
            {
                System.Windows.MessageBox.Show(this.TryFindResource("common_connectionFailed").ToString(), "RalbeVik Video Pro", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            string meetingParas = this.MeetingID + ";" + language;
            Action<Object> openEmailInvitation = new Action<Object>(OpenEmailInvitation);
            Task.Factory.StartNew(openEmailInvitation, meetingParas); 
        }

        /// <summary>
        /// Check whether Outlook is installed and start a calendar event
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="location"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        bool StartOutlookMeeting(string subject, string body, string location, DateTime start, DateTime end) 
        { 
            if (Type.GetTypeFromProgID("Outlook.Application") == null) {
                return false; 
            }

            try
            {
                var olApp = new Microsoft.Office.Interop.Outlook.Application();
                Microsoft.Office.Interop.Outlook.AppointmentItem t = olApp.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olAppointmentItem) as Microsoft.Office.Interop.Outlook.AppointmentItem;
                t.Subject = subject;
                t.MeetingStatus = Microsoft.Office.Interop.Outlook.OlMeetingStatus.olMeeting;
                t.Start = start;
                if (end != DateTime.MinValue)
                {
                    t.End = end;
                }
                t.Body = body;
                t.Location = location;
                t.GetInspector.Activate();
                return true;
            }
            catch
            {
            }
            return false;
        }
           



        #region invite by Phone

        /// <summary>
        /// Does nothing until checkPhoneInput enables the button. Otherwise it toggles between
        /// dialing and cancelling, and flips isCancel after either branch. For the +86 prefix, a
        /// number that does not already start with "0" is checked by the web API, and if the API
        /// says so it is dialed as "0" plus the number, so "NNN" becomes "0NNN".
        /// </summary>
        private void btnInvitePhone_Click(object sender, RoutedEventArgs e)
        {
            if (canInviteByPhone)
            {
                if (!isCancel)
                {
                    string phoneNum = txtPhoneNum.Text;
                    if (countryComboBox.FullCountryCode == "+86" && !phoneNum.StartsWith("0", StringComparison.InvariantCulture))
                    {
                        if(RalbeVikWebAPI.CheckCellPhoneNumberNeedDialZero(App.CurrentMeetingNumber, phoneNum))
                        {
                            phoneNum = "0" + phoneNum;
                        }
                    }

                    // Uses the full country code from the combo box, the possibly prefixed number
                    // and the name box text. The progress that follows arrives in
                    // CalloutUserStatusChanged.
                    App.ConferenceService.InviteCallOutUser(countryComboBox.FullCountryCode, phoneNum, name.Text);
                    btnInvitePhone.Background = cancelBtnBGBrush;
                    btnInvitePhone.Content = this.TryFindResource("appointment_cancel").ToString();

                    notificatorContainer.Visibility = Visibility.Visible;
                    txtNotificator.Text = this.TryFindResource("inviteInMeeting_phoneCalling").ToString();
                }
                else
                {
                    App.ConferenceService.CancelCallOut();
                    btnInvitePhone.Background = activeBtnBGColorBrush;
                    btnInvitePhone.Content = this.TryFindResource("inviteInMeeting_inviteButton").ToString();
                    notificatorContainer.Visibility = Visibility.Collapsed;
                }

                isCancel = !isCancel;
            }
        }

        /// <summary>
        /// Maps the native callout status, and for status 5 the failure reason, to a resource key,
        /// then posts the text change to the dispatcher. Statuses 1 and 2 only update the text. Any
        /// status above 2 also resets the button to Invite and clears isCancel. For example, status
        /// 5 with reason 3 shows the user-hangup text and re-enables inviting.
        /// </summary>
        public void CalloutUserStatusChanged(int phoneStatus, int failedReason)
        {
            string notification = string.Empty;
            switch (phoneStatus)
            {
                case 1://CALLOUT_STATUS_CALLING
                    notification = "inviteInMeeting_phoneCalling";
                    break;
                case 2://CALLOUT_STATUS_RANGING
                    notification = "inviteInMeeting_phoneRinging";
                    break;
                case 3://CALLOUT_STATUS_ACCEPTED
                    notification = "inviteInMeeting_phoneAccepted";
                    break;
                case 4://CALLOUT_STATUS_SUCCESS
                    notification = "inviteInMeeting_phoneSuccess";
                    break;
                case 5://CALLOUT_STATUS_FAILED
                    {
                        switch (failedReason)
                        {
                            case 1://CALLOUT_FAIL_REASON_BUSY
                                notification = "inviteInMeeting_phoneFailedBusy";
                                break;
                            case 2://CALLOUT_FAIL_REASON_NOT_AVAILABLE
                                notification = "inviteInMeeting_phoneFailedNotAvaiable";
                                break;
                            case 3://CALLOUT_FAIL_REASON_HANGUP
                                notification = "inviteInMeeting_phoneFailedUserHangup";
                                break;
                            case 4://CALLOUT_FAIL_REASON_UNKWNOWN_REASON
                                notification = "inviteInMeeting_phoneFailedUnknownReason";
                                break;
                            case 5://CALLOUT_FAIL_REASON_NO_ANSWER
                                notification = "inviteInMeeting_phoneFailedNoAnswer";
                                break;
                            case 6://CALLOUT_FAIL_REASON_BLOCK_NO_HOST
                                notification = "inviteInMeeting_phoneFailedBlockNoHost";
                                break;
                            case 7://CALLOUT_FAIL_REASON_BLOCK_HIGH_RATE
                                notification = "inviteInMeeting_phoneFailedBlockHighRate";
                                break;
                            case 8://CALLOUT_FAIL_REASON_BLOCK_TOO_FREQUENT
                                notification = "inviteInMeeting_phoneFailedBlockTooFrequent";
                                break;
                            default:
                                notification = "inviteInMeeting_phoneFailedUnknownReason";
                                break;
                        }
                    }
                    break;
                case 6://CALLOUT_STATUS_CANCELING
                    notification = "inviteInMeeting_phoneCancelling";
                    break;
                case 7://CALLOUT_STATUS_CANCELED
                    notification = "inviteInMeeting_phoneCancelled";
                    break;
                case 8://CALLOUT_STATUS_CANCEL_FAILED
                    notification = "inviteInMeeting_phoneCancelFailed";
                    break;
                case 9://CALLOUT_STATUS_TIMEOUT
                    notification = "inviteInMeeting_phoneTimeout";
                    break;
                default:
                    break;
            }

            this.Dispatcher.BeginInvoke((Action<string, int>)((msgId, pStatus) =>
            {
                // The ?. turns a key with no matching resource, such as the empty key set for
                // unknown statuses, into empty text instead of an exception.
                string message = this.TryFindResource(msgId)?.ToString();
                txtNotificator.Text = message;

                if (pStatus > 2)
                {
                    // end calling state
                    btnInvitePhone.Background = activeBtnBGColorBrush;
                    btnInvitePhone.Content = this.TryFindResource("inviteInMeeting_inviteButton").ToString();
                    isCancel = false;
                }
            }), notification, phoneStatus);
        }

        /// <summary>
        /// The placeholder text is the "inviteInMeeting_inviteNameDesc" resource. Focus clears it,
        /// and losing focus with an empty box puts it back. checkPhoneInput treats the placeholder
        /// like an empty name.
        /// </summary>
        private void name_GotFocus(object sender, RoutedEventArgs e)
        {
            if (name.Text == this.FindResource("inviteInMeeting_inviteNameDesc").ToString())
                name.Text = "";
        }

        private void name_LostFocus(object sender, RoutedEventArgs e)
        {
            if (name.Text == "")
                name.Text = this.FindResource("inviteInMeeting_inviteNameDesc").ToString();
        }

        /// <summary>
        /// The null check is needed because TextChanged can fire while InitializeComponent is still
        /// building the XAML, before btnInvitePhone exists. The button is enabled only when both
        /// the name (not the placeholder) and the phone number are non-empty. The Tag of 1 or 0
        /// drives the hover and press handlers.
        /// </summary>
        private void checkPhoneInput()
        {
            if (btnInvitePhone != null)
            {
                if (name.Text != this.FindResource("inviteInMeeting_inviteNameDesc").ToString()
                    && !String.IsNullOrEmpty(name.Text )
                    && !String.IsNullOrEmpty(txtPhoneNum.Text))
                {
                    canInviteByPhone = true;
                    btnInvitePhone.Tag = 1;
                    btnInvitePhone.Foreground = activeBtnFGColorBrush;
                    btnInvitePhone.Background = activeBtnBGColorBrush;
                }
                else
                {
                    canInviteByPhone = false;
                    btnInvitePhone.Tag = 0;
                    btnInvitePhone.Foreground = inactiveBtnFGColorBrush;
                    btnInvitePhone.Background = inactiveBtnBGColorBrush;
                }
            }
        }
        private void name_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.checkPhoneInput();
        }

        private void txtPhoneNum_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.checkPhoneInput();
        }

        #endregion
        #region Room system support
        /// <summary>
        /// Each edit of the pairing code box re-evaluates whether the room system invite button is
        /// enabled.
        /// </summary>
        private void txtCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            checkRoomSysInput();
        }

        /// <summary>
        /// Any non-empty code enables the button, including whitespace only. The null check covers
        /// TextChanged during InitializeComponent.
        /// </summary>
        private void checkRoomSysInput()
        {
            if (btnInviteRoomSys != null)
            {
                if (!String.IsNullOrEmpty(txtCode.Text))
                {
                    canInviteByRoomSys = true;
                    btnInviteRoomSys.Tag = 1;
                    btnInviteRoomSys.Foreground = activeBtnFGColorBrush;
                    btnInviteRoomSys.Background = activeBtnBGColorBrush;
                }
                else
                {
                    canInviteByRoomSys = false;
                    btnInviteRoomSys.Tag = 0;
                    btnInviteRoomSys.Foreground = inactiveBtnFGColorBrush;
                    btnInviteRoomSys.Background = inactiveBtnBGColorBrush;
                }
            }
        }
        /// <summary>
        /// MeetingID must be a decimal number that fits a ulong, because ulong.Parse throws
        /// otherwise. The parsing result comes back in ParseH323Callback.
        /// </summary>
        private void btnInviteRoomSys_Click(object sender, RoutedEventArgs e)
        {
            if (canInviteByRoomSys)
            {
                App.ConferenceService.SendMeetingParingCode(ulong.Parse(this.MeetingID), txtCode.Text);
            }
        }
        /// <summary>
        /// Uses the same placeholder scheme as the name box, with the "inviteInMeeting_ipOre164"
        /// resource as the hint text.
        /// </summary>
        private void txtIpAddr_GotFocus(object sender, RoutedEventArgs e)
        {
            if (txtIpAddr.Text == this.FindResource("inviteInMeeting_ipOre164").ToString())
                txtIpAddr.Text = "";
        }

        private void txtIpAddr_LostFocus(object sender, RoutedEventArgs e)
        {
            if (txtIpAddr.Text == "")
                txtIpAddr.Text = this.FindResource("inviteInMeeting_ipOre164").ToString();
        }

        /// <summary>
        /// The device call button is enabled for any address text that is neither empty nor the
        /// placeholder. The null check covers TextChanged during InitializeComponent.
        /// </summary>
        private void checkCallInput()
        { 
            if (btnCall != null)
            {
                if (txtIpAddr.Text != this.FindResource("inviteInMeeting_ipOre164").ToString()
                    && !String.IsNullOrEmpty(txtIpAddr.Text))
                {
                    canCall = true;
                    btnCall.Tag = 1;
                    btnCall.Foreground = activeBtnFGColorBrush;
                    btnCall.Background = activeBtnBGColorBrush;
                }
                else
                {
                    canCall = false;
                    btnCall.Tag = 0;
                    btnCall.Foreground = inactiveBtnFGColorBrush;
                    btnCall.Background = inactiveBtnBGColorBrush;
                }
            }
        }

        private void txtIpAddr_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.checkCallInput();
        }

        /// <summary>
        /// The four checkbox handlers keep the SIP and H.323 boxes mutually exclusive. Checking one
        /// unchecks the other, and unchecking one checks the other. The chain stops because setting
        /// IsChecked to its current value raises no further event.
        /// </summary>
        private void cbxSIP_Checked(object sender, RoutedEventArgs e)
        {
            if(cbxH323 != null)
            {
                cbxH323.IsChecked = false;
            }
        }
        
        private void cbxH323_Checked(object sender, RoutedEventArgs e)
        {
            if (cbxSIP != null)
            {
                cbxSIP.IsChecked = false;
            }
        }

        private void cbxH323_Unchecked(object sender, RoutedEventArgs e)
        {
            if (cbxSIP != null)
            {
                cbxSIP.IsChecked = true;
            }
        }

        private void cbxSIP_Unchecked(object sender, RoutedEventArgs e)
        {
            if (cbxH323 != null)
            {
                cbxH323.IsChecked = true;
            }
        }

        /// <summary>
        /// When a call is in progress, a click cancels it and restores the button. Otherwise, with
        /// a valid address, it starts a call and switches the button to Cancel. The network type is
        /// 1 when H.323 is checked and 2 otherwise. Progress arrives in
        /// CalloutStatusNotifyCallback.
        /// </summary>
        private void btnCall_Click(object sender, RoutedEventArgs e)
        {
            if (canCall && isCancelDeviceCall)
            {
                App.ConferenceService.CancelCallOutH323();
                btnCall.Background = activeBtnBGColorBrush;
                btnCall.Content = this.TryFindResource("inviteInMeeting_outgoingCallButton").ToString();
                deviceNotificatorContainer.Visibility = Visibility.Collapsed;
                isCancelDeviceCall = false;
            }
            else if (canCall)
            {
                int networkType = (cbxH323.IsChecked == true) ? 1 : 2;
                App.ConferenceService.CallOutH323(txtIpAddr.Text, networkType);
                btnCall.Background = cancelBtnBGBrush;
                btnCall.Content = this.TryFindResource("appointment_cancel").ToString();
                deviceNotificatorContainer.Visibility = Visibility.Visible;
                txtDeviceCallNotificator.Text = this.TryFindResource("inviteInMeeting_phoneCalling").ToString();
                isCancelDeviceCall = true;
            }
        }

        /// <summary>
        /// check the result of parsing the pairing code
        /// </summary>
        /// <param name="parsingResult"></param>
        public void ParseH323Callback(int parsingResult)
        {
            logger.Debug("ParseH323Callback:" + parsingResult.ToString());
            if (parsingResult != 1)
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    System.Windows.MessageBox.Show(this.TryFindResource("inviteInMeeting_paircodeInvalid").ToString(), "RalbeVik Video Pro", MessageBoxButton.OK, MessageBoxImage.Warning);
                }));
            }
        }
        #endregion
        #region window event handling


        /// <summary>
        /// True from the moment a device call starts until it is cancelled, succeeds or ends in
        /// CalloutStatusNotifyCallback. btnCall_Click uses it to decide between calling and
        /// cancelling.
        /// </summary>
        private bool isCancelDeviceCall = false;
        //H323 && SIP support
        public void CalloutStatusNotifyCallback(int callOutStatus)
        {
            logger.Debug("CalloutStatusNotifyCallback:" + callOutStatus.ToString());
            string notification = string.Empty;
            if (1 == callOutStatus)
            {
                notification = "inviteInMeeting_phoneSuccess";
            }
            else if (2 == callOutStatus)
            {
                notification = "inviteInMeeting_phoneRinging";
            }
            else if (3 == callOutStatus)
            {
                notification = "inviteInMeeting_phoneTimeout";
            }
            else
            {
                notification = "inviteInMeeting_failedToCallout";
            }
            this.Dispatcher.BeginInvoke((Action<string, int>)((msgId, pStatus) =>
            {
                if (pStatus == 1)
                {
                    btnCall.Background = activeBtnBGColorBrush;
                    btnCall.Content = this.TryFindResource("inviteInMeeting_outgoingCallButton").ToString();
                    deviceNotificatorContainer.Visibility = Visibility.Collapsed;
                    isCancelDeviceCall = false;
                    this.Hide();
                }
                else
                {
                    string message = this.TryFindResource(msgId).ToString();
                    txtDeviceCallNotificator.Text = message;

                    if (pStatus != 2)
                    {
                        // end calling state
                        btnCall.Background = activeBtnBGColorBrush;
                        btnCall.Content = this.TryFindResource("inviteInMeeting_outgoingCallButton").ToString();
                        isCancelDeviceCall = false;
                    }
                }
            }), notification, callOutStatus);
        }
        #endregion
        #endregion
        
        #region email sending related functions
        /// <summary>
        /// Runs on a pool thread with "id;language". Outlook is tried first when it is the default
        /// mail client. Otherwise "enzh" writes a fresh .ics file and opens it, and every other
        /// language opens a mailto link. The start is the current time and the end is 30 minutes
        /// later, not the meeting's own times. Errors are only logged.
        /// </summary>
        private void OpenEmailInvitation(Object meetingParas)
        {
            string[] p = (meetingParas as string).Split(';');
            string location;
            // The service returns the email body and writes the location through the out
            // parameter. Both are used by every branch below.
            string mailContent = App.ConferenceService.GetEmailInfoWithoutLogin(p[0], p[1], out location);
            DateTime startTime = DateTime.Now;
            DateTime endTime = startTime.AddMinutes(30);
            

            bool isOutlookDoaultCli = DefaultAppUtility.IsOutlookTheDefaultEmailClient();
            bool isStartOutlookMeeting = false;
            if (isOutlookDoaultCli)
            {
                isStartOutlookMeeting = StartOutlookMeeting(Meeting.ConfName, mailContent, location, startTime, endTime);
            }
            if (!isStartOutlookMeeting)
            {
                if (p[1] == "enzh")
                {
                    try
                    {
                        // The event's start, end, summary, location and description match what the
                        // Outlook path would receive. The calendar is published with the PUBLISH
                        // method.
                        var evt = new Ical.Net.Event();
                        evt.Start = new Ical.Net.DataTypes.CalDateTime(startTime);
                        evt.End = new Ical.Net.DataTypes.CalDateTime(endTime);
                        evt.Summary = Meeting.ConfName;
                        evt.Location = location;
                        evt.Description = mailContent;
                        evt.Organizer = new Ical.Net.DataTypes.Organizer("mailto:");
                        evt.Attendees.Add(new Ical.Net.DataTypes.Attendee("mailto:") { Rsvp = true });
                        evt.Class = "PUBLIC";

                        var calendar = new Ical.Net.Calendar();
                        calendar.Events.Add(evt);
                        calendar.Method = "PUBLISH";
                        calendar.ProductId = "";

                        string path = System.IO.Path.Combine(BrisaLinInitTask.AppPath, "iCalendarFiles");
                        if (!System.IO.Directory.Exists(path))
                        {
                            System.IO.Directory.CreateDirectory(path);
                        }
                        // Writes one file per meeting ID, for example
                        // "<AppPath>\\iCalendarFiles\\123456.ics", and deletes any earlier file
                        // first so that FileMode.Create starts empty.
                        string sFile = path + "\\" + p[0] + ".ics";
                        if (System.IO.File.Exists(sFile))
                        {
                            System.IO.File.Delete(sFile);
                        }
                        System.IO.FileStream stream = new System.IO.FileStream(sFile, System.IO.FileMode.Create);
                        var serializer = new Ical.Net.Serialization.iCalendar.Serializers.CalendarSerializer();
                        serializer.Serialize(calendar, stream, Encoding.UTF8);
                        stream.Close();
                        // Passing a file path to Process.Start opens it through the shell with the
                        // program registered for .ics files.
                        Process.Start(sFile);
                    }
                    catch (Exception exp)
                    {
                        NLog.LogManager.GetCurrentClassLogger().Error(string.Format("Failed to create .ics file and open it: {0}", exp.Message));
                    }
                }
                else
                {
                    try
                    {
                        // EscapeDataString percent-encodes the text so it fits in the URL, so
                        // "Weekly sync" becomes "Weekly%20sync". The mailto link has no recipient,
                        // and the shell opens the default mail app.
                        string subject = System.Uri.EscapeDataString(Meeting.ConfName);
                        string body = System.Uri.EscapeDataString(mailContent);

                        Process.Start(String.Format("mailto:{0}?subject={1}&body={2}", string.Empty, subject, body));
                    }
                    catch (Exception exp)
                    {
                        NLog.LogManager.GetCurrentClassLogger().Error(string.Format("Cannot start the default email APP:{0}", exp.Message));
                    }
                }
            }
            
        }
        #endregion

        /// <summary>
        /// These are Win32 values for system menu items and window messages, used by
        /// hwndSourceHook.
        /// </summary>
        const uint MF_BYCOMMAND = 0x00000000;
        const uint MF_GRAYED = 0x00000001;
        const uint MF_ENABLED = 0x00000000;
        const uint SC_CLOSE = 0xF060;
        const int WM_SHOWWINDOW = 0x00000018;
        const int WM_CLOSE = 0x10;

        /// <summary>
        /// Win32 imports used to grey out the Close item in the window's system menu.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// On WM_SHOWWINDOW it greys out Close in the system menu. On WM_CLOSE it sets handled to
        /// true, so the message is treated as handled. All other messages pass through, and the
        /// return value is always zero.
        /// </summary>
        private IntPtr hwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SHOWWINDOW)
            {
                IntPtr hmenu = GetSystemMenu(hwnd, false);
                if (hmenu != IntPtr.Zero)
                {
                    EnableMenuItem(hmenu, SC_CLOSE, MF_GRAYED);
                }
            }
            else if (msg == WM_CLOSE)
            {
                handled = true;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// A subset of Win32 error codes, compared against the uint results of the native country
        /// list call.
        /// </summary>
        private enum WindowsSystemErrorCode : uint
		{
            ERROR_SUCCESS = 0,
            ERROR_INVALID_PARAMETER = 87,
            ERROR_MORE_DATA = 234,
            ERROR_INTERNAL_ERROR = 1359,
        }

        /// <summary>
        /// When false, closing only hides the window, so it can be shown again without reloading.
        /// When true, the close goes ahead and the window unregisters from CallbackRegister.
        /// </summary>
        public bool ForceClose
        {
            set;
            get;
        }

        /// <summary>
        /// Cancelling the close keeps the window object and its loaded state alive. A forced close
        /// lets the close proceed and removes this window from CallbackRegister.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!this.ForceClose)
            {
                if (this.Visibility == Visibility.Visible)
                {
                    this.Hide();
                }
                e.Cancel = true;
            }
            else
            {
                CallbackRegister.Instance.UnRegister(this);
            }
        }

        /// <summary>
        /// Gives enabled buttons (Tag of 1) a pressed background while the mouse is down.
        /// btn_MouseUp restores the normal active background.
        /// </summary>
        private void btn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Button btn = sender as Button;
            if (btn.Tag == null) return;
            int readyForClick = 0;
            int.TryParse(btn.Tag.ToString(), out readyForClick); 

            if(readyForClick == 1)
            {
                btn.Background = activeBtnBGClickedBrush;
            }
        }

        private void btn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Button btn = sender as Button;
            if (btn.Tag == null) return;

            int readyForClick = 0;
            int.TryParse(btn.Tag.ToString(), out readyForClick);

            if (readyForClick == 1)
            {
                btn.Background = activeBtnBGColorBrush;
            }
        }        

        /// <summary>
        /// Registers this window as an ICallbackNotificator with CallbackRegister.Instance on load.
        /// Window_Closing unregisters it only on a forced close.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CallbackRegister.Instance.Register(this);
        }

        /// <summary>
        /// Starts a load when the window becomes visible and no load has finished or is running.
        /// Here LoadData runs on the UI thread, unlike the task in InitializeMeetingInvitation, and
        /// LoadUIWithData still posts its work through the dispatcher.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((Visibility.Visible == this.Visibility) && !finishLoading && !isLoadingData)
            {
                // load info
                LoadData(this.MeetingID, () => {
                    // init invite page modify these when required
                    LoadUIWithData();
                });
            }
        }
        /// <summary>
        /// True while a phone callout is in progress, so the next click on btnInvitePhone cancels
        /// it. CalloutUserStatusChanged resets it for any status above 2.
        /// </summary>
        private bool isCancel = false;
        /// <summary>
        /// These flags mirror the Tag values set by the check*Input methods. The click handlers act
        /// only when the matching flag is true.
        /// </summary>
        private bool canInviteByPhone = false;
        private bool canInviteByRoomSys = false;
        private bool canCall = false;
    }
}
