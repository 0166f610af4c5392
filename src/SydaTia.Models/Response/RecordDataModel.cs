using System;

namespace SydaTia.Models.Response
{
    /// <summary>
    /// Not a DataModel, so it cannot be the T of the result wrappers; RecordDateTime holds the
    /// exact time.
    /// </summary>
    public class RecordDataModel
    {
        /// <summary>
        /// 录制名称
        /// </summary>
        public string RecordName { get; set; }
        /// <summary>
        /// 录制时间（时:分）
        /// </summary>
        public string RecordTime { get; set; }
        /// <summary>
        /// 录制时间（年月日）
        /// </summary>
        public string RecordDate { get; set; }
        /// <summary>
        /// 录制文件全路径
        /// </summary>
        public string RecordPath { get; set; }
        /// <summary>
        /// 录制的精确时间
        /// </summary>
        public DateTime RecordDateTime { get; set; }
    }
}
