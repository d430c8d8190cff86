/*
 * Copies the platform account settings from the connection strings into API.AccountInformation. It
 * also runs a background check that compares an encryption of the app ID with a stored encrypted
 * value, and reads the serial number of the disk the operating system runs from. The check reads
 * values that LoadData stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrisaLio
{
    public class BLLAccountInformation
    {
       
        public static void LoadData()
        {
            // When a connection string name is missing, the indexer returns null and ToString
            // throws, so all five names must exist.
            PrisaLio.API.AccountInformation.SetAppid(System.Configuration.ConfigurationManager.ConnectionStrings["Appid"].ToString());
            PrisaLio.API.AccountInformation.SetAppidEncrypt(System.Configuration.ConfigurationManager.ConnectionStrings["AppidEncrypt"].ToString());
            PrisaLio.API.AccountInformation.SetAppsecret(System.Configuration.ConfigurationManager.ConnectionStrings["Appsecret"].ToString());
            PrisaLio.API.AccountInformation.SetURL(System.Configuration.ConfigurationManager.ConnectionStrings["ApiUrl"].ToString());
            PrisaLio.API.AccountInformation.Settoken(System.Configuration.ConfigurationManager.ConnectionStrings["ApiToken"].ToString());
        }
       /// <summary>
       /// GO only ever sets this to true, so once a check matches it stays true for that loop.
       /// </summary>
       public static bool dog = false;
        public static void StartDog()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(GO);
        }
        /// <summary>
        /// Never returns, so it holds its pool thread; each pass checks once and then sleeps 600000
        /// ms, which is ten minutes.
        /// </summary>
        private static void GO(object o)
        {
            while (true)
            {
                var appid = PrisaLio.API.AccountInformation.GetAppid();
                var appidEncrypt = PrisaLio.API.AccountInformation.GetAppidEncrypt();
                var key = PrisaLio.API.UploadTask.AesEncryption.EncryptToJavaAes(appid, "YOUR_AES_KEY");
                if (key == appidEncrypt)
                {
                    dog = true;
                }
                System.Threading.Thread.Sleep(600000);
            }
        }
        public static string GetSystemDiskNo()
        {
            var classp = new System.Management.ManagementClass("Win32_PhysicalMedia");
            var instances = classp.GetInstances();

            var diskDic = new Dictionary<string, string>();
            foreach (System.Management.ManagementObject LogicalMemory in instances)
            {
                // Tag is a device path such as \\.\PHYSICALDRIVE0, lowercased here; Dictionary.Add
                // throws if two tags are equal.
                var tag = LogicalMemory.Properties["Tag"].Value.ToString().ToLower().Trim();
                var serialNumber = (string)LogicalMemory.Properties["SerialNumber"].Value ?? string.Empty;
                serialNumber = serialNumber.Trim();
                diskDic.Add(tag, serialNumber);
            }

            classp = new System.Management.ManagementClass("Win32_OperatingSystem");
            instances = classp.GetInstances();
            var currentSysRunDisk = string.Empty;
            foreach (System.Management.ManagementObject LogicalMemory in instances)
            {
                // Name holds a device path such as \Device\Harddisk0\Partition2, which gives
                // harddisk0; with several instances the last one wins.
                currentSysRunDisk = System.Text.RegularExpressions.Regex.Match(LogicalMemory.Properties["Name"].Value.ToString().ToLower(), @"harddisk\d+").Value;
            }

            // The trailing digits of harddisk0 form the pattern physicaldrive0, which matches
            // \\.\physicaldrive0. If nothing matches, empty text is returned.
            var qq = diskDic.Where(x => System.Text.RegularExpressions.Regex.IsMatch(x.Key, "physicaldrive" + System.Text.RegularExpressions.Regex.Match(currentSysRunDisk, @"\d+$").Value));
            return qq.Any() ? qq.ElementAt(0).Value : "";
        }


    }
}
