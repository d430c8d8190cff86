/*
 * Lists departments from TDeptA as ID and Name pairs.
 */
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace PrisaLio.DAL
{
    /// <summary>
    /// 部门
    /// </summary>
    public class DALDept
    {
        /// <summary>
        /// 获取工种，部门直接使用
        /// </summary>
        /// <returns></returns>
        public DataTable QueryDeptList()
        {
            // The aliases give the same ID and Name shape as the access-group and company lists.
            string sql = "select DeptID as ID,DeptName AS Name from TDeptA";
            return SQLHelper.QueryDataTable(sql);
        }
    }
}
