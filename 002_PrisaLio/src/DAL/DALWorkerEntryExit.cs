/*
 * Data access for uploading worker entry and exit records and tracking the serial codes of those
 * uploads in QProjectWorker. QueryUploadList selects the workers ready to send, and
 * QueryUploadListRequestSerialCode lists the workers that still have a pending serial code. The
 * SetRequestSerialCode overloads store the code, the WEEstate and the reply message, and these
 * values decide which list a worker falls into next.
 */
using System.Data;
using System.Data.SqlClient;

namespace PrisaLio.DAL
{
    public class DALWorkerEntryExit
    {
        #region

        /// <summary>
        /// 查询待上传进退场的工人列表
        /// </summary>
        /// <returns></returns>
        public DataTable QueryUploadList()
        {
            // A worker qualifies only with IsFinish 1, a requestSerialCode of exactly '' (a NULL
            // code does not match) and a WEEstate of 0, NULL or ''. It also needs a full chain of
            // team, subcontractor, project and corp rows, because these are all inner joins, and
            // the project must have a projectCode. workRole is returned as text.
            string strSql = @"SELECT *
                  FROM (SELECT v.EmployeeID, v.EmployeeCode, v.EmployeeName,
                               v.CardNo, v.PersonCode,v.Home, v.Phone, v.EmpID,
                               v.PhotoName, v.JobName, v.DeptName, v.AccessName,v.JobID,
                               v.DeptID, v.ACCESSID,qw.ID,v.Note4,v.Birthday,
                               qw.TeamID, qw.isTeamLeader, qw.idCardType, qw.workType,qw.IsFinish,qw.requestSerialCode,
                               CONVERT(VARCHAR,qw.workRole) AS workRole, qw.politicsType, qw.cultureLevelType,qw.IsWEE,qw.WEEstate,qw.projectIsFinish,
                               qw.grantOrg, qw.headImage
                          FROM VEmployee v JOIN QProjectWorker qw ON qw.EmpID = v.EmpID)a JOIN (SELECT q.ID,q.teamName, qc.corpName,q2.[name] AS ProjectName,q.teamSysNo,qc.sourceAreaCode,qsc.pmCode
,q.ProjectID
,q.ProjectSubContractorID,q2.projectCode,qc.corpCode
 FROM QTeam q JOIN QProjectSubContractor qsc ON qsc.ID=q.ProjectSubContractorID JOIN QProject q2 ON q2.ID=q.ProjectID join qcorp qc on qc.ID=qsc.corpCode)b ON b.ID=a.TeamID WHERE (a.IsFinish=1 and a.requestSerialCode='') AND (b.projectCode IS NOT NULL) and (a.weestate=0 or a.weestate is null or a.weestate='')";
            return SQLHelper.QueryDataTable(strSql);
        }
        #endregion


        #region  进退场请求流水号
        /// <summary>
        /// 查询带有进退场请求流水号的工人列表
        /// </summary>
        /// <returns></returns>
        public DataTable QueryUploadListRequestSerialCode()
        {
            // The left joins keep workers whose team or project is missing, with a NULL
            // sourceAreaCode; a row drops out once WEErequestSerialCode is cleared to ''.
            string strSql = @"select qc.sourceAreaCode, qw.ID,WEErequestSerialCode,IsWEE FROM QProjectWorker qw left join qteam qt on  qw.teamID=qt.ID left join  qproject qc on qc.ID=qt.ProjectID WHERE WEErequestSerialCode IS NOT NULL AND WEErequestSerialCode <>''";
            return SQLHelper.QueryDataTable(strSql);
        }

        /// <summary>
        /// 查询完毕回复返回
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="WEErequestSerialCode"></param>
        /// <param name="WEEstate">默认1 1表示查询了结果，-1表示请求失败，0表示请求等待有结果</param>
        public void SetRequestSerialCode(string ID, string WEErequestSerialCode, string ReturnMessage, int WEEstate = 1)
        {
            // WEEstate is written as a number. QueryUploadList takes only 0, NULL or '', so after
            // 1 or -1 the worker is not selected for upload again, and DALEvent.GetUploadEvent
            // uploads events only for workers whose WEEstate is 1.
            string strSql = @" UPDATE QProjectWorker SET WEErequestSerialCode = @WEErequestSerialCode,WEEstate = " + WEEstate + ",WEEReturnMessage=@ReturnMessage WHERE ID=@ID";
            SQLHelper.ExecuteSql(strSql, new SqlParameter[] {
                new SqlParameter("@WEErequestSerialCode", WEErequestSerialCode ?? ""),
                new SqlParameter("@ReturnMessage", ReturnMessage ?? ""),
                new SqlParameter("@ID", ID) });
        }


        /// <summary>
        /// 上传返回失败
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="ReturnMessage"></param>
        public void SetRequestSerialCode(string ID, string ReturnMessage)
        {
            // Clears the serial code so the worker leaves the pending list, and leaves WEEstate as
            // it was.
            string strSql = @" UPDATE QProjectWorker SET WEErequestSerialCode = '',WEEReturnMessage=@ReturnMessage WHERE ID=@ID";

            SQLHelper.ExecuteSql(strSql, new SqlParameter[] {
                new SqlParameter("@ReturnMessage", ReturnMessage ?? ""),
                new SqlParameter("@ID", ID) });
        }

        #endregion
    }
}
