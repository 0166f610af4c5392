using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using static SydaTia.RalbeVikHttpClientWrapper.UnsafeNativeMethods;

namespace SydaTia.Service
{
    /// <summary>
    /// 平台 Web API 调用：地址为 Config.APIBaseUrl + "/" + path，JSON 按 JsonConvert.DefaultSettings 收发。
    /// 传输错误、代理认证(407)、其它非 200 状态分别抛出 RalbeVikNetworkException、RalbeVikProxyServerException、RalbeVikInternalServerException。
    /// </summary>
    /// <typeparam name="T">响应类型</typeparam>
    public class BaseService<T> : IDisposable
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 请求超时（秒）。
        /// </summary>
        private const int RequestTimeout = 30;

        /// <summary>
        /// A static reference keeps the delegate alive while native code holds its pointer.
        /// </summary>
        private static HttpWriteCallback WriteCallback = new HttpWriteCallback(HttpWriteBuffer);

        private delegate int NativeCall(IntPtr userData, ref int httpCode, bool useIESetting, string proxyAddress, int proxyPort);

        private readonly string url;

        #region Constructors

        /// <param name="path">相对路径，如 "appapi/cancelConf"</param>
        public BaseService(string path)
        {
            this.url = Config.APIBaseUrl.TrimEnd('/') + "/" + path;
        }

        #endregion

        #region Functions

        /// <summary>
        /// POST JSON，返回反序列化的结果。
        /// </summary>
        public T PostData(object data)
        {
            return Deserialize(PostDataEx(data));
        }

        /// <summary>
        /// POST JSON，返回原始响应文本。
        /// </summary>
        public string PostDataEx(object data)
        {
            string json = JsonConvert.SerializeObject(data);
            // The true flag goes together with the JSON body, while GetData passes false and no
            // body.
            return Execute((IntPtr userData, ref int httpCode, bool useIESetting, string proxyAddress, int proxyPort) =>
                Request(url, json, WriteCallback, userData, null, IntPtr.Zero, ref httpCode, true, RequestTimeout, useIESetting, proxyAddress, proxyPort));
        }

        /// <summary>
        /// GET，参数为序列化后 JSON 的顶层成员组成的查询串（序列化顺序保证 token 先于 timeStamp 生成）。
        /// </summary>
        public T GetData(object data)
        {
            string address = url + ToQuery(data);
            return Deserialize(Execute((IntPtr userData, ref int httpCode, bool useIESetting, string proxyAddress, int proxyPort) =>
                Request(address, null, WriteCallback, userData, null, IntPtr.Zero, ref httpCode, false, RequestTimeout, useIESetting, proxyAddress, proxyPort)));
        }

        /// <summary>
        /// 以 multipart/form-data 上传文件（带 loginName/token/timeStamp）。
        /// </summary>
        public T UploadFile(Stream stream, string loginName, string token, string timeStamp)
        {
            byte[] bytes;
            using (MemoryStream memory = new MemoryStream())
            {
                // The whole stream is buffered from its current position, so large files are held
                // fully in memory.
                stream.CopyTo(memory);
                bytes = memory.ToArray();
            }

            // Pinned so the address handed to Upload stays fixed. It is freed only after Execute
            // has returned.
            GCHandle dataHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                return Deserialize(Execute((IntPtr userData, ref int httpCode, bool useIESetting, string proxyAddress, int proxyPort) =>
                    Upload(url, loginName, token, timeStamp, dataHandle.AddrOfPinnedObject(), (uint)bytes.Length,
                        WriteCallback, userData, ref httpCode, RequestTimeout, useIESetting, proxyAddress, proxyPort)));
            }
            finally
            {
                dataHandle.Free();
            }
        }

        public void Dispose()
        {
            // 每次调用自行释放本地资源，实例不持有资源。
        }

        private string Execute(NativeCall call)
        {
            bool useIESetting = true;
            string proxyAddress = null;
            int proxyPort = 0;

            if (ProxyModel.Instance != null)
            {
                if (ProxyModel.Instance.ProxySettingType == ProxyModel.enumProxySettingType.dontUseProxy)
                {
                    useIESetting = false;
                }
                else if (ProxyModel.Instance.ProxySettingType == ProxyModel.enumProxySettingType.userSetting)
                {
                    useIESetting = false;
                    proxyAddress = ProxyModel.Instance.ProxyAddress;

                    if (!string.IsNullOrEmpty(ProxyModel.Instance.ProxyPort))
                        int.TryParse(ProxyModel.Instance.ProxyPort, out proxyPort);
                }
            }

            DownloadData received = new DownloadData();
            // Freed in finally, so the handle is released even if the call throws.
            GCHandle receivedHandle = GCHandle.Alloc(received);
            int httpCode = 0;
            int ret;
            try
            {
                ret = call(GCHandle.ToIntPtr(receivedHandle), ref httpCode, useIESetting, proxyAddress, proxyPort);
            }
            finally
            {
                receivedHandle.Free();
            }

            // Checks run in this order: transport error first, then 407, then any other non-200
            // code.
            if (ret != 0)
            {
                IntPtr ptr = ErrorCodeToMessage(ret);
                string errorMsg = ptr != IntPtr.Zero ? Marshal.PtrToStringAnsi(ptr) : string.Empty;
                logger.Error("{0}: {1}", url, errorMsg);
                throw new RalbeVikNetworkException(errorMsg);
            }

            if (httpCode == 407)
            {
                logger.Error("{0}: HTTP 407", url);
                throw new RalbeVikProxyServerException();
            }

            if (httpCode != 200)
            {
                logger.Error("{0}: HTTP {1}", url, httpCode);
                throw new RalbeVikInternalServerException("HTTP " + httpCode);
            }

            // The response is always decoded as UTF-8.
            return Encoding.UTF8.GetString(received.GetData());
        }

        private T Deserialize(string text)
        {
            try
            {
                // Only JsonException is wrapped. Transport errors reach the caller unchanged from
                // Execute.
                return JsonConvert.DeserializeObject<T>(text);
            }
            catch (JsonException ex)
            {
                logger.Error(ex, url);
                throw new RalbeVikInternalServerException(ex.Message, ex);
            }
        }

        private static string ToQuery(object data)
        {
            if (data == null)
            {
                return string.Empty;
            }

            JObject json;
            // DateParseHandling.None keeps date strings exactly as serialized instead of
            // reformatting them.
            using (JsonTextReader reader = new JsonTextReader(new StringReader(JsonConvert.SerializeObject(data))) { DateParseHandling = DateParseHandling.None })
            {
                json = JObject.Load(reader);
            }

            // Names starting with "$" and null values are dropped, and strings are sent unquoted.
            // Example: {"token":"a b","n":1,"x":null} gives "?token=a%20b&n=1".
            string query = string.Join("&", json.Properties()
                .Where(p => !p.Name.StartsWith("$") && p.Value.Type != JTokenType.Null)
                .Select(p => Uri.EscapeDataString(p.Name) + "=" +
                    Uri.EscapeDataString(p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None))));

            // With no remaining members, no "?" is appended.
            return query.Length == 0 ? string.Empty : "?" + query;
        }

        private static uint HttpWriteBuffer(IntPtr data, uint size, uint memb, IntPtr userData)
        {
            uint length = size * memb;
            byte[] bytes = new byte[length];
            Marshal.Copy(data, bytes, 0, (int)length);

            ((DownloadData)GCHandle.FromIntPtr(userData).Target).AddData(bytes);

            return length;
        }

        #endregion
    }
}
