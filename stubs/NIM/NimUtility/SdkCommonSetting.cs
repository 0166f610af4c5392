// Stand-in for the NetEase IM SDK: only the members SydaTia calls.
namespace NimUtility
{
    /// <summary>Common SDK settings of NimConfig.</summary>
    public class SdkCommonSetting
    {
        public bool UseHttps { get; set; }
    }
}
