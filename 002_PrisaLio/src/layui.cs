/*
 * Builds the JSON envelope the table widgets expect: code 0, an empty msg, a row count and the
 * data. It can optionally slice a DataTable into one page and rewrite its requestSerialCode column
 * before encoding.
 */
using System.Collections;
using System.Data;

namespace PrisaLio
{
    public class layui
    {
        #region 表单数据
        /// <summary>
        /// Callback that lets a caller change the page's rows after slicing and before encoding.
        /// </summary>
        public delegate void SetData(DataTable dt);
        #endregion
        #region 表格数据
        /// <summary>
        /// 设置基础表格
        /// </summary>
        public static string SetBaseTableList(DataTable data)
        {
            Hashtable ht = new Hashtable();
            ht["code"] = 0;
            ht["msg"] = "";
            ht["count"] = data.Rows.Count;
            ht["data"] = data;
            return APJson.Encode(ht);
        }

        /// <summary>
        /// 设置基础表格分页模式
        /// </summary>
        public static string SetBaseTableListPage(DataTable data, int page = 1, int limit = 10, SetData setData = null, bool isRequestSerialCode = false, int count = 0)
        {
            DataTable dtn = new DataTable();
            try
            {
                // A count of 0 means data holds every row and is paged here. A non-zero count
                // means data is sent as it is and count is reported as the total.
                if (count == 0)
                {
                    if (page == 0)
                    {
                        page = 1;
                    }
                    dtn = data.Clone();
                    // Copies the rows whose index lies in [(page-1)*limit, page*limit). For page 2
                    // and limit 10 that is rows 10 to 19; a page past the end gives an empty table
                    // with the same columns.
                    int minRowIndex = (page - 1) * limit;
                    int maxRowIndex = minRowIndex + limit;
                    for (int i = 0, len = data.Rows.Count; i < len; i++)
                    {
                        if (minRowIndex <= i && i < maxRowIndex)
                        {
                            dtn.Rows.Add(data.Rows[i].ItemArray);
                        }
                    }
                }
                else
                {
                    dtn = data;
                }

                if (setData != null)
                {
                    setData(dtn);
                }

                if (isRequestSerialCode)
                {
                    SetQueryRequestSerialCode(dtn);
                }
            }
            catch
            {

            }
            // Any failure above is swallowed, so the reply still reports code 0 with whatever rows
            // were gathered.
            Hashtable ht = new Hashtable();
            ht["code"] = 0;
            ht["msg"] = "";
            ht["count"] = count == 0 ? data.Rows.Count : count;
            ht["data"] = dtn;
            return APJson.Encode(ht);
        }
        /// <summary>
        /// 设置基础表格分页模式(导入的工人列表)
        /// </summary>
        public static string SetBaseTableListPageImport(ArrayList data, int page = 1, int limit = 10,int count=0)
        {
            DataTable dtn = new DataTable();
            try
            {
                Hashtable ht = new Hashtable();
                ht["code"] = 0;
                ht["msg"] = "";
                ht["count"] = count;
                ht["data"] = data;
                return APJson.Encode(ht);
            }
            catch
            {

            }
            return "";
        }
        /// <summary>
        /// 报文数据反显
        /// </summary>
        private static void SetQueryRequestSerialCode(DataTable dt)
        {
            // A row with an empty code and IsFinish "1" shows 成功. Every other row's code,
            // including any non-empty one, is cleared. Both columns must exist.
            foreach (DataRow dr in dt.Rows)
            {
                string sCode = "";
                if (dr["requestSerialCode"].ToString() == "" && dr["IsFinish"].ToString() == "1")
                {
                    sCode = "成功";
                }
                dr["requestSerialCode"] = sCode;
            }
        }
        #endregion
    }
}
