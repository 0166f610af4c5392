// Stand-in for the NetEase IM SDK: only the members SydaTia calls.
namespace NIM.Session
{
    public enum NIMSessionType
    {
        kNIMSessionTypeP2P = 0
    }
}
