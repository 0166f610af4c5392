// Stand-in for the NetEase IM SDK: only the members SydaTia calls.
namespace NIM
{
    public enum NIMLogoutType
    {
        kNIMLogoutChangeAccout = 1,
        kNIMLogoutAppExit = 3
    }
}
