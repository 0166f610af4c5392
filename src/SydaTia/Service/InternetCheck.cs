/*
 * Offers two connectivity probes: a query of the Windows connection state through wininet, and an
 * ICMP ping to a host name or IP address that counts as reachable only on a successful reply.
 */
using System;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;

namespace SydaTia.Service
{
    public class InternetCheck
    {
        /// <summary>
        /// 判断是否联网【重载】。
        /// </summary>
        /// <param name="Description"></param>
        /// <param name="ReservedValue"></param>
        /// <returns></returns>
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(int Description, int ReservedValue);

        /// <summary>
        /// 判断网络是否正常
        /// </summary>
        /// <returns>true:联网，false:未联网</returns>
        public static bool IsConnectInternet()
        {
            return InternetGetConnectedState(0, 0);
        }

        /// <summary>
        /// 判断网络是否正常[重载]
        /// </summary>
        /// <param name="strIpOrDName">IP或者域名</param>
        /// <returns>可以连接，返回true，无法连接，则返回false</returns>
        public static bool PingIpOrDomainName(string strIpOrDName)
        {
            // Any exception from Ping, such as a host name that cannot be resolved, yields false
            // instead of propagating.
            try
            {
                using (Ping objPingSender = new Ping())
                {
                    PingOptions objPinOptions = new PingOptions();
                    objPinOptions.DontFragment = true;
                    // The payload is empty, so the echo request carries zero data bytes, and
                    // DontFragment keeps the packet from being split on the way.
                    string data = "";
                    byte[] buffer = Encoding.UTF8.GetBytes(data);

                    //设置超时时间为120毫秒
                    int intTimeout = 120;
                    // A reply slower than 120 ms comes back with a TimedOut status rather than
                    // throwing, so it returns false.
                    PingReply pr = objPingSender.Send(strIpOrDName, intTimeout, buffer, objPinOptions);
                    string strInfo = pr.Status.ToString();
                    // The status is compared by its enum name, so only IPStatus.Success counts as
                    // reachable.
                    if (strInfo == "Success")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
