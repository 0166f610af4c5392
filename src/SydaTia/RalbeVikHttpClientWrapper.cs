/*
 * Declares the managed entry points into a native HTTP client library, with Unicode strings and
 * the cdecl convention on each import. Request sends a JSON parameter string and Upload sends a
 * raw memory block of dataSize bytes; both return an int and write the HTTP status into a ref
 * parameter. Response data reaches managed code through HttpWriteCallback, which native code calls
 * with a chunk pointer, a size, a count and the caller's userData. ErrorCodeToMessage takes an int
 * error code and returns a raw native pointer, so callers read the text with Marshal.
 */
using System;
using System.Runtime.InteropServices;

namespace SydaTia
{
    class RalbeVikHttpClientWrapper
    {
        internal class UnsafeNativeMethods
        {
            [DllImport("RalbeVikHttpClient.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            internal static extern void SetHttpClientLogFolderName(string strLogFolderName);

            [DllImport("RalbeVikHttpClient.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            internal static extern int InitializeHttpClient();

            [DllImport("RalbeVikHttpClient.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            internal static extern void DeinitializeHttpClient();

            /// <summary>
            /// Both bool flags are marshaled as one byte each; the proxy host and port are passed
            /// beside the auto-detect flag, and timeout is a plain int.
            /// </summary>
            [DllImport("RalbeVikHttpClient.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            internal static extern int Request(
                string url,
                string param, // json string

                HttpWriteCallback writeCallback,
                IntPtr userData1,

                XferInfoCallback xferInfoCallback,
                IntPtr userData2,

                ref int httpResponseCode,

                [MarshalAs(UnmanagedType.I1)]bool isPost,
                int timeout,
                [MarshalAs(UnmanagedType.I1)]bool isAutoDetectProxy,
                string proxtHost,
                int proxtPort
                );

            [DllImport("RalbeVikHttpClient.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            internal static extern int Upload(
                string url,
                string userName,
                string token,
                string timestamp,

                IntPtr dataPtr,
                uint dataSize,

                HttpWriteCallback writeCallback,
                IntPtr userData,

                ref int httpResponseCode,
                int timeout,

                [MarshalAs(UnmanagedType.I1)]bool isAutoDetectProxy,
                string proxtHost,
                int proxtPort
                );

            [DllImport("RalbeVikHttpClient.dll", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            internal static extern IntPtr ErrorCodeToMessage(int errorCode);

            /// <summary>
            /// Any delegate passed as a callback must stay referenced by the caller while native
            /// code may still call it, or the garbage collector can free it during the request.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            public delegate UInt32 HttpWriteCallback(IntPtr data, UInt32 size, UInt32 memb, IntPtr userData);

            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            public delegate int XferInfoCallback(IntPtr clientp, Int64 dltotal, Int64 dlnow, Int64 ultotal, Int64 ulnow);
        }
    }
}
