/*
 * Checks a dongle that can hold one of two layouts. After finding, identifying and opening the
 * first key, it reads pages 1 to 3. When page 1 contains the text "Company", it falls back to the
 * page-0 date and count layout used by Dog and returns. Otherwise page 1 holds a stored
 * registration code and a project name, page 2 a packed RDogData record and page 3 two client
 * strings. The code is recomputed with Algorithm.Encrypt and must match before the record's device
 * count and expiry are checked. Each failure sends a step tag plus the native status through the
 * optional mes callback.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace RalnonoDog
{
    public static class Dog2
    {
        public delegate void Mes(String text);
        static int Rtn;
        static int[] keyHandle;        // 用户手中的设备数量为1-8个 
        static int[] keyNum;

        [DllImport(@"Nox2App.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern int NoxFind(UInt32 appID, int[] keyHandle, int[] keyNum);

        [DllImport(@"Nox2App.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern int NoxGetLastError();

        [DllImport(@"Nox2App.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern int NoxGetUID(int keyHandle, StringBuilder uid);

        [DllImport(@"Nox2App.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern int NoxOpen(int keyHandle, byte[] pwd);

        [DllImport(@"Nox2App.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern int NoxClose(int keyHandle);

        [DllImport(@"Nox2App.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern int NoxWriteStorage(int keyHandle, int page, byte[] WData);

        [DllImport(@"Nox2App.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern int NoxReadStorage(int keyHandle, int page, byte[] RData);

        /// <summary>
        /// Optional listener; when null, status tags and exception text are dropped.
        /// </summary>
        public static Mes mes;
        /// <summary>
        /// TypeCode is set only on the registration path, from the record's Code byte.
        /// </summary>
        public static bool Verification(ref int intControlNum, ref string TypeCode, string AppID = "", string key = "")
        {
            try
            {
                if (string.IsNullOrEmpty(AppID))
                {
                    AppID = "00000000";     // 应用程序 ID
                }

                if (string.IsNullOrEmpty(key))
                {
                    key = "YOUR_DONGLE_ADMIN_PASSWORD";       // 超级管理员口令
                }


                Rtn = 0;
                keyHandle = new int[8];
                keyNum = new int[8];

                // 寻找
                UInt32 appid = Convert.ToUInt32(AppID, 16);
                Rtn = NoxFind(appid, keyHandle, keyNum);

                if (Rtn != 0)
                {
                    // The tag and the status are joined with no separator, e.g. tag "1" and Rtn 5
                    // give "15".
                    SendMes("1" + Rtn.ToString());
                    return false;
                }


                StringBuilder uid = new StringBuilder(32);
                Rtn = NoxGetUID(keyHandle[0], uid);

                if (Rtn != 0)
                {
                    SendMes("2" + Rtn.ToString());
                    return false;
                }

                byte[] pwd = System.Text.Encoding.UTF8.GetBytes(key);
                Rtn = NoxOpen(keyHandle[0], pwd);
                if (Rtn != 0)
                {
                    SendMes("3" + Rtn.ToString());
                    return false;

                }
                else
                {

                    byte[] RData1 = new byte[64];
                    byte[] RData2 = new byte[64];
                    byte[] RData3 = new byte[64];

                    // All three pages are read before the layout is chosen, so a failure on any of
                    // them returns false even for the "Company" layout.
                    Rtn = NoxReadStorage(keyHandle[0], 1, RData1);
                    if (Rtn != 0)
                    {
                        SendMes("4" + Rtn.ToString());
                        return false;
                    }
                    Rtn = NoxReadStorage(keyHandle[0], 2, RData2);
                    if (Rtn != 0)
                    {
                        SendMes("5" + Rtn.ToString());
                        return false;
                    }
                    Rtn = NoxReadStorage(keyHandle[0], 3, RData3);
                    if (Rtn != 0)
                    {
                        SendMes("6" + Rtn.ToString());
                        return false;
                    }
                    String Cpu1 = "";
                    String Cpu2 = "";
                    String Year = "";
                    String time="";
                    // The whole page is decoded as ASCII and searched for the marker anywhere in
                    // its 64 bytes.
                    String Company = Unpacking(RData1, 0, RData1.Length);
                    if (Company.Contains("Company"))
                    {
                        // Page 0 is read into the same buffer, replacing the page 1 bytes.
                        Rtn = NoxReadStorage(keyHandle[0], 0, RData1);
                        if (Rtn != 0)
                        {
                            SendMes("6.5" + Rtn.ToString());
                            return false;
                        }
                        string DeviceCount = Unpacking(RData1, 10, 4);

                        intControlNum = Convert.ToInt32(DeviceCount, 16);

                        Rtn = NoxClose(keyHandle[0]);
                        if (Rtn != 0)
                        {
                            SendMes("7" + Rtn.ToString());
                            return false;
                        }
                        Year = Unpacking(RData1, 0, 4);
                        String Month = Unpacking(RData1, 4, 2);
                        String Day1 = Unpacking(RData1, 6, 2);
                         time = Year + "-" + Month + "-" + Day1 + " 23:59:59";
                        int result = DateTime.Compare(Convert.ToDateTime(time), DateTime.Now);
                        if (result < 0)
                        {
                            // Rtn still holds NoxClose's 0 here, so this message is always "80".
                            SendMes("8" + Rtn.ToString());
                            return false;

                        }
                        return true;
                    }
                    // The first 32 bytes hold the stored code as ASCII; bytes 32–63 hold the
                    // project name.
                    Cpu1 = Unpacking(RData1, 0, 32);
                    Cpu2 = UnpackingUTF8(RData1, 32, 32);

                    // A 64-byte page is always long enough for the 17-byte record, so ByteToStruct
                    // does not return null here.
                    DataModel.RDogData sttKey = (DataModel.RDogData)DataEncryption.ByteToStruct(RData2, typeof(DataModel.RDogData));


                    // Page 3 holds the first and second client strings in two 32-byte halves.
                    string f = UnpackingUTF8(RData3, 0, 32);
                    string s = UnpackingUTF8(RData3, 32, 32);

                    TypeCode = sttKey.Code.ToString();

                    String Cpu = "";
                    // Bit 0x40 of the first record byte, the low byte of FunctionBit on
                    // little-endian machines, decides whether FingerPrint.GetSystemDiskNo feeds
                    // the code; otherwise the CPU argument is an empty string.
                    Byte Check = RData2[0];
                    if ((Check & 0x40) == 0x40)
                    {
                        Cpu = FingerPrint.GetSystemDiskNo();
                    }

                    Algorithm m = new Algorithm();
                    // Trailing zero bytes from the fixed-size fields decode to '\0' characters and
                    // encode back as zero bytes, which add and XOR as nothing, so the padding does
                    // not change the code.
                    string SumResult = m.Encrypt(f, s, Cpu2, Cpu);

                    // A code is 19 characters, four groups of four plus three dashes; the
                    // comparison is exact and case-sensitive against uppercase hex.
                    Cpu1 = Cpu1.Substring(0, 19);
                    if (Cpu1.Trim() != SumResult)
                    {
                        SendMes("10" + Rtn.ToString());
                        return false;

                    }
                    // On this path the count and date are binary numbers printed in decimal, e.g.
                    // Time_M = 3 gives "3", which Convert.ToDateTime accepts.
                    intControlNum = sttKey.FaceDeviceNum;
                    Year = sttKey.Time_y.ToString();
                    String Mouth = sttKey.Time_M.ToString();
                    String Day = sttKey.Time_d.ToString();
                    time = Year + "-" + Mouth + "-" + Day + " 23:59:59";
                    int result2 = DateTime.Compare(Convert.ToDateTime(time), DateTime.Now);
                    if (result2 < 0)
                    {
                        SendMes("11" + Rtn.ToString());
                        return false;

                    }
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                if (mes != null)
                {
                    // The full exception text, stack trace included, goes to the listener.
                    mes(ex.ToString());
                }
                return false;
            }
        }
        private static String Unpacking(byte[] BufferRX, int s, int e)
        {
            Byte[] value = new Byte[e];
            Array.ConstrainedCopy(BufferRX, s, value, 0, e);

            return Encoding.ASCII.GetString(value);
        }
        private static String UnpackingUTF8(byte[] BufferRX, int s, int e)
        {
            Byte[] value = new Byte[e];
            Array.ConstrainedCopy(BufferRX, s, value, 0, e);

            // Decodes with the GBK code page, so two-byte Chinese characters survive; a character
            // cut at a field boundary decodes to a replacement character.
            return Encoding.GetEncoding("GBK").GetString(value);
        }
        private static void SendMes(string ret)
        {
            if (mes != null)
            {
                mes(ret);
            }
        }

        private static String REGCODE_AESKey = "YOUR_16B_AES_KEY";//算法key
        private static String REGINFO_AESKey = "YOUR_REGINFO_KEY";//算法key
        /// <summary>
        /// Takes e bytes from offset s and decrypts them with REGCODE_AESKey through
        /// DataEncryption.Decrypt before ASCII decoding.
        /// </summary>
        private static String UnpackingDecrypt(byte[] BufferRX, int s, int e)
        {
            Byte[] value = new Byte[e];
            Array.ConstrainedCopy(BufferRX, s, value, 0, e);
            value = DataEncryption.Decrypt(value, REGCODE_AESKey, ref e);
            Array.ConstrainedCopy(value, s, value, 0, e);
            return Encoding.ASCII.GetString(value);
        }

    }



}
