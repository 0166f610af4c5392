/*
 * One slot in the time picker. Time, DisplayText and BlockVisibility are plain values. Status and
 * Tip notify through SetProperty, so a slot already on screen can change its state or tooltip in
 * place.
 */
using System;
using System.Windows;

namespace SydaTia.ViewModels
{
    /// <summary>
    /// 时间选择控件中的一个时间块（15分钟）
    /// </summary>
    public class TimeBlock : ViewModelBase
    {
        private AppointmentTypeEnum status;
        private string tip;

        #region Properties

        /// <summary>
        /// 时间块的开始时间
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// 显示的文字（整点时为小时数）
        /// </summary>
        public string DisplayText { get; set; }

        /// <summary>
        /// 占位用的时间块为 Hidden
        /// </summary>
        public Visibility BlockVisibility { get; set; }

        public AppointmentTypeEnum Status
        {
            get { return status; }
            // Assigning the current status again raises nothing.
            set { SetProperty(ref status, value); }
        }

        /// <summary>
        /// 提示（占用或选中的时间段、会议名称、主持人）
        /// </summary>
        public string Tip
        {
            get { return tip; }
            // Strings compare by value, so setting an equal tip raises no PropertyChanged.
            set { SetProperty(ref tip, value); }
        }
        #endregion
    }
}
