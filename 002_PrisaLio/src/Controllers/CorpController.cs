/*
 * Companies (QCorp), which subcontractors and teams join to: list, one, add/edit, delete and the
 * drop-down list, through BLLCorp, in the other controllers' ajax pattern.
 */
using System.Collections;
using System.Data;
using System.Web.Mvc;

namespace PrisaLio.Controllers
{
    public class CorpController : Controller
    {
        BLLCorp bLLCorp = new BLLCorp();

        public void ajax()
        {
            MethodInvoke.MInvoke(this, DataHandle.ToString(Session["UserID"], ""), Request["method"]);

        }
        public ActionResult CorpList()
        {
            return View();
        }
        public ActionResult BasicInfo()
        {
            return View();
        }

        /// <summary>
        /// 查询企业列表
        /// </summary>
        public void QueryCorpBaseList()
        {
            DataTable dt = bLLCorp.QueryCorpList();
            Response.Write(layui.SetBaseTableListPage(dt, DataHandle.ToInt(Request["page"]), DataHandle.ToInt(Request["limit"])));
        }
        /// <summary>
        /// 查询单个企业
        /// </summary>
        public void QueryOneCorp()
        {
            DataTable dt = bLLCorp.QueryOneCorp(Request["id"]);
            Hashtable ht = DataHandle.GetToHashtable(dt);
            Response.Write(APJson.Encode(ht));
        }
        /// <summary>
        /// 新增、修改企业
        /// </summary>
        public void EditBaseCorp()
        {
            string data = Request["data"];
            if (string.IsNullOrEmpty(data))
            {
                Response.Write(0);
                return;
            }
            Response.Write(bLLCorp.EditBaseCorp(data));
        }
        /// <summary>
        /// 删除企业
        /// </summary>
        public void DeleteBaseCorp()
        {
            Response.Write(bLLCorp.DeleteBaseCorp(Request["id"]));
        }
        /// <summary>
        /// 下拉企业信息
        /// </summary>
        public void QueryCorpListSelect()
        {
            Response.Write(APJson.Encode(bLLCorp.QueryCorpListSelect()));
        }
    }
}
