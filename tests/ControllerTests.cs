/*
 * Integration tests that drive each MVC controller through its ajax methods, using a session that
 * has already logged in. Each test creates records under names made unique by U(), finds them
 * again through the list and single-row queries, edits them, deletes them, and checks that they
 * are gone. The New* helpers build the chain of records the later tests need: corp, then project,
 * then subcontractor (project plus corp), then team, then worker. All tests share the "db" xUnit
 * collection, so xUnit runs them one after another rather than in parallel against the shared
 * database.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web.Mvc;
using PrisaLio.Controllers;
using Xunit;

namespace PrisaLio.Tests
{
    // Each controller's job through its ajax method: list, one, add/edit, delete, on the SQL Server stand-in.
    [Collection("db")]
    public class ControllerTests
    {
        /// <summary>
        /// The "N" format has no dashes, so this gives the first 10 hex digits of a fresh GUID.
        /// Names built from it do not collide between runs or between tests on the same database.
        /// </summary>
        static string U() { return Guid.NewGuid().ToString("N").Substring(0, 10); }

        /// <summary>
        /// Every call gets a freshly logged-in session. The pairs are read here as alternating
        /// name, value strings, for example "id", id.
        /// </summary>
        static string Ajax(Controller c, string method, params string[] pairs)
        {
            return Web.Ajax(c, Web.LoggedIn(), method, pairs);
        }

        // The rows of a layui table answer, or of a plain JSON array.
        static Hashtable[] Rows(string json)
        {
            var o = APJson.Decode(json);
            // A layui table answer is an object whose "data" member holds the rows. Any other
            // decoded value is cast as an array, so a JSON shape that is neither throws
            // InvalidCastException.
            var list = o is Hashtable ? (ArrayList)((Hashtable)o)["data"] : (ArrayList)o;
            return list.Cast<Hashtable>().ToArray();
        }

        static Hashtable Row(Controller c, string method, string field, string value, params string[] pairs)
        {
            // Asks for page 1 with a limit of 1000 so that one page covers every test row.
            // SingleOrDefault gives null when no row matches and throws when two rows match, which
            // is why names are made unique. Convert.ToString lets numeric IDs compare with the
            // string value.
            return Rows(Ajax(c, method, new[] { "page", "1", "limit", "1000" }.Concat(pairs).ToArray()))
                .SingleOrDefault(r => Convert.ToString(r[field]) == value);
        }

        static Hashtable One(string json) { return (Hashtable)APJson.Decode(json); }

        static string Data(object o) { return APJson.Encode(o); }

        static string NewCorp(string name)
        {
            // Saving with no ID in the data adds a corp, and the answer is exactly "1". The new ID
            // is then looked up by the unique name in the list.
            Assert.Equal("1", Ajax(new CorpController(), "EditBaseCorp", "data",
                Data(new { corpName = name, corpCode = "91" + name, corpType = "100", areaCode = "610100", sourceAreaCode = "610100", registerDate = "2020-01-02" })));
            return Row(new CorpController(), "QueryCorpBaseList", "corpName", name)["ID"].ToString();
        }

        static string NewProject(string name)
        {
            // Optional fields are sent as empty strings. The 003 status is shown later as 在建 in
            // the list.
            Assert.Equal("1", Ajax(new ProjectController(), "EditBaseProject", "data",
                Data(new { name = name, category = "01", prjStatus = "003", contractorCorpCode = "C1", contractorCorpName = "Main", areaCode = "610102", sourceAreaCode = "610100", address = "A", prjSize = "", propertyNum = "", functionNum = "", startDate = "2020-01-01", completeDate = "" })));
            return Row(new ProjectController(), "QueryProjectBaseList", "name", name)["ID"].ToString();
        }

        static string NewSub(string project, string corp)
        {
            Assert.Equal("1", Ajax(new ProjectSubContractorController(), "EditBaseProjectSubContractor", "data", Data(new { ProjectID = project, corpCode = corp, corpType = "006" })));
            // The project is new, so the subcontractor just added is the only one in its select
            // list, and [0] is that row.
            return Rows(Ajax(new ProjectSubContractorController(), "QueryProjectSubContractorListSelect", "data", Data(new { ProjectID = project })))[0]["ID"].ToString();
        }

        [Fact]
        public void LoginRefusesWrongOrEmptyAndSetsSessionWhenRight()
        {
            var s = new Web.Session();
            // A wrong password and an empty password give two different messages: "wrong username
            // or password" and "username and password cannot be empty".
            Assert.Equal("用户名或密码错误", Web.Call(new HomeController(), s, "CheckLogin", null, "user", "admin", "pw", "nope"));
            Assert.Equal("用户名和密码不能为空", Web.Call(new HomeController(), s, "CheckLogin", null, "user", "admin", "pw", ""));
            // Failed logins leave UserID unset. Without it, an ajax list call answers an empty
            // string instead of JSON.
            Assert.Null(s["UserID"]);
            Assert.Equal("", Web.Ajax(new CorpController(), s, "QueryCorpBaseList"));
            // The right password answers "1" and puts a UserID in the session. After that, the
            // same list call returns a JSON object.
            Assert.Equal("1", Web.Call(new HomeController(), s, "CheckLogin", null, "user", "admin", "pw", "admin"));
            Assert.False(string.IsNullOrEmpty(Convert.ToString(s["UserID"])));
            Assert.StartsWith("{", Web.Ajax(new CorpController(), s, "QueryCorpBaseList"));
        }

        [Fact]
        public void CorpListOneEditDelete()
        {
            var name = "Corp" + U();
            var id = NewCorp(name);
            var c = new CorpController();
            Assert.Equal(name, One(Ajax(c, "QueryOneCorp", "id", id))["corpName"]);
            Assert.Contains(Rows(Ajax(c, "QueryCorpListSelect")), r => r["Name"].ToString() == name);
            // Passing the ID turns the save into an update. The changed corpType read back below
            // confirms that the row was updated rather than a new one added.
            Assert.Equal("1", Ajax(c, "EditBaseCorp", "data", Data(new { ID = id, corpName = name + "x", corpCode = "91", corpType = "110", areaCode = "610100", sourceAreaCode = "610100", registerDate = "2021-03-04" })));
            Assert.Equal("110", One(Ajax(c, "QueryOneCorp", "id", id))["corpType"]);
            Assert.Equal("1", Ajax(c, "DeleteBaseCorp", "id", id));
            // After the delete, no row among the first 1000 has this ID, so Row gives null.
            Assert.Null(Row(c, "QueryCorpBaseList", "ID", id));
        }

        [Fact]
        public void ProjectListOneEditDelete()
        {
            var name = "Prj" + U();
            var id = NewProject(name);
            var c = new ProjectController();
            // Empty data is refused with "0".
            Assert.Equal("0", Ajax(c, "EditBaseProject", "data", ""));
            // The list shows the status as text (003 → 在建, in progress), while QueryOneProject
            // gives the code itself.
            Assert.Equal("在建", Row(c, "QueryProjectBaseList", "ID", id)["prjStatus"]);
            var one = One(Ajax(c, "QueryOneProject", "id", id));
            Assert.Equal("003", one["prjStatus"]);
            Assert.Equal("610102", one["areaCode"]);
            // The row read back is sent as the edit, with corpID removed and the status changed to
            // 004, which the list then shows as 完工 (completed).
            one["prjStatus"] = "004";
            one.Remove("corpID");
            Assert.Equal("1", Ajax(c, "EditBaseProject", "data", Data(one)));
            Assert.Equal("完工", Row(c, "QueryProjectBaseList", "ID", id)["prjStatus"]);
            Assert.Contains(Rows(Ajax(c, "QueryProjectListSelect")), r => r["ID"].ToString() == id);
            Assert.Equal("1", Ajax(c, "DeleteBaseProject", "id", id));
            Assert.Null(Row(c, "QueryProjectBaseList", "ID", id));
        }

        [Fact]
        public void BuilderLicencesOfAProjectListOneEditDelete()
        {
            var project = NewProject("Lic" + U());
            var c = new BuilderLicensesController();
            Assert.Equal("1", Ajax(c, "EditBaseBuilderLicenses", "data", Data(new { ProjectID = project, builderLicenseNum = "B-1" })));
            // The trailing "id", project pair filters the licence list to this project.
            var id = Row(c, "QueryBuilderLicensesBaseList", "builderLicenseNum", "B-1", "id", project)["ID"].ToString();
            Assert.Equal("1", Ajax(c, "EditBaseBuilderLicenses", "data", Data(new { ID = id, ProjectID = project, builderLicenseNum = "B-2" })));
            Assert.Equal("B-2", One(Ajax(c, "QueryOneBuilderLicenses", "id", id))["builderLicenseNum"]);
            Assert.Equal("1", Ajax(c, "DeleteBaseBuilderLicenses", "id", id));
            Assert.Null(Row(c, "QueryBuilderLicensesBaseList", "ID", id, "id", project));
        }

        [Fact]
        public void SubContractorJoinsItsCorpListOneEditDelete()
        {
            var corpName = "Sub" + U();
            var project = NewProject("SubPrj" + U());
            var id = NewSub(project, NewCorp(corpName));
            var c = new ProjectSubContractorController();
            // NewSub received the corp's ID as its corpCode, and the list row carries that corp's
            // name.
            Assert.Equal(corpName, Row(c, "QueryProjectSubContractorBaseList", "ID", id)["corpName"]);
            // This single-row query takes the id inside the JSON data, not as a separate "id"
            // pair.
            var one = One(Ajax(c, "QueryOneProjectSubContractor", "data", Data(new { id = id })));
            Assert.Equal("006", one["corpType"]);
            Assert.Equal("1", Ajax(c, "EditBaseProjectSubContractor", "data", Data(new { ID = id, ProjectID = project, corpCode = one["corpCode"], corpType = "007" })));
            Assert.Equal("007", One(Ajax(c, "QueryOneProjectSubContractor", "data", Data(new { id = id })))["corpType"]);
            Assert.Equal("1", Ajax(c, "DeleteBaseProjectSubContractor", "id", id));
            Assert.Null(Row(c, "QueryProjectSubContractorBaseList", "ID", id));
        }

        [Fact]
        public void TeamFilteredListOneEditDelete()
        {
            var project = NewProject("TeamPrj" + U());
            var sub = NewSub(project, NewCorp("TeamCorp" + U()));
            var c = new TeamController();
            Assert.Equal("1", Ajax(c, "EditBaseTeam", "data", Data(new { ProjectID = project, ProjectSubContractorID = sub, teamName = "T1" })));
            var id = Row(c, "QueryTeamBaseList", "teamName", "T1", "ProjectID", project, "ProjectSubContractorID", sub)["ID"].ToString();
            // Filtered by a different, newly made project, the team is not found.
            Assert.Null(Row(c, "QueryTeamBaseList", "ID", id, "ProjectID", NewProject("Other" + U())));
            Assert.Equal("1", Ajax(c, "EditBaseTeam", "data", Data(new { ID = id, ProjectID = project, ProjectSubContractorID = sub, teamName = "T2" })));
            Assert.Equal("T2", One(Ajax(c, "QueryOneTeam", "data", Data(new { id = id })))["teamName"]);
            Assert.Equal("1", Ajax(c, "DeleteBaseTeam", "id", id));
            Assert.Null(Row(c, "QueryTeamBaseList", "ID", id));
        }

        [Fact]
        public void WorkerListOneEditLeaveThenDelete()
        {
            var project = NewProject("WPrj" + U());
            var sub = NewSub(project, NewCorp("WCorp" + U()));
            Assert.Equal("1", Ajax(new TeamController(), "EditBaseTeam", "data", Data(new { ProjectID = project, ProjectSubContractorID = sub, teamName = "WT" })));
            var team = Row(new TeamController(), "QueryTeamBaseList", "teamName", "WT", "ProjectID", project)["ID"].ToString();
            var name = "W" + U();
            var c = new ProjectWorkerController();
            // These are the fields of a new worker. There is no ID here, so the first successful
            // save is an add.
            var w = new Hashtable { { "TeamID", team }, { "isTeamLeader", "0" }, { "idCardType", "01" }, { "workType", "010" }, { "workRole", "20" },
                { "politicsType", "01" }, { "cultureLevelType", "01" }, { "grantOrg", "PSB" }, { "PersonCode", "610100199001011234" }, { "CardNo", "12345" },
                { "Note4", "汉" }, { "Home", "Xi'an" }, { "Sex", "0" }, { "ACCESSID", "1" }, { "DeptID", "0" }, { "JobID", "0" }, { "EmployeeCode", name },
                { "EmployeeName", name }, { "Phone", "13800000000" }, { "Birthday", "1990-01-01" }, { "IsWEE", "1" }, { "QRCode", "" }, { "manageType", "" },
                { "base64img", "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEElEQVR4nGP4z8AARwzEcQCukw/x0F8jngAAAABJRU5ErkJggg==" } };
            // An empty CardNo is refused with "0". The same data with a card number is then
            // accepted.
            w["CardNo"] = "";
            Assert.Equal("0", Ajax(c, "EditBaseProjectWorker", "data", Data(w)));
            w["CardNo"] = "12345";
            Assert.Equal("1", Ajax(c, "EditBaseProjectWorker", "data", Data(w)));
            // The "key" pair searches by the unique name, and "ProjectID" limits the list to this
            // project.
            var row = Row(c, "QueryProjectWorkerBaseList", "EmployeeName", name, "ProjectID", project, "key", name);
            // IsWEE "1" is shown as 入场 (entered).
            Assert.Equal("入场", row["IsWEEValue"]);
            var one = One(Ajax(c, "QueryOneProjectWorker", "data", Data(new { id = row["ID"] })));
            Assert.Equal("1990-01-01", one["Birthday"]);
            // The image is stored and returned without the "data:image/png;base64," prefix that
            // was sent.
            Assert.StartsWith("iVBORw0KGgo", one["headImage"].ToString());
            // Adding ID and EmpID from the list row turns the same data into an edit of that
            // worker.
            w["ID"] = row["ID"]; w["EmpID"] = row["EmpID"]; w["Home"] = "Beijing";
            Assert.Equal("1", Ajax(c, "EditBaseProjectWorker", "data", Data(w)));
            Assert.Equal("Beijing", One(Ajax(c, "QueryOneProjectWorker", "data", Data(new { id = row["ID"] })))["Home"]);
            // OutAllProjectWorker marks workers as 出场 (exited), as the list check below confirms.
            Assert.Equal("1", Ajax(c, "OutAllProjectWorker"));
            Assert.Equal("出场", Row(c, "QueryProjectWorkerBaseList", "ID", row["ID"].ToString(), "key", name)["IsWEEValue"]);
            // Delete takes the EmpID. It answers "0" until WEEstate is set to 1 directly in the
            // table, and "1" after that.
            Assert.Equal("0", Ajax(c, "DeleteBaseProjectWorker", "id", row["EmpID"].ToString()));
            DAL.SQLHelper.ExecuteSql("UPDATE QProjectWorker SET WEEstate=1 WHERE ID=" + row["ID"], null); // exit uploaded
            Assert.Equal("1", Ajax(c, "DeleteBaseProjectWorker", "id", row["EmpID"].ToString()));
            Assert.Null(Row(c, "QueryProjectWorkerBaseList", "ID", row["ID"].ToString(), "key", name));
        }

        [Fact]
        public void WorkerImportAddsGoodRowsAndMarksBadOnes()
        {
            var corp = "ICorp" + U();
            var team = "IT" + U();
            var project = NewProject("IPrj" + U());
            Assert.Equal("1", Ajax(new TeamController(), "EditBaseTeam", "data", Data(new { ProjectID = project, ProjectSubContractorID = NewSub(project, NewCorp(corp)), teamName = team })));
            // The import lookup lists the team together with the name of its subcontractor's corp.
            Assert.Equal(corp, new DAL.DALTeam().QueryTeamListSelectByImport().Rows.Cast<System.Data.DataRow>().Single(r => r["Name"].ToString() == team)["corpName"]);

            // the sheet as the OLE DB reader hands it on, with a column the import does not know
            var photos = Path.Combine(Path.GetTempPath(), "prisalio-photos-" + U());
            // The photo folder is unique per run and is passed in the 照片路径 (photo path) column.
            // Each photo file is named after its card number.
            Directory.CreateDirectory(photos);
            var sheet = new DataTable();
            var heads = new[] { "工号", "姓名", "性别", "卡号", "电话", "身份证件", "发证机关", "民族", "地址", "生日", "照片路径", "班组", "是否组长", "工人工种", "工人类型", "政治面貌", "文化程度", "是否进场", "备注" };
            foreach (var h in heads) sheet.Columns.Add(h);
            var names = new[] { "Bad" + U(), "Good" + U() };
            for (int i = 0; i < 2; i++)
            {
                // The card is 7000 or 7001 followed by a random number below 100000. For example,
                // i = 1 and 42 give "700142", so the two rows never share a card.
                var card = (7000 + i).ToString() + new Random().Next(100000);
                File.WriteAllBytes(Path.Combine(photos, card + ".jpg"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEElEQVR4nGP4z8AARwzEcQCukw/x0F8jngAAAABJRU5ErkJggg=="));
                // The first row has the birthday "not a date" and is the one expected to fail. The
                // second row has a valid date and should be imported.
                sheet.Rows.Add(names[i], names[i], "男", card, "13800000000", "610100199001011234", "PSB", "汉", "Xi'an", i == 0 ? "not a date" : "1990-01-01", photos, team, "否", "砌筑工", "建筑工人", "中共党员", "小学", "是", "note");
            }
            var c = new ProjectWorkerController();
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            // The private InitDictionary and ToArrayList are called by reflection, in that order,
            // to load the DataTable into the controller's state in place of a spreadsheet file.
            // ImportEmployee then works on that state.
            typeof(ProjectWorkerController).GetMethod("InitDictionary", flags).Invoke(c, null);
            typeof(ProjectWorkerController).GetMethod("ToArrayList", flags).Invoke(c, new object[] { sheet });
            // ImportEmployee answers "1" at once, and the rows are processed afterwards, so their
            // state has to be polled.
            Assert.Equal("1", Ajax(c, "ImportEmployee"));
            Hashtable[] rows = null;
            // Polls up to 60 times at 500 ms, about 30 s, until no row has an empty ImportState.
            // If time runs out, the assert below fails on the rows that are still empty.
            for (int t = 0; t < 60 && (rows == null || rows.Any(r => r["ImportState"].ToString() == "")); t++)
            {
                Thread.Sleep(500);
                rows = Rows(Ajax(c, "GetImportEmp", "page", "1", "limit", "10"));
            }
            // The rows come back in sheet order: 失败 (failed) for the bad date and 成功 (succeeded)
            // for the good row.
            Assert.Equal(new[] { "失败", "成功" }, rows.Select(r => r["ImportState"].ToString()).ToArray());
            // The failed row adds no worker, while the good one appears under this project.
            Assert.Null(Row(c, "QueryProjectWorkerBaseList", "EmployeeName", names[0], "key", names[0]));
            Assert.NotNull(Row(c, "QueryProjectWorkerBaseList", "EmployeeName", names[1], "ProjectID", project, "key", names[1]));
        }

        [Fact]
        public void UploadLogListsTheLoggedLines()
        {
            BLL.BLLUploadLog.SetOneLog("TestEvent", "line " + U());
            // The log list is called with a fresh session that has not logged in.
            var json = Web.Call(new UploadLogController(), new Web.Session(), "GetUploadLogList", null);
            Assert.Contains(Rows(json), r => r["Event"].ToString() == "TestEvent");
        }
    }
}
