/*
 * Encrypts text with DES and writes the cipher bytes as uppercase hex, and reverses both steps to
 * decrypt. CreateDES derives the same DES key and IV from a given key string every time, so a
 * given text and key always produce the same hex.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Common
{
    /// <summary>
    /// 字符串加密解密
    /// </summary>
    public class EnDeStr
    {
        /// <summary>
        /// DES加密，结果为十六进制字符串，可直接放在URL上
        /// </summary>
        /// <param name="text">明文</param>
        /// <param name="key">密钥</param>
        /// <returns>密文</returns>
        public static string EncryptDES(string text, string key)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            using (DES des = CreateDES(key))
            {
                // With the default CBC mode and PKCS7 padding, the output is rounded up to whole
                // 8-byte blocks: a 5-byte text gives 8 bytes, which is 16 hex characters.
                data = des.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
            }
            StringBuilder sb = new StringBuilder();
            foreach (byte b in data)
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// DES解密
        /// </summary>
        /// <param name="text">十六进制密文</param>
        /// <param name="key">密钥</param>
        /// <returns>明文</returns>
        public static string DecryptDES(string text, string key)
        {
            // Each byte takes two hex characters. With an odd length, the integer division drops
            // the last character, and a non-hex pair makes Convert.ToByte throw.
            byte[] data = new byte[text.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
            }
            using (DES des = CreateDES(key))
            {
                data = des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
            }
            return Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// 由密钥字符串的MD5生成DES的Key（前8字节）和IV（后8字节）
        /// </summary>
        private static DES CreateDES(string key)
        {
            byte[] hash;
            using (MD5 md5 = MD5.Create())
            {
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            byte[] rgbKey = new byte[8];
            byte[] rgbIV = new byte[8];
            // MD5 yields 16 bytes; the first 8 become the key and the last 8 become the IV.
            Array.Copy(hash, 0, rgbKey, 0, 8);
            Array.Copy(hash, 8, rgbIV, 0, 8);
            DES des = DES.Create();
            des.Key = rgbKey;
            des.IV = rgbIV;
            return des;
        }
    }
}
