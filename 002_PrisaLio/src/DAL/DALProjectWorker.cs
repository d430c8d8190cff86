/*
 * Reads and writes construction workers kept in two tables joined on EmpID: TEmployee holds the
 * person and card data, and QProjectWorker holds the team and real-name fields plus the upload
 * state. The query methods build parameterised SELECTs. Adding inserts both rows in one batch,
 * updating hands the model to the QProjectWorker_Update procedure, and deleting copies the
 * TEmployee row into TEmpDeleted before removing both rows. Upload bookkeeping runs on two
 * parallel tracks: QueryUploadList works with requestSerialCode, IsFinish and isUpdate, and
 * QueryUploadList2 with requestSerialCode2, projectIsFinish and projectIsUpdate. A row is listed
 * as pending while its serial code is empty and its flags ask for upload; it moves to the matching
 * RequestSerialCode list once a Set method stores a code, and comes back when the code is emptied
 * again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace PrisaLio.DAL
{
    /// <summary>
    /// 项目工人（TEmployee 门禁人员 + QProjectWorker 实名制信息）
    /// </summary>
    public class DALProjectWorker
    {
        #region Query数据
        public DataTable QueryProjectWorkerList(string projectID, string projectSubContractorID, string teamID, string key)
        {
            StringBuilder where = new StringBuilder();
            List<SqlParameter> parameters = new List<SqlParameter>();
            where.Append(" where 1=1");
            // Project and subcontractor are read from the team, which is LEFT JOINed. A worker
            // whose team is missing has NULL there and is dropped whenever either of these filters
            // is set.
            if (!string.IsNullOrEmpty(projectID))
            {
                where.Append(" and q.ProjectID=@ProjectID");
                parameters.Add(new SqlParameter("@ProjectID", SqlDbType.Int) { Value = DataHandle.ToInt(projectID) });
            }
            if (!string.IsNullOrEmpty(projectSubContractorID))
            {
                where.Append(" and q.ProjectSubContractorID=@ProjectSubContractorID");
                parameters.Add(new SqlParameter("@ProjectSubContractorID", SqlDbType.Int) { Value = DataHandle.ToInt(projectSubContractorID) });
            }
            if (!string.IsNullOrEmpty(teamID))
            {
                where.Append(" and qw.TeamID=@TeamID");
                parameters.Add(new SqlParameter("@TeamID", SqlDbType.Int) { Value = DataHandle.ToInt(teamID) });
            }
            if (!string.IsNullOrEmpty(key))
            {
                where.Append(" and (t.EmployeeName LIKE @key OR t.EmployeeCode LIKE @key OR t.CardNo LIKE @key OR t.PersonCode LIKE @key)");
                // The same @key is used for four columns and is wrapped in % so it matches
                // anywhere in the text. A % or _ typed in key keeps its LIKE meaning.
                parameters.Add(new SqlParameter("@key", "%" + key + "%"));
            }
            // The inner JOIN to TEmployee drops QProjectWorker rows that have no employee row. The
            // other joins are LEFT, so a missing access, team, project or corporation only leaves
            // NULL columns. workRole comes back as text, and isTeamLeaderValue, IsWEEValue and
            // updateMessage are empty text in every row. Rows come highest qw.ID first.
            string strSql = @"SELECT qw.ID,qw.EmpID,t.EmployeeCode,t.EmployeeName,t.CardNo,t.Sex,t.PersonCode,t.Phone,t.Note4,t.Home,t.Birthday,ta.AccessName,
qw.TeamID,q.teamName,qc.corpName,q2.[name] AS ProjectName,qw.isTeamLeader,qw.idCardType,qw.workType,CONVERT(NVARCHAR(50),qw.workRole) AS workRole,
qw.politicsType,qw.cultureLevelType,qw.grantOrg,qw.manageType,qw.IsWEE,qw.WEEstate,qw.WEErequestSerialCode,qw.WEEReturnMessage,
qw.IsFinish,qw.projectIsFinish,qw.isUpdate AS IsUpdate,qw.requestSerialCode,qw.ReturnMessage,qw.requestSerialCode2,qw.ReturnMessage2,
'' AS isTeamLeaderValue,'' AS IsWEEValue,'' AS updateMessage
FROM QProjectWorker qw JOIN TEmployee t ON t.EmpID=qw.EmpID LEFT JOIN TACCESS ta ON ta.ACCESSID=t.ACCESSID
LEFT JOIN QTeam q ON q.ID=qw.TeamID LEFT JOIN QProject q2 ON q2.ID=q.ProjectID
LEFT JOIN QProjectSubContractor qsc ON qsc.ID=q.ProjectSubContractorID LEFT JOIN QCorp qc ON qc.ID=qsc.corpCode" + where.ToString() + " ORDER BY qw.ID DESC";
            // With no filters the parameter array is empty and only the fixed " where 1=1" is
            // appended.
            return DataHandle.DataSetToDataTable(SQLHelper.Query(strSql, parameters.ToArray()));
        }
        /// <summary>
        /// 单个工人，id为QProjectWorker.ID
        /// </summary>
        public DataTable QueryOneProjectWorker(string id)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@id", SqlDbType.Int)
			};
            // The id text goes through DataHandle.ToInt. The team's ProjectID and
            // ProjectSubContractorID are NULL when the worker's team row is missing.
            parameters[0].Value = DataHandle.ToInt(id);
            string strSql = @"SELECT qw.*,t.EmployeeCode,t.EmployeeName,t.CardNo,t.Sex,t.PersonCode,t.Note4,t.Home,t.Phone,t.Birthday,
t.JobID,t.DeptID,t.ACCESSID,t.QRCode,t.PhotoName,q.ProjectID,q.ProjectSubContractorID
FROM QProjectWorker qw JOIN TEmployee t ON t.EmpID=qw.EmpID LEFT JOIN QTeam q ON q.ID=qw.TeamID WHERE qw.ID=@id";
            return DataHandle.DataSetToDataTable(SQLHelper.Query(strSql, parameters));
        }
        /// <summary>
        /// 删除前检查进退场状态，id为EmpID
        /// </summary>
        public DataTable SelectEntryWorker(string id)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@EmpID", SqlDbType.NVarChar, 50)
			};
            // Returns every QProjectWorker row of that EmpID with its entry/exit and finish flags.
            // A null id is sent as DBNull and matches nothing.
            parameters[0].Value = (object)id ?? DBNull.Value;
            string strSql = @"SELECT ID,EmpID,IsWEE,WEEstate,IsFinish FROM QProjectWorker WHERE EmpID=@EmpID";
            return DataHandle.DataSetToDataTable(SQLHelper.Query(strSql, parameters));
        }
        #endregion
        #region 新增、修改、删除
        /// <summary>
        /// Both INSERTs go in one command, and ExecuteNonQuery sums the affected rows over the
        /// batch, so true means at least one row was written.
        /// </summary>
        public bool AddBaseProjectWorker(MProjectWorker model)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@EmpID", SqlDbType.NVarChar, 50),
					new SqlParameter("@EmployeeCode", SqlDbType.NVarChar, 50),
					new SqlParameter("@EmployeeName", SqlDbType.NVarChar, 50),
					new SqlParameter("@CardNo", SqlDbType.NVarChar, 50),
					new SqlParameter("@Sex", SqlDbType.Int),
					new SqlParameter("@PersonCode", SqlDbType.NVarChar, 50),
					new SqlParameter("@JobID", SqlDbType.Int),
					new SqlParameter("@DeptID", SqlDbType.Int),
					new SqlParameter("@Note4", SqlDbType.NVarChar, 50),
					new SqlParameter("@Phone", SqlDbType.NVarChar, 50),
					new SqlParameter("@ACCESSID", SqlDbType.Int),
					new SqlParameter("@Home", SqlDbType.NVarChar, 100),
					new SqlParameter("@Birthday", SqlDbType.DateTime),
					new SqlParameter("@QRCode", SqlDbType.NVarChar, 100),
					new SqlParameter("@PhotoName", SqlDbType.NVarChar, 100),
					new SqlParameter("@TeamID", SqlDbType.Int),
					new SqlParameter("@isTeamLeader", SqlDbType.Int),
					new SqlParameter("@idCardType", SqlDbType.NVarChar, 50),
					new SqlParameter("@workType", SqlDbType.NVarChar, 50),
					new SqlParameter("@workRole", SqlDbType.Int),
					new SqlParameter("@politicsType", SqlDbType.NVarChar, 50),
					new SqlParameter("@cultureLevelType", SqlDbType.NVarChar, 50),
					new SqlParameter("@grantOrg", SqlDbType.NVarChar, 50),
					new SqlParameter("@headImage", SqlDbType.NVarChar, 50),
					new SqlParameter("@IsWEE", SqlDbType.Int),
					new SqlParameter("@manageType", SqlDbType.NVarChar, 50)
					};
            // String fields are assigned as they are, and a null is turned into DBNull by
            // SQLHelper.CreateCommand. Numeric and date text goes through ToDbInt and ToDbDate, so
            // empty or unparsable input is stored as NULL rather than failing.
            parameters[0].Value = model.EmpID;
            parameters[1].Value = model.EmployeeCode;
            parameters[2].Value = model.EmployeeName;
            parameters[3].Value = model.CardNo;
            parameters[4].Value = ToDbInt(model.Sex);
            parameters[5].Value = model.PersonCode;
            parameters[6].Value = ToDbInt(model.JobID);
            parameters[7].Value = ToDbInt(model.DeptID);
            parameters[8].Value = model.Note4;
            parameters[9].Value = model.Phone;
            parameters[10].Value = ToDbInt(model.ACCESSID);
            parameters[11].Value = model.Home;
            parameters[12].Value = ToDbDate(model.Birthday);
            parameters[13].Value = model.QRCode;
            // The photo name is built from EmpID, not taken from the model: EmpID "E001" gives
            // "E001.png".
            parameters[14].Value = model.EmpID + ".png";
            parameters[15].Value = ToDbInt(model.TeamID);
            parameters[16].Value = ToDbInt(model.isTeamLeader);
            parameters[17].Value = model.idCardType;
            parameters[18].Value = model.workType;
            parameters[19].Value = ToDbInt(model.workRole);
            parameters[20].Value = model.politicsType;
            parameters[21].Value = model.cultureLevelType;
            parameters[22].Value = model.grantOrg;
            parameters[23].Value = model.headImage;
            parameters[24].Value = ToDbInt(model.IsWEE);
            parameters[25].Value = model.manageType;

            // The new TEmployee row is enabled (EmpEnable 1, Deleted 0) and dated with the server
            // clock. The QProjectWorker row starts with IsFinish, isUpdate, projectIsFinish and
            // projectIsUpdate at 0, so its flags mark it pending on both upload tracks.
            string strSql = @"INSERT INTO TEmployee(EmpID,EmployeeCode,EmployeeName,CardNo,Sex,PersonCode,JobID,DeptID,Note4,Phone,ACCESSID,Home,Birthday,QRCode,PhotoName,EmpEnable,[Deleted],RegDate)
VALUES(@EmpID,@EmployeeCode,@EmployeeName,@CardNo,@Sex,@PersonCode,@JobID,@DeptID,@Note4,@Phone,@ACCESSID,@Home,@Birthday,@QRCode,@PhotoName,1,0,GETDATE());
INSERT INTO QProjectWorker(EmpID,TeamID,isTeamLeader,idCardType,workType,workRole,politicsType,cultureLevelType,grantOrg,headImage,IsWEE,manageType,IsFinish,isUpdate,projectIsFinish,projectIsUpdate)
VALUES(@EmpID,@TeamID,@isTeamLeader,@idCardType,@workType,@workRole,@politicsType,@cultureLevelType,@grantOrg,@headImage,@IsWEE,@manageType,0,0,0,0)";

            return SQLHelper.ExecuteSql(strSql, parameters) > 0;
        }
        /// <summary>
        /// 修改工人，存储过程QProjectWorker_Update（CheckDataTable创建）
        /// </summary>
        public bool UpdateBaseProjectWorker(MProjectWorker model)
        {
            // With CommandType.StoredProcedure the parameters bind by name, so these names must
            // match the procedure's and their order in the array does not matter. No PhotoName and
            // no upload flags are sent. If the procedure sets NOCOUNT ON, ExecuteNonQuery returns
            // -1 and this method reports false.
            SqlParameter[] parameters = {
					new SqlParameter("@EmpID", SqlDbType.NVarChar, 50),
					new SqlParameter("@TeamID", SqlDbType.Int),
					new SqlParameter("@isTeamLeader", SqlDbType.Int),
					new SqlParameter("@idCardType", SqlDbType.NVarChar, 50),
					new SqlParameter("@workType", SqlDbType.NVarChar, 50),
					new SqlParameter("@workRole", SqlDbType.Int),
					new SqlParameter("@politicsType", SqlDbType.NVarChar, 50),
					new SqlParameter("@cultureLevelType", SqlDbType.NVarChar, 50),
					new SqlParameter("@grantOrg", SqlDbType.NVarChar, 50),
					new SqlParameter("@idCardNumber", SqlDbType.NVarChar, 50),
					new SqlParameter("@cardNumber", SqlDbType.NVarChar, 50),
					new SqlParameter("@nation", SqlDbType.NVarChar, 50),
					new SqlParameter("@address", SqlDbType.NVarChar, 50),
					new SqlParameter("@headImage", SqlDbType.NVarChar, 50),
					new SqlParameter("@Sex", SqlDbType.Int),
					new SqlParameter("@JobID", SqlDbType.Int),
					new SqlParameter("@DeptID", SqlDbType.Int),
					new SqlParameter("@ACCESSID", SqlDbType.Int),
					new SqlParameter("@EmployeeCode", SqlDbType.NVarChar, 50),
					new SqlParameter("@EmployeeName", SqlDbType.NVarChar, 50),
					new SqlParameter("@cellPhone", SqlDbType.NVarChar, 50),
					new SqlParameter("@Birthday", SqlDbType.DateTime),
					new SqlParameter("@IsWEE", SqlDbType.Int),
					new SqlParameter("@QRCode", SqlDbType.NVarChar, 100),
					new SqlParameter("@manageType", SqlDbType.NVarChar, 50)
					};
            parameters[0].Value = model.EmpID;
            parameters[1].Value = ToDbInt(model.TeamID);
            parameters[2].Value = ToDbInt(model.isTeamLeader);
            parameters[3].Value = model.idCardType;
            parameters[4].Value = model.workType;
            parameters[5].Value = ToDbInt(model.workRole);
            parameters[6].Value = model.politicsType;
            parameters[7].Value = model.cultureLevelType;
            parameters[8].Value = model.grantOrg;
            // Model fields go under the procedure's own names: PersonCode as @idCardNumber, CardNo
            // as @cardNumber, Note4 as @nation, Home as @address, and Phone as @cellPhone.
            parameters[9].Value = model.PersonCode;
            parameters[10].Value = model.CardNo;
            parameters[11].Value = model.Note4;
            parameters[12].Value = model.Home;
            parameters[13].Value = model.headImage;
            parameters[14].Value = ToDbInt(model.Sex);
            parameters[15].Value = ToDbInt(model.JobID);
            parameters[16].Value = ToDbInt(model.DeptID);
            parameters[17].Value = ToDbInt(model.ACCESSID);
            parameters[18].Value = model.EmployeeCode;
            parameters[19].Value = model.EmployeeName;
            parameters[20].Value = model.Phone;
            parameters[21].Value = ToDbDate(model.Birthday);
            parameters[22].Value = ToDbInt(model.IsWEE);
            parameters[23].Value = model.QRCode;
            parameters[24].Value = model.manageType;

            return SQLHelper.RunProcedure("QProjectWorker_Update", parameters) > 0;
        }
        /// <summary>
        /// 进退场变更，重新上传进退场
        /// </summary>
        public bool SetWEE(string EmpID)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@EmpID", SqlDbType.NVarChar, 50)
			};
            parameters[0].Value = (object)EmpID ?? DBNull.Value;
            // Applies to every row of this EmpID. Only WEEstate and WEErequestSerialCode are
            // reset, and IsWEE keeps its value. The method returns true when at least one row
            // matched.
            string strSql = @"UPDATE QProjectWorker SET WEEstate=0,WEErequestSerialCode='' WHERE EmpID=@EmpID";
            return SQLHelper.ExecuteSql(strSql, parameters) > 0;
        }
        /// <summary>
        /// 删除工人，id为EmpID；门禁人员移入TEmpDeleted
        /// </summary>
        public bool DeleteBaseProjectWorker(string id)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@EmpID", SqlDbType.NVarChar, 50)
			};
            parameters[0].Value = (object)id ?? DBNull.Value;
            // The copy must run first because it reads the TEmployee row that the next statement
            // deletes, and it marks the copy Deleted 1. The returned count sums all three
            // statements, so an EmpID with no rows gives false.
            string strSql = @"INSERT INTO TEmpDeleted(EmployeeID,EmpID,EmployeeCode,EmployeeName,CardNo,Sex,Birthday,PersonCode,Home,Phone,JobID,DeptID,ACCESSID,PhotoName,QRCode,Note4,[Deleted])
SELECT EmployeeID,EmpID,EmployeeCode,EmployeeName,CardNo,Sex,Birthday,PersonCode,Home,Phone,JobID,DeptID,ACCESSID,PhotoName,QRCode,Note4,1 FROM TEmployee WHERE EmpID=@EmpID;
DELETE FROM TEmployee WHERE EmpID=@EmpID;
DELETE FROM QProjectWorker WHERE EmpID=@EmpID";
            return SQLHelper.ExecuteSql(strSql, parameters) > 0;
        }
        /// <summary>
        /// 全数出场
        /// </summary>
        public bool OutAll()
        {
            // Every row with IsWEE 1 is switched to 0 and gets the same reset of its entry/exit
            // upload state that SetWEE does for one worker.
            string strSql = @"UPDATE QProjectWorker SET IsWEE=0,WEEstate=0,WEErequestSerialCode='' WHERE IsWEE=1";
            // ">= 0" makes the result true even when no row matched. A null parameter array is
            // accepted because CreateCommand skips it.
            return SQLHelper.ExecuteSql(strSql, null) >= 0;
        }
        #endregion
        #region 数据上传
        /// <summary>
        /// 待上传工人（IsFinish未完成或isUpdate=1）
        /// </summary>
        public DataTable QueryUploadList()
        {
            // A row is pending while IsFinish is NULL or 0, or isUpdate is 1, and only while
            // requestSerialCode is empty. A row holding a code stored by SetRequestSerialCode
            // waits in QueryUploadListRequestSerialCode instead. Team, subcontractor and
            // corporation are LEFT JOINed, so sourceAreaCode can be NULL.
            string strSql = @"SELECT qw.ID,qw.EmpID,qw.isUpdate AS IsUpdate,qw.IsFinish,qw.idCardType,qw.politicsType,qw.cultureLevelType,qw.grantOrg,
t.EmployeeName,t.Sex,t.PersonCode,t.Note4,t.Home,t.PhotoName,t.Phone,qc.sourceAreaCode
FROM QProjectWorker qw JOIN TEmployee t ON t.EmpID=qw.EmpID LEFT JOIN QTeam q ON q.ID=qw.TeamID
LEFT JOIN QProjectSubContractor qsc ON qsc.ID=q.ProjectSubContractorID LEFT JOIN QCorp qc ON qc.ID=qsc.corpCode
WHERE (qw.IsFinish IS NULL OR qw.IsFinish=0 OR qw.isUpdate=1) AND (qw.requestSerialCode IS NULL OR qw.requestSerialCode='')";
            return SQLHelper.QueryDataTable(strSql);
        }
        /// <summary>
        /// 待上传项目工人（projectIsFinish未完成或projectIsUpdate=1）
        /// </summary>
        public DataTable QueryUploadList2()
        {
            // All joins here are inner joins. A worker is listed only when its team, project,
            // subcontractor and corporation rows all exist and the project has a projectCode. The
            // pending rule mirrors QueryUploadList, using the second track's columns.
            string strSql = @"SELECT qw.ID,qw.EmpID,qw.projectIsUpdate,qw.projectIsFinish,qw.isTeamLeader,qw.idCardType,qw.workType,qw.workRole,qw.politicsType,
qw.cultureLevelType,qw.grantOrg,qw.manageType,t.EmployeeName,t.CardNo,t.PersonCode,t.Note4,t.Home,t.PhotoName,t.Phone,
q.teamName,q.teamSysNo,q.ProjectSubContractorID,qsc.pmCode,qc.corpCode,qc.corpName,qc.sourceAreaCode,q2.projectCode
FROM QProjectWorker qw JOIN TEmployee t ON t.EmpID=qw.EmpID JOIN QTeam q ON q.ID=qw.TeamID JOIN QProject q2 ON q2.ID=q.ProjectID
JOIN QProjectSubContractor qsc ON qsc.ID=q.ProjectSubContractorID JOIN QCorp qc ON qc.ID=qsc.corpCode
WHERE (qw.projectIsFinish IS NULL OR qw.projectIsFinish=0 OR qw.projectIsUpdate=1) AND (qw.requestSerialCode2 IS NULL OR qw.requestSerialCode2='') AND q2.projectCode IS NOT NULL";
            return SQLHelper.QueryDataTable(strSql);
        }
        /// <summary>
        /// Lists rows holding a stored requestSerialCode. The subcontractor is taken from the team
        /// and is NULL when the team is missing.
        /// </summary>
        public DataTable QueryUploadListRequestSerialCode()
        {
            string strSql = @"SELECT qw.ID,qw.requestSerialCode,q.ProjectSubContractorID FROM QProjectWorker qw LEFT JOIN QTeam q ON q.ID=qw.TeamID WHERE qw.requestSerialCode IS NOT NULL AND qw.requestSerialCode<>''";
            return SQLHelper.QueryDataTable(strSql);
        }
        public DataTable QueryUploadListRequestSerialCode2()
        {
            // Does the same as the method above for requestSerialCode2.
            string strSql = @"SELECT qw.ID,qw.requestSerialCode2,q.ProjectSubContractorID FROM QProjectWorker qw LEFT JOIN QTeam q ON q.ID=qw.TeamID WHERE qw.requestSerialCode2 IS NOT NULL AND qw.requestSerialCode2<>''";
            return SQLHelper.QueryDataTable(strSql);
        }
        /// <summary>
        /// 设置requestSerialCode、IsFinish
        /// </summary>
        public void SetRequestSerialCode(string ID, string requestSerialCode, string ReturnMessage, int isFinish = 1)
        {
            // With the default isFinish 1, this runs "UPDATE QProjectWorker SET
            // requestSerialCode=@code,IsFinish=@state,ReturnMessage=@message WHERE ID=@ID". A null
            // code or message is stored as empty text.
            SetColumns(ID, "requestSerialCode", requestSerialCode, "ReturnMessage", ReturnMessage, "IsFinish", isFinish);
        }
        /// <summary>
        /// 清空requestSerialCode，设置ReturnMessage
        /// </summary>
        public void SetRequestSerialCode(string ID, string ReturnMessage)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ReturnMessage", SqlDbType.NVarChar, 200),
					new SqlParameter("@ID", SqlDbType.Int)
			};
            // A null message is stored as empty text. Emptying requestSerialCode lets the row
            // appear again in QueryUploadList while its flags still mark it pending.
            parameters[0].Value = (object)ReturnMessage ?? "";
            parameters[1].Value = DataHandle.ToInt(ID);
            string strSql = " UPDATE QProjectWorker SET requestSerialCode = '',ReturnMessage=@ReturnMessage WHERE ID=@ID";
            SQLHelper.ExecuteSql(strSql, parameters);
        }
        /// <summary>
        /// 修改上传：设置requestSerialCode、isUpdate
        /// </summary>
        public void SetRequestSerialCodebyUpdate(string ID, string requestSerialCode, string ReturnMessage, int isUpdate)
        {
            // Writes the same columns as SetRequestSerialCode, but the state goes to isUpdate.
            // Passing 0 removes the isUpdate=1 reason for being pending.
            SetColumns(ID, "requestSerialCode", requestSerialCode, "ReturnMessage", ReturnMessage, "isUpdate", isUpdate);
        }
        /// <summary>
        /// 项目工人：设置requestSerialCode2、projectIsFinish
        /// </summary>
        public void SetRequestSerialCode2(string ID, string requestSerialCode, string ReturnMessage, int isFinish = 1)
        {
            // Second track: writes requestSerialCode2, ReturnMessage2 and projectIsFinish.
            SetColumns(ID, "requestSerialCode2", requestSerialCode, "ReturnMessage2", ReturnMessage, "projectIsFinish", isFinish);
        }
        /// <summary>
        /// 项目工人修改上传：设置requestSerialCode2、projectIsUpdate
        /// </summary>
        public void SetRequestSerialCodebyUpdate2(string ID, string requestSerialCode, string ReturnMessage, int isUpdate)
        {
            // Second track, with projectIsUpdate as the state column.
            SetColumns(ID, "requestSerialCode2", requestSerialCode, "ReturnMessage2", ReturnMessage, "projectIsUpdate", isUpdate);
        }
        /// <summary>
        /// 设置分包商的pmCode
        /// </summary>
        public void SetPMCode(string pmCode, string projectSubContractorID)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@pmCode", SqlDbType.NVarChar, 50),
					new SqlParameter("@ID", SqlDbType.Int)
			};
            // The code lands on QProjectSubContractor, where QueryUploadList2 reads it as
            // qsc.pmCode. A null pmCode is stored as NULL, while the Set methods above store empty
            // text.
            parameters[0].Value = (object)pmCode ?? DBNull.Value;
            parameters[1].Value = DataHandle.ToInt(projectSubContractorID);
            string strSql = " UPDATE QProjectSubContractor SET pmCode=@pmCode WHERE ID=@ID";
            SQLHelper.ExecuteSql(strSql, parameters);
        }
        #endregion

        /// <summary>
        /// 按ID更新序列号、返回信息和状态列（列名为本类常量）
        /// </summary>
        private void SetColumns(string ID, string codeColumn, string code, string messageColumn, string message, string stateColumn, int state)
        {
            // Code and message are parameters whose Size of 200 cuts longer text. The three column
            // names are joined into the SQL text itself.
            SqlParameter[] parameters = {
					new SqlParameter("@code", SqlDbType.NVarChar, 200),
					new SqlParameter("@message", SqlDbType.NVarChar, 200),
					new SqlParameter("@state", SqlDbType.Int),
					new SqlParameter("@ID", SqlDbType.Int)
			};
            parameters[0].Value = (object)code ?? "";
            parameters[1].Value = (object)message ?? "";
            parameters[2].Value = state;
            parameters[3].Value = DataHandle.ToInt(ID);
            // ID goes through DataHandle.ToInt. An ID that matches no row leaves the table
            // unchanged without an error.
            string strSql = " UPDATE QProjectWorker SET " + codeColumn + "=@code," + stateColumn + "=@state," + messageColumn + "=@message WHERE ID=@ID";
            SQLHelper.ExecuteSql(strSql, parameters);
        }

        /// <summary>
        /// For example, "3" and " 3 " give 3, while null, "", "abc" or "3000000000" (beyond the int
        /// range) give DBNull, so the column is written as NULL.
        /// </summary>
        private static object ToDbInt(string s)
        {
            int i;
            return int.TryParse(s, out i) ? (object)i : DBNull.Value;
        }

        /// <summary>
        /// Parsing follows the current culture. "1990-05-01" gives that date, while null, "" or
        /// unparsable text gives DBNull.
        /// </summary>
        private static object ToDbDate(string s)
        {
            DateTime d;
            return DateTime.TryParse(s, out d) ? (object)d : DBNull.Value;
        }
    }
}
