/*
 * Offers two AES families that both return Base64 text. Encrypt and Decrypt use the key's UTF-8
 * bytes directly and take the IV from the first 16 of those bytes, with CBC and PKCS7 as the
 * defaults. AesEncrypt, AesDecrypt and EncryptToJavaAes derive a 16-byte key by hashing the key
 * string twice with SHA-1 and run ECB with PKCS7. Text is always read and written as UTF-8. Output
 * from one family only decrypts with the matching method of the same family.
 */
using System;
using System.Linq;
using System.Web;
using System.Security.Cryptography;

namespace PrisaLio.API.UploadTask
{
    public class AesEncryption
    {


        /// <summary>
        /// 进行AES加密
        /// </summary>
        /// <param name="plainText">需加密的明文,即原始的字符串</param>
        /// <param name="strKey">加密码，Key值</param>
        /// <param name="mode">系统加密模式</param>
        /// <param name="padding">系统补位方式</param>
        /// <returns>返回加密后的Base64密文</returns>
        public static string Encrypt(string plainText, string strKey, CipherMode mode = CipherMode.CBC, PaddingMode padding = PaddingMode.PKCS7)
        {
            // Empty or null plaintext returns an empty string without encrypting; a missing key
            // throws instead.
            if (string.IsNullOrEmpty(plainText))
                return string.Empty;

            if (string.IsNullOrEmpty(strKey))
                throw new ArgumentException("Key is null.");

            // The key bytes are used as is, so their UTF-8 length must be one AES accepts (16, 24
            // or 32 bytes); a 16-character ASCII key gives a 128-bit key.
            byte[] key = System.Text.Encoding.UTF8.GetBytes(strKey);
            // The IV comes from the key, so Encrypt and Decrypt rebuild the same IV from the same
            // key, and the same key and plaintext always give the same ciphertext.
            byte[] iv = GetIVValueByKey(key); //CBC模式下需要用到

            using (var rijndaelManaged = new RijndaelManaged { Key = key ,IV= iv, KeySize=128, BlockSize=128, Mode=mode, Padding=padding})
            using (var cryptoTransform = rijndaelManaged.CreateEncryptor(key, iv))
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(plainText);
                // PKCS7 always adds padding: a 20-byte input becomes 32 bytes, and a 16-byte input
                // also becomes 32.
                byte[] encrypted = cryptoTransform.TransformFinalBlock(bytes, 0, bytes.Length);

                return Convert.ToBase64String(encrypted);
            }
        }

        /// <summary>
        /// 进行AES解密
        /// </summary>
        /// <param name="encryptedText">AES加密结果的Base64密文</param>
        /// <param name="strKey">加密码，Key值</param>
        /// <param name="mode">系统加密模式</param>
        /// <param name="padding">系统补位方式</param>
        /// <returns>返回解密后的明文,原始字符串</returns>
        public static string Decrypt(string encryptedText, string strKey, CipherMode mode = CipherMode.CBC, PaddingMode padding = PaddingMode.PKCS7)
        {
            if (string.IsNullOrEmpty(encryptedText))
                return string.Empty;

            if (string.IsNullOrEmpty(strKey))
                throw new ArgumentException("Key is null.");

            byte[] key = System.Text.Encoding.UTF8.GetBytes(strKey);
            byte[] iv = GetIVValueByKey(key);//CBC模式下需要用到

            using (var rijndaelManaged = new RijndaelManaged { Key = key, IV = iv, KeySize = 256, BlockSize = 128, Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7})
            using (var cryptoTransform = rijndaelManaged.CreateDecryptor(key, iv))
            {
                // Input that is not valid Base64 throws FormatException, and a wrong key or
                // damaged data throws a CryptographicException; neither is caught here.
                byte[] bytes = Convert.FromBase64String(encryptedText);
                byte[] decrypted = cryptoTransform.TransformFinalBlock(bytes, 0, bytes.Length);

                return System.Text.Encoding.UTF8.GetString(decrypted);
            }
        }


