/*
 * Handles the QCorp company table: listing, single lookup, parameterised insert, update and
 * delete, all through SQLHelper. It also drives the upload cycle. QueryUploadList returns rows
 * whose IsFinish is NULL or 0. After a submission, the first SetRequestSerialCode overload stores
 * the returned serial code and reply text and sets IsFinish, which is 1 by default.
 * QueryUploadListRequestSerialCode lists the rows that still hold a non-empty serial code. The
 * two-argument overload blanks that code and stores a new reply. It leaves IsFinish unchanged.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace PrisaLio.DAL
{
    /// <summary>
    /// 施工企业
    /// </summary>
    public class DALCorp
    {
        public DataTable QueryCorpList()
        {
            // Adds a Name alias next to all columns so that list consumers can read a uniform Name
            // field.
            string sql = "select *,corpName as Name FROM QCorp";
            return SQLHelper.QueryDataTable(sql);
        }

        //企业下拉框的
        public DataTable QueryCorpListSelect()
        {
            string sql = "select ID,corpName as Name FROM QCorp";
            return SQLHelper.QueryDataTable(sql);
        }

        public DataTable QueryOneCorp(string id)
        {
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@id",SqlDbType.Int)
            };
            // The text id is converted with DataHandle.ToInt to match the Int parameter.
            parameters[0].Value = DataHandle.ToInt(id);
            string sql = "select * FROM QCorp where id=@id";
            return DataHandle.DataSetToDataTable(SQLHelper.Query(sql,parameters));
        }

        /// <summary>
        /// 增加一条新的信息
        /// </summary>
        /// <param name="model">企业</param>
        public bool AddBaseCorp(MCorp model)
        {
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@corpCode",SqlDbType.NVarChar,50),
                new SqlParameter("@corpName",SqlDbType.NVarChar,50),
                new SqlParameter("@areaCode",SqlDbType.NVarChar,50),
                new SqlParameter("@registerDate",SqlDbType.DateTime),
                new SqlParameter("@sourceAreaCode",SqlDbType.NVarChar,50),
                new SqlParameter("@corpType",SqlDbType.NVarChar,50)  //新增corpType
            };
            parameters[0].Value = model.corpCode;
            parameters[1].Value = model.corpName;
            parameters[2].Value = model.areaCode;
            parameters[3].Value = model.registerDate;
            parameters[4].Value = model.sourceAreaCode;
            parameters[5].Value = model.corpType;
            string sql = "INSERT INTO QCorp(corpCode,corpName,areaCode,registerDate,sourceAreaCode,corpType) VALUES(@corpCode,@corpName,@areaCode,@registerDate,@sourceAreaCode,@corpType)";
            // True when at least one row was inserted.
            return SQLHelper.ExecuteSql(sql, parameters) > 0;
        }

        /// <summary>
        /// 修改一条企业记录
        /// </summary>
        /// <param name="model">企业</param>
        public bool UpdateBaseCorp(MCorp model)
        {
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@corpCode",SqlDbType.NVarChar,50),
                new SqlParameter("@corpName",SqlDbType.NVarChar,50),
                new SqlParameter("@areaCode",SqlDbType.NVarChar,50),
                new SqlParameter("@registerDate",SqlDbType.DateTime),
                new SqlParameter("@ID",SqlDbType.Int),
                new SqlParameter("@sourceAreaCode",SqlDbType.NVarChar,50),
                new SqlParameter("@corpType",SqlDbType.NVarChar, 50)
            };
            parameters[0].Value = model.corpCode;
            parameters[1].Value = model.corpName;
            parameters[2].Value = model.areaCode;
            parameters[3].Value = model.registerDate;
            // The string ID goes into an Int parameter, so a non-numeric ID fails here.
            parameters[4].Value = model.ID;
            parameters[5].Value = model.sourceAreaCode;
            parameters[6].Value = model.corpType;     //新增corpType
            string sql = "UPDATE QCorp SET corpCode = @corpCode, corpName = @corpName, areaCode = @areaCode, registerDate = @registerDate, sourceAreaCode=@sourceAreaCode,corpType=@corpType WHERE ID=@ID";
            // False when no row has this ID.
            return SQLHelper.ExecuteSql(sql, parameters) > 0;
        }

        /// <summary>
        /// 删除一条企业记录
        /// </summary>
        /// <param name="id">企业ID</param>
        public bool DeleteBaseCorp(string id)
        {
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@ID",SqlDbType.Int)
            };
            parameters[0].Value = DataHandle.ToInt(id);
            string sql = "DELETE FROM QCorp WHERE ID=@ID";
            // False when no row matched, for example when the ID is already deleted.
            return SQLHelper.ExecuteSql(sql, parameters) > 0;
        }

        /// <summary>
        /// 获取需要上传的企业
        /// </summary>
        /// <returns></returns>
        public DataTable QueryUploadList()
        {
            //只上传未完成的信息，IsFinish为空或0
            string sql = "select *,corpName as Name FROM QCorp WHERE IsFinish IS NULL OR IsFinish=0";
            // Rows marked IsFinish = 1 by SetRequestSerialCode drop out of this list. Rows with 0
            // stay in it.
            return SQLHelper.QueryDataTable(sql);
        }

        public DataTable QueryUploadListRequestSerialCode()
        {
            // Both NULL and empty codes are excluded, so a row cleared by the two-argument
            // SetRequestSerialCode no longer appears.
            string sql = "select ID,requestSerialCode FROM QCorp WHERE requestSerialCode IS NOT NULL AND requestSerialCode <>''";
            return SQLHelper.QueryDataTable(sql);
        }

        /// <summary>
        /// The default isFinish of 1 takes the row out of QueryUploadList. Passing 0 records the
        /// reply but keeps the row queued.
        /// </summary>
        public void SetRequestSerialCode(string ID, string requestSerialCode,string ReturnMessage,int isFinish=1)
        { 
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@requestSerialCode",SqlDbType.NVarChar),
                new SqlParameter("@ReturnMessage",SqlDbType.NVarChar),
                new SqlParameter("@ID",SqlDbType.NVarChar)
            };
            // A null code is stored as '' rather than NULL. Either way, the row is left out of
            // QueryUploadListRequestSerialCode.
            parameters[0].Value = (object)requestSerialCode ?? "";
            parameters[1].Value = (object)ReturnMessage ?? "";
            // A null ID becomes DBNull, and WHERE ID = NULL matches no row, so nothing is updated.
            parameters[2].Value = (object)ID ?? DBNull.Value;
            // isFinish is written into the SQL text as its decimal digits. For example, 0 yields
            // "IsFinish = 0".
            string sql=" UPDATE QCorp SET requestSerialCode = @requestSerialCode,IsFinish = "+isFinish+",ReturnMessage=@ReturnMessage WHERE ID=@ID";
            // The affected-row count is discarded, so callers cannot tell whether the ID matched.
            SQLHelper.ExecuteSql(sql, parameters);
        }

        /// <summary>
        /// Records a reply and blanks the serial code without touching IsFinish. A row that is
        /// still unfinished therefore stays in QueryUploadList.
        /// </summary>
        public void SetRequestSerialCode(string ID, string ReturnMessage)
        {
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@ReturnMessage",SqlDbType.NVarChar),
                new SqlParameter("@ID",SqlDbType.NVarChar)
            };
            parameters[0].Value = (object)ReturnMessage ?? "";
            parameters[1].Value = (object)ID ?? DBNull.Value;
            string sql = " UPDATE QCorp SET requestSerialCode = '',ReturnMessage=@ReturnMessage WHERE ID=@ID";
            SQLHelper.ExecuteSql(sql, parameters);
        }
    }
}
