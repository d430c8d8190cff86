/*
 * Data access for card event records. It builds paged, keyword-filtered event searches that also
 * return a total count, selects events still due for upload, and writes back each event's upload
 * serial code, finish state and reply message. Every query goes through SQLHelper. The search is
 * one SQL batch built on temp tables: its first result set is the count and its second is the
 * page, and QueryEventList reads them in that order. GetUploadEvent picks rows whose IsFinish is
 * null or 0, and the SetRequestSerialCode and SetPending methods set the values that decide
 * whether a row is picked again or kept for polling.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace PrisaLio.DAL
{
    public class DALEvent
    {
        /// <summary>
        /// Event type codes grouped as In, each mapped to "01" by the constructor; GetUploadEvent
        /// repeats these codes in its SQL text instead of reading this field.
        /// </summary>
        private string InStatusStr = "11,20,22,24,26,62";
        private string OutStatusStr = "10,21,23,25,27,63";
        /// <summary>
        /// Keyed by event type code as a string, e.g. "20" gives "01" and "21" gives "02"; codes in
        /// neither list have no entry, and because the Out list is written second, a code placed in
        /// both lists would end up as "02".
        /// </summary>
        public Hashtable InOutType = new Hashtable();
        public DALEvent()
        {
            string[] InStatusStrArr = InStatusStr.Split(',');
            foreach (string Status in InStatusStrArr)
            {
                InOutType[Status] = "01";
            }
            string[] OutStatusStrArr = OutStatusStr.Split(',');
            foreach (string Status in OutStatusStrArr)
            {
                InOutType[Status] = "02";
            }
        }
        #region 考勤
        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal, e.g. O'Neil
        /// becomes O''Neil; null passes through as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds one SQL batch for a page of Size events between FrmDate and ToDate (BETWEEN, so
        /// both ends are included); Index is zero-based here.
        /// </summary>
        private string GetSearchCardEventSql(string Key, int Size, int Index,
            string FrmDate, string ToDate)
        {
            Key = EscapeSql(Key);
            FrmDate = EscapeSql(FrmDate);
            ToDate = EscapeSql(ToDate);
            StringBuilder sb = new StringBuilder();
            string sql_WHERE = "";
            // A null or empty Key leaves sb and sql_WHERE empty, so #t2 becomes a copy of #t1 and
            // neither the count nor the page is limited by employee.
            if (!string.IsNullOrEmpty(Key))
            {
                // Key matches as a substring in any one of these columns, joined by OR, e.g. "li"
                // hits an EmployeeName or a CardNo containing it.
                sb.Append("WHERE EmployeeName LIKE '%" + Key + "%'");
                sb.Append(" OR EnglishName LIKE '%" + Key + "%'");
                sb.Append(" OR EmployeeCode LIKE '%" + Key + "%'");
                sb.Append(" OR CardNo LIKE '%" + Key + "%'");
                sb.Append(" OR AccessName LIKE '%" + Key + "%'");
                sb.Append(" OR DeptName LIKE '%" + Key + "%'");
                sb.Append(" OR JobName LIKE '%" + Key + "%'");
                sql_WHERE = " AND t.EmpID IN(SELECT EmpID FROM #t2)";
            }
            // Rows to skip: the inner TOP o takes the o newest matching EventIDs and the outer
            // query excludes them; e.g. Index 2 with Size 20 gives o = 40, so rows 41–60 by
            // EventTime descending come back, and Index 0 gives TOP 0, skipping nothing.
            int o = Index * Size;
            string t_TEvent = "SELECT TOP " + Size + " * FROM TEvent t WHERE t.EventTime BETWEEN '" + FrmDate + "' AND '" + ToDate + "'" + @"
AND EventID NOT IN(SELECT TOP " + o + @" t.EventID FROM TEvent t 
                   WHERE t.EventTime BETWEEN '" + FrmDate + "' AND '" + ToDate + "'" + sql_WHERE + @"
                   ORDER BY t.EventTime desc) 
                   " + sql_WHERE + " ORDER BY t.EventTime DESC";

            // Total matching events under the same date range and employee filter, without paging;
            // it is the first statement in the batch that returns rows, so it becomes result set
            // 0.
            string sqlcount = "SELECT count(EventID) FROM TEvent t " + @" WHERE t.EventTime BETWEEN '" + FrmDate + "' AND '" + ToDate + "' " + sql_WHERE;
            // 卡事件记录
            string sqlstr = @"SELECT t.EmpID, t.EmployeeCode, t.EmployeeName, t.EnglishName,
       t.CardNo, t.pin, t.EmpEnable, t.Sex, t.Birthday, t.PersonCode, t.Home,
       t.Phone, t.Email, t.Car, t.JobID, t.DeptID, t.Photo, t.RegDate, t.EndDate,
       t.ACCESSID, t.[Deleted], t.Leave, t.LeaveDate, t.BeKQ, t.[Password],
       t.MapID, t.[Status], t.TimeStampx, t.[TimeStamp],
       t.isBlackCard, t.RalnonoString, t.BeInt, t.PhotoName, t.MaxCardTimes,
       t.CardTimesNow, t.QRCode,t2.AccessName,ta.DeptName,t3.JobName INTO #t1
  FROM TEmployee t LEFT JOIN TACCESS t2 ON t2.ACCESSID = t.ACCESSID
  LEFT JOIN TDeptA ta ON ta.DeptID=t.DeptID LEFT JOIN TJob t3 ON t3.JobID=t.JobID WHERE t.[Deleted]=0 

INSERT INTO #t1(EmpID, EmployeeCode, EmployeeName, EnglishName,
       CardNo, pin, EmpEnable, Sex, Birthday, PersonCode, Home,
       Phone, Email, Car, JobID, DeptID, Photo, RegDate, EndDate,
       ACCESSID, [Deleted], Leave, LeaveDate, BeKQ, [Password],
       MapID, [Status], TimeStampx, [TimeStamp],
       isBlackCard, RalnonoString, BeInt, PhotoName, MaxCardTimes,
       CardTimesNow, QRCode,AccessName,DeptName,JobName) 
       SELECT t.EmpID, t.EmployeeCode, t.EmployeeName, t.EnglishName,
       t.CardNo, t.pin, t.EmpEnable, t.Sex, t.Birthday, t.PersonCode, t.Home,
       t.Phone, t.Email, t.Car, t.JobID, t.DeptID, t.Photo, t.RegDate, t.EndDate,
       t.ACCESSID, t.[Deleted], t.Leave, t.LeaveDate, t.BeKQ, t.[Password],
       t.MapID, t.[Status], t.TimeStampx, t.[TimeStamp],
       t.isBlackCard, t.RalnonoString, t.BeInt, t.PhotoName, t.MaxCardTimes,
       t.CardTimesNow, t.QRCode,t2.AccessName,ta.DeptName,t3.JobName FROM TEmpDeleted t LEFT JOIN TACCESS t2 ON t2.ACCESSID = t.ACCESSID
  LEFT JOIN TDeptA ta ON ta.DeptID=t.DeptID LEFT JOIN TJob t3 ON t3.JobID=t.JobID WHERE t.EmpID NOT IN(SELECT EmpID FROM #t1)
  " + @"
  SELECT * INTO #t2 FROM #t1 " + sb.ToString() + @"

" + sqlcount + @"

 SELECT TEvent.EventID,TEvent.IsFinish,TEvent.requestSerialCode,TEvent.ReturnMessage,TEvent.EventTime, TEvent.EmployeeID,
      TEvent.PhotoFileName, TEvent.CardNo, TEvent.ControlID, 
      TEvent.DoorID, TEvent.EventType, TEvent.Modify, TEvent.UserID, 
      TEvent.ArformTime, TEvent.VideoFile1, TEvent.VideoFile2, 
      TEventType.Event, TEventType.[Level], TEmployee.JobID, 
      TEmployee.DeptID, TEmployee.EmployeeCode, 
      TEmployee.EmployeeName, TEmployee.EnglishName, 
      TEmployee.EmpEnable, TEmployee.BeKQ, TEmployee.Leave, 
      TEmployee.Sex, TEvent.Note, TEvent.ESDValue, TEvent.EmpID, 
      TEvent.Reader, TEmployee.Birthday, TEmployee.PersonCode, 
      TEmployee.Home, TEmployee.Phone, TEmployee.Email, 
      TEmployee.Car, TEmployee.RegDate, TEmployee.EndDate, 
      dbo.TACCESS.AccessName, dbo.TDoor.DoorName, dbo.TControl.Name, 
      dbo.TArea.AreaName, TEventType.Background, TEventType.FrontColor, 
      TEventType.Alarm, TEventType.affirm, TEmployee.pin, 
      TEmployee.LeaveDate, TEmployee.ACCESSID, dbo.TDeptA.DeptName, 
      dbo.TControl.AreaID, dbo.TJob.JobName, 0 AS BeDeleted, 
      TEvent.SaveTimeStamp, dbo.TControl.Type, dbo.TControl.Serial, 
      dbo.TControl.NetID, dbo.TControl.IP, dbo.TControl.ByIP, dbo.TControl.port 
FROM dbo.TJob RIGHT OUTER JOIN
      #t2 TEmployee ON dbo.TJob.JobID = TEmployee.JobID LEFT OUTER JOIN
      dbo.TDeptA ON TEmployee.DeptID = dbo.TDeptA.DeptID LEFT OUTER JOIN
      dbo.TACCESS ON 
      TEmployee.ACCESSID = dbo.TACCESS.ACCESSID RIGHT OUTER JOIN
      (" + t_TEvent + @")TEvent LEFT OUTER JOIN
      dbo.TControl LEFT OUTER JOIN
      dbo.TArea ON dbo.TControl.AreaID = dbo.TArea.AreaID ON 
      TEvent.ControlID = dbo.TControl.ControlID LEFT OUTER JOIN
      dbo.TDoor ON TEvent.DoorID = dbo.TDoor.DoorID ON 
      TEmployee.EmpID = TEvent.EmpID LEFT OUTER JOIN
      TEventType ON TEvent.EventType = TEventType.EventID

DROP TABLE #t1 DROP TABLE #t2 ";

            // In the batch, #t1 first takes non-deleted TEmployee rows, then adds TEmpDeleted rows
            // whose EmpID is not already present, so a current record wins over a deleted one; #t2
            // applies the Key filter, the RIGHT OUTER JOIN keeps every paged event even when no
            // employee row matches, and both temp tables are dropped at the end.
            return sqlstr;
        }
        /// <summary>
        /// 得到上传数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetUploadEvent()
        {

            // At most 200 events, lowest EventID first, that are under 90 calendar days old, not
            // finished (IsFinish null or 0), carry an EmpID and have one of the In/Out codes. The
            // WHERE on t.deleted and t.PersonCode drops events the LEFT JOIN left without an
            // employee. The worker must have WEEstate 1 and a team with a non-empty teamSysNo,
            // which supplies teamSysNo and projectCode.
            string strSql = "SELECT top 200 EventID,EventTime,\r\n" +
                "\tEventType,\r\n" +
                "\tc.EmpID,\r\n" +
                "\tc.IsFinish,PersonCode,qw.idCardType,d.teamSysNo, d.projectCode\r\n" +
                "\t from(SELECT  EventID,\r\n" +
                "\tEventTime,\r\n" +
                "\tEventType,\r\n" +
                "\ta.EmpID,\r\n" +
                "\ta.IsFinish,t.PersonCode,t.deleted FROM (SELECT \r\n" +
                "\tEventID,\r\n" +
                "\tEventTime,\r\n" +
                "\tEventType,\r\n" +
                "\tEmpID,\r\n" +
                "\tIsFinish\r\n" +
                "FROM TEvent WHERE datediff(day,EventTime,getdate())<90 and (IsFinish IS NULL or IsFinish=0) AND EmpID<>'' AND EventType IN(11,20,22,24,26,62,10,21,23,25,27,63))a LEFT JOIN TEmployee t \r\n" +
                "ON t.EmpID=a.EmpID where (t.deleted!=1 and t.PersonCode!='') )c JOIN QProjectWorker qw ON qw.EmpID=c.EmpID LEFT JOIN (SELECT q.ID,q.teamSysNo,q2.projectCode FROM QTeam q JOIN QProject q2 ON q.ProjectID=q2.ID)d ON d.ID=qw.TeamID  WHERE qw.WEEstate=1 and (d.teamSysNo  is not null and d.teamSysNo!='') ORDER BY c.EventID\r\n";
            DataTable dt2 = SQLHelper.QueryDataTable(strSql);
            return dt2;

        }
        /// 查询作业结果记录
        /// <param name="Key">关键字</param>
        /// <param name="Size">每次查询个数</param>
        /// <param name="Index">索引</param>
        /// <param name="FrmDate">开始时间</param>
        /// <param name="ToDate">结束时间</param>
        /// <returns></returns>
        public DataTable QueryEventList(string Key, int Size, int Index,
          string FrmDate, string ToDate, ref int count)
        {
            // Callers pass a 1-based page number; it becomes zero-based for the skip count, so
            // page 1 starts at the newest event.
            Index--;
            string strSql = GetSearchCardEventSql(Key, Size, Index, FrmDate, ToDate);
            DataSet ds = SQLHelper.Query(strSql);
            // Tables[0] is the single count row and Tables[1] the page, following the order of the
            // SELECTs in the batch; the temp-table statements produce no result sets.
            DataTable dc = ds.Tables[0];
            DataTable dt = ds.Tables[1];

            // count is set through ref even when the page is empty, because the count query
            // returns one row regardless.
            count = DataHandle.ToInt(dc.Rows[0][0].ToString());
            return dt;
        }

        #endregion

        #region  上传请求流水号
        /// <summary>
        /// 查询带有请求流水号的事件列表
        /// </summary>
        /// <returns></returns>
        public DataTable QueryUploadListRequestSerialCode()
        {
            // Events still waiting for a result on an earlier upload; clearing requestSerialCode
            // to '' with the two-argument SetRequestSerialCode takes a row out of this list.
            string strSql = @"select EventID,requestSerialCode FROM TEvent WHERE requestSerialCode IS NOT NULL AND requestSerialCode <>'' ";
            return SQLHelper.QueryDataTable(strSql);
        }

        /// <summary>
        /// 查询完毕回复返回
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="requestSerialCode"></param>
        /// <param name="isFinish">默认1 1表示查询了结果，0表示请求失败，2表示请求等待有结果</param>
        public void SetRequestSerialCode(string ID, string requestSerialCode, string ReturnMessage, int isFinish = 1)
        {
            // isFinish is written into the SQL as a number: 0 makes the event eligible again for
            // GetUploadEvent, while 1 or 2 keeps it out. A null serial code or message is stored
            // as an empty string.
            string strSql = @" UPDATE TEvent SET requestSerialCode = @requestSerialCode,IsFinish = " + isFinish + ",ReturnMessage=@ReturnMessage WHERE EventID=@ID";
            SQLHelper.ExecuteSql(strSql, new SqlParameter[] {
                new SqlParameter("@requestSerialCode", requestSerialCode ?? ""),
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
            // Clears the serial code so the event leaves the polling list, but leaves IsFinish as
            // it was, so whether GetUploadEvent picks it again depends on that stored value.
            string strSql = @" UPDATE TEvent SET requestSerialCode = '',ReturnMessage=@ReturnMessage WHERE EventID=@ID";
            SQLHelper.ExecuteSql(strSql, new SqlParameter[] {
                new SqlParameter("@ReturnMessage", ReturnMessage ?? ""),
                new SqlParameter("@ID", ID) });
        }


        /// <summary>
        /// 记录返回信息
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="ReturnMessage"></param>
        public void SetPending(string ID,string ReturnMessage)
        {
            // Only the message changes; requestSerialCode stays, so the event remains in
            // QueryUploadListRequestSerialCode's result for a later check.
            string strSql = @" UPDATE TEvent SET ReturnMessage=@ReturnMessage WHERE EventID=@ID";
            SQLHelper.ExecuteSql(strSql, new SqlParameter[] {
                new SqlParameter("@ReturnMessage", ReturnMessage ?? ""),
                new SqlParameter("@ID", ID) });
        }
        #endregion
    }
}
