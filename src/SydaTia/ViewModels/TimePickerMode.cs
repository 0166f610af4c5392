namespace SydaTia.ViewModels
{
    /// <summary>
    /// 时间选择控件的显示模式
    /// </summary>
    public enum TimePickerMode
    {
        /// <summary>
        /// 从当前时间开始显示时间块
        /// </summary>
        Default = 0,
    }
}
