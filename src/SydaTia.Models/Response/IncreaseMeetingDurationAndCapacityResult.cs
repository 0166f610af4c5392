/*
 * SimpleResult's status and messages plus one extra payload in Data1.
 */
namespace SydaTia.Models.Response
{
    public class IncreaseMeetingDurationAndCapacityResult : SimpleResult
    {
        public IncreaseMeetingDurationAndCapacityResponseData Data1 { get; set; }
    }
}
