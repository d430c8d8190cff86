/*
 * Lists every job in TJob, with JobID and JobName returned under the column names ID and Name.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace PrisaLio.DAL
{
    public class DALJob
    {
        #region
        /// <summary>
        /// 查询职务列表
        /// </summary>
        /// <returns></returns>
        public DataTable QueryJobList()
        {
            string strSql = @"select JobID as ID,JobName AS Name from TJob";

            return SQLHelper.QueryDataTable(strSql);
        }
        #endregion
    }
}