        /// <summary>
        /// 从秘钥中获取偏移量
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private static byte[] GetIVValueByKey(byte[] key)
        {
            // A key shorter than 16 bytes, such as a 10-character ASCII key, cannot supply the IV
            // and throws.
            if (key.Length < 16)
                throw new ArgumentException("无法从Key中获取偏移量!");

            return key.Take(16).ToArray();
        }


        /// <summary>
        /// AES加密方法
        /// </summary>
        /// <param name="str">需要加密的字符串</param>
        /// <param name="key">密钥</param>
        /// <returns>加密后的字符串</returns>
        public static string AesEncrypt(string str, string key)
        {
            byte[] Keys = null;
            using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider()) {
                // SHA-1 of the UTF-8 key gives 20 bytes, and SHA-1 of that digest gives another
                // 20; the first 16 form a 128-bit key. This matches GetKeyBySeed(key, 16), so
                // AesDecrypt can read what this method writes.
                byte[] keyStrBytes_SHA1 = sha1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
                byte[] keyStrBytes_SHA1_SHA1 = sha1.ComputeHash(keyStrBytes_SHA1);
                Keys = keyStrBytes_SHA1_SHA1.Take(16).ToArray();
                
            }
            // The key is hashed before this check, so a null key throws even for empty input;
            // empty or null input returns null, not the empty string that Encrypt returns.
            if (string.IsNullOrEmpty(str))
                return null;
            Byte[] toEncryptArray = System.Text.Encoding.UTF8.GetBytes(str);

            using (RijndaelManaged rm = new RijndaelManaged
            {
                KeySize = 128,
                BlockSize = 128,
                Key = Keys,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            })
            using (ICryptoTransform cTransform = rm.CreateEncryptor())
            {
                // ECB encrypts each 16-byte block on its own and needs no IV.
                Byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

                return Convert.ToBase64String(resultArray, 0, resultArray.Length);
            }
        }

        /// <summary>
        /// AES解密
        /// </summary>
        /// <param name="str">需要解密的字符串</param>
        /// <param name="key">密钥</param>
        /// <returns>解密后的字符串</returns>
        public static string AesDecrypt(string str, string key)
        {
            if (string.IsNullOrEmpty(str))
                return null;
            // Invalid Base64 throws FormatException here, with no catch.
            Byte[] toEncryptArray = Convert.FromBase64String(str);
            using (RijndaelManaged rm = new RijndaelManaged
            {
                Key = GetKeyBySeed(key),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            })
            using (ICryptoTransform cTransform = rm.CreateDecryptor())
            {
                Byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

                return System.Text.Encoding.UTF8.GetString(resultArray);
            }
        }
        /// <summary>
        /// 根据一个key得到对应加密后的key
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="nLen"></param>
        /// <returns></returns>
        public static byte[] GetKeyBySeed(string strKey, int nLen = 16)
        {
            byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(strKey);
            byte[] key = null;

            using (var sha1CryptoServiceProvider = new SHA1CryptoServiceProvider())
            {
                using (var sha1CryptoServiceProvider1 = new SHA1CryptoServiceProvider())
                {
                    var bKeyHash = sha1CryptoServiceProvider1.ComputeHash(sha1CryptoServiceProvider.ComputeHash(keyBytes));
                    key = bKeyHash.Take(nLen).ToArray();

                }
            }
            return key;
        }

        /// <summary>
        /// Same key derivation and ECB/PKCS7 as AesEncrypt, but any exception yields an empty
        /// string rather than propagating.
        /// </summary>
        public static string EncryptToJavaAes(string strCon, string key)
        {
            try
            {
                byte[] bKey = GetKeyBySeed(key, 16);
                // Whitespace-only input such as "   " returns null here, while AesEncrypt would
                // encrypt it.
                if (string.IsNullOrWhiteSpace(strCon))
                {
                    return null;
                }
                Byte[] toEncryptArray = System.Text.Encoding.UTF8.GetBytes(strCon);
                RijndaelManaged rm = new RijndaelManaged
                {
                    Key = bKey,
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.PKCS7
                };

                ICryptoTransform cTransform = rm.CreateEncryptor();
                Byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

                return Convert.ToBase64String(resultArray, 0, resultArray.Length);
            }
            catch
            {
                return "";
            }

        }

    }
}
