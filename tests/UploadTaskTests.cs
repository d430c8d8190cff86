// The upload tasks against the platform stand-in on 18019, behind the dongle check (set here, as only a test
// may): each test puts its record in the database through the DAL, runs the task's steps once (the loop's
// ExecuteTask / QueryResult, private, called by reflection) and checks what reached the platform and what
// came back into the row. Later records need earlier ones uploaded, so the steps before are run once, on
// demand, and shared through the fixture.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using PrisaLio.API;
using PrisaLio.API.UploadTask;
using PrisaLio.DAL;
using Xunit;

namespace PrisaLio.Tests
{
    /// <summary>
    /// One instance per test class. It holds the platform process, the file that process records
    /// calls into, a tag that keeps this run's codes and names apart in the shared database, and
    /// the IDs of records already uploaded.
    /// </summary>
    public class PlatformFixture : IDisposable
    {
        /// <summary>
        /// Each line of this file is one JSON record of a call the platform received, read back by
        /// Calls.
        /// </summary>
        public readonly string Data = Path.Combine(Path.GetTempPath(), "prisalio-platform-" + Guid.NewGuid().ToString("N") + ".jsonl");
        public readonly string Tag = Guid.NewGuid().ToString("N").Substring(0, 6);
        /// <summary>
        /// Each ID stays null until its helper below has created and uploaded the record, then is
        /// reused by every later test of the class.
        /// </summary>
        public string CorpID, ProjectID, SubID, TeamID, EmpID;
        readonly StandIn platform;

        public PlatformFixture()
        {
            platform = new StandIn("Platform", "--port 18019 --data \"" + Data + "\"");
            // Account data is loaded before the flag is raised. Dispose lowers the flag again so
            // it does not outlive this class.
            BLLAccountInformation.LoadData();
            BLLAccountInformation.dog = true;
        }

        public void Dispose()
        {
            BLLAccountInformation.dog = false;
            platform.Dispose();
        }
    }

    /// <summary>
    /// Being in the "db" collection means the database server is up and these tests never run
    /// alongside the SQL tests.
    /// </summary>
    [Collection("db")]
    public class UploadTaskTests : IClassFixture<PlatformFixture>
    {
        readonly PlatformFixture f;

        public UploadTaskTests(PlatformFixture fixture)
        {
            f = fixture;
        }

