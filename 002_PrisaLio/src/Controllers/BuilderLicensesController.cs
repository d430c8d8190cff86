/*
 * Serves the builder licence pages and their data calls. The ActionResult methods return views,
 * while the void actions write results straight to Response: a paged list for one project, a
 * single record as JSON, edit and delete results from BLLBuilderLicenses, and drop-down lists from
 * BLLCurrencyList.
 */
using PrisaLio.BLL;
using PrisaLio.Controllers;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Mvc;

namespace PrisaLio.Controllers
{
    public class BuilderLicensesController : Controller
    {
        BLLBuilderLicenses bLLBuilderLicenses = new BLLBuilderLicenses();

        BLLCurrencyList bLLCurrencyList = new BLLCurrencyList();

        public void ajax()
        {
            // Hands this controller, the session's UserID as a string with an empty default, and
            // the request's "method" value to MethodInvoke.MInvoke.
            MethodInvoke.MInvoke(this, DataHandle.ToString(Session["UserID"], ""), Request["method"]);

        }
        public ActionResult BuilderLicensesList()
        {
            return View();
        }
        public ActionResult BasicInfo()
        {
            return View();
        }

        #region 查询项目建造师列表
        /// <summary>
        /// 查询项目建造师列表
        /// </summary>
        public void QueryBuilderLicensesBaseList()
        {
            //传入参数 检查
            string ProjectID = Request["id"];
            // Without an id the action writes nothing at all, so the client gets an empty response
            // instead of a table.
            if (string.IsNullOrEmpty(ProjectID))
            {
                return;
            }
            DataTable dt = bLLBuilderLicenses.QueryBuilderLicensesList(ProjectID);
            // The whole result set goes to layui with the requested page and limit; the trailing
            // arguments here are null, false and 0, whereas EventController passes true and a real
            // count.
            Response.Write(layui.SetBaseTableListPage(dt, DataHandle.ToInt(Request["page"]), DataHandle.ToInt(Request["limit"]), null, false, 0));
        }
        /// <summary>
        /// 查询单个建造师信息
        /// </summary>
        public void QueryOneBuilderLicenses()
        {
            string id = Request["id"];
            DataTable dt = bLLBuilderLicenses.QueryOneBuilderLicenses(id);
            Hashtable ht = DataHandle.GetToHashtable(dt);
            Response.Write(APJson.Encode(ht));
        }
        /// <summary>
        /// 编辑建造师信息
        /// </summary>
        public void EditBaseBuilderLicenses()
        {
            string data = Request["data"];
            // An empty or missing data field answers 0 without calling the business layer;
            // otherwise the BLL's integer result is written.
            if (string.IsNullOrEmpty(data))
            {
                Response.Write(0);
                return;
            }
            int i = bLLBuilderLicenses.EditBaseBuilderLicenses(data);
            Response.Write(i);
        }
        /// <summary>
        /// 删除建造师信息
        /// </summary>
        public void DeleteBaseBuilderLicenses()
        {
            string id = Request["id"];
            int i = bLLBuilderLicenses.DeleteBaseBuilderLicenses(id);
            Response.Write(i);
        }
        #endregion

        #region 获取下拉列表
        /// <summary>
        /// 获取下拉列表
        /// </summary>
        public void GetCategoryList()
        {
            string s = APJson.Encode(bLLCurrencyList.GetCategoryList());
            Response.Write(s);
        }
        /// <summary>
        /// 获取下拉列表
        /// </summary>
        public void GetPrjStatusList()
        {
            string s = APJson.Encode(bLLCurrencyList.GetPrjStatusList());
            Response.Write(s);
        }
        #endregion

    }
}
