/*
 * Builds a registration code from two client strings, a project name and a CPU string. Each input
 * is turned into bytes, and a one-byte XOR checksum is taken of each. Long inputs are folded to 16
 * bytes, and all four are XORed into the shared 16-byte Values buffer. The first four bytes are
 * then offset by the checksums plus small constants. The buffer is AES-encrypted with
 * REGCODE_AESKey, and the first 16 hex digits of the ciphertext come back as four dash-separated
 * groups. Values is instance state that every Encrypt call rebuilds, so concurrent callers must
 * not share one instance.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace RalnonoDog
{
    public class Algorithm
    {
        private string REGCODE_AESKey = "YOUR_16B_AES_KEY";//算法key
        private string REGINFO_AESKey = "YOUR_REGINFO_KEY";//算法key

        /// <summary>
        /// Working buffer that Get2Buf XORs into; at 16 bytes it is exactly one AES block, so the
        /// ciphertext is also 16 bytes, or 32 hex digits.
        /// </summary>
        private Byte[] Values = new Byte[16];

        /// <summary>
        /// 系统验证码生成
        /// </summary>
        /// <param name="FirstClient">第一客户端地址</param>
        /// <param name="SecondClient">第二客户端地址</param>
        /// <param name="ProjectName">注册厂商</param>
        /// <param name="CPUCode">cpu序列号</param>
        /// <returns></returns>
        public String Encrypt(String FirstClient, String SecondClient, String ProjectName, String CPUCode)
        {
            Byte FirstClient_Sum;
            Byte SecondClient_Sum;
            Byte ProjectName_Sum;
            Byte CPUCode_Sum;

            Byte[] First_Value;
            Byte[] Second_Value;
            Byte[] ProjectName_Value;
            Byte[] CPUCode_Value;

            string DisplayCode = "";

            // Reset so that bytes from an earlier call do not carry into this code.
            Values = new Byte[16];

            First_Value = Encoding.Default.GetBytes(FirstClient);
            Second_Value = Encoding.Default.GetBytes(SecondClient);
            ProjectName_Value = Encoding.Default.GetBytes(ProjectName);
            CPUCode_Value = Encoding.Default.GetBytes(CPUCode);

            // Checksums are taken over the whole encoded inputs before folding, and each sum
            // variable is filled from a different input than its name: FirstClient_Sum comes from
            // SecondClient's bytes, and so on; changing this pairing changes every generated code.
            FirstClient_Sum = GetCS1(Second_Value);
            SecondClient_Sum = GetCS1(CPUCode_Value);
            ProjectName_Sum = GetCS1(ProjectName_Value);
            CPUCode_Sum = GetCS1(First_Value);

            // CPUCode_Value is not folded, so only its first 16 bytes reach Values through
            // Get2Buf; the rest count only through its checksum.
            ProjectName_Value = GetBufTo16(ProjectName_Value);
            First_Value = GetBufTo16(First_Value);
            Second_Value = GetBufTo16(Second_Value);

            // XOR is commutative, so the order of these four calls does not change Values.
            Get2Buf(ProjectName_Value);
            Get2Buf(CPUCode_Value);
            Get2Buf(Second_Value);
            Get2Buf(First_Value);

            // Example: Values[0] = 0xFE and FirstClient_Sum = 0x01 give 0xFE + 0x01 + 1 = 0x100,
            // which the mask turns into 0x00.
            Values[0] = Convert.ToByte((Values[0] + FirstClient_Sum + 1) & 0xff);
            Values[1] = Convert.ToByte((Values[1] + SecondClient_Sum + 3) & 0xff);
            Values[2] = Convert.ToByte((Values[2] + ProjectName_Sum + 4) & 0xff);
            Values[3] = Convert.ToByte((Values[3] + CPUCode_Sum + 5) & 0xff);

            byte[] code = Encrypt(Values, REGCODE_AESKey); //AES加密

            string cod = byteToHexStr(code);
            DisplayCode = cod;
            // Keeps only the first 16 of the 32 hex digits, e.g. "1A2B-3C4D-5E6F-7081".
            cod = string.Format("{0}-{1}-{2}-{3}", DisplayCode.Substring(0, 4), DisplayCode.Substring(4, 4), DisplayCode.Substring(8, 4), DisplayCode.Substring(12, 4));
            return cod;
        }

        //计算校验字节
        private byte GetCS1(byte[] data)
        {
            // XOR of every byte, e.g. {0x31, 0x32} gives 0x03; trailing zero bytes leave it
            // unchanged.
            byte SumResult = 0;

            if (data.Length == 0)
                return 0;

            for (int i = 0; i < data.Length; i++)
            {
                SumResult = Convert.ToByte(SumResult ^ data[i]);
            }
            return SumResult;
        }

        /// <summary>
        /// 获得数组前16位和后位
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private Byte[] GetBufTo16(Byte[] data)
        {
            // Adds bytes 16 to 31 onto bytes 0 to 15 in place, modulo 256, and ignores anything
            // past byte 31. The array keeps its full length, so callers rely on Get2Buf reading
            // only the first 16 bytes. Example: a 20-byte input adds data[16..19] into data[0..3].
            int Len = data.Length;

            if (Len <= 16)
            {
                return data;
            }
            else
                Len -= 16;

            if (Len > 16)
                Len = 16;

            for (int i = 0; i < Len; i++)
            {
                data[i] = Convert.ToByte((data[i] + data[i + 16]) & 0xff);
            }
            return data;
        }


        //与公共密匙异或获得注册码
        private void Get2Buf(Byte[] data)
        {
            // Inputs shorter than 16 bytes leave the higher Values bytes as they were.
            int Len = data.Length;
            if (Len > 16)
                Len = 16;

            for (int i = 0; i < Len; i++)
            {
                Values[i] = Convert.ToByte(Values[i] ^ data[i]);
            }
        }

        private string byteToHexStr(byte[] bytes)
        {
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Two uppercase hex digits per byte; a null array gives an empty string.
                    returnStr += bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }

        /// <summary>
        /// HEX格式转换成字节数组
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        protected static byte[] HexToBytes(string hexString)
        {
            if (hexString.Length == 0)
                return new byte[0];
            int l = hexString.Length;
            // With an odd length the last character is dropped; a non-hex pair throws
            // FormatException.
            if (l % 2 != 0)
            {
                l--;
            }
            byte[] returnBytes = new byte[l / 2];
            for (int i = 0; i < returnBytes.Length; i++)
            {
                string temp = hexString.Substring(i * 2, 2);
                if (temp.Length == 2)
                    returnBytes[i] = Convert.ToByte(temp, 16);
            }
            return returnBytes;
        }

        /// <summary>
        /// 根据指定密匙AES加密数据
        /// </summary>
        /// <param name="toEncrypt">明文</param>
        /// <param name="key">AES密匙</param>
        /// <returns>密文</returns>
        protected static byte[] Encrypt(byte[] toEncrypt, string key)
        {

            // The key bytes come from Encoding.Default, so the key string must encode to exactly
            // 16 bytes, or setting Key throws. Zero padding fills the input up to a multiple of
            // 16, so a 16-byte input gives 16 bytes of output.
            byte[] keyArray = Encoding.Default.GetBytes(key);
            var rDel = Aes.Create();
            rDel.KeySize = 128;
            rDel.Key = keyArray;
            rDel.Mode = CipherMode.ECB;
            rDel.Padding = PaddingMode.Zeros;
            var cTransform = rDel.CreateEncryptor();
            return cTransform.TransformFinalBlock(toEncrypt, 0, toEncrypt.Length);
        }
    }
}
