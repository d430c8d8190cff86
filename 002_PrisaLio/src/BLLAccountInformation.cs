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
            return RalnonoDog.FingerPrint.GetSystemDiskNo();
        }


    }
}
