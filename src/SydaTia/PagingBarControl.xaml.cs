using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;

namespace SydaTia
{
    /// <summary>
    /// Interaction logic for PagingBarControl.xaml
    /// </summary>
    public partial class PagingBarControl : UserControl
    {
        #region Ctor
        public PagingBarControl()
        {
            BizDebugger.Instance.Debug("Start init PagingBarControl");
            InitializeComponent();
        }
        #endregion
        #region Public Members
        #region Dependency Properties
        public static readonly DependencyProperty TotalNumberProperty =
                    DependencyProperty.Register("TotalNumber", typeof(int), typeof(PagingBarControl),
                        new PropertyMetadata(1));

        /// <summary>
        /// Number Per Page Dependency Property
        /// </summary>
        public static readonly DependencyProperty NumberPerPageProperty =
            DependencyProperty.Register("NumberPerPage", typeof(int), typeof(PagingBarControl),
                new PropertyMetadata(1));

        private static readonly DependencyProperty PageCountProperty =
            DependencyProperty.Register("PageCount", typeof(int), typeof(PagingBarControl),
                new PropertyMetadata(1));

        /// <summary>
        /// Current Page Dependency Property
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty =
            DependencyProperty.Register("CurrentPage", typeof(int), typeof(PagingBarControl),
                new PropertyMetadata(-1));
        #endregion
        #region CLR Properties

        public int TotalNumber
        {
            get
            {
                return (int)GetValue(TotalNumberProperty);
            }
            set
            {
                SetValue(TotalNumberProperty, value);
            }
        }

        #region NumberPerPage

        public int NumberPerPage
        {
            get
            {
                return (int)GetValue(NumberPerPageProperty);
            }
            set
            {
                SetValue(NumberPerPageProperty, value);
            }
        }
        #endregion
        #endregion

        public void InitControl() {
            // The buttons are built only on the first call. Later calls do nothing.
            if (_initialized == false)
            {
                ResetPageNumberButtons();
                _initialized = true;
            }
        }
        #region PageCount
        /// <summary>
        /// Page Count
        /// </summary>
        public int PageCount
        {
            get
            {
                return (int)GetValue(PageCountProperty);
            }
            set
            {
                SetValue(PageCountProperty, value);
            }
        }
        #endregion
        private int _CurrentBtnBlock = 0;
        #region Button Block
        private int CurrentBtnBlock {
            get {
                return _CurrentBtnBlock;
            }
            set {
                bool needRefresh =false;
                // The buttons are rebuilt only when the block actually changes. Assigning the same
                // block does nothing.
                if (_CurrentBtnBlock != value) {
                    needRefresh = true;
                }
                _CurrentBtnBlock = value;
                if (needRefresh==true) {
                    ResetPageNumberButtons();
                    ResetDefaultPageNumberButton();
                }
            
            }
        }
        private int TotalBtnBlock { get; set; }


        public void ResetPageNumberButtons()
        {
            for (int i = 0; i < SHOW_PAGE_NUMBER_COUNT; i++)
            {
                // Buttons are found by the names btn0P to btn4P. A name that does not exist is
                // skipped.
                Button btn = container.FindName("btn" + i + "P") as Button;
                if (btn != null)
                {
                    // Button i in block b stands for zero-based page b * 5 + i. Tag holds that
                    // zero-based index and Content shows it one-based. For example, block 1,
                    // button 2 gets Tag 7 and shows 8. Buttons past the last page are collapsed.
                    if (CurrentBtnBlock * SHOW_PAGE_NUMBER_COUNT + i < PageCount)
                    {
                        btn.Visibility = Visibility.Visible;
                        btn.Content = CurrentBtnBlock * SHOW_PAGE_NUMBER_COUNT + i + 1;
                        btn.Tag = CurrentBtnBlock * SHOW_PAGE_NUMBER_COUNT + i;
                    }
                    else
                    {
                        btn.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        private void ResetDefaultPageNumberButton()
        {
            for (int i = 0; i < SHOW_PAGE_NUMBER_COUNT; i++)
            {
                Button btn = container.FindName("btn" + i + "P") as Button;
                // Buttons that were never shown have no Tag, so they keep their colour.
                if (btn != null && btn.Tag != null)
                {
                    if ((int)btn.Tag == CurrentPage)
                    {
                        btn.Foreground = new SolidColorBrush(Colors.Blue);
                    }
                    else
                    {
                        btn.Foreground = FindResource("PagingBtnColor") as SolidColorBrush;
                    }
                }
            }
        }
        #endregion
        #region CurrentPage
        /// <summary>
        /// Current Page (zero-based)
        /// </summary>
        public int CurrentPage
        {
            get
            {
                return (int)GetValue(CurrentPageProperty);
            }
            set
            {
                // Change detection and the CurrentPagingNumberChanged event run only through this
                // CLR setter. Setting CurrentPageProperty by binding or by calling SetValue
                // directly skips the highlight refresh and the event.
                int oldCurrentPage = CurrentPage;
                SetValue(CurrentPageProperty, value);
                if (oldCurrentPage != value)
                {
                    OnPropertyChanged(new DependencyPropertyChangedEventArgs(CurrentPageProperty, oldCurrentPage, value));
                    ResetDefaultPageNumberButton();
                    if (CurrentPagingNumberChanged != null)
                    {
                        CurrentPagingNumberChanged(value);
                    }
                }
            }
        }

        public void ResetPagingInfo()
        {
            // Ceiling division gives the number of button groups. For example, with 12 pages, 12 /
            // 5 = 2 and 12 % 5 = 2, so there are 3 blocks. With 0 pages there are 0 blocks.
            TotalBtnBlock = PageCount / SHOW_PAGE_NUMBER_COUNT + (PageCount % SHOW_PAGE_NUMBER_COUNT > 0 ? 1 : 0);
            CurrentBtnBlock = 0;
            ResetPageNumberButtons();
            // This is set after the buttons are re-tagged so the highlight matches the new tags.
            // The metadata default is -1, so the first reset always raises the change event.
            CurrentPage = 0;
        }
        #endregion
        #endregion
        #region Events

        public event Action<int> CurrentPagingNumberChanged;
        #endregion
        #region Private Members
        #region Event Handler
        private void firstPageBtn_Click(object sender, RoutedEventArgs e)
        {
            // If the page changes while the old block is still shown, the highlight is computed
            // against the old tags. The block change and the explicit call then redo it.
            CurrentPage = 0;
            CurrentBtnBlock = 0;
            ResetDefaultPageNumberButton();
        }

        private void lastPageBtn_Click(object sender, RoutedEventArgs e)
        {
            CurrentPage = PageCount - 1;
            CurrentBtnBlock = TotalBtnBlock - 1;
            ResetDefaultPageNumberButton();
        }

        /// <summary>
        /// Previous and next only move between button groups. CurrentPage stays unchanged.
        /// </summary>
        private void prevBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentBtnBlock > 0)
            {
                CurrentBtnBlock--;
            }
        }

        private void nextBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentBtnBlock < TotalBtnBlock - 1)
            {
                CurrentBtnBlock++;
            }
        }

        private void pageNumberBtn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                if (btn.Tag != null)
                {
                    CurrentPage = (int)btn.Tag;
                }
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// 每组显示的页码按钮数 
        /// </summary>
        public const int SHOW_PAGE_NUMBER_COUNT = 5;

        private bool _initialized = false;

        private void userControl_Loaded(object sender, RoutedEventArgs e) {
            ResetPagingInfo();
            ResetPageNumberButtons();
        }
    }
}
