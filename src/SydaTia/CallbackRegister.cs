using System.Collections.Generic;

namespace SydaTia
{
    /// <summary>
    /// Registry of the receivers that App notifies when the video SDK calls back
    /// </summary>
    public class CallbackRegister
    {
        private readonly List<ICallbackNotificator> receivers = new List<ICallbackNotificator>();

        public static CallbackRegister Instance { get; } = new CallbackRegister();

        /// <summary>
        /// A copy of the registered receivers (SDK callbacks enumerate it on another thread)
        /// </summary>
        public List<ICallbackNotificator> Receivers
        {
            get
            {
                lock (receivers)
                {
                    return new List<ICallbackNotificator>(receivers);
                }
            }
        }

        public void Register(ICallbackNotificator notificator)
        {
            lock (receivers)
            {
                if (!receivers.Contains(notificator))
                {
                    receivers.Add(notificator);
                }
            }
        }

        public void UnRegister(ICallbackNotificator notificator)
        {
            lock (receivers)
            {
                receivers.Remove(notificator);
            }
        }
    }
}
