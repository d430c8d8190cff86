/*
 * Pushes status messages to UI clients through BLLUploadLog.SendAllUser, each wrapped as JSON with
 * a "type" and a "data" key. StartShowUploadNumber starts one thread-pool loop that sends
 * EventTask's upload counts every second; ShowPercent sends a single percentage.
 */
using PrisaLio.API.UploadTask;
using System.Collections;
using System.Threading;
using System.Web;

namespace PrisaLio.BLL
{
    public class UIShows
    {
        private static string JsonData(object o, string type)
        {
            Hashtable ht = new Hashtable();
            ht["type"] = type;
            ht["data"] = o;
            return APJson.Encode(ht);
        }
        private static bool isShowUploadNumber = false;
        /// <summary>
        /// 每秒推送一次上传数据到UI 
        /// </summary>
        public static void StartShowUploadNumber()
        {
            // The flag keeps repeated calls from queuing a second loop; the loop keeps running as
            // long as the flag stays true.
            if (!isShowUploadNumber)
            {
                isShowUploadNumber = true;
                System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(ShowUploadNumberTask));
            }
        }
        /// <summary>
        /// 每秒推送一次上传数据到UI 
        /// </summary>
        /// <param name="o">noUse</param>
        private static void ShowUploadNumberTask(object o)
        {    
            while (isShowUploadNumber)
            {
                string json = JsonData(EventTask.GetShowNumberHashtable(), "ShowUploadNumber");
                BLLUploadLog.SendAllUser(json);
                System.Threading.Thread.Sleep(1000);
            }
        }
        public static void ShowPercent(decimal o)
        {
            // Format "0" drops the fraction with rounding, so 42.6 is sent as "43".
            string json = JsonData(o.ToString("0"), "ShowPercent");
            BLLUploadLog.SendAllUser(json);
        }
    }
}
