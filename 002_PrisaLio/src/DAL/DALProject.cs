/*
 * Reads and writes rows of the QProject table through SQLHelper, with DataHandle converting ids
 * and result sets. The class covers editing (add, update, delete), a full list and single-row
 * lookup, an ID/Name list for dropdowns, and a set of upload-tracking methods that share the
 * IsFinish, requestSerialCode and projectCode columns. QueryUploadList picks rows whose IsFinish
 * is NULL, 0 or 2. SetRequestSerialCode stores a serial code and an IsFinish value. SetProjectCode
 * stores projectCode, sets IsFinish to 1 and blanks the serial code, so the row drops out of both
 * upload lists. UpdateBaseProject rewrites IsFinish to 0 or 2, so an edited row is selected for
 * upload again.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace PrisaLio.DAL
{
    /// <summary>
    /// 项目
    /// </summary>
    public class DALProject
    {
        #region Query数据
        /// <summary>
        /// Returns every column of every QProject row with no filter or ordering.
        /// </summary>
        public DataTable QueryProjectList()
        {
            string strSql = @"SELECT * FROM QProject qp ";
            return SQLHelper.QueryDataTable(strSql);
        }
        public DataTable QueryOneProject(string id)
        {
            // The string id goes through DataHandle.ToInt before it is bound to an Int parameter,
            // so the query always compares ID against an integer.
            SqlParameter[] parameters = {
					new SqlParameter("@id", SqlDbType.Int)
			};
            parameters[0].Value = DataHandle.ToInt(id);

            string strSql = @"select * FROM QProject where id=@id";

            // SQLHelper.Query returns a DataSet here, and DataHandle.DataSetToDataTable reduces it
            // to the table the callers use.
            return DataHandle.DataSetToDataTable(SQLHelper.Query(strSql, parameters));
        }
        #endregion
        #region PM新增、修改、删除
        /// <summary>
        /// Inserts one project from the model's 13 descriptive fields and returns true when at
        /// least one row was inserted. IsFinish, projectCode and requestSerialCode are not set
        /// here, so they hold whatever the table supplies for a new row.
        /// </summary>
        public bool AddBaseProject(MProject model)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@contractorCorpCode", SqlDbType.NVarChar,50),
					new SqlParameter("@contractorCorpName", SqlDbType.NVarChar,50),
					new SqlParameter("@name", SqlDbType.NVarChar,50),
					new SqlParameter("@category", SqlDbType.NVarChar,50),
					new SqlParameter("@areaCode", SqlDbType.NVarChar,50),
					new SqlParameter("@prjStatus", SqlDbType.NVarChar,50),
                    new SqlParameter("@address", SqlDbType.NVarChar,50),
					new SqlParameter("@prjSize", SqlDbType.NVarChar,50),
					new SqlParameter("@propertyNum", SqlDbType.NVarChar,50),
					new SqlParameter("@functionNum", SqlDbType.NVarChar,50),
                    new SqlParameter("@sourceAreaCode", SqlDbType.NVarChar,50),
                    new SqlParameter("@startDate", SqlDbType.NVarChar,50),
                     new SqlParameter("@completeDate", SqlDbType.NVarChar,50)
					};
            // Each index must match its position in the array above. For example, index 6 is
            // @address and index 10 is @sourceAreaCode, even though the INSERT lists
            // sourceAreaCode before address. That is harmless because SqlClient matches parameters
            // by name.
            parameters[0].Value = model.contractorCorpCode;
            parameters[1].Value = model.contractorCorpName;
            parameters[2].Value = model.name;
            parameters[3].Value = model.category;
            parameters[4].Value = model.areaCode;
            parameters[5].Value = model.prjStatus;
            parameters[6].Value = model.address;
            parameters[7].Value = model.prjSize;
            parameters[8].Value = model.propertyNum;
            parameters[9].Value = model.functionNum;
            parameters[10].Value = model.sourceAreaCode;
            parameters[11].Value = model.startDate;
            parameters[12].Value = model.completeDate;
            // Every text value, including startDate and completeDate, is sent as NVarChar(50).
            string strSql = @"INSERT INTO QProject(contractorCorpCode,contractorCorpName,[name],category,areaCode,prjStatus,sourceAreaCode,address,prjSize,propertyNum,functionNum,startDate,completeDate) VALUES(@contractorCorpCode,@contractorCorpName,@name,@category,@areaCode,@prjStatus,@sourceAreaCode,@address,@prjSize,@propertyNum,@functionNum,@startDate,@completeDate)";

            return SQLHelper.ExecuteSql(strSql, parameters) > 0;
        }
        /// <summary>
        /// Overwrites the same 13 fields for the row with model.ID and recomputes IsFinish from its
        /// current value.
        /// </summary>
        public bool UpdateBaseProject(MProject model)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@contractorCorpCode", SqlDbType.NVarChar,50),
					new SqlParameter("@contractorCorpName", SqlDbType.NVarChar,50),
                    new SqlParameter("@name",SqlDbType.NVarChar,50),
					new SqlParameter("@category", SqlDbType.NVarChar,50),
					new SqlParameter("@areaCode", SqlDbType.NVarChar,50),
					new SqlParameter("@prjStatus", SqlDbType.NVarChar,50),
                    new SqlParameter("@address", SqlDbType.NVarChar,50),
					new SqlParameter("@prjSize", SqlDbType.NVarChar,50),
					new SqlParameter("@propertyNum", SqlDbType.NVarChar,50),
					new SqlParameter("@functionNum", SqlDbType.NVarChar,50),
                    new SqlParameter("@sourceAreaCode", SqlDbType.NVarChar,50),
                          new SqlParameter("@startDate", SqlDbType.NVarChar,50),
                     new SqlParameter("@completeDate", SqlDbType.NVarChar,50),
					new SqlParameter("@ID", SqlDbType.Int)
					};
            parameters[0].Value = model.contractorCorpCode;
            parameters[1].Value = model.contractorCorpName;
            parameters[2].Value = model.name;
            parameters[3].Value = model.category;
            parameters[4].Value = model.areaCode;
            parameters[5].Value = model.prjStatus;
            parameters[6].Value = model.address;
            parameters[7].Value = model.prjSize;
            parameters[8].Value = model.propertyNum;
            parameters[9].Value = model.functionNum;
            parameters[10].Value = model.sourceAreaCode;
            parameters[11].Value = model.startDate;
            parameters[12].Value = model.completeDate;
            // @ID is the 14th entry in the array, so it sits at index 13.
            parameters[13].Value = model.ID;
            // Falls back to "0" when the row is missing or its IsFinish is anything other than
            // "1".
            string value = "0";
            // Reads the stored IsFinish before the UPDATE, because the new value depends on it.
            // model.ID is written into the text of this query directly.
            string sqlis = " select IsFinish from QProject where ID="+model.ID;
            DataTable dtis=SQLHelper.QueryDataTable(sqlis);
            // Exactly one matching row is required. With zero rows, value stays "0", and the
            // UPDATE below also matches nothing.
            if (dtis.Rows.Count == 1)
            {
                // DataHandle.ToString turns the column into text, with "" as its fallback, so the
                // check is a string comparison against "1".
                string isFinish=DataHandle.ToString(dtis.Rows[0]["IsFinish"],"");
                // Example: a stored IsFinish of 1 gives "2", while a stored 0, 2 or NULL gives
                // "0". Either result puts the row back into QueryUploadList.
                if (isFinish == "1")
                {
                    value = "2";
                }
            }

            // value is always "0" or "2" at this point, and it is spliced in as a literal digit.
            string strSql = @"UPDATE QProject SET contractorCorpCode = @contractorCorpCode,contractorCorpName=@contractorCorpName,[name] = @name,category = @category,areaCode = @areaCode, prjStatus = @prjStatus,sourceAreaCode=@sourceAreaCode,address=@address,prjSize=@prjSize,propertyNum=@propertyNum,functionNum=@functionNum,startDate=@startDate,completeDate=@completeDate ,isFinish="+value+" WHERE ID=@ID";
            return SQLHelper.ExecuteSql(strSql, parameters) > 0;
        }
        /// <summary>
        /// Returns false when no row has the given id.
        /// </summary>
        public bool DeleteBaseProject(string id)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ID", SqlDbType.Int)
			};
            parameters[0].Value = DataHandle.ToInt(id);
            string strSql = @"DELETE FROM QProject WHERE ID=@ID";
            return SQLHelper.ExecuteSql(strSql, parameters) > 0;
        }
        #endregion
        #region 页面select
        /// <summary>
        /// 所有项目下拉数据(编辑班组使用)
        /// </summary>
        /// <returns></returns>
        public DataTable QueryProjectListSelect()
        {
            // Returns only ID and Name, the two columns a dropdown needs.
            string strSql = "  SELECT q.ID, q.[Name] FROM QProject q";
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
            // Rows with IsFinish equal to 1 are excluded. projectCode is returned alongside, so
            // rows that already received a code but were edited afterwards (IsFinish 2) still
            // carry it.
            string strSql = "SELECT q.ID,q.contractorCorpCode, q.contractorCorpName,q.[name],q.category,q.areaCode,q.prjStatus,q.sourceAreaCode,q.IsFinish,q.projectCode,q.address,q.prjSize,q.propertyNum, q.functionNum,q.startDate,q.completeDate FROM QProject q WHERE q.IsFinish IS NULL OR q.IsFinish=0 or q.IsFinish=2";
            return SQLHelper.QueryDataTable(strSql);
        }
        /// <summary>
        /// 查询有序列号的
        /// </summary>
        /// <returns></returns>
        public DataTable QueryUploadListRequestSerialCode()
        {
            // Both NULL and empty-string serial codes are left out, so a row blanked by
            // SetProjectCode no longer appears here.
            string strSql = "select ID,requestSerialCode FROM QProject WHERE requestSerialCode IS NOT NULL AND requestSerialCode <>''";
            return SQLHelper.QueryDataTable(strSql);
        }
        /// <summary>
        /// 设置requestSerialCode
        /// </summary>
        /// <returns></returns>
        public void SetRequestSerialCode(string ID, string requestSerialCode, int isFinish = 1)
        {
            // A null argument is bound as DBNull. ID is bound with no explicit SqlDbType, so its
            // type is inferred from the string.
            SqlParameter[] parameters = {
					new SqlParameter("@requestSerialCode", (object)requestSerialCode ?? DBNull.Value),
					new SqlParameter("@ID", (object)ID ?? DBNull.Value)
			};
            // isFinish defaults to 1, which removes the row from QueryUploadList. Passing 0 or 2
            // keeps the row there while still recording the serial code.
            string strSql = " UPDATE QProject SET requestSerialCode = @requestSerialCode,IsFinish = " + isFinish + " WHERE ID=@ID";
            SQLHelper.ExecuteSql(strSql, parameters);
        }
        /// <summary>
        /// 设置项目编号
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="projectCode"></param>
        public void SetProjectCode(string ID, string projectCode)
        {
            // A null projectCode is stored as NULL.
            SqlParameter[] parameters = {
					new SqlParameter("@pc", (object)projectCode ?? DBNull.Value),
					new SqlParameter("@ID", (object)ID ?? DBNull.Value)
			};
            // Setting isFinish to 1 and blanking requestSerialCode in a single statement removes
            // the row from both QueryUploadList and QueryUploadListRequestSerialCode.
            string strSql = " UPDATE QProject SET ProjectCode = @pc,isFinish=1,requestSerialCode = ''  WHERE ID=@ID";
            SQLHelper.ExecuteSql(strSql, parameters);
        }
        #endregion
    }
}
