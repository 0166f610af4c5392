// Stand-in for the NetEase IM SDK: only the members SydaTia calls.
namespace NimUtility
{
    /// <summary>Configuration passed to ClientAPI.Init.</summary>
    public class NimConfig
    {
        public string AppKey { get; set; }
        public SdkCommonSetting CommonSetting { get; set; }
    }
}
