/*
 * Login page and main page. CheckLogin looks the operator up through BLLLogin and sets Session["UserID"],
 * which every ajax action (MethodInvoke) and every page (Views/Shared/_Layout.cshtml) requires.
 */
using PrisaLio.BLL;
using System.Data;
using System.Web.Mvc;

namespace PrisaLio.Controllers
{
    public class HomeController : Controller
    {
        BLLLogin bLLLogin = new BLLLogin();

        public ActionResult Login()
        {
            return View();
        }
        public ActionResult Index()
        {
            return View();
        }
        /// <summary>
        /// 登录检查：成功写1，否则写原因
        /// </summary>
        public void CheckLogin()
        {
            string user = DataHandle.ToString(Request["user"], "").Trim();
            string pw = DataHandle.ToString(Request["pw"], "");
            if (user == "" || pw == "")
            {
                Response.Write("用户名和密码不能为空");
                return;
            }
            DataTable dt = bLLLogin.GetLogin(user, pw);
            if (dt == null || dt.Rows.Count == 0)
            {
                Response.Write("用户名或密码错误");
                return;
            }
            Session["UserID"] = DataHandle.ToString(dt.Rows[0][0], user);
            Response.Write(1);
        }
        public ActionResult Logout()
        {
            Session.Remove("UserID");
            return RedirectToAction("Login");
        }
    }
}
