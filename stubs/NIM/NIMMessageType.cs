// Stand-in for the NetEase IM SDK: only the members SydaTia calls.
namespace NIM
{
    public enum NIMMessageType
    {
        kNIMMessageTypeText = 0
    }
}
