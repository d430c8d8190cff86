/*
 * Reads and writes QProjectSubContractor rows, which link a project (ProjectID) to a company. The
 * corpCode column holds a qcorp ID and is joined to qcorp.ID to obtain the company's code, name
 * and area code. Edits force IsFinish to 2 so the row is selected for upload again. The upload
 * methods then record a serial code, a returned message and the IsFinish value on the same row,
 * and a separate method stores a pmCode. A subcontractor is offered for upload only once its
 * parent project has a projectCode.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace PrisaLio.DAL
{
    /// <summary>
    /// 分包商
    /// </summary>
    public class DALProjectSubContractor
    {
        #region Query数据
        /// <summary>
        /// Inner joins drop any row whose project or qcorp record is missing.
        /// ProjectSubContractorTypeName is always returned as an empty string column.
        /// </summary>
        public DataTable QueryProjectSubContractorList()
        {
            string strSql = @"SELECT qs.ID,qs.ProjectID,qc.corpCode,qc.corpName,qc.corpType,qs.entryTime,qs.exitTime,qs.pmName,qs.pmIDCardType,qs.pmIDCardNumber,qs.pmPhone,qs.requestSerialCode,qs.IsFinish,q.[name],q.projectCode,'' as ProjectSubContractorTypeName,qs.ReturnMessage FROM QProjectSubContractor qs JOIN QProject q ON q.ID=qs.ProjectID join qcorp qc on qc.ID=qs.corpCode";
            return SQLHelper.QueryDataTable(strSql);
        }
        public DataTable QueryOneProjectSubContractor(string id)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@id", SqlDbType.Int)
			};
            // The id goes through DataHandle.ToInt before it is bound to an Int parameter.
            parameters[0].Value = DataHandle.ToInt(id);

            string strSql = @"select * FROM QProjectSubContractor where id=@id";

            return DataHandle.DataSetToDataTable(SQLHelper.Query(strSql, parameters));
        }
        #endregion
        #region PM新增、修改、删除
        /// <summary>
        /// Inserts only ProjectID, corpCode and corpType. The upload columns keep whatever values
        /// the table gives a new row.
        /// </summary>
        public bool AddBaseProjectSubContractor(MProjectSubContractor model)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ProjectID", SqlDbType.Int),
					new SqlParameter("@corpCode", SqlDbType.NVarChar,50),
					new SqlParameter("@corpType", SqlDbType.NVarChar,50)
					};
            parameters[0].Value = model.ProjectID;
            parameters[1].Value = model.corpCode;
            parameters[2].Value = model.corpType;
            string strSql = @"INSERT INTO QProjectSubContractor(ProjectID,corpCode,corpType) VALUES(@ProjectID,@corpCode,@corpType)";

            return SQLHelper.ExecuteSql(strSql, parameters) > 0;
        }
        /// <summary>
        /// Overwrites ProjectID, corpCode and corpType, so an edit can move the row to another
        /// project.
        /// </summary>
        public bool UpdateBaseProjectSubContractor(MProjectSubContractor model)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ProjectID", SqlDbType.Int),
					new SqlParameter("@corpCode", SqlDbType.NVarChar,50),
                        new SqlParameter("@corpType", SqlDbType.NVarChar,50),
					new SqlParameter("@ID", SqlDbType.Int)
					};
            parameters[0].Value = model.ProjectID;
            parameters[1].Value = model.corpCode;
            parameters[2].Value = model.corpType;
            parameters[3].Value = model.ID;
            // IsFinish is forced to 2 on every successful update, which makes the row eligible for
            // QueryUploadList again.
            string strSql = @"UPDATE QProjectSubContractor SET ProjectID = @ProjectID, corpCode = @corpCode,corpType=@corpType, IsFinish=2 WHERE [ID]=@ID";
            return SQLHelper.ExecuteSql(strSql, parameters) > 0;
        }
        public bool DeleteBaseProjectSubContractor(string id)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ID", SqlDbType.Int)
			};
            // Returns false when no row has the given id.
            parameters[0].Value = DataHandle.ToInt(id);
            string strSql = @"DELETE FROM QProjectSubContractor WHERE ID=@ID";
            return SQLHelper.ExecuteSql(strSql, parameters) > 0;
        }
        #endregion 
        #region 页面select
        /// <summary>
        /// 所有分包商下拉数据(编辑班组使用)
        /// </summary>
        /// <returns></returns>
        public DataTable QueryProjectSubContractorListSelect()
        {
            // The Name column carries the company name from qcorp. ProjectID is included so a
            // caller can filter the list by project.
            string strSql = "SELECT qsc.ID, qc.corpName AS Name,qsc.ProjectID FROM QProjectSubContractor qsc join qcorp qc on qc.ID=qsc.corpCode";
            return SQLHelper.QueryDataTable(strSql);
        }
        #endregion
        #region 数据上传
        /// <summary>
        /// 根据requestSerialCode未获取数据
        /// </summary>
        /// <returns></returns>
        public DataTable QueryUploadList()
        {
            // Besides IsFinish being NULL, 0 or 2, the parent project must have a non-null
            // projectCode. A subcontractor whose project has not been given a code is held back.
            // sourceAreaCode comes from qcorp, not from the project.
            string strSql = "SELECT qsc.ID,qsc.IsFinish,qc.sourceAreaCode,projectCode,qc.corpCode, qc.corpName, qsc.corpType FROM QProjectSubContractor qsc JOIN qcorp qc on qsc.corpCode=qc.ID JOIN QProject q ON qsc.ProjectID=q.ID  WHERE (qsc.IsFinish IS NULL OR qsc.IsFinish=0 or qsc.IsFinish=2) AND (q.projectCode IS NOT NULL)";
            return SQLHelper.QueryDataTable(strSql);
        }
        /// <summary>
        /// 查询有序列号的
        /// </summary>
        /// <returns></returns>
        public DataTable QueryUploadListRequestSerialCode()
        {
            // Lists only rows holding a non-empty serial code.
            string strSql = "select ID,requestSerialCode FROM QProjectSubContractor WHERE requestSerialCode IS NOT NULL AND requestSerialCode <>''";
            return SQLHelper.QueryDataTable(strSql);
        }
        /// <summary>
        /// 设置requestSerialCode
        /// </summary>
        /// <returns></returns>
        public void SetRequestSerialCode(string ID,string requestSerialCode,string ReturnMessage,int isFinish=1)
        {
            // Null arguments are bound as DBNull.
            SqlParameter[] parameters = {
					new SqlParameter("@requestSerialCode", (object)requestSerialCode ?? DBNull.Value),
					new SqlParameter("@ReturnMessage", (object)ReturnMessage ?? DBNull.Value),
					new SqlParameter("@ID", (object)ID ?? DBNull.Value)
			};
            // isFinish defaults to 1, which takes the row out of QueryUploadList. The message is
            // stored in the same statement.
            string strSql = " UPDATE QProjectSubContractor SET requestSerialCode = @requestSerialCode,IsFinish = " + isFinish + ",ReturnMessage=@ReturnMessage WHERE ID=@ID";
            SQLHelper.ExecuteSql(strSql, parameters);
        }
        /// <summary>
        /// 设置ReturnMessage
        /// </summary>
        /// <returns></returns>
        public void SetRequestSerialCode(string ID, string ReturnMessage)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ReturnMessage", (object)ReturnMessage ?? DBNull.Value),
					new SqlParameter("@ID", (object)ID ?? DBNull.Value)
			};
            string strSql = " UPDATE QProjectSubContractor SET requestSerialCode = '',ReturnMessage=@ReturnMessage WHERE ID=@ID";
            SQLHelper.ExecuteSql(strSql, parameters);
        }
        /// <summary>
        /// 设置分包商的pmCode
        /// </summary>
        /// <param name="pm"></param>
        /// <param name="ID"></param>
        public void SetPmCode(string pm, string ID)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@pm", (object)pm ?? DBNull.Value),
					new SqlParameter("@ID", (object)ID ?? DBNull.Value)
			};
            string strSql = " UPDATE QProjectSubContractor SET pmCode=@pm where ID=@ID";
            SQLHelper.ExecuteSql(strSql, parameters);
        }
        #endregion
    }
}
