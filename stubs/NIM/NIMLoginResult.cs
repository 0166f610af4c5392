// Stand-in for the NetEase IM SDK: only the members SydaTia calls.
namespace NIM
{
    /// <summary>Result passed to ClientAPI.LoginResultDelegate.</summary>
    public class NIMLoginResult
    {
        public ResponseCode Code { get; set; }
    }
}
