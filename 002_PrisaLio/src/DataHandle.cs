/*
 * Static conversion helpers that turn loosely typed values from ADO.NET results into strings,
 * ints, a single DataTable or a Hashtable keyed by column name. They fall back to a default
 * instead of throwing. ToIDString builds on ToInt, so any value ToInt cannot parse comes back as
 * the caller's default.
 */
using System;
using System.Data;
using System.Collections;


namespace PrisaLio
{
    public class DataHandle
    {
        /// <summary>
        /// ID字符串为0时格式化为空
        /// </summary>
        /// <param name="o"></param>
        /// <param name="strDefault"></param>
        /// <returns></returns>
        public static string ToIDString(object o, string strDefault = "")
        {
            try
            {
                // Round-trips through int, so "007" gives "7", while 0 or an unparsable value such
                // as "abc" gives strDefault.
                int t = ToInt(o);
                if (t == 0)
                    return strDefault;

                return t.ToString();
            }
            catch
            {
                return strDefault;
            }
        }

        public static string ToString(object o, string strDefault = "")
        {
            try
            {
                if (o != null)
                    return o.ToString();

                return strDefault;
            }
            catch
            {
                return strDefault;
            }
        }
        /// <summary>
        /// 对象转 int
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static int ToInt(object o)
        {
            try
            {
                if (o != null || o.ToString().Trim() != "")
                {
                    // int.Parse throws on "1.5", "abc" or values beyond the int range, and the
                    // catch turns each into 0. A result of 0 therefore cannot tell a real zero
                    // from bad input.
                    return int.Parse(o.ToString());
                }

                return 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// DataSet转换为DataTable
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static DataTable DataSetToDataTable(DataSet ds)
        {
            if (ds != null && ds.Tables.Count > 0)
                return ds.Tables[0];

            return new DataTable();
        }

        /// <summary>
        /// 转一行数据行转变为Hashtable
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static Hashtable GetToHashtable(DataTable dt)
        {
            if (dt == null || dt.Rows.Count <= 0)
                return new Hashtable();

            Hashtable hshtTemp = new Hashtable();
            for (int i = 0; i < dt.Columns.Count; i++)
            {           
                // Reads only the first row, and DBNull cells become an empty string through
                // ToString.
                hshtTemp[dt.Columns[i].ColumnName] = dt.Rows[0][i].ToString();                
            }

            return hshtTemp;
        }
       
    }
}
