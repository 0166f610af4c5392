namespace SydaTia
{
    /// <summary>
    /// 侧边菜单项的层级
    /// </summary>
    public enum MenuItemType
    {
        /// <summary>
        /// 一级菜单
        /// </summary>
        FirstLevel = 0,

        /// <summary>
        /// 二级菜单
        /// </summary>
        SecondLevel,
    }
}
