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

                using (Aes aes = Aes.Create())
                {
                    aes.Key = bytes;
                    aes.Mode = CipherMode.ECB;
                    aes.Padding = PaddingMode.PKCS7;


                    using (ICryptoTransform transform = aes.CreateEncryptor())
                    {
                        byte[] inputbuffer = new UTF8Encoding().GetBytes(toEncrypt);
                        byte[] outputBuffer = transform.TransformFinalBlock(inputbuffer, 0, inputbuffer.Length);

                        var encrypted = Convert.ToBase64String(outputBuffer, 0, outputBuffer.Length);
                        return encrypted;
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
                        byte[] inputbuffer = Convert.FromBase64String(strEncrypted);

                        byte[] decryptedBytes = transform.TransformFinalBlock(inputbuffer, 0, inputbuffer.Length);

                        var decryptedstring = Encoding.UTF8.GetString(decryptedBytes);

                        return decryptedstring;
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
