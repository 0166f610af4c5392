/*
 * Holds one row of the contacts list, either a person or a department, as IsDepartment tells. The
 * avatar, the selection and two button visibilities go through SetProperty, so the view follows
 * their changes after the item is shown. The other values, DeleteThisUserBtnVisibility included,
 * are plain auto-properties that raise no PropertyChanged when set.
 */
using System.Windows;
using System.Windows.Media;

namespace SydaTia.ViewModels
{
    /// <summary>
    /// 通讯录列表中的一项（联系人或部门）
    /// </summary>
    public class ContactsListItemModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields for the notifying properties. The Visibility fields start at Visible, the
        /// enum default, and avatarImage stays null until a brush is assigned.
        /// </summary>
        private ImageBrush avatarImage;
        private bool isSelected;
        private Visibility itemMaskBtnVisibility;
        private Visibility callThisUserBtnVisibility;

        #region Properties

        public string UserId { get; set; }

        /// <summary>
        /// 云信账号
        /// </summary>
        public string ImAccid { get; set; }

        public string ContactName { get; set; }

        public string DepartmentId { get; set; }

        public string DepartmentName { get; set; }

        /// <summary>
        /// 该项是部门
        /// </summary>
        public bool IsDepartment { get; set; }

        /// <summary>
        /// 无头像时显示的背景色
        /// </summary>
        public SolidColorBrush FirstLetterBackground { get; set; }

        /// <summary>
        /// 头像（异步下载后设置）
        /// </summary>
        public ImageBrush AvatarImage
        {
            get { return avatarImage; }
            set { SetProperty(ref avatarImage, value); }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            // Each flip between true and false raises PropertyChanged; setting the current value
            // again raises nothing.
            set { SetProperty(ref isSelected, value); }
        }

        /// <summary>
        /// 选择按钮（覆盖整项）是否显示
        /// </summary>
        public Visibility ItemMaskBtnVisibility
        {
            get { return itemMaskBtnVisibility; }
            set { SetProperty(ref itemMaskBtnVisibility, value); }
        }

        public Visibility CallThisUserBtnVisibility
        {
            get { return callThisUserBtnVisibility; }
            set { SetProperty(ref callThisUserBtnVisibility, value); }
        }

        /// <summary>
        /// A plain auto-property, so a value set after the item is bound raises no PropertyChanged.
        /// </summary>
        public Visibility DeleteThisUserBtnVisibility { get; set; }
        #endregion
    }
}
