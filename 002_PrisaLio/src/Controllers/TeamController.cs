/*
 * Serves the team pages and their ajax calls. It provides a list filtered by project and
 * sub-contractor IDs and paged by layui, and one team looked up from a JSON data field. Edit and
 * delete write the BLL's integer result, and a drop-down action lists the teams.
 */
using PrisaLio.BLL;
using PrisaLio.Controllers;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Mvc;

namespace PrisaLio.Controllers
{
    public class TeamController : Controller
    {
        BLLTeam bLLTeam = new BLLTeam();
        public void ajax()
        {
            // Ajax entry point: MethodInvoke.MInvoke gets the controller, the session's UserID as
            // a string and the "method" request value.
            MethodInvoke.MInvoke(this, DataHandle.ToString(Session["UserID"], ""), Request["method"]);

        }
        public ActionResult TeamList()
        {
            return View();
        }
        public ActionResult BasicInfo()
        {
            return View();
        }

        #region 查询项目班组列表
        /// <summary>
        /// 查询项目班组列表
        /// </summary>
        public void QueryTeamBaseList()
        {
            string ProjectID = DataHandle.ToIDString(Request["ProjectID"], "");
            string ProjectSubContractorID = DataHandle.ToIDString(Request["ProjectSubContractorID"], "");
            DataTable dt = bLLTeam.QueryTeamList(ProjectID, ProjectSubContractorID);
            Response.Write(layui.SetBaseTableListPage(dt, DataHandle.ToInt(Request["page"]), DataHandle.ToInt(Request["limit"])));
        }
        /// <summary>
        /// 查询单个项目班组信息
        /// </summary>
        public void QueryOneTeam()
        {
            string jsonStr = Request["data"];
            // data must be a JSON object carrying id; the as cast gives null for anything else,
            // and the id lookup then throws.
            Hashtable parameter = APJson.Decode(jsonStr) as Hashtable;
            DataTable dt = bLLTeam.QueryOneTeam(parameter["id"].ToString());
            Hashtable ht = DataHandle.GetToHashtable(dt);
            Response.Write(APJson.Encode(ht));
        }
        /// <summary>
        /// 编辑基本班组信息
        /// </summary>
        public void EditBaseTeam()
        {
            string data = Request["data"];
            // Empty or missing data answers 0 without calling BLLTeam.
            if (string.IsNullOrEmpty(data))
            {
                Response.Write(0);
                return;
            }
            int i = bLLTeam.EditBaseTeam(data);
            Response.Write(i);
        }
        /// <summary>
        /// 删除项目班组信息
        /// </summary>
        public void DeleteBaseTeam()
        {
            string id = Request["id"];
            // The id goes unchecked to the BLL, and its integer result is the response.
            int i = bLLTeam.DeleteBaseTeam(id);
            Response.Write(i);
        }
        #endregion
        #region 下拉班组信息
        /// <summary>
        /// 下拉班组信息
        /// </summary>
        public void QueryTeamListSelect()
        {
            string s = APJson.Encode(bLLTeam.QueryTeamListSelect());
            Response.Write(s);
        }
        #endregion


    }
}
