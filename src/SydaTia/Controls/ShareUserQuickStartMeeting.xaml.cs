/*
 * Builds a quick-start meeting from a topic, a duration, an optional host password and a capacity,
 * where the capacity depends on App.AccountType. The constructor fills the pickers and attaches
 * input filters, which limit the topic to 128 characters without \ / : * ? " < > | and the
 * password to at most 10 ASCII letters or digits. Init sets a default duration of one hour and
 * shows the capacity panel for the account type. It then queries availability once: the room list
 * for Shared accounts, or the number of remaining seats for Concurrent ones. ConfDurationChanged
 * runs that query again when the duration changes. quickStartBtn_Click validates the form,
 * reserves the meeting, starts it, and releases the meeting if an exception escapes.
 */
using SydaTia.Models.Request;
using SydaTia.Models.Response;
using SydaTia.ViewModels;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;

namespace SydaTia.Controls
{
	/// <summary>
	/// Interaction logic for ShareUserQuickStartMeeting.xaml
	/// </summary>
	public partial class ShareUserQuickStartMeeting : UserControl, IControlBase
	{
		public ShareUserQuickStartMeeting()
		{
			InitializeComponent();
			App.ShareUserQuickStartBtn = quickStartBtn;
			// The default topic is the nickname followed by a localized suffix; the ?. keeps a
			// missing resource from throwing here.
			txtTopic.Text = App.NickName + this.FindResource("appointment_defaultMeetingName")?.ToString();

			for (int i = 0; i < 24; i++)
			{
				// The hour picker offers 0 to 23.
				hourInput.AddItem(i);
			}
			for (int i = 0; i < 4; i++)
			{
				// The minute picker offers 0, 15, 30 and 45.
				minuteInput.AddItem(i * 15);
			}
			//粘贴限制
			DataObject.AddPastingHandler(txtTopic, OnPasteToMeetingTopic);
			//预输入限制
			TextCompositionManager.AddPreviewTextInputUpdateHandler(txtTopic, txtTopic_PreviewTextInputUpdate);
			//普通键盘键入限制
			TextCompositionManager.AddPreviewTextInputHandler(txtTopic, txtTopic_PreviewTextInput);
			// Pasting into the password box goes through PasteMeetingPswdHandler, which applies
			// the same rules as typing.
			DataObject.AddPastingHandler(textHostPassword, PasteMeetingPswdHandler);
		}

		/// <summary>
		/// Each time a prompt is shown, its timer is replaced, so the prompt hides 3 seconds after
		/// the most recent rejection.
		/// </summary>
		private DispatcherTimer timerHideTopicPrompt;
		private DispatcherTimer timerHidePswdPrompt;
		/// <summary>
		/// Its order matches the items in availableParties, so quickStartBtn_Click looks up a
		/// capacity by the combo box's SelectedIndex.
		/// </summary>
		private List<RoomCapacityModel> RoomsCapacityList;
		/// <summary>
		/// Filled by UpdateLeftConcurrentCount and used by Init to prefill the seat count.
		/// </summary>
		private int LeftConcurrentCount = 0;
		/// <summary>
		/// Cleared while Init sets the default duration, so a duration change raised there does not
		/// run its own availability query. Init queries once itself at the end.
		/// </summary>
		private bool UpdateRoomsAvailabilityWhenDurationChange;

