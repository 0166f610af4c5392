using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SydaTia.Converters;

namespace SydaTia
{
    /// <summary>
    /// Interaction logic for SideMenuItem.xaml
    /// </summary>
    public partial class SideMenuItem : UserControl
    {
#region public dependency properties
        /// <summary>
        /// Menu Text Dependency Property
        /// </summary>
        public static readonly DependencyProperty MenuTextProperty =
            DependencyProperty.Register("MenuText", typeof(string), typeof(SideMenuItem),
                new PropertyMetadata(""));
        
        /// <summary>
        /// Title Text Dependency Property
        /// </summary>
        public static readonly DependencyProperty TitleTextProperty =
            DependencyProperty.Register("TitleText", typeof(string), typeof(SideMenuItem),
                new PropertyMetadata(""));

        /// <summary>
        /// Avatar Name Dependency Property
        /// </summary>
        public static readonly DependencyProperty AvatarNameProperty =
            DependencyProperty.Register("AvatarName", typeof(string), typeof(SideMenuItem),
                new PropertyMetadata(""));

        /// <summary>
        /// Is Active Dependency Property
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(SideMenuItem),
                new PropertyMetadata(false));
        #endregion
        #region Public Members
        /// <summary>
        /// Menu Text - to show  in ui
        /// </summary>
        public string MenuText
        {
            // The registered default is an empty string, so this reads "" rather than null until a
            // value is set.
            get { return (string)GetValue(MenuTextProperty); }
            set { SetValue(MenuTextProperty, value); }
        }
        #region Properties

        /// <summary>
        /// Title Text - to show in ui
        /// </summary>
        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }

        /// <summary>
        /// Avatar Name - used to compute the avatar background
        /// </summary>
        public string AvatarName
        {
            get { return (string)GetValue(AvatarNameProperty); }
            set { SetValue(AvatarNameProperty, value); }
        }

        /// <summary>
        /// Is Active - to set/get the menu item to active/inactive state
        /// </summary>
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }
        #endregion
        #endregion
        #region Private Members
        #region Initialization

        /// <summary>
        /// Initialize
        /// </summary>
        public SideMenuItem()
        {
            BizDebugger.Instance.Debug("Start init SideMenuItem");
            // InitializeComponent creates avatar, menuText and cover from the XAML, so it must run
            // before InitBinding and the Tag assignment, which would otherwise dereference null
            // fields.
            InitializeComponent();
            InitBinding();
            cover.Tag = this; // we use this information for step a) in menuItem_Click in levelmenucontrol.xaml.cs
        }
        /// <summary>
        /// Initialize Binding
        /// </summary>
        private void InitBinding()
        {
            // The avatar background depends on both the name and the active state;
            // MenuItemAvatarConverter receives the values in the order they are added, AvatarName
            // first and IsActive second.
            MultiBinding avatarBinding = new MultiBinding();
            Binding avatarNameBinding = new Binding("AvatarName")
            {
                Source = this
            };
            Binding avatarIsActiveBinding = new Binding("IsActive")
            {
                Source = this
            };
            avatarBinding.Bindings.Add(avatarNameBinding);
            avatarBinding.Bindings.Add(avatarIsActiveBinding);
            avatarBinding.Converter = new MenuItemAvatarConverter();
            avatar.SetBinding(Border.BackgroundProperty, avatarBinding);
            MultiBinding foregroundBinding = new MultiBinding();
            Binding menuItemTypeBinding = new Binding("MenuItemType")
            {
                Source = this,
                Mode = BindingMode.OneWay
            };
            Binding isActiveBinding = new Binding("IsActive")
            {
                Source = this,
                Mode = BindingMode.OneWay
            };
            // Here IsActive comes first and MenuItemType second, unlike the name-first avatar
            // pair; the colour converters read the values by position, so keep this order when
            // adding sources.
            foregroundBinding.Bindings.Add(isActiveBinding);
            foregroundBinding.Bindings.Add(menuItemTypeBinding);
            foregroundBinding.Converter = new MenuItemForeColorConverter();
            menuText.SetBinding(TextBlock.ForegroundProperty, foregroundBinding);
            MultiBinding backgroundBinding = new MultiBinding();
            // The same two Binding objects feed the foreground, background and border
            // MultiBindings, so a change to IsActive or MenuItemType updates all three.
            backgroundBinding.Bindings.Add(isActiveBinding);
            backgroundBinding.Bindings.Add(menuItemTypeBinding);
            backgroundBinding.Converter = new MenuItemBgColorConverter();
            // Background and BorderBrush are bound on the control itself; setting either of them
            // directly later gives a local value that replaces this binding.
            this.SetBinding(BackgroundProperty, backgroundBinding);
            MultiBinding borderBrushBinding = new MultiBinding();
            borderBrushBinding.Bindings.Add(isActiveBinding);
            borderBrushBinding.Bindings.Add(menuItemTypeBinding);
            borderBrushBinding.Converter = new MenuItemBorderColorConverter();
            this.SetBinding(BorderBrushProperty, borderBrushBinding);
        }
        #endregion
        #region Event Handler
        /// <summary>
        /// Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cover_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region Menu Item Type Dependency Properties
        /// <summary>
        /// FirstLevel is the default, so the colour converters receive a defined type before any
        /// caller sets one.
        /// </summary>
        public static readonly DependencyProperty MenuItemTypeProperty =
            DependencyProperty.Register("MenuItemType", typeof(MenuItemType), typeof(SideMenuItem),
                new PropertyMetadata(MenuItemType.FirstLevel));
        /// <summary>
        /// Menu Item Type
        /// </summary>
        public MenuItemType MenuItemType
        {
            get { return (MenuItemType)GetValue(MenuItemTypeProperty); }
            set { SetValue(MenuItemTypeProperty, value); }
        }
        #endregion

        #region Parent Menu Dependency Properties
        /// <summary>
        /// Parent Menu Level Index Property
        /// </summary>
        public static readonly DependencyProperty ParentMenuLevelIndexProperty =
            DependencyProperty.Register("ParentMenuLevelIndex", typeof(int), typeof(SideMenuItem),
                new PropertyMetadata(0));// 0 is first menu and so on

        /// <summary>
        /// Parent Menu Level Index
        /// </summary>
        public int ParentMenuLevelIndex
        {
            get { return (int)GetValue(ParentMenuLevelIndexProperty); }
            set { SetValue(ParentMenuLevelIndexProperty, value); }
        }
        #endregion
        #endregion

        public void SetMenuTextTopMargin(double marginValue)
        {
            // Thickness is a struct, so the margin is rebuilt whole; only Top changes and the
            // other three sides keep their current values.
            menuText.Margin = new Thickness(menuText.Margin.Left, marginValue, menuText.Margin.Right, menuText.Margin.Bottom);
        }
    }
}
