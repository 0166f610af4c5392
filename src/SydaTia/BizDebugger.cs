/*
 * Writes timing trace lines to an attached debugger. Each Debug call logs its message with the
 * milliseconds since the previous call, or since construction, and then resets that clock. A
 * prefix of "disable", in any letter case, silences an instance, and the shared Instance is
 * created that way.
 */
using System;

namespace SydaTia
{
    public class BizDebugger
    {
        private DateTime lastTime;

        public BizDebugger()
        {
            lastTime = DateTime.Now;
        }

        public BizDebugger(string prefix)
        {
            lastTime = DateTime.Now;
            _prefix = prefix;
        }

        private string _prefix;

        private static BizDebugger _Instance;

        public static BizDebugger Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new BizDebugger("disable");
                }

                return _Instance;
            }
        }

        public void Debug(string message)
        {
            if (!string.IsNullOrEmpty(_prefix) && _prefix.Equals("disable", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // Elapsed time runs from lastTime. For example, two calls 250 ms apart log the second
            // message followed by ":250". The first call measures from the constructor.
            TimeSpan elapsed = DateTime.Now.Subtract(lastTime);
            String msg = String.Empty;
            if (string.IsNullOrEmpty(_prefix))
            {
                msg = "RalbeVikVideoDebugger: " + message + ":" + elapsed.TotalMilliseconds.ToString() + "\n";
            }
            else
            {
                msg = "RalbeVikVideoDebugger: " + _prefix + "--" + message + ":" + elapsed.TotalMilliseconds.ToString() + "\n";
            }

            System.Diagnostics.Debugger.Log(0, "RalbeVikVideoDebugger", msg);
            lastTime = DateTime.Now;
        }
    }
}