		public void Init()
		{
			UpdateRoomsAvailabilityWhenDurationChange = false;
			// Hour index 1 and minute index 0 give a default duration of 1 hour 0 minutes.
			hourInput.SelectItemIndex(1);
			minuteInput.SelectItemIndex(0);
			UpdateRoomsAvailabilityWhenDurationChange = true;
			//设置控件可见状态
			if (App.AccountType == ViewModels.AccountType.Shared)
			{
				SharedUserCapacityContainer.Visibility = Visibility.Visible;
				ConcurrentCapacityContainer.Visibility = Visibility.Hidden;
			}
			else if (App.AccountType == ViewModels.AccountType.Concurrent)
			{
				SharedUserCapacityContainer.Visibility = Visibility.Hidden;
				if (App.IsMeetingAutoIncreaseCapacity)
				{
					MeetingCapacityTitle.Visibility = Visibility.Hidden;
					ConcurrentCapacityContainer.Visibility = Visibility.Hidden;
				}
				else
				{
					ConcurrentCapacityContainer.Visibility = Visibility.Visible;
				}
			}
			UpdateMeetingRoomsCapacityInfo();
			// The prefill is capped at 10: 37 remaining seats gives "10", while 4 gives "4". The
			// placeholder is hidden in both cases because the box now has text.
			if (LeftConcurrentCount >= 10)//设置最多自动填充10个坐席数
			{
				textBoxConcurrentCount.Text = (10).ToString(CultureInfo.InvariantCulture);
				inputConcurrentCountPlaceholder.Visibility = Visibility.Hidden;
			}
			else
			{
				textBoxConcurrentCount.Text = LeftConcurrentCount.ToString(CultureInfo.InvariantCulture);
				inputConcurrentCountPlaceholder.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// Rejects pastes that carry no Unicode text. The length check uses the text as it would be
		/// after the paste: current length, minus the selection being replaced, plus the pasted
		/// length. For example, 120 characters with 5 selected plus 14 pasted gives 129, which is
		/// over 128 and is refused with a prompt.
		/// </summary>
		private void OnPasteToMeetingTopic(object sender, DataObjectPastingEventArgs e)
		{
			String copyString = (e.DataObject.GetData(DataFormats.UnicodeText)) as string;
			if (copyString == null)
			{
				e.CancelCommand();
				return;
			}
			if ((txtTopic.Text.Length - txtTopic.SelectionLength + copyString.Length) > 128)
			{
				e.CancelCommand();
				MeetingTopicPromptTextBlock.Text = this.FindResource("appointment_MeetingTopicLengthPrompt").ToString();
				MeetingTopicPrompt.Visibility = Visibility.Visible;
				if (timerHideTopicPrompt != null)
				{
					timerHideTopicPrompt.Stop();
					timerHideTopicPrompt = null;
				}
				timerHideTopicPrompt = new DispatcherTimer();
				timerHideTopicPrompt.Interval = new TimeSpan(0, 0, 3);
				timerHideTopicPrompt.Tick += TimerHideTopicPrompt_Tick;
				timerHideTopicPrompt.Start();
			}
			else
			{
				// Forbidden characters are turned into spaces instead of refusing the paste, so
				// the length checked above stays the same.
				copyString = copyString.Replace("\\", " ");
				copyString = copyString.Replace("/", " ");
				copyString = copyString.Replace(":", " ");
				copyString = copyString.Replace("\"", " ");
				copyString = copyString.Replace("*", " ");
				copyString = copyString.Replace("?", " ");
				copyString = copyString.Replace("<", " ");
				copyString = copyString.Replace(">", " ");
				copyString = copyString.Replace("|", " ");

				//替换允许粘贴的文本
				DataObject dp = new DataObject();
				dp.SetText(copyString);
				// Putting the cleaned text in a new DataObject makes the paste insert it in place
				// of the clipboard text.
				e.DataObject = dp;
			}
		}
		/// <summary>
		/// Shared by typed input and IME composition input. The whole input is refused if it
		/// contains any forbidden character or would push the topic past 128 characters. When both
		/// apply, the invalid-character message replaces the length message.
		/// </summary>
		private void PreviewMeetingTopicTextInput(string TextInput, TextCompositionEventArgs e, bool CheckLength)
		{
			bool bIsInvalidChar = false;
			char[] InvalidCharList = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
			for (int i = 0; i < InvalidCharList.Length; i++)
			{
				if (TextInput.IndexOf(InvalidCharList[i]) >= 0)
				{
					bIsInvalidChar = true;
					break;
				}
			}
			bool bExceedLength = false;
			if (CheckLength)
			{
				if ((txtTopic.Text.Length - txtTopic.SelectionLength + TextInput.Length) > 128)
				{
					bExceedLength = true;
					MeetingTopicPromptTextBlock.Text = this.FindResource("appointment_MeetingTopicLengthPrompt").ToString();
				}
			}
			if (bIsInvalidChar)
			{
				MeetingTopicPromptTextBlock.Text = this.FindResource("appointment_InvalidCharacterInMeetingTopic").ToString();
			}
			if (bIsInvalidChar || bExceedLength)
			{
				// Marking the event handled stops the text from reaching the box.
				e.Handled = true;
				MeetingTopicPrompt.Visibility = Visibility.Visible;
				if (timerHideTopicPrompt != null)
				{
					timerHideTopicPrompt.Stop();
					timerHideTopicPrompt = null;
				}
				timerHideTopicPrompt = new DispatcherTimer();
				timerHideTopicPrompt.Interval = new TimeSpan(0, 0, 3);
				timerHideTopicPrompt.Tick += TimerHideTopicPrompt_Tick;
				timerHideTopicPrompt.Start();
			}
		}
		// 预输入
		private void txtTopic_PreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
		{
			// Checks the text still being composed in an input method.
			PreviewMeetingTopicTextInput(e.TextComposition.CompositionText, e, true);
		}
		// 输入键盘的键
		private void txtTopic_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			PreviewMeetingTopicTextInput(e.Text, e, true);
		}

		private void TimerHideTopicPrompt_Tick(object sender, EventArgs e)
		{
			MeetingTopicPrompt.Visibility = Visibility.Hidden;
		}

		private void ShowMeetingPswdPrompt()
		{
			MeetingPswdPrompt.Visibility = Visibility.Visible;
			if (timerHidePswdPrompt != null)
			{
				timerHidePswdPrompt.Stop();
				timerHidePswdPrompt = null;
			}
			timerHidePswdPrompt = new DispatcherTimer();
			timerHidePswdPrompt.Interval = new TimeSpan(0, 0, 3);
			timerHidePswdPrompt.Tick += TimerHidePswdPrompt_Tick;
			timerHidePswdPrompt.Start();
		}

		private void TimerHidePswdPrompt_Tick(object sender, EventArgs e)
		{
			MeetingPswdPrompt.Visibility = Visibility.Hidden;
		}

		private bool IsAlphabetic(string s)
		{
			// Matches one or more ASCII letters or digits, so an empty string does not match.
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^[a-zA-Z0-9]+$");
			return regex.IsMatch(s);
		}

		private void textHostPassword_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			bool bIsAlphabetic = IsAlphabetic(e.Text);
			bool bInvalidInput = false;
			// This is the length the password would have after typing replaces the selection; more
			// than 10, or any character that is not a letter or digit, is refused.
			int inputLength = textHostPassword.Text.Length - textHostPassword.SelectionLength + e.Text.Length;
			if (!bIsAlphabetic || inputLength > 10)
			{
				bInvalidInput = true;
			}
			e.Handled = bInvalidInput;
			if (bInvalidInput)
			{
				ShowMeetingPswdPrompt();
			}
		}

