/*
 * Reads the TACCESS access-group table, either as rows or as a name-to-ID lookup.
 */
using System.Web;
using System.Data;
using System.Security.Cryptography;
using System.Collections;


namespace PrisaLio.DAL
{
    /// <summary>
    /// 门禁设置
    /// </summary>
    public class DALACCESS
    {
        /// <summary>
        /// 门禁组，通过门禁组名称访问
        /// </summary>
        /// <returns></returns>
        public DataTable QueryAccessList()
        {
            // The ID and Name aliases give the rows the same column names as the other list
            // queries.
            string sql = "select *,t.ACCESSID AS ID,t.AccessName AS Name FROM TACCESS t";
            return SQLHelper.QueryDataTable(sql);
        }

        /// <summary>
        /// 获取门禁组数据到HASHTABLE
        /// </summary>
        /// <returns></returns>
        public Hashtable QueryAccessListToHashtable()
        {
            DataTable dt = this.QueryAccessList();
            Hashtable ht = new Hashtable();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Keyed by name, so if two groups share a name, the later row's ID wins. An
                    // empty or null table gives an empty Hashtable.
                    ht[dr["AccessName"].ToString()] = dr["ACCESSID"].ToString();
                }
            }

            return ht;
        }
    }
}
