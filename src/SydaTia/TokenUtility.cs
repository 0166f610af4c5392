using SydaTia.Models.Request;

namespace SydaTia
{
    public static class TokenUtility
    {
        /// <summary>
        /// Create MD5 from string (same rule as BaseTokenDataModel.MD5Hash)
        /// </summary>
        /// <param name="text">text to hash</param>
        /// <returns>lower 32 char MD5 hash</returns>
        public static string MD5Hash(string text)
        {
            return BaseTokenDataModel.MD5Hash(text);
        }
    }
}
