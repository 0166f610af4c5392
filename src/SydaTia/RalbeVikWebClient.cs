/*
 * Downloads over HTTP through a native request function, either into memory or into a file. The
 * managed target, a DownloadData buffer or a FileStream, is wrapped in a GCHandle whose pointer is
 * passed as user data. The write callbacks turn that pointer back into the object and hand it each
 * chunk. Both download paths take proxy options from ProxyModel.Instance, free the handle once the
 * synchronous call returns, then map native errors and HTTP status codes to exceptions, logging
 * before they rethrow.
 */
using SydaTia.Service;
using NLog;
using System;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using static SydaTia.RalbeVikHttpClientWrapper.UnsafeNativeMethods;

namespace SydaTia
{
    class RalbeVikWebClient
    {
        /// <summary>
        /// Returning this value from a progress callback tells libcurl to go on with the transfer.
        /// </summary>
        private const int CURL_PROGRESSFUNC_CONTINUE = 0x10000001;

        /// <summary>
        /// Kept in a static field so the delegate, and the function pointer native code gets from
        /// it, stay alive for as long as the class is loaded.
        /// </summary>
        private static HttpWriteCallback DownloadWriteCallback = new HttpWriteCallback(HttpDownloadWriteBuffer);



        private static uint HttpDownloadWriteBuffer(IntPtr data, uint size, uint memb, IntPtr userData)
        {
            // The chunk length is size times memb; for example, 16 items of 1024 bytes give 16384.
            uint lenghOfPackage = size * memb;
            byte[] bytes = new byte[lenghOfPackage];
            Marshal.Copy(data, bytes, 0, (int)lenghOfPackage);

            GCHandle handle = GCHandle.FromIntPtr(userData);

            DownloadData dlData = (DownloadData)handle.Target;

            dlData.AddData(bytes);

            // Returning the same count tells libcurl the whole chunk was taken. Any other count
            // would make it stop the transfer.
            return lenghOfPackage;
        }

        private static int XferInfoCallback(IntPtr clientp,
                                    long dltotal,
                                    long dlnow,
                                    long ultotal,
                                    long ulnow)
        {
            string info;
            // When dltotal is 0 the total size is unknown, so no percent is computed, which also
            // avoids dividing by zero. Otherwise, for example, dlnow 512 of dltotal 2048 gives
            // 512*100/2048 = 25 percent, and once dlnow reaches dltotal it reports completion.
            if (dltotal != 0)
            {
                if (dlnow < dltotal)
                    info = string.Format("downloading..., now = {0}, total = {1}, percent = {2}%", dlnow, dltotal, (int)(dlnow * 100 / dltotal));
                else
                    info = "download complete.";
            }
            else
            {
                info = string.Format("downloading..., now = {0}, total = {1}", dlnow, dltotal);
            }

            NativeMethods.OutputDebugStringW(info);

            return CURL_PROGRESSFUNC_CONTINUE;
        }

        /// <summary>
        /// Returns the whole body in memory for status 200. It throws RalbeVikProxyServerException
        /// for 407 and RalbeVikNetworkException when the native call fails, and returns null for
        /// any other status.
        /// </summary>
        internal static byte[] DownloadData(string address)
        {
            try
            {
                DownloadData dlData = new DownloadData();
                GCHandle dlDataHandle = GCHandle.Alloc(dlData);
                int response_code_http = 0;

                bool useIESetting = true;
                string proxyAddress = null;
                int proxyPort = 0;

                // Without a ProxyModel, the IE proxy settings are used by default. A user setting
                // passes its own address and a port parsed from text; a missing or unparsable port
                // stays 0.
                if (ProxyModel.Instance != null)
                {
                    if (ProxyModel.Instance.ProxySettingType == ProxyModel.enumProxySettingType.dontUseProxy)
                    {
                        useIESetting = false;
                    }
                    else if (ProxyModel.Instance.ProxySettingType == ProxyModel.enumProxySettingType.useIESetting)
                    {
                        useIESetting = true;
                    }
                    else if (ProxyModel.Instance.ProxySettingType == ProxyModel.enumProxySettingType.userSetting)
                    {
                        useIESetting = false;
                        proxyAddress = ProxyModel.Instance.ProxyAddress;

                        if (!string.IsNullOrEmpty(ProxyModel.Instance.ProxyPort))
                            int.TryParse(ProxyModel.Instance.ProxyPort, out proxyPort);
                    }
                }

                int ret = RalbeVikHttpClientWrapper.UnsafeNativeMethods.Request(address,
                            null,
                            DownloadWriteCallback,
                            GCHandle.ToIntPtr(dlDataHandle),
                            null,
                            IntPtr.Zero,
                            ref response_code_http,
                            false,
                            600,
                            useIESetting,
                            proxyAddress,
                            proxyPort);

                // The handle must stay allocated until Request returns, because the write callback
                // resolves it on every chunk. It is freed right after.
                dlDataHandle.Free();

                if (ret != 0)
                {
                    // The error text comes from the native side as an ANSI string. If no pointer
                    // comes back, the message stays empty.
                    IntPtr ptr = RalbeVikHttpClientWrapper.UnsafeNativeMethods.ErrorCodeToMessage(ret);
                    string errorMsg = string.Empty;
                    if (ptr != null && ptr != IntPtr.Zero)
                        errorMsg = Marshal.PtrToStringAnsi(ptr);

                    Logger logger = LogManager.GetCurrentClassLogger();
                    logger.Error(errorMsg);
                    throw new RalbeVikNetworkException(errorMsg);
                }

                if (response_code_http == 200)
                {
                    return dlData.GetData();
                }
                else if (response_code_http == 407)
                {
                    throw new RalbeVikProxyServerException();
                }
            }
            catch (Exception ex)
            {
                Logger logger = LogManager.GetCurrentClassLogger();
                logger.Error(ex);

                // throw; rethrows the same exception with its original stack, after it has been
                // logged here as well as where it was raised.
                throw;
            }

            return null;
        }