		private void textHostPassword_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Space and keys taken by an input method are refused at key-down, so they never reach
			// the text filters.
			if (e.Key == Key.Space || e.Key == Key.ImeProcessed)
			{
				e.Handled = true;
			}
		}

		private void PasteMeetingPswdHandler(object sender, DataObjectPastingEventArgs e)
		{
			bool needAccept = false;
			// Only string data is considered; anything else leaves needAccept false and the paste
			// is cancelled with a prompt.
			if (e.DataObject.GetDataPresent(typeof(String)))
			{
				String TextInput = e.DataObject.GetData(typeof(String)) as String;
				if (IsAlphabetic(TextInput))
				{
					needAccept = true;
				}
				if (needAccept && (textHostPassword.Text.Length - textHostPassword.SelectionLength + TextInput.Length) > 10)
				{
					needAccept = false;
				}
			}
			if (!needAccept)
			{
				e.CancelCommand();
				ShowMeetingPswdPrompt();
			}
		}
		#region mainWindowDependency

		private void quickStartBtn_Click(object sender, RoutedEventArgs e)
		{
			var mainWindow = this.Tag as MainWindow;
			try
			{
				// The checks run in this order: topic, duration, password length, then capacity.
				// The first failure shows its message and stops.
				if (string.IsNullOrEmpty(txtTopic.Text))
				{
					mainWindow.ShowMessageBox(this.FindResource("appointment_emptyTopic").ToString(), "");
					return;
				}
				if ((hourInput.SelectedNumber == 0 && minuteInput.SelectedNumber == 0))
				{
					mainWindow.ShowMessageBox(this.FindResource("appointment_invalidDuration").ToString(), "");
					return;
				}
				if (!String.IsNullOrEmpty(textHostPassword.Text))
				{
					// A password is optional, but a non-empty one must have 6 to 10 characters,
					// since the input filters already stop it at 10.
					if (textHostPassword.Text.Length < 6)
					{
						mainWindow.ShowMessageBox(this.FindResource("InvalidMeetingPassword").ToString(), "");
						return;
					}
				}
				var appointmentDetails = new AppointmentDetails()
				{
					ConfName = txtTopic.Text,
					HostName = App.NickName,
					HostKey = textHostPassword.Text,
					StartTime = System.DateTime.Now,
				};
				// The meeting starts now and ends after the chosen duration; a start of 10:00 with
				// 1 hour 15 gives 11:15.
				appointmentDetails.EndTime = appointmentDetails.StartTime.AddHours(hourInput.SelectedNumber).AddMinutes(minuteInput.SelectedNumber);
				if (App.AccountType == ViewModels.AccountType.Shared)//使用独占资源开启快速会议
				{
					if (availableParties.SelectedIndex < 0)//没有可用的会议室
					{
						mainWindow.ShowMessageBox(this.FindResource("ReserveRoomError").ToString(), "");
						return;
					}
					// Shared accounts take the capacity of the room row selected in
					// availableParties.
					appointmentDetails.ConfNumParties = RoomsCapacityList[availableParties.SelectedIndex].Capacity;
				}
				else if (App.AccountType == ViewModels.AccountType.Concurrent)//使用并发资源开启快速会议
				{
					int capacity = 0;
					if (App.IsMeetingAutoIncreaseCapacity)
					{
						// With auto-increase on, the configured initial capacity is used instead
						// of the text box, but it still goes through the range check below.
						capacity = App.MeetingInitCapacity;
					}
					else
					{
						if (string.IsNullOrEmpty(textBoxConcurrentCount.Text) || string.IsNullOrWhiteSpace(textBoxConcurrentCount.Text))
						{
							mainWindow.ShowMessageBox((this.TryFindResource("appointment_InputCapacityPrompt")).ToString(), "");
							return;
						}
						if (!int.TryParse(textBoxConcurrentCount.Text, out capacity))
						{
							mainWindow.ShowMessageBox((this.TryFindResource("appointment_InputCapacityInvalidCharPrompt")).ToString(), "");
							return;
						}
					}
					// Valid capacities run from 2 to App.MeetingMaxCapacity, both included; with a
					// maximum of 100, both 1 and 101 are refused.
					if (capacity < 2 || capacity > App.MeetingMaxCapacity)
					{
						string text = (this.TryFindResource("appointment_InputInvalidCapacityPrompt")).ToString();
						mainWindow.ShowMessageBox(string.Format(CultureInfo.InvariantCulture, text, App.MeetingMaxCapacity), "");
						return;
					}
					appointmentDetails.ConfNumParties = capacity;
				}
				else
				{
					// Account types other than Shared and Concurrent return without reserving
					// anything.
					return;
				}
				// Marks the reservation as an instant meeting.
				appointmentDetails.IsInstantMeeting = 1;
				ConfigDataModel configDataModel = null;
				string errorCode = "";
				string messageBoxText = string.Empty;
				bool success = App.ConferenceService.ShareUserConfReservation(appointmentDetails, out configDataModel, out errorCode, out messageBoxText);
				// ConferenceOccupyImitatedId
				if (errorCode == "202")
				{
					// Error code "202" is checked before success and shows the "already exists"
					// message.
					mainWindow.ShowMessageBox(this.FindResource("appointment_haveExisted").ToString(), "");
					return;
				}
				if (success && configDataModel != null)
				{
					// After the reservation succeeds, the meeting is prepared and then started
					// with the returned user id, token and meeting number. If StartMeeting reports
					// failure, the meeting is released.
					App.PrepareStartMeeting(configDataModel.MeetingNumber);
					if (!App.StartMeeting(configDataModel.UserId, App.NickName, configDataModel.Token, configDataModel.MeetingNumber, ""))
					{
						// cancel meeting
						App.ReleaseMeeting();
					}
				}
				else //错误弹框
				{
					if (App.AccountType == ViewModels.AccountType.Shared)
					{
						mainWindow.ShowMessageBox(this.FindResource("ReserveRoomError").ToString(), messageBoxText);
					}
					else if (App.AccountType == ViewModels.AccountType.Concurrent)
					{
						mainWindow.ShowMessageBox(this.FindResource("ReserveRoomError").ToString(), messageBoxText);
					}
				}
			}
			catch (Exception)
			{
				// Any exception releases the meeting before it is rethrown to the caller.
				App.ReleaseMeeting();
				throw;
			}

		}
		#endregion

