/*
 * Starts the web application and provides an asynchronous file log. Application_Start registers
 * areas, Web API, filters and routes, then loads account data, runs StartDog and the websocket
 * helper, and updates the database schema through CheckDataTable.Start. Only after that does it
 * start the upload tasks and the upload counter display. UploadLog.SetLog hands each line to the
 * thread pool, where it is appended with a timestamp to UploadLog.txt in the application folder,
 * and the file is deleted once it grows past 2 MiB.
 */
using PrisaLio.API.UploadTask;
using PrisaLio.BLL;
using System;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;

namespace PrisaLio
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();

            BLL.APSystem api = new BLL.APSystem();

            WebApiConfig.Register(GlobalConfiguration.Configuration);
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            RouteConfig.RegisterRoutes(RouteTable.Routes);

            //初始化网关信息
            BLLAccountInformation.LoadData();
            //启动加密狗
            BLLAccountInformation.StartDog();
            //加载websocket
            BLLUploadLog.LoadWebSocketsHelper();
            //生成数据库
            CheckDataTable.Start();
            //任务线程
            //实名制系统
            CorpTask.Start();

            ProjectTask.Start();
            //2020年3月9日18:04:37 添加分包
            ProjectSubContractorTask.Start();

            TeamTask.Start();
            ProjectWorkerTask.Start();
            WorkerEntryExitTask.Start();
            EventTask.Start();
            UIShows.StartShowUploadNumber();
            //日志
            UploadLog.SetLog("v2022-02-22");

        }
    }

    /// <summary>
    /// 日志
    /// 超过2M则删除。
    /// </summary>
    public class UploadLog
    {
        /// <summary>
        /// 设置日志
        /// </summary>
        /// <param name="LogTxt"></param>
        public static void SetLog(string LogTxt)
        {
            // Queuing returns at once, so callers never wait on file IO. Lines from concurrent
            // calls are written in whatever order the pool runs them, and a write that fails is
            // dropped silently by the empty catch in Log.
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(Log), LogTxt);
        }

        /// <summary>
        /// 日志文件固定路径
        /// </summary>
        private static string path = AppDomain.CurrentDomain.BaseDirectory + "UploadLog.txt";
        /// <summary>
        /// 写入日志
        /// </summary>
        private static void Log(Object o)
        {
            //将信息写入到日志中
            try
            {

                //添加文件存在性，不存在则创建
                if (!System.IO.File.Exists(path))
                {
                    System.IO.FileStream fileStream = System.IO.File.Create(path);
                    fileStream.Close();

                    fileStream.Dispose();

                }
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(path, true))
                {
                    sw.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + (o == null ? null : o.ToString()));

                }

                Int64 iLen = 0;
                using (System.IO.FileStream fsRead = System.IO.File.OpenRead(path))
                {
                    iLen = fsRead.Length;

                }
                // Size is checked after every write. Once the file passes 2 * 1024 * 1024 =
                // 2,097,152 bytes, it is deleted outright, taking the line just written with it,
                // and the next call starts a new file.
                if (iLen > 2 * 1024 * 1024)
                {
                    System.IO.File.Delete(path);
                }
            }
            catch
            {

            }

        }


    }







    /// <summary>
    /// A plain ID and Name pair, both filled through the constructor.
    /// </summary>
    public class MCurrencyList
    {
        public MCurrencyList(string id, string name)
        {
            ID = id;
            Name = name;
        }
        public string ID { get; set; }
        public string Name { get; set; }
    }
}
