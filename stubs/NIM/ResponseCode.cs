// Stand-in for the NetEase IM SDK: only the members SydaTia calls.
namespace NIM
{
    public enum ResponseCode
    {
        kNIMResSuccess = 200,
        kNIMResUidPassError = 302,

        /// <summary>Stand-in only: the account's message folder could not be written at login.</summary>
        kNIMResLocalFolderError = 1000
    }
}
