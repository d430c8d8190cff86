/*
 * Reads and writes QTeam rows, each tied to a project (ProjectID) and to a subcontractor
 * (ProjectSubContractorID) whose corpCode leads to a qcorp company. Besides editing and listing,
 * the class builds two team dropdowns: one labels each team with its company name, and the one
 * used for import keeps teams that have no company. The upload methods follow the pattern used for
 * projects and subcontractors, with one difference: a team is selected only when IsFinish is NULL
 * or 0. Editing resets IsFinish to 0, and a team's teamSysNo can be stored together with a
 * returned message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace PrisaLio.DAL
{
    /// <summary>
    /// 班组
    /// </summary>
    public class DALTeam
    {
        #region Query数据
        /// <summary>
        /// An empty string for either argument means no filter on that column, and both empty
        /// returns every team that passes the joins.
        /// </summary>
        public DataTable QueryTeamList(string projectID, string projectSubContractorID)
        {
            StringBuilder where = new StringBuilder();
            List<SqlParameter> parameters = new List<SqlParameter>();
            where.Append(" where 1=1");
            // Only "" skips a filter. A null argument still adds the condition, bound as DBNull,
            // and a comparison against NULL matches no rows.
            if (projectID != "")
            {
                where.Append(" and q.ProjectID=@ProjectID");
                parameters.Add(new SqlParameter("@ProjectID", (object)projectID ?? DBNull.Value));
            }
            if (projectSubContractorID != "")
            {
                where.Append(" and q.ProjectSubContractorID=@ProjectSubContractorID");
                parameters.Add(new SqlParameter("@ProjectSubContractorID", (object)projectSubContractorID ?? DBNull.Value));
            }
            // The last join is an inner join to qcorp through qsc.corpCode, so teams without a
            // matching subcontractor and company are dropped despite the earlier left joins.
            string strSql = @"SELECT q.ID,q.ProjectID,q.ProjectSubContractorID,q.teamName,q2.[name],qc.corpName,q.requestSerialCode,q.IsFinish,q.ReturnMessage FROM QTeam q left JOIN QProject q2 ON q2.ID=q.ProjectID left JOIN QProjectSubContractor qsc ON qsc.ID=q.ProjectSubContractorID join qcorp qc on qc.ID=qsc.corpCode"+where.ToString();
            // With no filters, an empty parameter array is passed.
            return DataHandle.DataSetToDataTable(SQLHelper.Query(strSql, parameters.ToArray()));
        }
        public DataTable QueryOneTeam(string id)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@id", SqlDbType.Int)
			};
            parameters[0].Value = DataHandle.ToInt(id);

            string strSql = @"select * FROM QTeam where id=@id";

            return DataHandle.DataSetToDataTable(SQLHelper.Query(strSql, parameters));
        }
        #endregion
        #region PM新增、修改、删除
        public bool AddBaseTeam(MTeam model)
        {
            // Inserts the two link IDs and the name. IsFinish and the upload columns are left to
            // the table.
            SqlParameter[] parameters = {
					new SqlParameter("@ProjectID", SqlDbType.Int),
					new SqlParameter("@ProjectSubContractorID", SqlDbType.Int),
					new SqlParameter("@teamName", SqlDbType.NVarChar,50)
					};
            parameters[0].Value = model.ProjectID;
            parameters[1].Value = model.ProjectSubContractorID;
            parameters[2].Value = model.teamName;

            string strSql = @"INSERT INTO QTeam(ProjectID,ProjectSubContractorID,teamName) VALUES(@ProjectID,@ProjectSubContractorID,@teamName)";

            return SQLHelper.ExecuteSql(strSql, parameters) > 0;
        }
        /// <summary>
        /// Only teamName can change here, so the project and subcontractor links stay fixed after
        /// insert.
        /// </summary>
        public bool UpdateBaseTeam(MTeam model)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@teamName", SqlDbType.NVarChar,50),
					new SqlParameter("@ID", SqlDbType.Int)
					};
            parameters[0].Value = model.teamName;
            parameters[1].Value = model.ID;
            // Resetting IsFinish to 0 puts the team back into QueryUploadList, which accepts only
            // NULL or 0.
            string strSql = @"UPDATE QTeam SET teamName = @teamName,IsFinish=0 WHERE [ID]=@ID";
            return SQLHelper.ExecuteSql(strSql, parameters) > 0;
        }
        public bool DeleteBaseTeam(string id)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ID", SqlDbType.Int)
			};
            // Returns false when no row has the given id.
            parameters[0].Value = DataHandle.ToInt(id);
            string strSql = @"DELETE FROM QTeam WHERE ID=@ID";
            return SQLHelper.ExecuteSql(strSql, parameters) > 0;
        }
        #endregion
        #region 页面select
        /// <summary>
        /// 所有班组下拉数据(上传页面使用)
        /// </summary>
        /// <returns></returns>
        public DataTable QueryTeamListSelect()
        {
            // Inner-joins qcorp, so only teams whose subcontractor leads to a company are listed.
            string strSql = "SELECT q.ID, q.teamName AS Name,qc.corpName FROM QTeam q left join QProjectSubContractor s on q.projectsubcontractorID=s.ID join qcorp qc on s.corpCode=qc.ID";
            DataTable dt= SQLHelper.QueryDataTable(strSql);
            foreach (DataRow dr in dt.Rows)
            {
                // Rewrites each label in memory. For example, corpName "North Build" and teamName
                // "Rebar" give "North Build-Rebar".
                dr["Name"] = dr["corpName"].ToString() + "-" + dr["Name"].ToString();
            }
            return dt;
        }
        /// <summary>
        /// 所有班组下拉数据(导入页面使用)
        /// </summary>
        /// <returns></returns>
        public DataTable QueryTeamListSelectByImport()
        {
            // Uses left joins throughout, so teams without a subcontractor or company are still
            // listed. Name stays the bare teamName, and corpName may be NULL.
            string strSql = "SELECT q.ID, q.teamName AS Name,qc.corpName FROM QTeam q left join QProjectSubContractor s on q.ProjectSubContractorID=s.ID left join qcorp qc on s.corpCode=qc.ID";
            DataTable dt = SQLHelper.QueryDataTable(strSql);
            return dt;
        }
        #endregion
        #region 数据上传
        /// <summary>
        /// 根据requestSerialCode未获取数据
        /// </summary>
        /// <returns></returns>
        public DataTable QueryUploadList()
        {
            // Unlike projects and subcontractors, an IsFinish of 2 is not accepted here. The
            // parent project must have a projectCode, and teamSysNo is returned so any stored
            // value travels with the row.
            string strSql = @"SELECT q.ID, qc.sourceAreaCode,q.teamName,qc.corpCode,qc.corpName,q2.projectCode,q.teamSysNo FROM QTeam q JOIN QProject q2 ON q.ProjectID=q2.ID JOIN QProjectSubContractor qsc ON qsc.ID=q.ProjectSubContractorID  join qcorp qc on qc.ID=qsc.corpCode  WHERE (q.IsFinish IS NULL OR q.IsFinish=0) AND (q2.projectCode IS NOT NULL)";
            return SQLHelper.QueryDataTable(strSql);
        }
        /// <summary>
        /// 查询有序列号的
        /// </summary>
        /// <returns></returns>
        public DataTable QueryUploadListRequestSerialCode()
        {
            // Lists only rows holding a non-empty serial code.
            string strSql = "select ID,requestSerialCode FROM QTeam WHERE requestSerialCode IS NOT NULL AND requestSerialCode <>''";
            return SQLHelper.QueryDataTable(strSql);
        }
        /// <summary>
        /// 设置requestSerialCode
        /// </summary>
        /// <returns></returns>
        public void SetRequestSerialCode(string ID, string requestSerialCode,string ReturnMessage, int isFinish = 1)
        {
            // Null arguments are bound as DBNull. isFinish is spliced into the statement and
            // defaults to 1, which removes the row from QueryUploadList.
            SqlParameter[] parameters = {
					new SqlParameter("@requestSerialCode", (object)requestSerialCode ?? DBNull.Value),
					new SqlParameter("@ReturnMessage", (object)ReturnMessage ?? DBNull.Value),
					new SqlParameter("@ID", (object)ID ?? DBNull.Value)
			};
            string strSql = " UPDATE QTeam SET requestSerialCode = @requestSerialCode,IsFinish = " + isFinish + ",ReturnMessage=@ReturnMessage WHERE ID=@ID";
            SQLHelper.ExecuteSql(strSql, parameters);
        }
        /// <summary>
        /// 设置ReturnMessage
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="ReturnMessage"></param>
        public void SetRequestSerialCode(string ID, string ReturnMessage)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ReturnMessage", (object)ReturnMessage ?? DBNull.Value),
					new SqlParameter("@ID", (object)ID ?? DBNull.Value)
			};
            string strSql = " UPDATE QTeam SET requestSerialCode = '',ReturnMessage=@ReturnMessage WHERE ID=@ID";
            SQLHelper.ExecuteSql(strSql, parameters);
        }

        /// <summary>
        /// Like the two-argument overload, but it also stores teamSysNo. IsFinish is left as it
        /// was.
        /// </summary>
        public void SetRequestSerialCodeSetteamSysNo(string ID, string ReturnMessage, string teamSysNo)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ReturnMessage", (object)ReturnMessage ?? DBNull.Value),
					new SqlParameter("@teamSysNo", (object)teamSysNo ?? DBNull.Value),
					new SqlParameter("@ID", (object)ID ?? DBNull.Value)
			};
            string strSql = " UPDATE QTeam SET requestSerialCode = '',ReturnMessage=@ReturnMessage,teamSysNo=@teamSysNo WHERE ID=@ID";
            SQLHelper.ExecuteSql(strSql, parameters);
        }
        /// <summary>
        /// 根据班组查询所属分包类型对象
        /// </summary>
        /// <returns></returns>
        public DataTable GetCorpTypeByTEAM(string id)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@id", (object)id ?? DBNull.Value)
			};
            string strSql = "SELECT p.corpType from QTeam t left join QProjectSubContractor p on t.ProjectSubContractorID=p.ID  WHERE T.ID=@id";
            return DataHandle.DataSetToDataTable(SQLHelper.Query(strSql, parameters));
        }
        #endregion
    }
}
