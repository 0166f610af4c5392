namespace SydaTia
{
    /// <summary>
    /// 通过云信发送的呼叫命令；名称即消息中的命令文字（MeetingCallCommand 按名称解析）。
    /// CS 单人呼叫，CM 多人呼叫；后缀 C 取消，A 接受，R 拒绝，B 忙；再加 N 为呼叫方收到回应后的确认通知
    /// </summary>
    public enum CallType
    {
        InvalidCallType = 0,

        CS,
        CM,

        CSC,
        CMC,

        CSA,
        CMA,
        CSR,
        CMR,
        CSB,
        CMB,

        CSAN,
        CMAN,
        CSRN,
        CMRN,
        CSBN,
        CMBN,
    }
}