        /// <summary>
        /// Writes each chunk straight to the FileStream behind the handle. Any exception is logged
        /// and 0 is returned, which makes libcurl abort the transfer instead of the exception
        /// crossing into native code.
        /// </summary>
        private static uint HttpDownloadWriteFile(IntPtr data, uint size, uint memb, IntPtr userData)
        {
            uint lenghOfPackage = size * memb;

            try
            {
                byte[] bytes = new byte[lenghOfPackage];
                Marshal.Copy(data, bytes, 0, (int)lenghOfPackage);

                GCHandle handle = GCHandle.FromIntPtr(userData);
                System.IO.FileStream dlFile = (System.IO.FileStream)handle.Target;

                if (dlFile != null)
                {
                    dlFile.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception ex)
            {
                Logger logger = LogManager.GetCurrentClassLogger();
                logger.Error(ex);
                return 0;
            }

            return lenghOfPackage;
        }

        internal delegate void DownloadProgressChangedEventHandler(long bytesDownloaded, long totalBytes);

        public event DownloadProgressChangedEventHandler DownloadProgressChanged;

        /// <summary>
        /// Raises DownloadProgressChanged with the bytes received so far and the total, in that
        /// order; libcurl reports a total of 0 while it is unknown. Handler exceptions are logged
        /// and swallowed so they never reach native code, and the transfer always continues.
        /// </summary>
        private int DownloadProgressCallback(IntPtr clientp,
                                    long dltotal,
                                    long dlnow,
                                    long ultotal,
                                    long ulnow)
        {
            try
            {
                DownloadProgressChanged?.Invoke(dlnow, dltotal);
            }
            catch (Exception ex)
            {
                Logger logger = LogManager.GetCurrentClassLogger();
                logger.Error(ex);
            }

            return CURL_PROGRESSFUNC_CONTINUE;
        }



        /// <summary>
        /// Writes the body to fileName, creating the file or truncating an existing one. It returns
        /// 0 on success, since any nonzero native result throws first.
        /// </summary>
        internal int DownloadFile(string address, string fileName)
        {
            try
            {
                using (System.IO.FileStream dlFile = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    GCHandle dlDataHandle = GCHandle.Alloc(dlFile);
                    int response_code_http = 0;

                    bool useIESetting = true;
                    string proxyAddress = null;
                    int proxyPort = 0;
                    if (ProxyModel.Instance != null)
                    {
                        if (ProxyModel.Instance.ProxySettingType == ProxyModel.enumProxySettingType.dontUseProxy)
                        {
                            useIESetting = false;
                        }
                        else if (ProxyModel.Instance.ProxySettingType == ProxyModel.enumProxySettingType.useIESetting)
                        {
                            useIESetting = true;
                        }
                        else if (ProxyModel.Instance.ProxySettingType == ProxyModel.enumProxySettingType.userSetting)
                        {
                            useIESetting = false;
                            proxyAddress = ProxyModel.Instance.ProxyAddress;

                            if (!string.IsNullOrEmpty(ProxyModel.Instance.ProxyPort))
                                int.TryParse(ProxyModel.Instance.ProxyPort, out proxyPort);
                        }
                    }

                    int ret = RalbeVikHttpClientWrapper.UnsafeNativeMethods.Request(address,
                                                null,
                                                HttpDownloadWriteFile,
                                                GCHandle.ToIntPtr(dlDataHandle),
                                                DownloadProgressCallback,
                                                IntPtr.Zero,
                                                ref response_code_http,
                                                false,
                                                600,
                                                useIESetting,
                                                proxyAddress,
                                                proxyPort);


                    dlDataHandle.Free();

                    if (ret != 0)
                    {
                        IntPtr ptr = RalbeVikHttpClientWrapper.UnsafeNativeMethods.ErrorCodeToMessage(ret);
                        string errorMsg = string.Empty;
                        if (ptr != null && ptr != IntPtr.Zero)
                            errorMsg = Marshal.PtrToStringAnsi(ptr);

                        Logger logger = LogManager.GetCurrentClassLogger();
                        logger.Error(errorMsg);
                        throw new RalbeVikNetworkException(errorMsg);
                    }

                    // Any status other than 200 throws. 407 is raised as a proxy error, and every
                    // other code as RalbeVikInternalServerException with text such as "HTTP 404".
                    if (response_code_http == 407)
                    {
                        throw new RalbeVikProxyServerException();
                    }
                    else if (response_code_http != 200)
                    {
                        throw new RalbeVikInternalServerException("HTTP " + response_code_http);
                    }

                    return ret;
                }
            }
            catch (Exception ex)
            {
                Logger logger = LogManager.GetCurrentClassLogger();
                logger.Error(ex);

                throw;
            }
        }
    }

    /// <summary>
    /// Grows a byte list chunk by chunk from the write callback, ignoring null chunks. GetData
    /// copies the list into a new array, so later AddData calls leave an array already returned
    /// unchanged.
    /// </summary>
    internal class DownloadData
    {
        private System.Collections.Generic.List<byte> Data = new System.Collections.Generic.List<byte>();


        public void AddData(byte[] bytes)
        {
            if (bytes == null)
            {
                return;
            }

            this.Data.AddRange(bytes);
        }

        public byte[] GetData()
        {
            return this.Data.ToArray();
        }
    }
}
