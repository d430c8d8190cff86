/*
 * Gathers static helpers for the dongle checks: AES-128 in ECB mode with zero padding and UTF-8
 * keys, mapping a byte buffer onto a sequential struct through unmanaged memory, and reading
 * processor identity from WMI Win32_Processor. GetCpuId walks several properties and stops at the
 * first non-empty one, falling back to name or manufacturer plus clock speed. GetCpuID reads
 * ProcessorId alone and turns errors into an empty string.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Management;

namespace RalnonoDog
{
    public class DataEncryption
    {

        /// <summary>
        /// 根据指定密匙AES解密数据
        /// </summary>
        /// <param name="toEncryptArray">密文</param>
        /// <param name="key">AES密匙</param>
        /// <param name="len">待解密数据长度</param>
        /// <returns>明文</returns>
        public static byte[] Decrypt(byte[] toEncryptArray, string key, ref int len)
        {
            try
            {
                // Only the first len bytes are decrypted, so len must be a multiple of 16 and no
                // larger than the input.
                byte[] decStr = new byte[len];
                Array.Copy(toEncryptArray, 0, decStr, 0, len);
                byte[] keyArray = Encoding.UTF8.GetBytes(key);
                var rDel = Aes.Create();
                rDel.KeySize = 128;
                rDel.Key = keyArray;
                rDel.Mode = CipherMode.ECB;
                rDel.Padding = PaddingMode.Zeros;
                var cTransform = rDel.CreateDecryptor();
                byte[] result = cTransform.TransformFinalBlock(decStr, 0, len);
                // With zero padding nothing is stripped, so len comes back unchanged and the
                // plaintext keeps any zero fill.
                len = result.Length;
                // The plaintext is returned at the start of a fresh 8000-byte buffer; callers must
                // use len, not the array length.
                toEncryptArray = new byte[8000];
                Array.ConstrainedCopy(result, 0, toEncryptArray, 0, len);
                return toEncryptArray;
            }
            catch (Exception)
            {
                // On any exception the original array comes back and len keeps its value.
                return toEncryptArray;
            }
        }

        /// <summary>
        /// 根据指定密匙AES加密数据
        /// </summary>
        /// <param name="value">明文</param>
        /// <param name="key">AES密匙</param>
        /// <param name="len">数据长度</param>
        /// <returns>密文</returns>
        public static byte[] Encrypt(byte[] value, string key, int len)
        {
            byte[] keyArray = Encoding.UTF8.GetBytes(key);
            var rDel = Aes.Create();
            rDel.KeySize = 128;
            rDel.Key = keyArray;
            rDel.Mode = CipherMode.ECB;
            rDel.Padding = PaddingMode.Zeros;
            var cTransform = rDel.CreateEncryptor();
            // Output length is len rounded up to a multiple of 16.
            byte[] result = cTransform.TransformFinalBlock(value, 0, len);
            return result;
        }

        /// <summary>
        ///字节数组 转换结构体
        /// </summary>
        /// <param name="bytes">字节数组</param>
        /// <param name="type">结构体类型</param>
        /// <returns></returns>
        public static object ByteToStruct(byte[] bytes, Type type)
        {
            int size = Marshal.SizeOf(type);
            // Returns null for a buffer shorter than the marshalled size; extra bytes are ignored.
            if (size > bytes.Length)
            {
                return null;
            }

            // Bytes are copied into unmanaged memory because PtrToStructure reads from a pointer,
            // not from a managed array.
            IntPtr structPtr = Marshal.AllocHGlobal(size);
            Marshal.Copy(bytes, 0, structPtr, size);
            object obj = Marshal.PtrToStructure(structPtr, type);
            Marshal.FreeHGlobal(structPtr);
            return obj;
        }

        /// <summary>
        /// 获取到CPU序列号
        /// </summary>
        /// <returns></returns>
        public static string GetCpuId()
        {

            String strCpuId = identifier("Win32_Processor", "UniqueId");
            if (strCpuId == "")
            {
                // Falls through only when UniqueId is empty on every processor instance.
                strCpuId = identifier("Win32_Processor", "ProcessorId");

                if (strCpuId == "")
                {
                    strCpuId = identifier("Win32_Processor", "Name");

                    if (strCpuId == "")
                    {
                        strCpuId = identifier("Win32_Processor", "Manufacturer");
                    }
                    // The clock speed is appended only on this fallback path, e.g. a name "X" with
                    // 2400 gives "X2400".
                    strCpuId += identifier("Win32_Processor", "MaxClockSpeed");
                }
            }

            return strCpuId;
        }

        private static String identifier(String wmiClass, String wmiProperty)
        {
            String result = "";
            ManagementClass mc = new ManagementClass(wmiClass);
            var moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                // Takes the first instance whose property exists; a null value throws inside the
                // try and the next instance is tried. An empty string is returned when none
                // qualifies.
                if (result == "")
                {
                    try
                    {
                        result = mo[wmiProperty].ToString();
                        break;
                    }
                    catch
                    {
                    }
                }

            }
            return result;
        }


        public static string GetCpuID()
        {
            try
            {
                var mc = new ManagementClass("Win32_Processor");
                var moc = mc.GetInstances();
                string strid = null;
                foreach (ManagementObject mo in moc)
                {
                    // Only the first processor instance is read; a null value or a WMI error
                    // yields "", and no instances yields null.
                    strid = mo.Properties["ProcessorId"].Value.ToString();
                    break;
                }
                return strid;
            }
            catch
            {
                return "";
            }
        }

    }
}
