/*
 * Serves the project sub-contractor pages and their ajax calls. List, edit and delete follow the
 * same pattern as the other controllers. The single-record and drop-down lookups, however, read
 * their parameters from a JSON string in the "data" field instead of plain request fields. Results
 * are written to Response as JSON or as the BLL's integer.
 */
using PrisaLio.BLL;
using PrisaLio.Controllers;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Mvc;

namespace PrisaLio.Controllers
{
    public class ProjectSubContractorController : Controller
    {
        BLLProjectSubContractor bLLProjectSubContractor = new BLLProjectSubContractor();
        BLLCurrencyList bLLCurrencyList = new BLLCurrencyList();
        public void ajax()
        {
            // Dispatch goes through MethodInvoke.MInvoke with the controller, the session's UserID
            // as a string and the "method" request value.
            MethodInvoke.MInvoke(this, DataHandle.ToString(Session["UserID"], ""), Request["method"]);

        }
        public ActionResult ProjectSubContractorList()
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

        #region 查询项目班组信息列表
        /// <summary>
        /// 查询项目班组信息列表
        /// </summary>
        public void QueryProjectSubContractorBaseList()
        {
            DataTable dt = bLLProjectSubContractor.QueryProjectSubContractorList();
            Response.Write(layui.SetBaseTableListPage(dt, DataHandle.ToInt(Request["page"]), DataHandle.ToInt(Request["limit"])));
        }
        /// <summary>
        /// 查询单个项目班组信息
        /// </summary>
        public void QueryOneProjectSubContractor()
        {
            string jsonStr = Request["data"];
            // The as cast yields null when the decoded value is not a Hashtable, and id is then
            // read without a check, so data must be a JSON object carrying id.
            Hashtable parameter = APJson.Decode(jsonStr) as Hashtable;
            DataTable dt = bLLProjectSubContractor.QueryOneProjectSubContractor(parameter["id"].ToString());
            Hashtable ht = DataHandle.GetToHashtable(dt);
            Response.Write(APJson.Encode(ht));
        }
        /// <summary>
        /// 编辑基本项目班组信息
        /// </summary>
        public void EditBaseProjectSubContractor()
        {
            string data = Request["data"];
            // Empty or missing data answers 0 without a BLL call.
            if (string.IsNullOrEmpty(data))
            {
                Response.Write(0);
                return;
            }
            int i = bLLProjectSubContractor.EditBaseProjectSubContractor(data);
            Response.Write(i);
        }
        /// <summary>
        /// 删除项目班组信息
        /// </summary>
        public void DeleteBaseProjectSubContractor()
        {
            string id = Request["id"];
            int i = bLLProjectSubContractor.DeleteBaseProjectSubContractor(id);
            Response.Write(i);
        }
        #endregion


        #region 获取下拉列表
        /// <summary>
        /// 获取下拉列表
        /// </summary>
        public void GetProjectSubContractorTypeList()
        {
            string s = APJson.Encode(bLLCurrencyList.GetProjectSubContractorTypeList());
            Response.Write(s);
        }
        #endregion
        #region 下拉班组信息
        /// <summary>
        /// 下拉班组信息
        /// </summary>
        public void QueryProjectSubContractorListSelect()
        {
            string jsonStr = Request["data"];
            Hashtable parameter = APJson.Decode(jsonStr) as Hashtable;
            string s;
            // With a decoded JSON object the list is filtered by its ProjectID, which must be
            // present; otherwise, including when data is missing or not an object, the unfiltered
            // overload is used.
            if (parameter != null)
            {
                s = APJson.Encode(bLLProjectSubContractor.QueryProjectSubContractorListSelect(parameter["ProjectID"].ToString()));
            }
            else
            {
                s = APJson.Encode(bLLProjectSubContractor.QueryProjectSubContractorListSelect());
            }
            Response.Write(s);
        }
        #endregion

    }
}