		private void UpdateAvailableRooms()
		{
			// The duration in minutes is sent to the service; 2 hours 30 gives 150.
			int durationMinutes = hourInput.SelectedNumber * 60 + minuteInput.SelectedNumber;
			RoomsCapacityList = App.ConferenceService.GetMeetingRoomsAvailability(System.DateTime.Now, durationMinutes, 0);
			//更新会议坐席选项下拉框
			int lastSelectedCapIndex = availableParties.SelectedIndex;
			// The list is rebuilt from scratch, with one "capacity vacant/engaged" line per room.
			// The earlier selection index is restored, or index 0 is picked when nothing was
			// selected.
			availableParties.Items.Clear();
			foreach (var room in RoomsCapacityList)
			{
				string capacityString = "";
				if (room.AvailableCount > 0)
				{
					var roomVacant = this.FindResource("RoomVacant").ToString();
					capacityString = string.Format( "{0} {1}", room.Capacity, roomVacant);
				}
				else
				{
					var roomEngaged = this.FindResource("RoomEngaged").ToString();
					capacityString = string.Format( "{0} {1}", room.Capacity, roomEngaged);
				}
				availableParties.Items.Add(capacityString);
			}
			if (RoomsCapacityList.Count > 0)
			{
				if (lastSelectedCapIndex < 0)
				{
					availableParties.SelectedIndex = 0;
				}
				else
				{
					availableParties.SelectedIndex = lastSelectedCapIndex;
				}
			}
		}


