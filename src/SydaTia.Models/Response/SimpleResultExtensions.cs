/*
 * An extension method that turns a SimpleResult into a success flag. A missing response or a
 * non-success status logs an NLog warning and returns false.
 */
namespace SydaTia.Models.Response
{
    public static class SimpleResultExtensions
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 请求是否成功
        /// </summary>
        /// <returns>true: result is not null and its status is "100"</returns>
        public static bool HandleResult(this SimpleResult result)
        {
            if (result == null)
            {
                logger.Warn("no response");
                return false;
            }
            // Status is compared as text, so the enum's numeric value is formatted with ToString
            // first. A status with padding or leading zeros therefore counts as a failure.
            if (result.Status != ((int)RalbeVikResultCode.RALBEVIK_SUCCESS).ToString())
            {
                logger.Warn("status {0}: {1}", result.Status, result.Message);
                return false;
            }
            return true;
        }
    }
}
