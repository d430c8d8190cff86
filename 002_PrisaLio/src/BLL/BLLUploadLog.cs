/*
 * Keeps a rolling in-memory list of upload log entries and pushes each new entry, and any other
 * JSON message, to every client of one WebSocket server on port 8018. LoadWebSocketsHelper must
 * run before SetOneLog or SendAllUser, because WebServer is only created there and both call it
 * directly. The list is static and shared by all callers; GetUploadLogListJson returns it as JSON.
 */
using PrisaLio.API;
using PrisaLio.API.UploadTask;
using PrisaLio.BLL;
using System.Collections.Generic;
using WebSockeTool;

namespace PrisaLio.BLL
{
    /// <summary>
    /// 实名制接口数据上传日志BLL
    /// </summary>
    public class BLLUploadLog
    {
        #region Model
        class UploadLogModel
        {
            /// <summary>
            /// 日志事件
            /// </summary>
            public string Event { get; set; }
            /// <summary>
            /// 日志时间
            /// </summary>
            public string Time { get; set; }
            /// <summary>
            /// 日志消息
            /// </summary>
            public string Message { get; set; }
        }
        #endregion
        #region 属性
        //缓存日志数据
        private static List<UploadLogModel> list = new List<UploadLogModel>();
        static WebSocketsHelper WebServer;
        #endregion
        #region 方法
        public static void LoadWebSocketsHelper()
        {
            // Creates the server once; later calls leave the existing one in place.
            if (WebServer == null)
            {
                WebServer = new WebSocketsHelper(8018);
            }
        }
        /// <summary>
        /// 记录上传日志
        /// </summary>
        /// <param name="strEvent">日志事件名</param>
        /// <param name="strMessage">日志内容</param>
        public static void SetOneLog(string strEvent, string strMessage)
        {
            UploadLogModel model = new UploadLogModel();
            model.Event = strEvent;
            model.Time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            model.Message = strMessage;

            // Trims the oldest entry only once the list already holds more than 100, so it settles
            // at 101: at 101 entries one is removed and the new one brings it back to 101.
            if (list.Count > 100)
            {
                list.RemoveAt(0);
            }
            list.Add(model);
            WebServer.SendAllUser(APJson.Encode(model));
        }
        /// <summary>
        /// 向所有客户端发送消息
        /// </summary>
        /// <param name="json"></param>
        public static void SendAllUser(string json)
        {
            WebServer.SendAllUser(json);
        }


        /// <summary>
        /// 获取上传日志列表（一次最多返回100条）
        /// </summary>
        /// <returns></returns>
        public static string GetUploadLogListJson()
        {
            return APJson.Encode(list);
        }
        #endregion
    }
}