		private void ConfDurationChanged(int selectedNumber)
		{
			// A total of zero is not allowed, so the minute picker moves to 15 and the method
			// returns without a refresh.
			if ((hourInput.SelectedNumber * 60 + minuteInput.SelectedNumber) == 0)
			{
				minuteInput.SelectItemIndex(1);
				return;
			}
			if (UpdateRoomsAvailabilityWhenDurationChange)
			{
				this.UpdateMeetingRoomsCapacityInfo();
			}
		}
		private void textBoxConcurrentCount_GotFocus(object sender, RoutedEventArgs e)
		{
			this.inputConcurrentCountPlaceholder.Visibility = Visibility.Hidden;
		}

		private void textBoxConcurrentCount_LostFocus(object sender, RoutedEventArgs e)
		{
			// The placeholder reappears only when the box is left empty.
			if (string.IsNullOrEmpty(textBoxConcurrentCount.Text))
			{
				this.inputConcurrentCountPlaceholder.Visibility = Visibility.Visible;
			}
		}

		private void textBoxConcurrentCount_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Space || e.Key == Key.ImeProcessed)
			{
				e.Handled = true;
			}
		}

		private void textBoxConcurrentCount_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Any character outside 0 to 9 refuses the whole input text.
			e.Handled = false;
			for (int i = 0; i < e.Text.Length; i++)
			{
				char c = e.Text[i];
				if ((c < '0') || (c > '9'))
				{
					e.Handled = true;
					return;
				}
			}
		}

		/// <summary>
		/// 更新剩余并发坐席数量
		/// </summary>
		private void UpdateLeftConcurrentCount()
		{
			int durationMinutes = hourInput.SelectedNumber * 60 + minuteInput.SelectedNumber;
			// The remaining seat count comes from the web API for a meeting that starts now and
			// runs for the chosen duration, and it is shown through a localized template.
			LeftConcurrentCount = RalbeVikWebAPI.GetLeftConcurrentCount(DateTime.Now, durationMinutes, 0);
			string conentText = string.Format(this.TryFindResource("appointment_LeftConcurrentCountPromptTemplate").ToString(), LeftConcurrentCount);
			this.textBlockLeftConcurrentCountPrompt.Text = conentText;
		}

		/// <summary>
		/// 根据持续时间更新并发坐席资源或者会议室资源的可用容量信息
		/// </summary>
		private void UpdateMeetingRoomsCapacityInfo()
		{
			// Account types other than Shared and Concurrent refresh nothing.
			if (App.AccountType == ViewModels.AccountType.Shared)//使用独占资源开启快速会议
			{
				this.UpdateAvailableRooms();
			}
			else if (App.AccountType == ViewModels.AccountType.Concurrent)//使用并发资源开启快速会议
			{
				this.UpdateLeftConcurrentCount();
			}
		}
	}
}
