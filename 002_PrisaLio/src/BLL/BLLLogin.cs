/*
 * Passes a user name and password straight to DALLogin.GetLogin and returns its DataTable
 * unchanged.
 */
using PrisaLio.DAL;
using System.Data;
using System.Web;

namespace PrisaLio.BLL
{
    public class BLLLogin
    {
        public DataTable GetLogin(string user, string pw)
        {
            return dALLogin.GetLogin(user, pw);
        }
        DALLogin dALLogin = new DALLogin();
    }
}
