/*
 * Shows a button that opens a popup list of numbered items, and turns the user's pick into an
 * integer. AddItem stores the display text as each ListBoxItem's Content and the number as its
 * Tag. Picking an item runs numberList_SelectionChanged, which copies Tag into SelectedNumber
 * (raising SelectedNumberChanged only when the number changes) and Content into
 * SelectedNumberText, then closes the popup. SetNumber changes the selection from code, matching
 * on Content text, and detaches the selection handler meanwhile so no event is raised. IsExpanded
 * and the popup's IsOpen are kept in step by the CLR setter and the popup's Closed handler.
 */
namespace SydaTia.Controls
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    /// <summary>
    /// Interaction logic for NumberComboBoxControl.xaml
    /// </summary>
    public partial class NumberComboBoxControl : UserControl
    {
        #region [Fields]

        /// <summary>
        /// Only the CLR setter of IsExpanded changes numberListPopup.IsOpen, so a value set through
        /// SetValue or a binding leaves the popup as it was.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(NumberComboBoxControl), new PropertyMetadata(false));
        /// <summary>
        /// Backs SelectedNumber and stays at 0 until an item is selected or SetNumber matches one.
        /// </summary>
        public static readonly DependencyProperty SelectNumberProperty = DependencyProperty.Register("SelectNumber", typeof(int), typeof(NumberComboBoxControl), new PropertyMetadata(0));
        public static readonly DependencyProperty SelectedNumberTextProperty = DependencyProperty.Register("SelectedNumberText", typeof(string), typeof(NumberComboBoxControl), new PropertyMetadata(""));

        #endregion

        #region Constructors

        public NumberComboBoxControl()
        {
            BizDebugger.Instance.Debug("Start init NumberComboBoxControl");
            this.InitializeComponent();
        }

        #endregion
        #region [Methods]

        public bool IsExpanded
        {
            get
            {
                return (bool)this.GetValue(IsExpandedProperty);
            }
            set
            {
                SetValue(IsExpandedProperty, value);
                // Keeps the popup's open state equal to the property, so the expand button both
                // opens and closes the list.
                numberListPopup.IsOpen = value;
            }
        }

        private void expandBtn_Click(object sender, RoutedEventArgs e)
        {
            IsExpanded = !IsExpanded;
        }

        /// <summary>
        /// Runs when the popup closes by any route, including a click outside it, so the next
        /// button click opens the list instead of trying to close it.
        /// </summary>
        private void numberListPopup_Closed(object sender, EventArgs e)
        {
            IsExpanded = false;
        }

        public void SelectItemIndex(int index)
        {
            this.numberList.SelectedIndex = index;
        }

        /// <summary>
        /// Tag falls back to the item itself: AddItem(5) gives Content 5 and Tag 5, while
        /// AddItem(5, 50) shows 5 but selects the number 50.
        /// </summary>
        public void AddItem(int item, int ? value = null)
        {
            var listBoxItem = new ListBoxItem() { Content = item, Tag = value.HasValue ? value.Value : item };
            this.numberList.Items.Add(listBoxItem);
        }

        /// <summary>
        /// Text items fall back to Tag 0, so AddItem("Auto") yields SelectedNumber 0 when picked
        /// unless a value is passed.
        /// </summary>
        public void AddItem(string item, int? value = null)
        {
            var listBoxItem = new ListBoxItem() { Content = item, Tag = value.HasValue ? value.Value : 0 };
            this.numberList.Items.Add(listBoxItem);
        }

        public int SelectedNumber
        {
            get
            {
                return (int)this.GetValue(SelectNumberProperty);
            }
            private set
            {
                // Comparing against the stored value means picking a different item with the same
                // Tag raises no SelectedNumberChanged.
                var oldValue = SelectedNumber;
                SetValue(SelectNumberProperty, value);
                if (oldValue != value && SelectedNumberChanged != null)
                {
                    SelectedNumberChanged(value);
                }
            }
        }

        public string SelectedNumberText
        {
            get
            {
                return (string)this.GetValue(SelectedNumberTextProperty);
            }
            set
            {
                SetValue(SelectedNumberTextProperty, value);
            }
        }

        public event Action<int> SelectedNumberChanged;

        private void numberList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Expects the selected item to be a ListBoxItem from AddItem; the Tag goes through
            // ToString and int.Parse. The number is stored before the text, so
            // SelectedNumberChanged handlers still read the previous SelectedNumberText.
            SelectedNumber = int.Parse((numberList.SelectedItem as ListBoxItem).Tag.ToString());
            SelectedNumberText = (numberList.SelectedItem as ListBoxItem).Content.ToString();
            // Closing the popup also raises its Closed event, which resets IsExpanded.
            this.numberListPopup.IsOpen = false;
        }

        public void SetNumber(int number)
        {
            // Matches on the displayed Content text, not the Tag. SetNumber(5) finds an item shown
            // as 5 even if its Tag is 50, and with duplicates the first match wins. With no match,
            // nothing changes.
            var list = numberList.Items.Cast<object>().Where(item => item is ListBoxItem && ((ListBoxItem)item).Content.ToString() == number.ToString()).Select(item => (ListBoxItem)item);
            if (list != null && list.Any())
            {
                if (this.numberList.SelectedItem != list.First())
                {
                    // With the handler detached, the selection change neither raises
                    // SelectedNumberChanged nor touches the popup. SelectNumberProperty is then
                    // written directly, bypassing the private setter's event.
                    this.numberList.SelectionChanged -= numberList_SelectionChanged;
                    this.numberList.SelectedItem = list.First();
                    this.SetValue(SelectNumberProperty, int.Parse((numberList.SelectedItem as ListBoxItem).Tag.ToString()));
                    SelectedNumberText = (numberList.SelectedItem as ListBoxItem).Content.ToString();
                    this.numberList.SelectionChanged += numberList_SelectionChanged;
                }
            }
        }
        #endregion
    }
}
