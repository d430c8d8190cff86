/*
 * Serves the project worker pages: a filtered worker list with codes turned into display text,
 * single-record lookup, edit, delete, drop-down lists, a work-type list chosen by team, an
 * all-exit action, and an Excel import. The import spans three requests. PreViewImport saves the
 * workbook, reads its first sheet through OLE DB and fills ImpCache with one Hashtable per row
 * keyed by ImpCol's names. GetImportEmp then pages that cache, and ImportEmployee hands a copy to
 * BLLProjectWorker.ImportEmployee on a thread-pool thread. ImpCache and ImpCol are static, shared
 * by every request and session.
 */
using PrisaLio.BLL;
using PrisaLio.Controllers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using System.Data.OleDb;
using System.IO;
using System.Threading;

namespace PrisaLio.Controllers
{
    public class ProjectWorkerController : Controller
    {
        BLLProjectWorker bLLProjectWorker = new BLLProjectWorker();
        BLLCurrencyList bLLCurrencyList = new BLLCurrencyList();
        BLLTeam bllteam = new BLLTeam();
        public void ajax()
        {
            // Ajax dispatch: MethodInvoke.MInvoke receives this controller, the session's UserID
            // as a string and the "method" request value.
            MethodInvoke.MInvoke(this, DataHandle.ToString(Session["UserID"], ""), Request["method"]);

        }
        public ActionResult ProjectWorkerList()
        {
            return View();
        }
        public ActionResult BasicInfo()
        {
            return View();
        }
        public ActionResult ImportProjectWorker()
        {
            return View();
        }
        #region 查询项目工人列表

