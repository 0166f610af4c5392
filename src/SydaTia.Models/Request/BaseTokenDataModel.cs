/*
 * Builds the request token shared by the request models. Each read of Token takes a fresh,
 * strictly increasing tick value from GetActiveTimeStamp and hashes "login|hashed password|ticks"
 * with MD5Hash. It keeps that tick value so TimeStamp can report it. GetActiveTimeStamp and
 * MD5Hash are static, and models that do not inherit this class also call them. The tick counter
 * is one static field shared by every instance and thread.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;

namespace SydaTia.Models.Request
{
    public class BaseTokenDataModel
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Seeded with the UTC ticks at type load. Only GetActiveTimeStamp changes it, and only
        /// upward.
        /// </summary>
        private static long lastTimeStamp = DateTime.UtcNow.Ticks;

        /// <summary>
        /// Null until Token is first read; each later read overwrites it.
        /// </summary>
        private string stamp;

        /// <summary>
        /// Create MD5 from string
        /// </summary>
        /// <param name="text">text to hash</param>
        /// <returns>lower 32 char MD5 hash</returns>
        public static string MD5Hash(string text)
        {
            try
            {
                using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                {
                    // Gives 32 lowercase hex digits: BitConverter prints the 16 hash bytes as
                    // "XX-XX-…", and the dashes are then removed.
                    return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", String.Empty).ToLower();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            // Reached only after an exception, for example on null text, so callers must handle
            // null.
            return null;
        }

        #region Constructors

        public BaseTokenDataModel() { }

        public BaseTokenDataModel(string userName, string hashedPassword)
        {
            this.LoginName = userName;
            this.HashedPassword = hashedPassword;
        }

        #endregion

        #region Properties

        public string LoginName { get; set; }

        /// <summary>
        /// Being private, it is left out of default JSON serialization and reaches the server only
        /// inside the hash.
        /// </summary>
        private string HashedPassword { get; set; }

        #endregion Properties

        #region Functions

        public static long GetActiveTimeStamp()
        {
            // Compare-and-swap loop: if another thread moved lastTimeStamp between the read and
            // the swap, the exchange fails and the loop retries with the newer value.
            while (true)
            {
                var originalTimeStamp = lastTimeStamp;
                // Forces a strict increase within one tick: with last 1000 and clock 1000 the
                // result is 1001.
                var currentTimeStamp = Math.Max(DateTime.UtcNow.Ticks, originalTimeStamp + 1);

                if (Interlocked.CompareExchange(ref lastTimeStamp, currentTimeStamp,
               originalTimeStamp) == originalTimeStamp)
                    return currentTimeStamp;
            }
        }

        public string Token
        {
            get
            {
                // The stamp is stored before hashing so TimeStamp matches the token just returned;
                // read Token first, then TimeStamp.
                stamp = GetActiveTimeStamp().ToString();
                return MD5Hash(string.Format("{0}|{1}|{2}",
                    this.LoginName, this.HashedPassword, stamp));
            }
        }

        public string TimeStamp
        {
            get
            {
                return stamp;
            }
        }

        #endregion Functions
    }
}
