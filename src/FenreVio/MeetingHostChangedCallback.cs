/*
 * Declares the Cdecl callback for SetMeetingHostChangedCallback; newHostID is a uint, like
 * GetMyID's result.
 */
using System.Runtime.InteropServices;

namespace FenreVio
{
    public static partial class SafeNativeMethods
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void MeetingHostChangedCallback(uint newHostID);
    }
}
