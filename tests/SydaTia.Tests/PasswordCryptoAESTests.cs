using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// The SDK password arrives AES-128-ECB encrypted (getLoginInfoByUserAndSite) and is decrypted before the SDK login.
    /// </summary>
    public class PasswordCryptoAESTests
    {
        [Fact]
        public void EncryptsWithTheSharedKeyAndDecryptsBack()
        {
            // computed independently (python cryptography, AES-128-ECB, PKCS7, key "YOUR_AES_KEY_16B")
            Assert.Equal("DLas8XFwYDJJZNrUeBQHdQ==", PasswordCryptoAES.Encrypt("会议-secret"));
            Assert.Equal("会议-secret", PasswordCryptoAES.Decrypt("DLas8XFwYDJJZNrUeBQHdQ=="));
        }

        [Fact]
        public void EmptyInputGivesNullAndGarbageGivesEmpty()
        {
            // Empty or null input returns null rather than throwing.
            Assert.Null(PasswordCryptoAES.Encrypt(""));
            Assert.Null(PasswordCryptoAES.Decrypt(null));
            // Input that is not valid Base64 gives an empty string, so callers must check for both
            // null and empty.
            Assert.Equal(string.Empty, PasswordCryptoAES.Decrypt("not base64!"));
        }
    }
}
