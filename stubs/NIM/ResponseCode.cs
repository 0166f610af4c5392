// Stand-in for the NetEase IM SDK: only the members SydaTia calls.
namespace NIM
{
    public enum ResponseCode
    {
        kNIMResSuccess = 200,
        kNIMResUidPassError = 302
    }
}
