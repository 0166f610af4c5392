/*
 * Defines an abstract base exception and five subclasses that separate network, proxy, server, SDK
 * and business failures, so callers can catch one kind or all of them through the base. The
 * network, proxy and server types offer the usual three constructors, while the SDK and business
 * types accept only a message.
 */
using System;

namespace SydaTia.Service
{
    /// <summary>
    /// 业务异常基类。
    /// </summary>
    public abstract class RalbeVikException : Exception
    {
        #region constructors

        /// <summary>
        /// Reachable only through subclass constructors, since the class is abstract.
        /// </summary>
        public RalbeVikException()
        {
        }

        public RalbeVikException(string message)
            : base(message)
        {
        }

        public RalbeVikException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        #endregion
    }

    /// <summary>
    /// 网络连接不可用异常。
    /// </summary>
    public class RalbeVikNetworkException : RalbeVikException
    {
        #region constructors

        public RalbeVikNetworkException()
        {
        }

        public RalbeVikNetworkException(string message)
            : base(message)
        {
        }

        public RalbeVikNetworkException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        #endregion
    }

    /// <summary>
    /// 代理服务器不可用异常。
    /// </summary>
    public class RalbeVikProxyServerException : RalbeVikException
    {
        #region constructors

        public RalbeVikProxyServerException()
        {
        }

        public RalbeVikProxyServerException(string message)
            : base(message)
        {
        }

        public RalbeVikProxyServerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        #endregion
    }

    /// <summary>
    /// 服务器错误异常。
    /// </summary>
    public class RalbeVikInternalServerException : RalbeVikException
    {
        #region constructors

        public RalbeVikInternalServerException()
        {
        }

        public RalbeVikInternalServerException(string message)
            : base(message)
        {
        }

        public RalbeVikInternalServerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        #endregion
    }

    /// <summary>
    /// SDK调用异常。
    /// </summary>
    public class RalbeVikSDKException : RalbeVikException
    {
        /// <summary>
        /// Meeting fills the message with the native SDK error code as a decimal string, and no
        /// inner-exception constructor exists.
        /// </summary>
        public RalbeVikSDKException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// 业务异常。
    /// </summary>
    public class RalbeVikSerivceBizException : RalbeVikException
    {
        /// <summary>
        /// Only a message constructor exists, so no inner exception can be attached.
        /// </summary>
        public RalbeVikSerivceBizException(string message)
            : base(message)
        {
        }
    }
}
