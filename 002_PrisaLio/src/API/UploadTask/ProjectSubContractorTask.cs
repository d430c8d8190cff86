/*
 * Uploads project-subcontractor rows on a background loop, then polls for how each upload ended.
 * ExecuteTask submits each row from dal.QueryUploadList to the add or the update endpoint and
 * stores the returned request serial or the error. QueryResult polls each stored serial and, on
 * success, keeps the pmCode the platform returns. The Start guard, the cycle timing and the dog
 * gate work as in CorpTask.
 */
using PrisaLio.BLL;
using PrisaLio.DAL;
using System;
using System.Data;
using System.Threading;

namespace PrisaLio.API.UploadTask
{
    /// <summary>
    ///上传项目分包企业
    /// </summary>
    public class ProjectSubContractorTask
    {
        /// <summary>
        /// Calls to Start after the first queue no second loop; nothing in this class clears the
        /// flag, so the loop runs for the life of the process.
        /// </summary>
        private static bool isStart = false;
        static DALProjectSubContractor dal = new DALProjectSubContractor();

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
        /// Submit, a 3000 ms pause so the new serials are polled in the same cycle, the poll, then
        /// a 30000 ms pause.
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
        /// IsFinish=2（上传后又修改）的修改，其余新增
        /// </summary>
        private static void ExecuteTask()
        {
            try
            {
                // Without the dongle flag no row is submitted, but stored serials are still polled
                // by QueryResult.
                if (!BLLAccountInformation.dog)
                {
                    return;
                }
                DataTable dt = dal.QueryUploadList();
                foreach (DataRow item in dt.Rows)
                {
                    // Rows whose IsFinish is "2" go to the update endpoint; every other value goes
                    // to add.
                    bool isAdd = DataHandle.ToString(item["IsFinish"], "") != "2";
                    MQProjectSubContractor.InQProjectSubContractor sub = new MQProjectSubContractor.InQProjectSubContractor();
                    // The platform's projectNo is filled from the row's projectCode column.
                    sub.projectNo = DataHandle.ToString(item["projectCode"], "");
                    sub.corpCode = DataHandle.ToString(item["corpCode"], "");
                    sub.corpName = DataHandle.ToString(item["corpName"], "");
                    sub.corpType = DataHandle.ToString(item["corpType"], "");
                    sub.sourceAreaCode = DataHandle.ToString(item["sourceAreaCode"], "");
                    string url = isAdd ? ApiInterfaceName.GetProjectSubContractorAdd() : ApiInterfaceName.GetProjectSubContractorUpdate();
                    string result = ExecuteUpload.Upload(APJson.Encode(sub), url);
                    InQueryResult outpart = APJson.JsonToModel<InQueryResult>(result);
                    // A non-empty requestSerialNo means the platform accepted the row, and the
                    // serial is stored with flag 1.
                    if (outpart != null && !string.IsNullOrEmpty(outpart.requestSerialNo))
                    {
                        dal.SetRequestSerialCode(item["ID"].ToString(), outpart.requestSerialNo, "", 1);
                        BLLUploadLog.SetOneLog("上传分包企业", sub.corpName + " 已提交，流水号：" + outpart.requestSerialNo);
                    }
                    else
                    {
                        MModel model = APJson.JsonToModel<MModel>(result);
                        string message = model != null ? model.message : "实名制平台无应答";
                        // On failure the flag passed is 0 for an add and 2 for an update, the same
                        // value the read step tests IsFinish against. The message is the
                        // platform's, or the fixed no-answer text when the reply does not parse.
                        dal.SetRequestSerialCode(item["ID"].ToString(), "", message, isAdd ? 0 : 2);
                        BLLUploadLog.SetOneLog("上传分包企业", sub.corpName + " 上传失败：" + message);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception on any row stops the rest of this pass; only its message is logged.
                UploadLog.SetLog("上传分包企业：" + ex.Message);
            }
        }

        /// <summary>
        /// 异步处理查询，成功时保存平台返回的pmCode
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
                    // If Handle gives null, or the status is "0", the row stays pending and is
                    // polled again next cycle.
                    if (outquery == null || outquery.status == "0")
                    {
                        continue;//处理中
                    }
                    string id = item["ID"].ToString();
                    if (outquery.status == "20")
                    {
                        // On "20" the result text is parsed as ResultSub. If it does not parse,
                        // sub is null, no pmCode is stored, and the log line shows an empty
                        // pmCode.
                        MQProjectSubContractor.ResultSub sub = APJson.JsonToModel<MQProjectSubContractor.ResultSub>(outquery.result);
                        if (sub != null && !string.IsNullOrEmpty(sub.pmCode))
                        {
                            dal.SetPmCode(sub.pmCode, id);
                        }
                        // The serial is handed to the two-argument call whether or not a pmCode
                        // was found.
                        dal.SetRequestSerialCode(id, "");
                        BLLUploadLog.SetOneLog("上传分包企业", "分包ID " + id + " 上传完成，pmCode：" + (sub == null ? "" : sub.pmCode));
                    }
                    else if (outquery.status == "10" && outquery.result.Contains("已存在"))
                    {
                        // Status "10" whose text contains 已存在 goes to the two-argument call with
                        // the platform's text; unlike the other branches, it writes no log line.
                        dal.SetRequestSerialCode(id, outquery.result);
                    }
                    else
                    {
                        // Any other status is stored as a failure with an empty serial, the result
                        // text and flag 0.
                        dal.SetRequestSerialCode(id, "", outquery.result, 0);
                        BLLUploadLog.SetOneLog("上传分包企业", "分包ID " + id + " 上传失败：" + outquery.result);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops polling for the rest of this pass; only its message is
                // logged.
                UploadLog.SetLog("上传分包企业QueryResult：" + ex.Message);
            }
        }
    }
}