        static void Run(Type task, params string[] steps)
        {
            // Each step is found as a private static method and run in the order given. A missing
            // name makes GetMethod return null so Invoke fails, and a step's own exception arrives
            // wrapped in TargetInvocationException.
            foreach (string step in steps) task.GetMethod(step, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        static DataRow Row(string table, string id, string key = "ID")
        {
            // The table and key names are joined into the SQL text, so only literal names from
            // these tests go here. Rows[0] throws IndexOutOfRangeException if no row matches.
            return SQLHelper.Query("SELECT * FROM " + table + " WHERE " + key + "=@id", new[] { new SqlParameter("@id", id) }).Tables[0].Rows[0];
        }

        static string NewID(string table, string column, string value)
        {
            // MAX(ID) picks the newest row holding the value, which is the one just added. With no
            // match it yields DBNull, whose ToString gives an empty string.
            return SQLHelper.Query("SELECT MAX(ID) FROM " + table + " WHERE " + column + "=@v", new[] { new SqlParameter("@v", value) }).Tables[0].Rows[0][0].ToString();
        }

        List<JObject> Calls(string name)
        {
            // The whole file is read on each call, so records the platform wrote since the last
            // read are included.
            return File.ReadAllLines(f.Data).Select(JObject.Parse).Where(c => (string)c["interface"] == name).ToList();
        }

        // The last call to name whose body has key = value.
        JObject Call(string name, string key, string value)
        {
            // The record's body is itself a JSON string and is parsed again before key is applied.
            // Key may be a path such as workerList[0].workerName, and Last throws if no call
            // matches.
            return Calls(name).Last(c => (string)JObject.Parse((string)c["body"]).SelectToken(key) == value);
        }

        // The body of that call, and the platform's outcome for it (queryHandleResult's data).
        JObject Sent(string name, string key, string value, out JObject outcome)
        {
            JObject call = Call(name, key, value);
            // The outcome is the data of the last queryHandleResult answer whose requestSerialNo
            // equals the one recorded for that submission, which ties a submission to its later
            // result.
            outcome = (JObject)Calls("queryHandleResult").Last(c => (string)c["answer"]["data"]["requestSerialNo"] == (string)call["requestSerialNo"])["answer"]["data"];
            return JObject.Parse((string)call["body"]);
        }

        /// <summary>
        /// A finished row has its request serial cleared and its finish column at 1. The defaults
        /// fit the company, project, subcontractor and team rows, while worker rows use other
        /// column pairs.
        /// </summary>
        static void AssertDone(DataRow row, string serialColumn = "requestSerialCode", string finishColumn = "IsFinish")
        {
            Assert.Equal("", row[serialColumn].ToString());
            Assert.Equal("1", row[finishColumn].ToString());
        }

        /// <summary>
        /// The company is uploaded once per class. ExecuteTask must leave a request serial on the
        /// row before QueryResult can fetch the outcome for it.
        /// </summary>
        string Corp()
        {
            if (f.CorpID == null)
            {
                new DALCorp().AddBaseCorp(new MCorp { corpCode = "C" + f.Tag, corpName = "Corp " + f.Tag, areaCode = "330500", registerDate = "2020-01-02", sourceAreaCode = "330000", corpType = "16" });
                string id = NewID("QCorp", "corpCode", "C" + f.Tag);
                Run(typeof(CorpTask), "ExecuteTask");
                // A non-empty serial shows the submission was accepted and is waiting for its
                // result.
                Assert.NotEqual("", Row("QCorp", id)["requestSerialCode"].ToString());
                Run(typeof(CorpTask), "QueryResult");
                f.CorpID = id;
            }
            return f.CorpID;
        }

        string Project()
        {
            if (f.ProjectID == null)
            {
                // The project names the company by the same tagged code and name that Corp uses.
                new DALProject().AddBaseProject(new MProject { contractorCorpCode = "C" + f.Tag, contractorCorpName = "Corp " + f.Tag, name = "Project " + f.Tag, category = "Housing", areaCode = "330500", prjStatus = "003", sourceAreaCode = "330500", address = "Road 1", startDate = "2020-01-01 00:00:00", completeDate = "2021-01-01 00:00:00" });
                string id = NewID("QProject", "name", "Project " + f.Tag);
                // The licence is attached by the project's row ID, and the project test checks
                // that it travels inside the project's body.
                new DALbuilderLicenses().AddBasebuilderLicenses(new MbuilderLicenses { ProjectID = int.Parse(id), builderLicenseNum = "L" + f.Tag });
                Run(typeof(ProjectTask), "ExecuteTask", "QueryResult");
                f.ProjectID = id;
            }
            return f.ProjectID;
        }

        string Sub()
        {
            if (f.SubID == null)
            {
                // Both helpers run first, so the company and the project are uploaded before the
                // subcontractor.
                Corp();
                Project();
                // corpCode is given the company's QCorp row ID held in the fixture.
                new DALProjectSubContractor().AddBaseProjectSubContractor(new MProjectSubContractor { ProjectID = f.ProjectID, corpCode = f.CorpID, corpType = "16" });
                // Keyed by ProjectID, so MAX(ID) is the subcontractor row just added to this
                // project.
                string id = NewID("QProjectSubContractor", "ProjectID", f.ProjectID);
                Run(typeof(ProjectSubContractorTask), "ExecuteTask", "QueryResult");
                f.SubID = id;
            }
            return f.SubID;
        }

        string Team()
        {
            if (f.TeamID == null)
            {
                Sub();
                // The team hangs under both the project row and the subcontractor row.
                new DALTeam().AddBaseTeam(new MTeam { ProjectID = int.Parse(f.ProjectID), ProjectSubContractorID = f.SubID, teamName = "Team " + f.Tag });
                string id = NewID("QTeam", "teamName", "Team " + f.Tag);
                Run(typeof(TeamTask), "ExecuteTask", "QueryResult");
                f.TeamID = id;
            }
            return f.TeamID;
        }

        string Worker()
        {
            if (f.EmpID == null)
            {
                Team();
                // "20" is passed through as workRole; the entry test adds a second worker with
                // "10".
                string emp = NewWorker(f.TeamID, "20", "Worker " + f.Tag);
                // Worker rows go through two submit steps and two result steps, in this order. The
                // worker test later checks both pairs of serial and finish columns.
                Run(typeof(ProjectWorkerTask), "ExecuteTask", "ExecuteTask2", "QueryResult", "QueryResult2");
                f.EmpID = emp;
            }
            return f.EmpID;
        }

        static string NewWorker(string team, string role, string name)
        {
            string emp = Guid.NewGuid().ToString();
            // Every worker gets a fresh GUID as EmpID and the same card number, 123456, which the
            // entry test's events reuse.
            new DALProjectWorker().AddBaseProjectWorker(new MProjectWorker { EmpID = emp, EmployeeCode = "E" + name, EmployeeName = name, CardNo = "123456", Sex = "1", PersonCode = "330501199001011234", TeamID = team, isTeamLeader = "0", idCardType = "01", workType = "010", workRole = role, Note4 = "01", Home = "Home 1", Phone = "13800000000", Birthday = "1990-01-01", manageType = "1" });
            return emp;
        }

        [Fact]
        public void CompanyIsRegisteredAndFinished()
        {
            string id = Corp();
            JObject outcome;
            JObject body = Sent("addCorp", "corpCode", "C" + f.Tag, out outcome);
            Assert.Equal("Corp " + f.Tag, (string)body["corpName"]);
            Assert.Equal("2020-01-02", (string)body["registerDate"]);
            Assert.Equal("20", (string)outcome["status"]);
            AssertDone(Row("QCorp", id));
            // Once finished, the row no longer appears in the upload list.
            Assert.DoesNotContain(new DALCorp().QueryUploadList().Rows.Cast<DataRow>(), r => r["ID"].ToString() == id);
        }

        [Fact]
        public void ProjectGetsItsCodeWithItsLicenceAndIsUpdatedUnderThatCode()
        {
            string id = Project();
            JObject outcome;
            JObject body = Sent("addProject", "name", "Project " + f.Tag, out outcome);
            Assert.Equal("L" + f.Tag, (string)body["builderLicenses"][0]["builderLicenseNum"]);
            Assert.Equal("Project " + f.Tag, (string)body["builderLicenses"][0]["prjName"]);
            DataRow row = Row("QProject", id);
            // The outcome's result field is a JSON string, and the projectCode inside it must be
            // what the row now holds.
            Assert.Equal((string)JObject.Parse((string)outcome["result"])["projectCode"], row["projectCode"].ToString());
            AssertDone(row);

            // ID is set so UpdateBaseProject edits the uploaded row. The address change is what
            // the update body is checked for.
            MProject edit = new MProject { ID = id, contractorCorpCode = "C" + f.Tag, contractorCorpName = "Corp " + f.Tag, name = "Project " + f.Tag, category = "Housing", prjStatus = "004", sourceAreaCode = "330500", address = "Road 2" };
            new DALProject().UpdateBaseProject(edit);
            Run(typeof(ProjectTask), "ExecuteTask", "QueryResult");
            // Finding the update by projectNo shows it was sent under the code saved by the first
            // upload.
            body = Sent("updateProject", "projectNo", row["projectCode"].ToString(), out outcome);
            Assert.Equal("Road 2", (string)body["address"]);
            Assert.Equal("20", (string)outcome["status"]);
            AssertDone(Row("QProject", id));
        }

        [Fact]
        public void SubcontractorGetsItsPmCode()
        {
            string id = Sub();
            string projectCode = Row("QProject", f.ProjectID)["projectCode"].ToString();
            JObject outcome;
            JObject body = Sent("addProjectCorp", "corpCode", "C" + f.Tag, out outcome);
            Assert.Equal(projectCode, (string)body["projectNo"]);
            DataRow row = Row("QProjectSubContractor", id);
            // The pmCode in the outcome's result must land in the row. The NotEqual below keeps
            // the check from passing on two empty values.
            Assert.Equal((string)JObject.Parse((string)outcome["result"])["pmCode"], row["pmCode"].ToString());
            Assert.NotEqual("", row["pmCode"].ToString());
            AssertDone(row);
        }

        [Fact]
        public void TeamGetsItsNumberAndIsRenamedUnderIt()
        {
            string id = Team();
            JObject outcome;
            Sent("addTeam", "teamName", "Team " + f.Tag, out outcome);
            DataRow row = Row("QTeam", id);
            string teamSysNo = (string)JObject.Parse((string)outcome["result"])["teamSysNo"];
            Assert.Equal(teamSysNo, row["teamSysNo"].ToString());
            // After the first upload only the cleared serial is checked, before the rename.
            Assert.Equal("", row["requestSerialCode"].ToString());

            new DALTeam().UpdateBaseTeam(new MTeam { ID = id, teamName = "Team " + f.Tag + " B" });
            Run(typeof(TeamTask), "ExecuteTask", "QueryResult");
            JObject body = Sent("updateTeam", "teamNo", teamSysNo, out outcome);
            Assert.Equal("Team " + f.Tag + " B", (string)body["teamName"]);
            Assert.Equal("20", (string)outcome["status"]);
            row = Row("QTeam", id);
            // The rename keeps the team number the platform assigned.
            Assert.Equal(teamSysNo, row["teamSysNo"].ToString());
            AssertDone(row);
        }

        [Fact]
        public void WorkerIsRegisteredAndPlacedInTheTeam()
        {
            string emp = Worker();
            JObject outcome;
            Sent("addWorker", "workerName", "Worker " + f.Tag, out outcome);
            Assert.Equal("20", (string)outcome["status"]);
            // The path selects the first entry of the body's workerList, matched by this worker's
            // name.
            JObject body = Sent("addProjectWorker", "workerList[0].workerName", "Worker " + f.Tag, out outcome);
            // The worker is placed by the team number saved from the team upload.
            Assert.Equal(Row("QTeam", f.TeamID)["teamSysNo"].ToString(), (string)body["teamNo"]);
            Assert.Equal("20", (string)outcome["status"]);
            DataRow row = Row("QProjectWorker", emp, "EmpID");
            AssertDone(row);
            AssertDone(row, "requestSerialCode2", "projectIsFinish");
        }

        [Fact]
        public void EntryAndCardEventAreReported()
        {
            string emp = Worker();
            string manager = NewWorker(f.TeamID, "10", "Manager " + f.Tag); // a manager enters under the subcontractor's pmCode
            // The manager's row is marked finished directly, without the worker task, so the entry
            // task takes him up too.
            SQLHelper.ExecuteSql("UPDATE QProjectWorker SET IsFinish=1, requestSerialCode='' WHERE EmpID=@emp", new[] { new SqlParameter("@emp", manager) });
            Run(typeof(WorkerEntryExitTask), "ExecuteTask", "QueryResult");
            string teamSysNo = Row("QTeam", f.TeamID)["teamSysNo"].ToString();
            JObject outcome;
            // The worker's entry is sent under the team number, and the manager's, checked next,
            // under the pmCode; both carry type 1.
            JObject body = Sent("workerEntryExit", "teamNo", teamSysNo, out outcome);
            Assert.Equal(1, (int)body["type"]);
            Assert.Equal(1, (int)Sent("workerEntryExit", "teamNo", Row("QProjectSubContractor", f.SubID)["pmCode"].ToString(), out outcome)["type"]);
            Assert.Equal("20", (string)outcome["status"]);
            // Entry state uses its own serial and state columns on the worker row.
            AssertDone(Row("QProjectWorker", emp, "EmpID"), "WEErequestSerialCode", "WEEstate");

            // Truncating to whole seconds lets the formatted time match the body exactly:
            // 10:42:17.530 becomes 10:37:17 once five minutes are taken off.
            DateTime now = DateTime.Now, time = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second).AddMinutes(-5);
            SQLHelper.ExecuteSql("INSERT INTO TEvent(EventTime, EmpID, EventType, CardNo) VALUES(@t, @emp, 21, '123456')",
                new[] { new SqlParameter("@t", time), new SqlParameter("@emp", emp) });
            // MAX(EventID) for this worker is the event just inserted.
            string eventID = SQLHelper.Query("SELECT MAX(EventID) FROM TEvent WHERE EmpID=@emp", new[] { new SqlParameter("@emp", emp) }).Tables[0].Rows[0][0].ToString();
            Run(typeof(EventTask), "ExecuteTask", "QueryResult");
            // The attendance call is found by its first entry's date, in the same yyyy-MM-dd
            // HH:mm:ss form.
            body = Sent("addWorkerAttendance", "dataList[0].date", time.ToString("yyyy-MM-dd HH:mm:ss"), out outcome);
            Assert.Equal("02", (string)body["dataList"][0]["direction"]);
            Assert.Equal("20", (string)outcome["status"]);
            // The TEvent row carries its own serial and finish columns, cleared and set once the
            // result is read.
            AssertDone(Row("TEvent", eventID, "EventID"));

            // a worker whose team has no team number yet: the event waits
            SQLHelper.ExecuteSql("INSERT INTO QTeam(ProjectID, ProjectSubContractorID, teamName, teamSysNo) VALUES(@p, @s, 'No number', '')", new[] { new SqlParameter("@p", f.ProjectID), new SqlParameter("@s", f.SubID) });
            // This worker's entry is marked done below, so only the empty teamSysNo can keep the
            // event out of the upload list.
            string waiting = NewWorker(NewID("QTeam", "teamName", "No number"), "20", "Waiting " + f.Tag);
            SQLHelper.ExecuteSql("UPDATE QProjectWorker SET WEEstate=1 WHERE EmpID=@emp", new[] { new SqlParameter("@emp", waiting) });
            SQLHelper.ExecuteSql("INSERT INTO TEvent(EventTime, EmpID, EventType, CardNo) VALUES(@t, @emp, 21, '123456')", new[] { new SqlParameter("@t", time), new SqlParameter("@emp", waiting) });
            Assert.DoesNotContain(new DALEvent().GetUploadEvent().Rows.Cast<DataRow>(), r => r["EmpID"].ToString() == waiting);
        }

        [Fact]
        public void RefusedOrFailedUploadLeavesTheRowToRetry()
        {
            // A second company under an R code, outside the cached chain, so failing it leaves the
            // shared records alone.
            new DALCorp().AddBaseCorp(new MCorp { corpCode = "R" + f.Tag, corpName = "Retry " + f.Tag, areaCode = "330500", registerDate = "2020-01-02", sourceAreaCode = "330000", corpType = "16" });
            string id = NewID("QCorp", "corpCode", "R" + f.Tag);
            // The token contains & and =, and the platform's recorded token must equal it whole,
            // showing it arrives as one value.
            AccountInformation.Settoken("wrong token&x=1");
            try { Run(typeof(CorpTask), "ExecuteTask"); }
            finally { BLLAccountInformation.LoadData(); }
            DataRow row = Row("QCorp", id);
            // The platform's answer code for the refused call is kept in its record.
            Assert.Equal("401", (string)Call("addCorp", "corpCode", "R" + f.Tag)["answer"]["code"]);
            Assert.Equal("wrong token&x=1", (string)Call("addCorp", "corpCode", "R" + f.Tag)["token"]);
            // A pair with a null token value is posted straight through WebAPIClient, and the
            // reply must contain the platform's message shown here.
            Assert.Contains("token不能为空", WebAPIClient.SendRequest(AccountInformation.GetURL() + "form",
                new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("token", null) }, "POST"));
            // A refused submission leaves no serial and no finish mark, only the returned message,
            // so the row is still due for upload.
            Assert.Equal("", row["requestSerialCode"].ToString());
            Assert.Equal("0", row["IsFinish"].ToString());
            Assert.NotEqual("", row["ReturnMessage"].ToString());

            // accepted, but refused by the platform when worked through: back to the upload list
            SQLHelper.ExecuteSql("UPDATE QCorp SET corpName='' WHERE ID=@id", new[] { new SqlParameter("@id", id) });
            // The submission is accepted this time, and the refusal arrives with the result, whose
            // message lands in ReturnMessage.
            Run(typeof(CorpTask), "ExecuteTask", "QueryResult");
            row = Row("QCorp", id);
            Assert.Equal("corpName不能为空", row["ReturnMessage"].ToString());
            Assert.Equal("0", row["IsFinish"].ToString());
            // With IsFinish still 0, the row is back in the upload list for the next pass.
            Assert.Contains(new DALCorp().QueryUploadList().Rows.Cast<DataRow>(), r => r["ID"].ToString() == id);
        }
    }
}
