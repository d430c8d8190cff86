/*
 * Exercises SQLHelper and one DALEvent query against the database that the "db" collection's
 * fixture starts and loads with the schema. It covers paging of the event list with its total
 * count, scripts split on GO lines, rows-affected counts from parameterised writes, and a failing
 * query reaching the caller as SqlException. All tests of the collection share that one database,
 * so each test writes rows under a fresh GUID, random number or code of its own.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using PrisaLio.DAL;
using Xunit;

namespace PrisaLio.Tests
{
    /// <summary>
    /// Joins the collection defined by DbCollection, so one DbFixture serves every class marked
    /// "db", and xUnit runs those classes one after another rather than in parallel.
    /// </summary>
    [Collection("db")]
    public class SqlHelperTests
    {
        [Fact]
        public void EventListPagesNewestFirstWithTheWholeCount()
        {
            var emp = Guid.NewGuid().ToString();
            SQLHelper.ExecuteSql("INSERT INTO TEmployee(EmpID, EmployeeName, [Deleted], ACCESSID, DeptID, JobID) VALUES(@id, 'Paging Worker', 0, 1, 0, 0)",
                new[] { new SqlParameter("@id", emp) });
            // Five events one minute apart, 08:00 to 08:04, carry cards C0 to C4, so their order
            // in the result shows the sort.
            var day = new DateTime(2001, 2, 3, 8, 0, 0);
            for (int i = 0; i < 5; i++)
                SQLHelper.ExecuteSql("INSERT INTO TEvent(EventTime, EmpID, EventType, CardNo) VALUES(@t, @emp, 11, @card)",
                    new[] { new SqlParameter("@t", day.AddMinutes(i)), new SqlParameter("@emp", emp), new SqlParameter("@card", "C" + i) });

            int count = 0;
            // Newest first, the day's events are C4, C3, C2, C1, C0. At two rows a page the second
            // page is C2, C1, which the assertion below expects, while count receives the total
            // over all pages.
            var page = new DALEvent().QueryEventList("", 2, 2, "2001-02-03 00:00:00", "2001-02-03 23:59:59", ref count);

            // Five only holds while no other test in the shared database writes events on this
            // date.
            Assert.Equal(5, count);
            Assert.Equal(new[] { "C2", "C1" }, page.Rows.Cast<DataRow>().Select(r => r["CardNo"].ToString()).ToArray());
            // The name is read from the TEmployee row inserted above, reached through the EmpID
            // both rows share.
            Assert.Equal("Paging Worker", page.Rows[0]["EmployeeName"]);
            // TEvent has no Event column, so the query derives this text from EventType 11.
            Assert.Equal("刷卡进门", page.Rows[0]["Event"]);
        }

        [Fact]
        public void GoScriptRunsEachPartInTurn()
        {
            // The script also ends with GO, so a trailing separator must not leave a failing empty
            // part. GoCheck is created without an existence check, which works because each
            // fixture makes a new database file.
            SQLHelper.ExecuteSqlWithGo("CREATE TABLE GoCheck(ID INT, Name NVARCHAR(20))\r\nGO\r\nINSERT INTO GoCheck VALUES(1, 'one')\r\nGO\r\nINSERT INTO GoCheck VALUES(2, 'two')\r\nGO");
            // Two rows show that both INSERT parts ran after the CREATE TABLE part.
            Assert.Equal(2, SQLHelper.QueryDataTable("SELECT * FROM GoCheck").Rows.Count);
        }

        [Fact]
        public void ParameterisedWritesReportRowsAffected()
        {
            var code = Guid.NewGuid().ToString("N").Substring(0, 10);
            // The JobID is drawn from 1000 to 100999 and the name is ten hex characters of a GUID,
            // keeping this row apart from others in the shared database.
            Assert.Equal(1, SQLHelper.ExecuteSql("INSERT INTO TJob(JobID, JobName) VALUES(@id, @name)",
                new[] { new SqlParameter("@id", 1000 + new Random().Next(100000)), new SqlParameter("@name", code) }));
            Assert.Equal(1, SQLHelper.ExecuteSql("UPDATE TJob SET JobName=@new WHERE JobName=@old",
                new[] { new SqlParameter("@new", code + "x"), new SqlParameter("@old", code) }));
            var found = SQLHelper.Query("SELECT JobName FROM TJob WHERE JobName=@n", new[] { new SqlParameter("@n", code + "x") });
            Assert.Single(found.Tables[0].Rows.Cast<DataRow>());
            Assert.Equal(1, SQLHelper.ExecuteSql("DELETE FROM TJob WHERE JobName=@n", new[] { new SqlParameter("@n", code + "x") }));
            // Deleting the same name again matches nothing, and ExecuteSql reports that as 0
            // rather than throwing.
            Assert.Equal(0, SQLHelper.ExecuteSql("DELETE FROM TJob WHERE JobName=@n", new[] { new SqlParameter("@n", code + "x") }));
        }

        [Fact]
        public void FailingStatementThrowsSqlException()
        {
            // A query naming an unknown column reaches the caller as SqlException instead of an
            // empty table.
            Assert.Throws<SqlException>(() => SQLHelper.QueryDataTable("SELECT NoSuchColumn FROM TJob"));
        }
    }
}