        /// <summary>
        /// 查询项目工人列表
        /// </summary>
        public void QueryProjectWorkerBaseList()
        {
            string ProjectID = DataHandle.ToIDString(Request["ProjectID"], "");
            string ProjectSubContractorID = DataHandle.ToIDString(Request["ProjectSubContractorID"], "");
            // The team filter is always empty from this action; only project, sub-contractor and
            // key come from the request.
            string TeamID = "";
            string key = DataHandle.ToString(Request["key"], "");
            DataTable dt = bLLProjectWorker.QueryProjectWorkerList(ProjectID, ProjectSubContractorID, TeamID, key);
            // The conversion method is passed to layui as a SetData delegate together with the
            // table and the paging values.
            layui.SetData setdata = new layui.SetData(QueryProjectWorkerBaseListSetdata);
            Response.Write(layui.SetBaseTableListPage(dt, DataHandle.ToInt(Request["page"]), DataHandle.ToInt(Request["limit"]), setdata));
        }
        /// <summary>
        /// QueryProjectWorkerBaseList 查询项目工人列表 转换字段
        /// </summary>
        /// <param name="dt">dt</param>
        private void QueryProjectWorkerBaseListSetdata(DataTable dt)
        {
            // Rewrites each row in place: every code column is looked up in its code-to-name
            // Hashtable and replaced by the name, or by an empty string when the code is not
            // found. Any exception is swallowed, so rows already processed keep their converted
            // values while later ones stay as stored.
            try
            {
                Hashtable hIDType = bLLCurrencyList.MCurrencyListToHashtable(bLLCurrencyList.GetIDTypeList());
                Hashtable hWorkType = bLLCurrencyList.MCurrencyListToHashtable(bLLCurrencyList.GetWorkTypeList());
                Hashtable hWorkRole = bLLCurrencyList.MCurrencyListToHashtable(bLLCurrencyList.GetWorkRoleList());
                Hashtable hPoliticsType = bLLCurrencyList.MCurrencyListToHashtable(bLLCurrencyList.GetPoliticsTypeList());
                Hashtable hCultureLevelType = bLLCurrencyList.MCurrencyListToHashtable(bLLCurrencyList.GetCultureLevelTypeList());
                foreach (DataRow item in dt.Rows)
                {
                    item["idCardType"] = DataHandle.ToString(hIDType[item["idCardType"].ToString()], "");
                    item["workType"] = DataHandle.ToString(hWorkType[item["workType"].ToString()], "");
                    item["workRole"] = DataHandle.ToString(hWorkRole[item["workRole"].ToString()], "");
                    item["politicsType"] = DataHandle.ToString(hPoliticsType[item["politicsType"].ToString()], "");
                    item["cultureLevelType"] = DataHandle.ToString(hCultureLevelType[item["cultureLevelType"].ToString()], "");
                    // Flags become words: isTeamLeader "1" gives 是 in isTeamLeaderValue and any
                    // other value gives 否; IsWee "1" gives 入场, anything else 出场.
                    item["isTeamLeaderValue"] = item["isTeamLeader"].ToString() == "1" ? "是" : "否";

                    item["IsWEEValue"] = item["IsWee"].ToString() == "1" ? "入场" : "出场";
                    // IsFinish stays "1" only when both the worker's and the project's flags are
                    // "1"; for example worker 1 and project 0 gives "0".
                    if (item["IsFinish"].ToString() == "1" && item["projectIsFinish"].ToString() == "1")
                    {
                        item["IsFinish"] = "1";
                    }
                    else
                    {
                        item["IsFinish"] = "0";
                    }
                    // The serial code column is overwritten with 成功 only when WEEstate is "1";
                    // other rows keep the stored value.
                    if (DataHandle.ToString(item["WEEstate"], "") == "1")
                    {
                        item["WEErequestSerialCode"] = "成功";
                    }
                    // IsUpdate "0" shows 无需更新; any other value, empty included, shows 待更新.
                    if (DataHandle.ToString(item["IsUpdate"], "") == "0")
                    {
                        item["updateMessage"] = "无需更新";
                    }
                    else
                    {
                        item["updateMessage"] = "待更新";
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 查询单个项目工人信息
        /// </summary>
        public void QueryOneProjectWorker()
        {
            string jsonStr = Request["data"];
            // The data field must be a JSON object with an id; the as cast gives null otherwise
            // and the id lookup then throws.
            Hashtable parameter = APJson.Decode(jsonStr) as Hashtable;
            DataTable dt = bLLProjectWorker.QueryOneProjectWorker(parameter["id"].ToString());
            Hashtable ht = DataHandle.GetToHashtable(dt);
            // Birthday is cut to its date part, so a stored value with a time such as 00:00:00 is
            // written as yyyy-MM-dd only; a value DateTime.Parse cannot read throws.
            if (ht["Birthday"] != null)
            {
                ht["Birthday"] = DateTime.Parse(DataHandle.ToString(ht["Birthday"], "")).ToString("yyyy-MM-dd");
            }
            Response.Write(APJson.Encode(ht));
        }
        /// <summary>
        /// 编辑基本项目工人信息
        /// </summary>
        public void EditBaseProjectWorker()
        {
            string data = Request["data"];
            // Empty or missing data answers 0 and skips the BLL.
            if (string.IsNullOrEmpty(data))
            {
                Response.Write(0);
                return;
            }
            int i = bLLProjectWorker.EditBaseProjectWorker(data);
            Response.Write(i);
        }
        /// <summary>
        /// 删除项目工人信息
        /// </summary>
        public void DeleteBaseProjectWorker()
        {
            string id = Request["id"];
            int i = bLLProjectWorker.DeleteBaseProjectWorker(id);
            Response.Write(i);
        }
        #endregion
        #region 获取下拉列表
        /// <summary>
        /// 获取下拉列表
        /// </summary>
        public void GetIDTypeList()
        {
            string s = APJson.Encode(bLLCurrencyList.GetIDTypeList());
            Response.Write(s);
        }
        /// <summary>
        /// 获取下拉列表
        /// </summary>
        public void GetWorkTypeList()
        {
            string s = APJson.Encode(bLLCurrencyList.GetWorkTypeList());
            Response.Write(s);
        }
        /// <summary>
        /// 获取下拉列表
        /// </summary>
        public void GetWorkRoleList()
        {
            string s = APJson.Encode(bLLCurrencyList.GetWorkRoleList());
            Response.Write(s);
        }
        /// <summary>
        /// 获取下拉列表
        /// </summary>
        public void GetmanageTypeList()
        {
            string s = APJson.Encode(bLLCurrencyList.GetmanageTypeList());
            Response.Write(s);
        }
        /// <summary>
        /// 获取下拉列表
        /// </summary>
        public void GetPoliticsTypeList()
        {
            string s = APJson.Encode(bLLCurrencyList.GetPoliticsTypeList());
            Response.Write(s);
        }
        /// <summary>
        /// 获取下拉列表
        /// </summary>
        public void GetCultureLevelTypeList()
        {
            string s = APJson.Encode(bLLCurrencyList.GetCultureLevelTypeList());
            Response.Write(s);
        }
        #endregion
        #region Excel
        /// <summary>
        /// 预览导入
        /// </summary>
        public void PreViewImport()
        {
            // Any exception from reading the upload is caught and answered with an empty string.
            try
            {
                GetExcelToDataTable();
            }
            catch (Exception)
            {

                Response.Write("");
            }
        }
        /// <summary>
        /// 获取导入工人数据 并分页
        /// </summary>
        public void GetImportEmp()
        {
            ArrayList aryResult = new ArrayList();
            int size = DataHandle.ToInt(Request["limit"]);
            int index = DataHandle.ToInt(Request["page"]);

            // A limit of zero or less returns the whole cache; otherwise page is made zero-based
            // for GetSelectAryObj. The total passed to layui is always ImpCache.Count.
            if (size <= 0)
            {
                aryResult = ImpCache;
            }
            else
            {
                index -= 1;
                aryResult = GetSelectAryObj(ImpCache, "", index, size);
            }

            Response.Write(layui.SetBaseTableListPageImport(aryResult, DataHandle.ToInt(Request["page"]), DataHandle.ToInt(Request["limit"]), ImpCache.Count));
        }
        /// <summary>
        /// GetSelectAryObj 根据内存数据 执行分页
        /// </summary>
        /// <param name="dataAll">原数据</param>
        /// <param name="key">排序关键字</param>
        /// <param name="index">开始位置</param>
        /// <param name="size">条数</param>
        /// <returns></returns>
        private ArrayList GetSelectAryObj(ArrayList dataAll, string key, int index, int size)
        {
            ArrayList aryResult = new ArrayList();

            // Example: page 3 with limit 10 arrives as index 2, so start is 20 and end 30, and
            // items 20 to 29 are kept; null entries in that range are skipped.
            int start = index * size;
            int end = start + size;

            int i = 0;
            int c = dataAll.Count;
            while (i < c)
            {
                object obj = dataAll[i];
                if (obj != null && start <= i && i < end)
                {
                    aryResult.Add(obj);
                }
                i++;
            }

            return aryResult;

        }

        private void GetExcelToDataTable()
        {
            try
            {
                // Runs only when a file was posted; with no file nothing is written, and any
                // exception ends the request silently.
                if (Request.Files.Count > 0)
                {
                    HttpFileCollectionBase Files = Request.Files;
                    if (Files == null)
                    {
                        return;
                    }
                    string ret = "";
                    HttpFileCollection files = System.Web.HttpContext.Current.Request.Files;
                    // ret stays empty when the file is accepted and read, so a successful preview
                    // writes an empty response and the parsed rows are then available from
                    // GetImportEmp.
                    ExcelToDataTable(files, ref ret);
                    Response.Write(ret);
                }
            }
            catch (Exception)
            {
                return;
            }
        }
        public void ExcelToDataTable(HttpFileCollection files, ref string ret)
        {
            DataTable dt = new DataTable();
            HttpPostedFile file = files[0];
            // Checks run in order: missing or empty file, then extension, then size; each failure
            // sets ret to a message and returns before anything is saved.
            if (file == null || file.ContentLength <= 0)
            {
                ret = "文件不能为空";
                return;
            }
            else
            {
                InitDictionary();

                string fileName, newfileName, filePath;
                fileName = Path.GetFileName(file.FileName);
                int fileSize = file.ContentLength;
                string fileEx = Path.GetExtension(fileName);
                string fileNameWithoutExt = Path.GetFileNameWithoutExtension(fileName);
                // 10240000 bytes; a file of that size or larger is refused.
                int maxSize = 10240000;
                string fileType = ".xls,.xlsx";

                // A GUID in the name keeps concurrent uploads from overwriting each other's
                // temporary file in the application base directory.
                newfileName = "EmployeeModel" + Guid.NewGuid().ToString("N") + fileEx;
                // The comparison is exact, so only the lowercase extensions .xls and .xlsx pass
                // and .XLSX is refused.
                if (!fileType.Split(',').Contains(fileEx))
                {
                    ret = "文件类型不对，只能导入xls和xlsx格式的文件";
                    return;
                }
                if (fileSize >= maxSize)
                {
                    ret = "上传文件超过10M，不能上传";
                    return;
                }
                string serverPath = AppDomain.CurrentDomain.BaseDirectory;
                //文件保存目录路径
                filePath = Path.Combine(serverPath, newfileName);
                file.SaveAs(filePath);

                // The temporary copy is deleted right after reading; ReadExcelByOledb swallows its
                // own errors, so the delete still runs when the sheet cannot be read.
                ReadExcelByOledb(filePath);
                System.IO.File.Delete(filePath);


            }

        }
        /// <summary>
        /// 初始化数据格式转换模型
        /// </summary>
        private void InitDictionary()
        {
            // Filled once: later calls find entries already present and return, so Add never meets
            // a duplicate key.
            if (ImpCol.Count > 0)
            {
                return;
            }
            ImpCol.Add("工号", "EmployeeCode");
            ImpCol.Add("姓名", "EmployeeName");
            ImpCol.Add("性别", "Sex");
            ImpCol.Add("卡号", "cardNumber");
            ImpCol.Add("二维码", "QRCode");
            ImpCol.Add("权限", "AccessName");
            ImpCol.Add("电话", "cellPhone");
            ImpCol.Add("身份证件", "idCardNumber");
            ImpCol.Add("发证机关", "grantOrg");
            ImpCol.Add("民族", "nation");
            ImpCol.Add("地址", "address");
            ImpCol.Add("生日", "Birthday");
            ImpCol.Add("照片路径", "headImage");
            ImpCol.Add("班组", "TeamID");
            ImpCol.Add("是否组长", "isTeamLeader");
            ImpCol.Add("工人工种", "workType");
            ImpCol.Add("工人类型", "workRole");
            ImpCol.Add("政治面貌", "politicsType");
            ImpCol.Add("文化程度", "cultureLevelType");
            ImpCol.Add("是否进场", "IsWEE");
            ImpCol.Add("导入状态", "ImportState");
        }
        /// <summary>
        /// 通过oledb读取Excel
        /// </summary>
        /// <param name="fileNamePath"></param>
        private void ReadExcelByOledb(string fileNamePath)
        {
            OleDbConnection conn = null;
            try
            {
                // HDR=Yes makes the first sheet row the column names that ToArrayList matches
                // against ImpCol, and IMEX=1 makes the provider read mixed-type columns as text.
                // The ACE OLE DB 12.0 provider must be installed.
                string strConn = "Provider=Microsoft.Ace.OleDb.12.0;" +
                    "data source=" + fileNamePath + ";Extended Properties='Excel 12.0; HDR=Yes; IMEX=1'";  //此连接可以操作.xls与.xlsx文件 (支持Excel2003 和 Excel2007 的连接字符串)   

                conn = new OleDbConnection(strConn);
                conn.Open();

                DataTable sheetsName = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" }); //得到所有sheet的名字
                string firstSheetName = string.Empty;

                // Only the first table the schema query lists is read. With no sheets, the empty
                // schema table itself goes to ToArrayList, which then just clears ImpCache.
                if (sheetsName.Rows.Count > 0)
                {
                    //取第一个sheet的名字
                    firstSheetName = sheetsName.Rows[0]["TABLE_NAME"].ToString().Trim();

                    //查询并把数据存于DataTable中
                    string sql = string.Format("SELECT * FROM [{0}]", firstSheetName);
                    sheetsName = new DataTable();
                    OleDbDataAdapter adapter = new OleDbDataAdapter(sql, conn);

                    adapter.Fill(sheetsName);
                    adapter.Dispose();
                }
                conn.Close();
                // Any exception skips ToArrayList, so ImpCache keeps whatever the previous import
                // left in it; the finally block closes the connection in every case.
                ToArrayList(sheetsName);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (conn != null) conn.Close();
            }

        }
        /// <summary>
        /// DataTable转List
        /// </summary>
        /// <param name="dt"></param>
        private void ToArrayList(DataTable dt)
        {
            // Each import replaces the cache. Columns whose trimmed header is not in ImpCol are
            // dropped, and every kept value is trimmed text: for example " A01 " under a " 工号 "
            // header becomes EmployeeCode "A01".
            ImpCache.Clear();
            foreach (DataRow row in dt.Rows)
            {
                Hashtable ht = new Hashtable();
                foreach (DataColumn cl in dt.Columns)
                {
                    string key = cl.ColumnName.Trim();
                    if (!ImpCol.ContainsKey(key))
                        continue;
                    if (ImpCol[key] == "EmpEnable")
                        row[key] = 1;
                    ht.Add(ImpCol[key], row[key].ToString().Trim());
                }
                // ImportState is reset to empty for every row, whatever the sheet held.
                ht["ImportState"] = "";
                ImpCache.Add(ht);
            }
        }

        /// <summary>
        /// 导入工人数据
        /// </summary>
        public void ImportEmployee()
        {

            try
            {
                // Clears every row's ImportState before the background import starts.
                for (int i = 0; i < ImpCache.Count; i++)
                {
                    Hashtable ht = (Hashtable)ImpCache[i];
                    ht["ImportState"] = "";
                    ImpCache[i] = ht;
                }

                // The import gets a new ArrayList holding the same Hashtable objects, so later
                // changes to ImpCache's list do not reach it while the row tables stay shared. 1
                // is written as soon as the work is queued, before the import has run.
                ThreadPool.QueueUserWorkItem(new WaitCallback(bLLProjectWorker.ImportEmployee), new ArrayList(ImpCache));

                Response.Write(1);
            }
            catch (Exception ex)
            {
                Response.Write(ex.Message);
            }

        }

        /// <summary>
        /// 缓存的数据
        /// </summary>
        static ArrayList ImpCache = new ArrayList();
        /// <summary>
        ///  导入的列名称转换 key 导入列名称 value 工作单据列名称
        /// </summary>
        static Dictionary<string, string> ImpCol = new Dictionary<string, string>();
        #endregion

        #region 获取权限层次列表
        public void QueryAccessList()
        {
            DataTable dt = bLLProjectWorker.QueryAccessList();
            Response.Write(APJson.Encode(dt));
        }
        #endregion
        #region 获取组织架构
        public void QueryDeptList()
        {
            DataTable dt = bLLProjectWorker.QueryDeptList();
            Response.Write(APJson.Encode(dt));
        }
        #endregion
        #region 获取单位工种

        public void QueryJobList()
        {
            DataTable dt = bLLProjectWorker.QueryJobList();
            Response.Write(APJson.Encode(dt));
        }
        #endregion

        #region 获取籍贯
        /// <summary>
        /// 获取下拉列表
        /// </summary>
        public void GetSourceAreaList()
        {
            string s = APJson.Encode(bLLCurrencyList.GetSourceArea());
            Response.Write(s);
        }
        #endregion
        #region 获取单位类型
        /// <summary>
        /// 获取下拉列表
        /// </summary>
        public void GetCorpList()
        {
            string s = APJson.Encode(bLLCurrencyList.GetCorpList());
            Response.Write(s);
        }
        #endregion

        #region 通过班组ID获取特工种类型列表
        /// <summary>
        /// 获取特种工种类型列表
        /// </summary>
        public void GetWorkTypeListByTeam()
        {
            string jsonStr = Request["data"];
            Hashtable parameter = APJson.Decode(jsonStr) as Hashtable;
            // data must decode to a JSON object; when id or TeamID is absent nothing is written.
            if (parameter["id"] == null || parameter["TeamID"] == null)
            {
                return;
            }
            string workType = parameter["id"].ToString();
            string teamID = parameter["TeamID"].ToString();
            // Work type "10" with a team picks a list by the team's corpType code: 007, 008 and
            // 009 each have their own list, and any other code gets the other list. If the team
            // lookup does not return exactly one row, nothing is written. Every other work type,
            // or an empty team, gets the full work-type list.
            if (workType == "10" && teamID != "")
            {
                //班组为机电类
                DataTable dt = bllteam.QueryCorpTypebyTeamID(teamID);
                if (dt.Rows.Count == 1)
                {
                    string corpType = DataHandle.ToString(dt.Rows[0]["corpType"], "");
                    if (corpType == "007")
                    {
                        Response.Write(APJson.Encode(bLLCurrencyList.GetWorkTypeListJL()));
                    }
                    else if (corpType == "008")
                    {
                        Response.Write(APJson.Encode(bLLCurrencyList.GetWorkTypeListJS()));
                    }
                    else if (corpType == "009")
                    {
                        Response.Write(APJson.Encode(bLLCurrencyList.GetWorkTypeListSG()));
                    }
                    else
                    {
                        Response.Write(APJson.Encode(bLLCurrencyList.GetWorkTypeListOther()));
                    }
                }
            }
            else
            {
                Response.Write(APJson.Encode(bLLCurrencyList.GetWorkTypeList()));
            }
        }

        #endregion

        #region 全数出场操作
        /// <summary>
        /// 全数出场
        /// </summary>
        public void OutAllProjectWorker()
        {
            // Writes 1 when OutAll reports success and 0 otherwise.
            bool isSuccess = bLLProjectWorker.OutAll();

            if (isSuccess)
            {
                Response.Write(1);
            }
            else
            {
                Response.Write(0);
            }
        }
        #endregion
    }
}
