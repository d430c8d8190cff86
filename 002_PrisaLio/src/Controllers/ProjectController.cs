/*
 * Serves the project pages and their ajax data calls. Views come from the ActionResult methods,
 * and the void actions write results straight to Response. These are the full project list paged
 * by layui, one project as a JSON object built from its DataTable, edit and delete results as
 * integers, and drop-down lists from BLLCurrencyList and BLLProject.
 */
using PrisaLio.BLL;
using PrisaLio.Controllers;
using System.Collections;
using System.Web;
using System.Web.Mvc;
using System.Data;
using System.Management.Instrumentation;

namespace PrisaLio.Controllers
{
    public class ProjectController : Controller
    {
        BLLProject bLLProject = new BLLProject();

        BLLCurrencyList bLLCurrencyList = new BLLCurrencyList();

        public void ajax()
        {
            // Routes ajax calls through MethodInvoke.MInvoke with this controller, the session's
            // UserID as a string and the request's "method" value.
            MethodInvoke.MInvoke(this, DataHandle.ToString(Session["UserID"], ""), Request["method"]);

        }
        public ActionResult ProjectList()
        {
            return View();
        }
        public ActionResult BasicInfo()
        {
            return View();
        }
        public ActionResult BuilderLicenseNumList()
        {
            return View();
        }
        
        #region 查询项目基本信息列表
        /// <summary>
        /// 查询项目基本信息列表
        /// </summary>
        public void QueryProjectBaseList()
        {
            DataTable dt = bLLProject.QueryProjectList();
            // The BLL query takes no filter, so paging rests only on the page and limit values
            // handed to layui.
            Response.Write(layui.SetBaseTableListPage(dt, DataHandle.ToInt(Request["page"]), DataHandle.ToInt(Request["limit"])));
        }
        /// <summary>
        /// 查询单个项目信息
        /// </summary>
        public void QueryOneProject()
        {
            string id = Request["id"];
            DataTable dt = bLLProject.QueryOneProject(id);
            Hashtable ht = DataHandle.GetToHashtable(dt);
            Response.Write(APJson.Encode(ht));
        }
        /// <summary>
        /// 编辑基本项目信息
        /// </summary>
        public void EditBaseProject()
        {
            string data = Request["data"];
            // A missing or empty data field answers 0 and skips the business layer.
            if (string.IsNullOrEmpty(data))
            {
                Response.Write(0);
                return;
            }
            int i = bLLProject.EditBaseProject(data);
            Response.Write(i);
        }
        /// <summary>
        /// 删除项目信息
        /// </summary>
        public void DeleteBaseProject()
        {
            // The id goes to the BLL unchecked, and the BLL's integer result is written back as
            // the response.
            string id = Request["id"];
            int i = bLLProject.DeleteBaseProject(id);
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
        #region 下拉项目信息
        /// <summary>
        /// 下拉项目信息
        /// </summary>
        public void QueryProjectListSelect()
        {
            string s = APJson.Encode(bLLProject.QueryProjectListSelect());
            Response.Write(s);
        }
        #endregion

    }
}
