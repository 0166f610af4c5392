using System.Windows;
using System.Windows.Controls;

namespace SydaTia.Controls
{
    /// <summary>
    /// Tab button of the invitation window's top tab row; the first and last visible tabs get rounded outer corners
    /// </summary>
    public partial class InvitationWindowTopTabButton : RadioButton
    {
        #region Dependency properties

        public static readonly DependencyProperty IsFirstTabProperty =
            DependencyProperty.Register("IsFirstTab", typeof(bool), typeof(InvitationWindowTopTabButton), new PropertyMetadata(false));

        public static readonly DependencyProperty IsLastTabProperty =
            DependencyProperty.Register("IsLastTab", typeof(bool), typeof(InvitationWindowTopTabButton), new PropertyMetadata(false));

        #endregion

        #region Constructors

        public InvitationWindowTopTabButton()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Leftmost visible tab
        /// </summary>
        public bool IsFirstTab
        {
            get { return (bool)GetValue(IsFirstTabProperty); }
            set { SetValue(IsFirstTabProperty, value); }
        }

        /// <summary>
        /// Rightmost visible tab (draws the closing right border)
        /// </summary>
        public bool IsLastTab
        {
            get { return (bool)GetValue(IsLastTabProperty); }
            set { SetValue(IsLastTabProperty, value); }
        }

        #endregion
    }
}
