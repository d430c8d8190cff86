/*
 * Finds TOperator rows whose UserName and Password both equal the given values, passed as
 * parameters, and returns their ID and UserName through SQLHelper.Query.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace PrisaLio.DAL
{
    /// <summary>
    /// 登录（操作员表TOperator）
    /// </summary>
    public class DALLogin
    {
        /// <summary>
        /// 用户名和密码都匹配的操作员，没有则为空表
        /// </summary>
        public DataTable GetLogin(string user, string pw)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@UserName", SqlDbType.NVarChar, 50),
					new SqlParameter("@Password", SqlDbType.NVarChar, 50)
			};
            // A null name or password goes as DBNull, which equals nothing in SQL, so no row
            // matches.
            parameters[0].Value = (object)user ?? DBNull.Value;
            parameters[1].Value = (object)pw ?? DBNull.Value;
            string strSql = @"SELECT ID,UserName FROM TOperator WHERE UserName=@UserName AND [Password]=@Password";
            return DataHandle.DataSetToDataTable(SQLHelper.Query(strSql, parameters));
        }
    }
}
