namespace SydaTia.ViewModels
{
    /// <summary>
    /// 时间块（15分钟）的状态；名称也用于 TimePicker.xaml 的 DataTrigger
    /// </summary>
    public enum AppointmentTypeEnum
    {
        /// <summary>
        /// 空闲
        /// </summary>
        None = 0,

        /// <summary>
        /// 当前选中
        /// </summary>
        Selection,

        /// <summary>
        /// 已被他人的会议占用
        /// </summary>
        Occupied,

        /// <summary>
        /// 已过去，不可选
        /// </summary>
        Disabled,

        /// <summary>
        /// 已被自己的会议占用
        /// </summary>
        OccupiedByMe,
    }
}
