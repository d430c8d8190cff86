/*
 * Uploads project rows, together with their builder licences, on a background loop, then polls for
 * how each upload ended. ExecuteTask sends rows without a project code to the add endpoint and
 * rows with one to the update endpoint, and stores the returned request serial. QueryResult polls
 * each serial and, on success, stores the project code the platform returns. The Start guard, the
 * cycle timing and the dog gate work as in the other upload tasks.
 */
using PrisaLio.BLL;
using PrisaLio.DAL;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;

namespace PrisaLio.API.UploadTask
{
    /// <summary>
    ///上传项目
    /// </summary>
    public class ProjectTask
    {
        /// <summary>
        /// Calls to Start after the first queue no second loop; nothing in this class clears the
        /// flag.
        /// </summary>
        private static bool isStart = false;
        static DALProject dal = new DALProject();

        /// <summary>
        /// Reads the builder licences of one project, keyed by the project row's ID; only
        /// SetAddParam uses it.
        /// </summary>
        static DALbuilderLicenses dalLicenses = new DALbuilderLicenses();

        /// <summary>
        /// 定时任务执行的间隔时间30秒
        /// </summary>
        static int TaskTime = 30000;

        public static void Start()
        {
            if (!isStart)
            {
                isStart = true;
                ThreadPool.QueueUserWorkItem(new WaitCallback(UploadTask));
            }
        }

        /// <summary>
        /// Submit, 3000 ms, poll, 30000 ms: serials stored in a pass are first polled about 3
        /// seconds later in the same cycle.
        /// </summary>
        private static void UploadTask(object o)
        {
            while (isStart)
            {
                ExecuteTask();
                Thread.Sleep(3000);
                QueryResult();
                Thread.Sleep(TaskTime);
            }
        }

        /// <summary>
        /// 没有项目编号的新增，有项目编号的修改
        /// </summary>
        private static void ExecuteTask()
        {
            try
            {
                // Without the dongle flag nothing is submitted; QueryResult still runs.
                if (!BLLAccountInformation.dog)
                {
                    return;
                }
                DataTable dt = dal.QueryUploadList();
                foreach (DataRow item in dt.Rows)
                {
                    string projectCode = DataHandle.ToString(item["projectCode"], "");
                    // An empty projectCode means add; any other value means update, and it is sent
                    // as projectNo.
                    bool isAdd = projectCode == "";
                    string json = SetAddParam(item);
                    if (!isAdd)//修改与新增字段相同，另带项目编号
                    {
                        // The add JSON is parsed back into InProjectUp so the update carries the
                        // same fields. Newtonsoft ignores JSON members with no matching property,
                        // so any field InProjectUp lacks is dropped here.
                        MProjectUp.InProjectUp up = APJson.JsonToModel<MProjectUp.InProjectUp>(json);
                        up.projectNo = projectCode;
                        json = APJson.Encode(up);
                    }
                    string url = isAdd ? ApiInterfaceName.GetProjectAdd() : ApiInterfaceName.GetProjectUpdate();
                    string result = ExecuteUpload.Upload(json, url);
                    InQueryResult outpart = APJson.JsonToModel<InQueryResult>(result);
                    if (outpart != null && !string.IsNullOrEmpty(outpart.requestSerialNo))
                    {
                        // An accepted reply stores the serial with flag 1 through the
                        // three-argument overload.
                        dal.SetRequestSerialCode(item["ID"].ToString(), outpart.requestSerialNo, 1);
                        BLLUploadLog.SetOneLog("上传项目", item["name"] + " 已提交，流水号：" + outpart.requestSerialNo);
                    }
                    else
                    {
                        // On failure only a log line is written; unlike the other upload tasks,
                        // nothing is written to the row here.
                        MModel model = APJson.JsonToModel<MModel>(result);
                        BLLUploadLog.SetOneLog("上传项目", item["name"] + " 上传失败：" + (model != null ? model.message : "实名制平台无应答"));
                    }
                }
            }
            catch (Exception ex)
            {
                UploadLog.SetLog("上传项目：" + ex.Message);
            }
        }

