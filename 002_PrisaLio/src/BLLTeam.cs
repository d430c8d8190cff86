/*
 * Business layer for work teams. Queries, edits and deletes pass to DALTeam, and an edit inserts
 * or updates depending on whether the JSON model has an ID. It also builds a name-to-ID hashtable
 * from the import team list, which BLLProjectWorker uses to resolve team names during worker
 * import.
 */
using PrisaLio.DAL;
using System.Collections;
using System.Data;

namespace PrisaLio
{
    public class BLLTeam
    {
        /// <summary>
        /// 查询班组
        /// </summary>
        public DataTable QueryTeamList(string projectID, string projectSubContractorID)
        {
            return dALTeam.QueryTeamList(projectID, projectSubContractorID);
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        public DataTable QueryOneTeam(string id)
        {
            return dALTeam.QueryOneTeam(id);
        }

        /// <summary>
        /// 新增、修改班组
        /// </summary>
        public int EditBaseTeam(string json)
        {
            MTeam m = APJson.JsonToModel<MTeam>(json);
            bool isSuccess = false;
            //没有id,新增
            if (m.ID == null || string.IsNullOrEmpty(m.ID))
            {
                isSuccess = dALTeam.AddBaseTeam(m);
            }
            else
            {
                isSuccess = dALTeam.UpdateBaseTeam(m);
            }

            return isSuccess ? 1 : 0;
        }
        /// <summary>
        /// 删除
        /// </summary>
        public int DeleteBaseTeam(string id)
        {
            return dALTeam.DeleteBaseTeam(id) ? 1 : 0;
        }


        /// <summary>
        /// 查询下拉列表
        /// </summary>
        public DataTable QueryTeamListSelect()
        {
            return dALTeam.QueryTeamListSelect();
        }

        public Hashtable QueryTeamListSelectToHashtable()
        {
            // Uses the import-specific team query, not the one behind QueryTeamListSelect.
            DataTable dt = dALTeam.QueryTeamListSelectByImport();
            Hashtable ht = new Hashtable();
            if (dt!=null && dt.Rows.Count>0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Keys are team names. When two rows share a name, the later row's ID wins. A
                    // null or empty table yields an empty hashtable, so every name lookup then
                    // misses.
                    ht[dr["Name"].ToString()] = dr["ID"].ToString();
                }
            }
            return ht;
        }

        public DataTable QueryCorpTypebyTeamID(string id)
        {
           return dALTeam.GetCorpTypeByTEAM(id);
        }
        DALTeam dALTeam = new DALTeam();
    }
}
