using System.Runtime.InteropServices;

namespace FenreVio
{
    public static partial class SafeNativeMethods
    {
        /// <summary>
        /// Status notification of invite callout
        /// </summary>
        /// <param name="phoneStatus">current phone status</param>
        /// <param name="failedReason">failed reason of the call out</param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnInviteCalloutUserStatus(int phoneStatus, int failedReason);
    }
}
