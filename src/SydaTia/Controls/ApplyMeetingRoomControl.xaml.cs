/*
 * Lets the user pick a party size from a row of buttons and request a meeting room of that size.
 * Init builds the size buttons once; after that, calls only clear the selection. A button click
 * parses the button's Tag and hands the number to ResetButtonStatus. ResetButtonStatus stores it
 * in CurrentNumberParty and highlights only the matching button. commitBtn_Click reads
 * CurrentNumberParty, calls App.ConferenceService.CreateRoom, reports the outcome through the
 * MainWindow kept in Tag, and sets the selection back to 0.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SydaTia.Controls
{
    /// <summary>
    /// Interaction logic for ApplyMeetingRoomControl.xaml
    /// </summary>
    public partial class ApplyMeetingRoomControl : UserControl, IControlBase
    {
        /// <summary>
        /// Backing store for CurrentNumberParty, with a default of 0. commitBtn_Click treats any
        /// value of 0 or below as nothing selected.
        /// </summary>
        public static readonly DependencyProperty CurrentNumberPartyProperty =
            DependencyProperty.Register("CurrentNumberParty", typeof(int), typeof(ApplyMeetingRoomControl), new PropertyMetadata(0));

        /// <summary>
        /// Set at the end of the first Init, so that later calls do not add a second row of
        /// buttons.
        /// </summary>
        private bool _initialized = false;


        public ApplyMeetingRoomControl()
        {
            BizDebugger.Instance.Debug("Start init ApplyMeetingRoomControl");
            InitializeComponent();
        }

        public int loadParties { get; set; }

        /// <summary>
        /// Colours for an unselected button; the background is also the one each button gets when
        /// it is created.
        /// </summary>
        Brush defaultBackground = new SolidColorBrush(Color.FromRgb(235, 235, 235));

        Brush selectedBackground = new SolidColorBrush(Color.FromRgb(0, 96, 229));
        Brush selectedForeground = new SolidColorBrush(Colors.White);
        Brush defaultForeground = new SolidColorBrush(Colors.Black);

        /// <summary>
        /// Stores party, then recolours every Button child whose Tag parses as an int, leaving
        /// other children alone. For example, party 50 makes the "50" button blue with white text
        /// and every other button grey with black text; -1 matches no size, so all buttons return
        /// to the default colours.
        /// </summary>
        private void ResetButtonStatus(int party)
        {
            this.CurrentNumberParty = party;
            foreach (var child in numberPartiesContainer.Children)
            {
                if (child is Button)
                {
                    var btn = child as Button;
                    if (btn.Tag != null)
                    {
                        int btnNumber = 0;
                        if (Int32.TryParse(btn.Tag.ToString(), out btnNumber))
                        {
                            if (btnNumber == party)
                            {
                                btn.Background = selectedBackground;
                                btn.Foreground = selectedForeground;
                            }
                            else
                            {
                                btn.Background = defaultBackground;
                                btn.Foreground = defaultForeground;
                            }
                        }
                    }
                }
            }
        }

        public void Init()
        {
            if (_initialized)
            {
                ResetButtonStatus(-1);
                return;
            }
            var nums = new List<int>() { 10, 25, 50, 100, 200, 500 };
            for (int i = 0; i < nums.Count; i++)
            {
                // Default margins are 16 left and right, 20 top and bottom. The first button of
                // each group of six loses its left margin, and the first six lose their top
                // margin. So i=0 gets (0,0,16,20) and i=3 gets (16,0,16,20).
                int mleft = 16, mright = 16, mtop = 20, mbottom = 20;
                if (i % 6 == 0)
                {
                    mleft = 0;
                }
                if ((i / 6) < 1)
                {
                    mtop = 0;
                }
                Button btn = new Button()
                {
                    Background = defaultBackground,
                    Width = 48,
                    Height = 40,
                    FontSize = 20,
                    BorderThickness = new Thickness(0, 0, 0, 0),
                    Tag = nums[i].ToString(),
                };
                btn.Click += Button_Click;
                btn.Margin = new Thickness(mleft, mtop, mright, mbottom);
                btn.Content = nums[i].ToString();
                this.numberPartiesContainer.Children.Add(btn);
            }
            // -1 means no size is chosen, so a commit before any click is refused.
            CurrentNumberParty = -1;
            _initialized = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            var intValue = 0;
            if (btn.Tag != null && Int32.TryParse(btn.Tag.ToString(), out intValue))
            {
                this.ResetButtonStatus(intValue);
            }
        }

        public int CurrentNumberParty
        {
            get
            {
                return (int)GetValue(CurrentNumberPartyProperty);
            }
            set
            {
                SetValue(CurrentNumberPartyProperty, value);
            }
        }

        private void commitBtn_Click(object sender, RoutedEventArgs e)
        {
            // Tag is expected to hold the hosting MainWindow; every message and the loading box go
            // through it.
            var mainWindow = this.Tag as MainWindow;
            // A selection of 0 or -1 shows the "no party selected" message and returns before the
            // service is called.
            if (CurrentNumberParty <= 0)
            {
                mainWindow.ShowMessageBox(this.FindResource("applyMeetingRoom_failed").ToString(), this.FindResource("applyMeetingRoom_NoPartySelected").ToString());
                return;
            }
            // The loading box stays up across the CreateRoom call, which returns the new room id.
            mainWindow.ShowLoadingBox();
            var id = App.ConferenceService.CreateRoom(this.CurrentNumberParty);
            mainWindow.HideLoadingBox();

            if (this.Tag != null && this.Tag is MainWindow)
            {
                // A positive id counts as success; zero or a negative id shows the failure text
                // followed by the requested size.
                if (id > 0)
                {
                    mainWindow.ShowMessageBox(this.FindResource("applyMeetingRoom_success").ToString(), this.FindResource("applyMeetingRoom_parties").ToString() + this.CurrentNumberParty.ToString());
                }
                else
                {
                    mainWindow.ShowMessageBox(this.FindResource("applyMeetingRoom_failed").ToString(), this.FindResource("common_failed").ToString() + this.CurrentNumberParty.ToString());
                }
            }
            // Clearing the selected size means another commit needs a new click first.
            this.CurrentNumberParty = 0;
        }
    }
}
