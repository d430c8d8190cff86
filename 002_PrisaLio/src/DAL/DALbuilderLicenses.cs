/*
 * Reads and writes QbuilderLicenses rows, each holding one builderLicenseNum for a project
 * identified by ProjectID. A project can therefore have several licenses, and the list query
 * returns them together with the project name. Ids passed as strings go through DataHandle.ToInt
 * before they are bound as Int parameters.
 */
using System.Data;
using System.Data.SqlClient;

namespace PrisaLio.DAL
{
    public class DALbuilderLicenses
    {
        #region Query数据
        /// <summary>
        /// The id argument is a project ID, not a license ID, so every license of that project is
        /// returned.
        /// </summary>
        public DataTable QuerybuilderLicensesList(string id)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ProjectID", SqlDbType.Int)
			};
            parameters[0].Value = DataHandle.ToInt(id);

            // The inner join leaves out licenses whose ProjectID has no QProject row.
            string strSql = @"SELECT ql.ID, ql.ProjectID, ql.builderLicenseNum,q.[name] FROM QbuilderLicenses ql JOIN QProject q ON ql.ProjectID=q.ID WHERE ql.ProjectID=@ProjectID";

            return DataHandle.DataSetToDataTable(SQLHelper.Query(strSql, parameters));
        }
        public DataTable QueryOnebuilderLicenses(string id)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@id", SqlDbType.Int)
			};
            parameters[0].Value = DataHandle.ToInt(id);

            string strSql = @"select * FROM QbuilderLicenses where id=@id";

            return DataHandle.DataSetToDataTable(SQLHelper.Query(strSql, parameters));
        }
        #endregion

        /// <summary>
        /// Returns true when at least one row was inserted. The license number is sent as
        /// NVarChar(50).
        /// </summary>
        public bool AddBasebuilderLicenses(MbuilderLicenses model)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ProjectID", SqlDbType.Int),
					new SqlParameter("@builderLicenseNum", SqlDbType.NVarChar,50)
					};
            parameters[0].Value = model.ProjectID;
            parameters[1].Value = model.builderLicenseNum;

            string strSql = @"INSERT INTO QbuilderLicenses(ProjectID,builderLicenseNum) VALUES(@ProjectID,@builderLicenseNum)";

            return SQLHelper.ExecuteSql(strSql, parameters) > 0;
        }
        /// <summary>
        /// Overwrites both ProjectID and the number, so an update can move a license to another
        /// project.
        /// </summary>
        public bool UpdateBasebuilderLicenses(MbuilderLicenses model)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ProjectID", SqlDbType.Int),
					new SqlParameter("@builderLicenseNum", SqlDbType.NVarChar,50),
					new SqlParameter("@ID", SqlDbType.Int)
					};
            parameters[0].Value = model.ProjectID;
            parameters[1].Value = model.builderLicenseNum;
            parameters[2].Value = model.ID;
            string strSql = @"UPDATE QbuilderLicenses SET ProjectID = @ProjectID, builderLicenseNum = @builderLicenseNum WHERE [ID]=@ID";
            return SQLHelper.ExecuteSql(strSql, parameters) > 0;
        }
        /// <summary>
        /// Returns false when no row has the given id.
        /// </summary>
        public bool DeleteBasebuilderLicenses(string id)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ID", SqlDbType.Int)
			};
            parameters[0].Value = DataHandle.ToInt(id);
            string strSql = @"DELETE FROM QbuilderLicenses WHERE [ID]=@ID";
            return SQLHelper.ExecuteSql(strSql, parameters) > 0;
        }
    }
}
