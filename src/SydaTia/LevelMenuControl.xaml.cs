using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace SydaTia
{
    /// <summary>
    /// Interaction logic for LevelMenuControl.xaml
    /// </summary>
    public partial class LevelMenuControl : StackPanel
    {
        #region Dependency Properties

        /// <summary>
        /// Bindings, styles and animations write this value through SetValue directly, so the
        /// activation loop and MenuItemIndexChanged in the CLR setter run only when code assigns
        /// SelectedMenuItemIndex.
        /// </summary>
        public static readonly DependencyProperty SelectedMenuItemIndexProperty =
            DependencyProperty.Register("SelectedMenuItemIndex", typeof(int), typeof(LevelMenuControl),
                new PropertyMetadata(0));

        public static readonly DependencyProperty ParentMenuSelectedItemIndexProperty =
            DependencyProperty.Register("ParentMenuSelectedItemIndex", typeof(int), typeof(LevelMenuControl),
                new PropertyMetadata(0));
        #endregion
        #region Public members
        /// <summary>
        /// Initialize
        /// </summary>
        public LevelMenuControl()
        {
            BizDebugger.Instance.Debug("Start init LevelMenuControl");
            InitializeComponent();
        }
        #region Menu item selection out click 

        /// <summary>
        /// Menu selection changed event
        /// </summary>
        private void menuItem_Click(object sender, RoutedEventArgs e)
        {
            // 被点击的是一个有效的菜单项目
            if (e.OriginalSource is Button && (e.OriginalSource as Button).Tag is SideMenuItem)
            {
                // Only clicks whose original source is a Button tagged with a SideMenuItem get
                // here; clicks on anything else inside the panel are ignored.
                SideMenuItem selectedItem = (e.OriginalSource as Button).Tag as SideMenuItem;

                // a) 获取按钮对象对应的SideMenuItem设置它的IsActive属性,是通过this.Children.Index来实现的
                // a.1) 获取菜单项目在本面板中的索引号
                int index = Children.IndexOf(selectedItem);
                // 如菜单项目设置了Tag属性,优先使用Tag中的索引号
                if (selectedItem.Tag != null)
                {
                    int menuIndex = 0;
                    // A numeric Tag on the item wins over its position in Children. A non-numeric
                    // Tag keeps the position, which is -1 when the item is not a child of this
                    // panel.
                    if (Int32.TryParse(selectedItem.Tag.ToString(), out menuIndex))
                    {
                        index = menuIndex;
                    }
                }

                // b) 触发属性变化事件
                if (index != SelectedMenuItemIndex)
                {
                    // Clicking the already active item raises no event, because the setter runs
                    // only on a change.
                    SelectedMenuItemIndex = index;
                }
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Add new container item. 
        /// </summary>
        /// <param name="menuItem"></param>
        public void AddMenuItem(SideMenuItem menuItem)
        {
            Children.Add(menuItem);
        }

        /// <summary>
        /// 当前选中菜单项目的索引号 
        /// </summary>
        /// <value></value>
        public int SelectedMenuItemIndex
        {
            get { return (int)GetValue(SelectedMenuItemIndexProperty); }
            set
            {
                // Read before SetValue so the event can report the previous index.
                int oldIndex = SelectedMenuItemIndex;
                SetValue(SelectedMenuItemIndexProperty, value);
                SideMenuItem menuItem, activeMenuItem = null;
                for (int i = 0; i < Children.Count; i++)
                {
                    // Every child is expected to be a SideMenuItem; any other child makes the cast
                    // yield null.
                    menuItem = Children[i] as SideMenuItem;
                    // An index outside 0..Count-1, such as -1, deactivates every item. The event
                    // is then skipped because activeMenuItem stays null.
                    if (i == value)
                    {
                        menuItem.IsActive = true;
                        activeMenuItem = menuItem;
                    }
                    else
                    {
                        if (menuItem.IsActive == true)
                        {
                            menuItem.IsActive = false;
                        }
                    }
                } // end for

                if (MenuItemIndexChanged != null && activeMenuItem != null)
                {
                    MenuItemIndexChanged(oldIndex, value, activeMenuItem.TitleText, activeMenuItem.Name);
                }
            }
        }

        public event Action<int, int /*新选中菜单的索引号*/ , string /*菜单标题文字*/, string /* 菜单项目的Name属性 */ > MenuItemIndexChanged;

        /// <summary>
        /// 设置第一层菜单的项目选中的索引号
        /// </summary>
        public int ParentMenuSelectedItemIndex
        {
            get { return (int)GetValue(ParentMenuSelectedItemIndexProperty); }
            set
            {
                SetValue(ParentMenuSelectedItemIndexProperty, value);

                // Raises (-1, -1, "", "") so handlers can tell a parent-menu change from an item
                // selection.
                if (MenuItemIndexChanged != null)
                {
                    MenuItemIndexChanged(-1, -1, "", "");
                }
            }
        }
        #endregion
        #region Helper for specific menu
        /// <summary>
        /// 设置一级菜单要显示的二级菜单及当前焦点菜单项目(单页多标签页切换到旧页面显示上时)
        /// </summary>
        /// <param name="parentIndex">要设置的菜单的父菜单索引号</param>
        /// <param name="targetIndex">二级菜单中要设置选中态的菜单的索引号</param>
        public void SetParentMenuSelectedItemIndexWithSpecificItemIndex(int parentIndex, int targetIndex )
        {
            // SetValue is used instead of the property setter, so the parent change raises no (-1,
            // -1) event. Only the item selection below raises one.
            SetValue(ParentMenuSelectedItemIndexProperty, parentIndex);

            SideMenuItem menuItem = null;
            for (int i = 0; i < Children.Count; i++)
            {
                menuItem = Children[i] as SideMenuItem;
                if (menuItem.ParentMenuLevelIndex == parentIndex)
                {
                    menuItem.Visibility = Visibility.Visible;
                    if (i == targetIndex)
                    {
                        // Goes through the setter, so MenuItemIndexChanged fires even when i
                        // already equals the current index. If targetIndex is not in the shown
                        // group, the selection is left as it was.
                        SelectedMenuItemIndex = i;
                    }
                    
                }
                else
                {
                    menuItem.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 设置当前选中菜单项目的索引值
        /// 不会触发MenuItemIndexChanged事件
        /// </summary>
        /// <param name="index"></param>
        public void SetSelectedMenuIndex(int index)
        {
            // Same activation loop as the SelectedMenuItemIndex setter, but it stays silent toward
            // MenuItemIndexChanged.
            SetValue(SelectedMenuItemIndexProperty, index);
            SideMenuItem menuItem;
            for (int i = 0; i < Children.Count; i++)
            {
                menuItem = Children[i] as SideMenuItem;
                if (i == index)
                {
                    menuItem.IsActive = true;
                }
                else
                {
                    if (menuItem.IsActive == true)
                    {
                        menuItem.IsActive = false;
                    }
                }
            } // end for
        }


        #endregion
        #endregion
    }
}
