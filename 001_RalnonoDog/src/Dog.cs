/*
 * Checks a USB dongle through the native Nox2App.dll. It finds keys for an application ID, reads
 * the first key's UID, opens that key with a password and reads storage page 0. An ASCII expiry
 * date and a hex device count are then taken from fixed offsets on that page. Verification returns
 * true only when every native call returns 0 and the expiry day has not passed; any exception
 * gives false. Handles and the status code live in static fields, so concurrent calls share them.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;


namespace RalnonoDog
{
    public static class Dog
    {
        /// <summary>
        /// Status of the last native call; 0 means success and every check below stops on anything
        /// else.
        /// </summary>
        static int Rtn;
        /// <summary>
        /// Filled by NoxFind; only element 0, the first key found, is used.
        /// </summary>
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
        /// intControlNum is written as soon as page 0 is parsed, so it can hold a value even when
        /// the method later returns false on close or expiry.
        /// </summary>
        public static bool Verification(ref int intControlNum, string AppID = "", string key = "")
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
                    return false;
                }


                StringBuilder uid = new StringBuilder(32);
                Rtn = NoxGetUID(keyHandle[0], uid);

                if (Rtn != 0)
                {
                    return false;
                }

                // The password reaches the key as UTF-8 bytes.
                byte[] pwd = System.Text.Encoding.UTF8.GetBytes(key);
                Rtn = NoxOpen(keyHandle[0], pwd);
                if (Rtn != 0)
                {
                    return false;

                }
                else
                {

                    // One storage page is 64 bytes.
                    byte[] RData = new byte[64];
                    Rtn = NoxReadStorage(keyHandle[0], 0, RData);
                    if (Rtn != 0)
                    {
                        return false;
                    }
                    // Page 0 holds year, month and day as ASCII digits at offsets 0–3, 4–5 and
                    // 6–7.
                    string Year = Unpacking(RData, 0, 4);
                    string Month = Unpacking(RData, 4, 2);
                    string Day = Unpacking(RData, 6, 2);


                    // Offsets 10–13 hold the device count as four hex digits, e.g. "0010" gives
                    // 16; text that is not hex throws and yields false.
                    string DeviceCount = Unpacking(RData, 10, 4);

                    intControlNum = Convert.ToInt32(DeviceCount, 16);


                    Rtn = NoxClose(keyHandle[0]);
                    if (Rtn != 0)
                    {
                        return false;
                    }

                    // The time of day is fixed at 23:59:59, so the licence stays valid through the
                    // whole expiry day in local time; an unparsable date throws and yields false.
                    string time = Year + "-" + Month + "-" + Day + " 23:59:59";
                    int result = DateTime.Compare(Convert.ToDateTime(time), DateTime.Now);
                    if (result < 0)
                    {

                        return false;

                    }
                    return true;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }



        private static String Unpacking(byte[] BufferRX, int s, int e)
        {
            Byte[] value = new Byte[e];
            // Throws when s + e runs past the buffer; bytes outside ASCII decode as '?'.
            Array.ConstrainedCopy(BufferRX, s, value, 0, e);

            return Encoding.ASCII.GetString(value);
        }
    }
}
