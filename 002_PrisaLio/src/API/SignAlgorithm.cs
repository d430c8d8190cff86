/*
 * Builds the request signature and offers several MD5 hex helpers that differ in text encoding and
 * letter case. GetMD5Sign is the one ApiParameterSplicing calls: it joins token, body, provider
 * and timestamp into one string with fixed labels and hashes it with UserMd5 (UTF-8 bytes,
 * uppercase hex). GetMD5 uses a named charset with a GB2312 fallback, md5 uses UTF-8, and
 * EncryptMD5, GenerateMD5 and GetStrMd5_32D use Encoding.Default, so non-ASCII input can give
 * different hashes across these helpers. ConvertBinaryToHexValueString gives lowercase hex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Security.Cryptography;
using System.Text;
using PrisaLio.API;
using System.Security.Cryptography.X509Certificates;
using System.IO;

namespace PrisaLio.API
{
    /// <summary>
    /// 签名算法类，用于生成签名
    /// </summary>
    public class SignAlgorithm
    {
        /// <summary>
        /// 获取签名后的字符串
        ///  token+"body"+body	+"provider"+provider	+"timestamp"+"yyyy-MM-dd HH:mm:ss"+"token"+token+token
        /// </summary>
        /// <returns></returns>
        public static string GetMD5Sign (SignModel request)
        {
            // The order and labels are fixed: with token T, body B, provider P and timestamp S the
            // hashed string is TbodyBproviderPtimestampStokenTT, so reordering any step changes
            // every signature.
            string stringSignTemp = request.token + "body" + request.body;//添加body字段
            stringSignTemp = stringSignTemp + "provider" + request.provider;//添加provider字段
            // SignModel's constructor already sets timestamp, so the current-time fallback is used
            // only when a caller has set it to null.
            stringSignTemp = stringSignTemp + "timestamp" + (request.timestamp ?? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));//添加timestamp字段
            stringSignTemp = stringSignTemp + "token" + request.token + request.token;//添加token字段

            return UserMd5(stringSignTemp);
        }


        /// <summary>
        /// 字节数组转小写十六进制字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private static string ConvertBinaryToHexValueString(IEnumerable<byte> bytes)
        {
            StringBuilder stringbuilder = new StringBuilder();
            foreach (byte b in bytes)
            {
                // "x" gives a single digit for bytes below 16, e.g. 0x0A becomes "a", so a leading
                // 0 is added to keep two characters per byte, giving "0a".
                string str = b.ToString("x");
                if (str.Length == 1)
                {
                    stringbuilder.Append("0");
                }
                stringbuilder.Append(str);
            }

            return stringbuilder.ToString();
        }

        /// <summary>
        /// md5 16进制加密
        /// </summary>
        /// <param name="encryptStr"></param>
        /// <param name="charset"></param>
        /// <returns></returns>
        public static string GetMD5(string encryptStr, string charset)
        {
            string retStr;
            MD5CryptoServiceProvider m5 = new MD5CryptoServiceProvider();

            //创建md5对象
            byte[] inputBytes;
            byte[] outputBytes;

            //使用指定编码方式把字符串转化为字节数组，失败时使用GB2312
            try
            {
                // Encoding.GetEncoding throws for an unknown charset name, and that case falls
                // back to GB2312 bytes.
                inputBytes = Encoding.GetEncoding(charset).GetBytes(encryptStr);
            }
            catch (Exception)
            {
                inputBytes = Encoding.GetEncoding("GB2312").GetBytes(encryptStr);
            }
            outputBytes = m5.ComputeHash(inputBytes);
            m5.Clear();

            // BitConverter.ToString yields dash-separated uppercase pairs such as "0A-1B-...";
            // dropping the dashes leaves 32 hex characters for the 16-byte hash.
            retStr = System.BitConverter.ToString(outputBytes);
            retStr = retStr.Replace("-", "").ToUpper();
            return retStr;
        }


        public static string md5(string str)
        {
            try
            {
                // Create an md5 sum string of this string
                System.Security.Cryptography.MD5CryptoServiceProvider md5 =
                  new System.Security.Cryptography.MD5CryptoServiceProvider();
                // Use UTF8 to get the raw bytes, since a strings are Unicode by nature 
                // and can't be md5'd directly, and UTF8 doesn't truncate any characters
                byte[] data = System.Text.Encoding.UTF8.GetBytes(str);
                byte[] hash = md5.ComputeHash(data);
                md5.Clear();
                string ret = "";
                for (int i = 0; i < hash.Length; i++)
                    ret += hash[i].ToString("X").PadLeft(2, '0');
                return ret.ToUpper();
                
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // On any exception the input is returned unchanged, so the result is not always a
                // hash.
                return str;
            }

        }


        /// <summary>
        /// 字符串加密成MD5 2
        /// </summary>
        /// <param name="str">待加密的字符串</param>
        /// <returns>字符串加密成32位大写的MD5</returns>
        public static string EncryptMD5(string str)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            // Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on .NET
            // Core, so the bytes hashed for non-ASCII text depend on the runtime.
            byte[] b = md5.ComputeHash(Encoding.Default.GetBytes(str));

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < b.Length; i++)
            {
                sb.Append(b[i].ToString("X2"));
            }

            return sb.ToString();

        }

        /// <summary>
        /// 加密码 3
        /// </summary>
        /// <param name="txt"></param>
        /// <returns></returns>
        public static string GenerateMD5(string txt)
        {
            using (MD5 mi = MD5.Create())
            {
                byte[] buffer = Encoding.Default.GetBytes(txt);
                //开始加密
                byte[] newBuffer = mi.ComputeHash(buffer);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < newBuffer.Length; i++)
                {
                    // Lowercase "x2" pairs are joined and then upper-cased, giving the same text
                    // as "X2" would.
                    sb.Append(newBuffer[i].ToString("x2"));
                }
                return sb.ToString().ToUpper();
            }
        }


        /// <summary>
        /// 加密码 4
        /// </summary>
        /// <param name="ConvertString"></param>
        /// <returns></returns>
        public static string GetStrMd5_32D(string ConvertString)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // Same dash-stripping as GetMD5, so the result is 32 uppercase hex characters.
            string t2 = BitConverter.ToString(md5.ComputeHash(Encoding.Default.GetBytes(ConvertString)));
            t2 = t2.Replace("-", "");
            return t2;
        }

        /// <summary>
        /// UTF8编码后计算MD5，返回大写十六进制字符串
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static string UserMd5(string str)
        {
            string pwd = "";
            //创建md5对象
            MD5 md5 = MD5.Create();
            //加密
            byte[] s = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
            //循环遍历哈希数据的每个字节并格式化为十六进制字符串
            for (int i = 0; i < s.Length; i++)
            {
                // "X2" gives two uppercase digits per byte, so the 16-byte MD5 becomes 32
                // characters; this string is the signature sent with each upload.
                pwd = pwd + s[i].ToString("X2");
            }
            return pwd;

        }
    }
}
