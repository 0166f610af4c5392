/*
 * SimpleResult plus one flag that tells callers whether to prefix a 0 before dialling the number.
 */
namespace SydaTia.Models.Response
{
    public class CheckCellPhoneNumberNeedDialZeroResponse : SimpleResult
    {
        #region Properties
        /// <summary>
        /// 呼叫该手机号码是否需要前置0
        /// </summary>
        public bool NeedDialZero { get; set; }
        #endregion
    }
}