        /// <summary>
        /// Builds the add payload from one project row; every column goes through
        /// DataHandle.ToString with an empty default, including the two dates. builderLicenses gets
        /// one entry for each row QuerybuilderLicensesList returns for this project's ID, pairing
        /// that row's name with its licence number. A project with no licences gets an empty list
        /// rather than null.
        /// </summary>
        private static string SetAddParam(DataRow dr)
        {
            MProjectAdd.InProjectAdd m = new MProjectAdd.InProjectAdd();
            m.contractorCorpCode = DataHandle.ToString(dr["contractorCorpCode"], "");
            m.contractorCorpName = DataHandle.ToString(dr["contractorCorpName"], "");
            m.name = DataHandle.ToString(dr["name"], "");
            m.category = DataHandle.ToString(dr["category"], "");
            m.areaCode = DataHandle.ToString(dr["areaCode"], "");
            m.prjStatus = DataHandle.ToString(dr["prjStatus"], "");
            m.sourceAreaCode = DataHandle.ToString(dr["sourceAreaCode"], "");
            m.address = DataHandle.ToString(dr["address"], "");
            m.prjSize = DataHandle.ToString(dr["prjSize"], "");
            m.propertyNum = DataHandle.ToString(dr["propertyNum"], "");
            m.functionNum = DataHandle.ToString(dr["functionNum"], "");
            m.startDate = DataHandle.ToString(dr["startDate"], "");
            m.completeDate = DataHandle.ToString(dr["completeDate"], "");
            m.builderLicenses = new List<MProjectAdd.InBuilderLicenses>();
            foreach (DataRow lic in dalLicenses.QuerybuilderLicensesList(dr["ID"].ToString()).Rows)
            {
                m.builderLicenses.Add(new MProjectAdd.InBuilderLicenses { prjName = DataHandle.ToString(lic["name"], ""), builderLicenseNum = DataHandle.ToString(lic["builderLicenseNum"], "") });
            }
            return APJson.Encode(m);
        }

        /// <summary>
        /// 异步处理查询，成功时保存平台返回的项目编号
        /// </summary>
        private static void QueryResult()
        {
            try
            {
                DataTable dt = dal.QueryUploadListRequestSerialCode();
                foreach (DataRow item in dt.Rows)
                {
                    InQueryResult inquery = new InQueryResult();
                    inquery.requestSerialNo = item["requestSerialCode"].ToString();
                    string query = ExecuteUpload.Upload(APJson.Encode(inquery), ApiInterfaceName.GetAsyncHandleResultQuery());
                    object retQuery = ResultProcessing.Handle(query);
                    OutQueryResult outquery = retQuery == null ? null : APJson.JsonToModel<OutQueryResult>(retQuery.ToString());
                    // If Handle gives null, or the status is "0", the row is skipped and polled
                    // again next cycle.
                    if (outquery == null || outquery.status == "0")
                    {
                        continue;//处理中
                    }
                    string id = item["ID"].ToString();
                    // Only a "20" result is parsed, as a Hashtable, and a non-empty projectCode in
                    // it is the only success test.
                    Hashtable json = outquery.status == "20" ? APJson.JsonToModel<Hashtable>(outquery.result) : null;
                    string projectCode = json == null ? "" : DataHandle.ToString(json["projectCode"], "");
                    if (projectCode != "")
                    {
                        dal.SetProjectCode(id, projectCode);
                        BLLUploadLog.SetOneLog("上传项目", "项目ID " + id + " 上传完成，项目编号：" + projectCode);
                    }
                    else
                    {
                        // Every other case (status "10", any other status, or "20" without a
                        // projectCode) is stored with an empty serial and flag 0 and logged as a
                        // failure; there is no already-exists case here.
                        dal.SetRequestSerialCode(id, "", 0);
                        BLLUploadLog.SetOneLog("上传项目", "项目ID " + id + " 上传失败：" + outquery.result);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops polling for the rest of this pass; only its message is
                // logged.
                UploadLog.SetLog("上传项目QueryResult：" + ex.Message);
            }
        }
    }
}
