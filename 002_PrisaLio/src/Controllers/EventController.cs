/*
 * Serves the card-swipe event list page and its paged data query. QueryEventBaseList widens the
 * requested start and end dates to whole days, defaulting each to today. It passes them with page
 * and limit to BLLEvent, which also fills the total count handed on to layui.
 */
using PrisaLio.BLL;
using System;
using System.Data;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace PrisaLio.Controllers
{
    public class EventController : Controller
    {
        PrisaLio.BLL.BLLEvent bLLEvent = new PrisaLio.BLL.BLLEvent();



        public void ajax()
        {
            MethodInvoke.MInvoke(this, DataHandle.ToString(Session["UserID"], ""), Request["method"]);

        }

        /// <summary>
        /// 列表页面
        /// </summary>
        /// <returns>ActionResult</returns>
        public ActionResult EventList()
        {
            return View();
        }
        #region 查询刷卡事件列表
        /// <summary>
        /// 查询刷卡事件列表
        /// </summary>
        public void QueryEventBaseList()
        {

            string FrmDate = DataHandle.ToString(Request["sTime"], "");
            string ToDate = DataHandle.ToString(Request["eTime"], "");
            // Any time on a given day, e.g. 14:20, becomes 00:00:00 of that day for the start and
            // 23:59:59 for the end; a value DateTime.Parse cannot read throws.
            if (FrmDate == "")
            {
                FrmDate = DateTime.Now.ToString("yyyy-MM-dd") + " 00:00:00";
            }
            else
            {
                FrmDate = DateTime.Parse(FrmDate).ToString("yyyy-MM-dd") + " 00:00:00";
            }
            if (ToDate == "")
            {
                ToDate = DateTime.Now.ToString("yyyy-MM-dd") + " 23:59:59";
            }
            else
            {
                ToDate = DateTime.Parse(ToDate).ToString("yyyy-MM-dd") + " 23:59:59";
            }
            int count = 0;
            // The key filter is always empty here; count is filled by reference inside the query
            // and then passed on with true for paging.
            DataTable dt = bLLEvent.QueryEventList("", DataHandle.ToInt(Request["limit"]), DataHandle.ToInt(Request["page"]), FrmDate, ToDate, ref count);
            Response.Write(layui.SetBaseTableListPage(dt, DataHandle.ToInt(Request["page"]), DataHandle.ToInt(Request["limit"]), null, true, count));
        }

        #endregion
    }
}
