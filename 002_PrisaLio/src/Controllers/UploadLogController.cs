/*
 * Returns the upload log page and, for its data call, writes BLLUploadLog's cached entries to the
 * response as one JSON array.
 */
using PrisaLio.API;
using PrisaLio.API.UploadTask;
using PrisaLio.BLL;
using System.Web;
using System.Web.Mvc;

namespace PrisaLio.Controllers
{
    public class UploadLogController : Controller
    {
        // GET: /UploadLog/
        public ActionResult UploadLogList()
        {
            return View();
        }
        /// <summary>
        /// 获取接口上传数据日志集合（一次最多返回100条）
        /// </summary>
        public void GetUploadLogList()
        {
            Response.Write(BLLUploadLog.GetUploadLogListJson());
        }
    }
}
