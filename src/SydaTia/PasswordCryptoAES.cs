/*
 * Converts a string to Base64 AES ciphertext and back, using a key built from the UTF-8 bytes of a
 * string literal, ECB mode and PKCS7 padding. Both methods return null for null or empty input and
 * an empty string if anything throws. Callers therefore see no exceptions, and a failure shows up
 * only as an empty string.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace SydaTia
{
    class PasswordCryptoAES
    {
        public static string Encrypt(string toEncrypt)
        {
            try
            {
                if (string.IsNullOrEmpty(toEncrypt))
                    return null;

                var bytes = Encoding.UTF8.GetBytes("YOUR_AES_KEY_16B");

                // Key, mode and padding must match Decrypt; changing any of them here makes
                // existing ciphertext unreadable.
                using (Aes aes = Aes.Create())
                {
                    aes.Key = bytes;
                    aes.Mode = CipherMode.ECB;
                    aes.Padding = PaddingMode.PKCS7;


                    using (ICryptoTransform transform = aes.CreateEncryptor())
                    {
                        byte[] inputbuffer = new UTF8Encoding().GetBytes(toEncrypt);
                        byte[] outputBuffer = transform.TransformFinalBlock(inputbuffer, 0, inputbuffer.Length);

                        return Convert.ToBase64String(outputBuffer, 0, outputBuffer.Length);
                    }
                }
            }
            catch (Exception e)
            {
                return string.Empty;
            }
        }

        public static string Decrypt(string strEncrypted)
        {
            try
            {
                if(string.IsNullOrEmpty(strEncrypted))
                    return null;

                var bytes = Encoding.UTF8.GetBytes("YOUR_AES_KEY_16B");

                using (Aes aes = Aes.Create())
                {
                    
                    aes.Key = bytes;
                    aes.Mode = CipherMode.ECB;
                    aes.Padding = PaddingMode.PKCS7;


                    using (ICryptoTransform transform = aes.CreateDecryptor())
                    {
                        // Invalid Base64 or a padding mismatch throws here and ends in the
                        // empty-string return.
                        byte[] inputbuffer = Convert.FromBase64String(strEncrypted);

                        byte[] decryptedBytes = transform.TransformFinalBlock(inputbuffer, 0, inputbuffer.Length);

                        return Encoding.UTF8.GetString(decryptedBytes);
                    }
                }
            }
            catch (Exception e)
            {
                return string.Empty;
            }
        }



    }
}
