/*
 * Runs a dialog that binds a mobile phone number to an account. On load it fills the country list
 * from the SMS country service. Sending a code first checks that no other user holds the number,
 * then stores the ISO code, the number and the returned code id. OK verifies the code against that
 * id and binds the stored number, not whatever the box holds by then. Three dispatcher timers
 * drive the UI: a one-second resend countdown, a three-second timer that hides floating tips, and
 * a one-shot timer that closes the window after success. LoginName and HashedPassword must be set
 * before OK is pressed, because the bind call sends them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.ObjectModel;

using SydaTia.Models.Response;
using SydaTia.Models.Request;
using SydaTia.Service;
using SydaTia.Controls;

namespace SydaTia
{
    /// <summary>
    /// Interaction logic for BindMobilePhoneNumberWindow.xaml
    /// </summary>
    public partial class BindMobilePhoneNumberWindow : Window
    {
        /// <summary>
        /// 重发验证码的冷却周期
        /// </summary>
        private const int kResendInterval_s = 60;

        public string BoundPhoneNumber { get; set; }

        public string LoginName { get; set; }
        public string HashedPassword { get; set; }

        /// <summary>
        /// Only chooses between the bind and the modify success prompt in OkBtn_Click; it defaults
        /// to the bind wording.
        /// </summary>
        public bool IsFirstBind { get; set; } = true;

        /// <summary>
        /// Set only by a successful send; OkBtn_Click returns without doing anything while it is
        /// null or empty, so a code must be sent first.
        /// </summary>
        private string VerificationCodeId;

        /// <summary>
        /// 距离可以重发验证码，剩余的时间
        /// </summary>
        private int LeftSecondsCanResend;

        /// <summary>
        /// The combo box is bound to this collection, so the combo's SelectedIndex maps straight to
        /// an entry here; the send and text-change handlers index it that way.
        /// </summary>
        ObservableCollection<CountryCodeModel> CountryCallingCodes = new ObservableCollection<CountryCodeModel>();

        /// <summary>
        /// Created on the first send and reused for every later resend countdown.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer ResendCountdownTimer;

        /// <summary>
        /// Created by the first ShowFloatTips call and reused for each later tip.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timerToHideFloatTips;
        /// <summary>
        /// 中国大陆的手机号码长度
        /// </summary>
        const int kChinaMobilePhoneNumberLength = 11;

        public BindMobilePhoneNumberWindow()
        {
            InitializeComponent();
            this.CountryCallingCodesComboBox.ItemsSource = this.CountryCallingCodes;
            // Items show CountryCode, which Window_Loaded has already prefixed with "+".
            this.CountryCallingCodesComboBox.DisplayMemberPath = "CountryCode";
        }
        private void CloseWindowBtn_Click(object sender, RoutedEventArgs e)
        {
            // Either timer can still be null if no code was sent or no tip was shown.
            if (this.ResendCountdownTimer != null)
            {
                this.ResendCountdownTimer.Stop();
            }

            if (timerToHideFloatTips != null)
            {
                timerToHideFloatTips.Stop();
            }

            this.Close();
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // A null result leaves the list untouched; any exception, including a network
                // failure, is logged and shown as a connection error.
                List<CountryCodeModel> allSupportedCountries =
                RalbeVikWebAPI.GetSmsSupportedCountryList();
                if (allSupportedCountries != null)
                {
                    CountryCallingCodes.Clear();

                    foreach (var country in allSupportedCountries)
                    {
                        // Changes the returned models in place so codes read like "+1"; the "+86"
                        // checks in this window depend on the prefix.
                        country.CountryCode = "+" + country.CountryCode;
                        CountryCallingCodes.Add(country);
                    }

                    //接口返回的国家列表中不包含中国（+86前缀），但实际国际号码是支持中文手机号，所以这里要强制加进去
                    try
                    {
                        // First throws InvalidOperationException when nothing matches, so the
                        // catch below is the path that adds the "+86" entry.
                        CountryCallingCodes.First(p => p.CountryCode == "+86");
                    }
                    catch (InvalidOperationException)
                    {
                        CountryCallingCodes.Insert(0, new CountryCodeModel() { CountryCode = "+86", Country = "中国", ISOCodes = "CHN" });
                    }

                    // Index 0 is "+86" when it was inserted, otherwise whichever country the
                    // service listed first.
                    this.CountryCallingCodesComboBox.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(ex);

                string strErrorMessage = this.TryFindResource("common_connectionFailed").ToString();
                this.ShowFloatTips(strErrorMessage);
            }

        }


        public string ISOCountryCode { get; set; }
        public string MobilePhoneNumber { get; set; }
        private void SendVerificationCodeBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no selection there is no country to look up, so the click is ignored
                // without a tip.
                if (this.CountryCallingCodesComboBox.SelectedIndex < 0)
                {
                    return;
                }

                //发送验证码以前，必须先查，该号码是不是有其他用户已绑定
                string strISOCountryCode = this.CountryCallingCodes[this.CountryCallingCodesComboBox.SelectedIndex].ISOCodes;
                string strMobilePhoneNumber = this.MobilePhoneNumberTextBox.Text;
                if (string.IsNullOrEmpty(strISOCountryCode) ||
                    string.IsNullOrEmpty(strMobilePhoneNumber))
                {
                    return;
                }

                string strErrorMessage = string.Empty;

                //检查该号码是否已被其他号码绑定
                if (RalbeVikWebAPI.GetUserByMobilePhoneNumber(strISOCountryCode, strMobilePhoneNumber))
                {
                    // A true lookup result means the number is taken, so no code is sent.
                    strErrorMessage = this.TryFindResource("BindMobilePhoneNumberWindow_PhoneNumberBoundToAnotherUser").ToString();
                    this.ShowFloatTips(strErrorMessage);
                    return;
                }

                string verificationCodeId;
                // On success the out id names this code for later verification.
                if (!RalbeVikWebAPI.SendVerificationCode(strISOCountryCode, strMobilePhoneNumber, out verificationCodeId))
                {
                    strErrorMessage = this.TryFindResource("BindMobilePhoneNumberWindow_VerificationCodeSendFailedPrompt").ToString();
                    this.ShowFloatTips(strErrorMessage);
                    return;
                }

                // Saved only after a successful send, so OkBtn_Click binds the number the code
                // went to even if the text box is edited later.
                this.ISOCountryCode = strISOCountryCode;
                this.MobilePhoneNumber = strMobilePhoneNumber;
                this.VerificationCodeId = verificationCodeId;

                strErrorMessage = this.TryFindResource("BindMobilePhoneNumberWindow_VerificationCodeSendSuccessPrompt").ToString();
                this.ShowFloatTips(strErrorMessage);

                //按钮状态切换
                this.ResendCountdownTextBlock.Visibility = Visibility.Visible;
                this.SendVerificationCodeBtn.Visibility = Visibility.Hidden;

                // Starts at 61 so the direct tick call below decrements to 60 and shows 60 at
                // once; staying above zero also keeps that call away from the Stop call on a timer
                // that is still null on the first send.
                this.LeftSecondsCanResend = BindMobilePhoneNumberWindow.kResendInterval_s + 1;
                this.ResendCountdownTimer_Tick(null, null);
                // Stop then Start restarts the one-second phase, so the next decrement comes a
                // full second after 60 is shown.
                this.StartSendCountdownTimer();
            }
            catch (RalbeVikNetworkException ex)
            {
                // Only RalbeVikNetworkException is caught here; any other exception leaves the
                // handler.
                NLog.LogManager.GetCurrentClassLogger().Error(ex);

                string strErrorMessage = this.TryFindResource("common_connectionFailed").ToString();
                this.ShowFloatTips(strErrorMessage);
                return;
            }
        }

        private void StartSendCountdownTimer()
        {
            if (this.ResendCountdownTimer == null)
            {
                this.ResendCountdownTimer = new System.Windows.Threading.DispatcherTimer();
                this.ResendCountdownTimer.Interval = new TimeSpan(0, 0, 1);
                this.ResendCountdownTimer.Tick += ResendCountdownTimer_Tick;
            }
            this.ResendCountdownTimer.Stop();
            this.ResendCountdownTimer.Start();
        }

        private void ResendCountdownTimer_Tick(object sender, EventArgs e)
        {
            // Each tick removes one second; when the count goes from 1 to 0, the timer stops and
            // the send button replaces the countdown text.
            this.LeftSecondsCanResend--;
            if (this.LeftSecondsCanResend <= 0)
            {
                this.ResendCountdownTimer.Stop();

                //按钮状态切换
                this.ResendCountdownTextBlock.Visibility = Visibility.Hidden;
                this.SendVerificationCodeBtn.Visibility = Visibility.Visible;

                return;
            }

            string strCountdown = this.TryFindResource("BindMobilePhoneNumberWindow_ResendVerificationCodeCountdownTemplate").ToString();// "重新发送({0})";
            // The resource is a format template with one placeholder, filled with the remaining
            // seconds.
            this.ResendCountdownTextBlock.Text = string.Format(System.Globalization.CultureInfo.InvariantCulture, strCountdown, this.LeftSecondsCanResend);
        }

        /// <summary>
        /// A new tip replaces the text and restarts the three-second timer, so the latest tip
        /// always stays the full three seconds.
        /// </summary>
        private void ShowFloatTips(string message)
        {
            this.FloatTipsTextBlock.Text = message;
            this.FloatTipsLayer.Visibility = Visibility.Visible;

            //提示时间
            if (timerToHideFloatTips == null)
            {
                timerToHideFloatTips = new System.Windows.Threading.DispatcherTimer();
                timerToHideFloatTips.Interval = new TimeSpan(0, 0, 3);
                timerToHideFloatTips.Tick += TimerToHideFloatTips_Tick;
            }
            timerToHideFloatTips.Stop();
            timerToHideFloatTips.Start();
        }

        private void TimerToHideFloatTips_Tick(object sender, EventArgs e)
        {
            // The first tick hides the layer and leaves the timer running; the next tick finds it
            // hidden and stops it, so each tip runs one extra tick.
            if (this.FloatTipsLayer.Visibility == Visibility.Visible)
            {
                this.FloatTipsLayer.Visibility = Visibility.Hidden;
            }
            else
            {
                timerToHideFloatTips.Stop();
            }
        }

        //手机号码框只允许输入大于0的整数
        private void MobilePhoneNumberTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //屏蔽空格键
            if (e.Key == Key.Space || e.Key == Key.ImeProcessed)
            {
                // Swallowing Space and ImeProcessed keeps spaces and IME-composed input out of the
                // box; typed characters are checked separately in PreviewTextInput.
                e.Handled = true;
            }
        }

        //手机号码框只允许输入大于0的整数
        private void MobilePhoneNumberTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Input that is not all ASCII digits is marked handled and never reaches the box, e.g.
            // "5" passes while "a" or a full-width "５" is blocked.
            e.Handled = !IsPureNumberString(e.Text);
        }

        private bool IsPureNumberString(string str)
        {
            // Empty or whitespace-only text fails before the character loop.
            if (string.IsNullOrEmpty(str) || string.IsNullOrWhiteSpace(str))
            {
                return false;
            }

            bool foundInvalidCharator = false;
            foreach (char ch in str)
            {
                // One character outside '0'..'9' fails the whole string, so "0" passes but "-1"
                // and "1.5" fail.
                if (ch > '9' || ch < '0')
                {
                    foundInvalidCharator = true;
                    break;
                }
            }

            if (foundInvalidCharator)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private void MobilePhoneNumberTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // For "+86" the send button is enabled only at exactly 11 characters; for any other
            // country one character is enough.
            if (this.CountryCallingCodesComboBox.SelectedIndex >= 0 &&
                this.CountryCallingCodes[this.CountryCallingCodesComboBox.SelectedIndex].CountryCode == "+86")
            {
                if (this.MobilePhoneNumberTextBox.Text.Length == kChinaMobilePhoneNumberLength)
                {
                    this.SendVerificationCodeBtn.IsEnabled = true;
                }
                else
                {
                    this.SendVerificationCodeBtn.IsEnabled = false;
                }
            }
            else
            {
                this.SendVerificationCodeBtn.IsEnabled = (this.MobilePhoneNumberTextBox.Text.Length > 0);
            }
        }

        private void VerificationCodeTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //屏蔽空格键
            if (e.Key == Key.Space || e.Key == Key.ImeProcessed)
            {
                e.Handled = true;
            }
        }
        private void VerificationCodeTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            //验证码一般4位到8位
            if (this.MobilePhoneNumberTextBox.Text.Length >= 7 &&
                this.VerificationCodeTextBox.Text.Length >= 4 && this.VerificationCodeTextBox.Text.Length <= 8)
            {
                // OK needs a phone number of at least 7 characters and a code of 4 to 8
                // characters, e.g. a 6-digit code with an 11-digit number enables it, a 3-digit
                // code does not.
                this.OkBtn.IsEnabled = true;
            }
            else
            {
                this.OkBtn.IsEnabled = false;
            }
        }

        //用户“绑定到”还是“是修改”手机号成功？
        public bool BindSuccess { get; set; }


        /// <summary>
        /// Verifies the typed code against VerificationCodeId, then binds the saved ISOCountryCode
        /// and MobilePhoneNumber with LoginName and HashedPassword; each failure shows a tip and
        /// leaves the window open for another try.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string strVerificationCode = this.VerificationCodeTextBox.Text;
                if (string.IsNullOrEmpty(strVerificationCode) ||
                    string.IsNullOrEmpty(this.VerificationCodeId))
                {
                    return;
                }

                if (!RalbeVikWebAPI.VerifyTheVerificationCode(this.VerificationCodeId, strVerificationCode))
                {
                    string verificationCodeIsWrongPrompt = this.TryFindResource("BindMobilePhoneNumberWindow_VerificationCodeIsWrong").ToString();
                    this.ShowFloatTips(verificationCodeIsWrongPrompt);
                    return;
                }


                if (!RalbeVikWebAPI.BindMobilePhoneNumber(LoginName, HashedPassword, this.ISOCountryCode, this.MobilePhoneNumber))
                {
                    string failedToBindPhoneNumberPrompt = this.TryFindResource("BindMobilePhoneNumberWindow_FailedToBindPhoneNumber").ToString();
                    this.ShowFloatTips(failedToBindPhoneNumberPrompt);
                    return;
                }


                if (this.IsFirstBind)
                {
                    string strSuccessPrompt = this.TryFindResource("BindMobilePhoneNumberWindow_BindPhoneNumberSuccess").ToString();
                    this.ShowFloatTips(strSuccessPrompt);
                }
                else
                {
                    string strSuccessPrompt = this.TryFindResource("BindMobilePhoneNumberWindow_ModifyPhoneNumberSuccess").ToString();
                    this.ShowFloatTips(strSuccessPrompt);
                }

                // The window closes three seconds later, long enough to read the success tip;
                // BindSuccess is already set by then, because the tick runs on this dispatcher
                // only after the handler returns.
                this.DelayCloseWindow(3);

                this.BindSuccess = true;
            }
            catch (RalbeVikNetworkException ex)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(ex);

                string strErrorMessage = this.TryFindResource("common_connectionFailed").ToString();
                this.ShowFloatTips(strErrorMessage);
            }
        }

        System.Windows.Threading.DispatcherTimer TimerToCloseWindow;
        private void DelayCloseWindow(int interval_s)
        {
            // A new timer is made on each call and stopped in its own tick, so it closes the
            // window once.
            TimerToCloseWindow = new System.Windows.Threading.DispatcherTimer();
            TimerToCloseWindow.Interval = TimeSpan.FromSeconds(interval_s);
            TimerToCloseWindow.Tick += TimerToCloseWindow_Tick;
            TimerToCloseWindow.Start();
        }

        private void TimerToCloseWindow_Tick(object sender, EventArgs e)
        {
            this.TimerToCloseWindow.Stop();
            this.Close();
        }
    }
}
