/*
 * Reports workers' site entries and exits to the remote registry, then polls the platform for each
 * report's outcome. Start queues one loop that runs ExecuteTask, waits 3 seconds, runs
 * QueryResult, then waits TaskTime (30 seconds). ExecuteTask posts each row from QueryUploadList
 * and stores the returned serial number through DALWorkerEntryExit. QueryResult reads that serial
 * from WEErequestSerialCode and clears or keeps it depending on the returned status.
 */
using PrisaLio.API.Model;
using PrisaLio.API.UploadTask;
using PrisaLio.DAL;
using System;
using System.Data;
using System.Threading;

namespace PrisaLio.API.UploadTask
{
    /// <summary>
    ///上传工人进出场
    /// </summary>
    public class WorkerEntryExitTask
    {
        /// <summary>
        /// Guards Start so that only one loop is queued. This class only ever sets it to true.
        /// </summary>
        private static bool isStart = false;
        static DALWorkerEntryExit dal = new DALWorkerEntryExit();

        static BLLProjectWorker bLLProjectWorker = new BLLProjectWorker();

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
        private static void ExecuteTask()
        {
            try
            {
                // Uploads are skipped while BLLAccountInformation.dog is false, but QueryResult
                // still runs each cycle.
                if (!BLLAccountInformation.dog)
                {
                    return;
                }
                DataTable dt = dal.QueryUploadList();
                foreach (DataRow item in dt.Rows)
                {
                    MApiWorkerEntryExit.InWorkerEntryExit workerEntryExit = new MApiWorkerEntryExit.InWorkerEntryExit();
                    string workRole = DataHandle.ToString(item["workRole"], "");
                    // For workRole "10", pmCode is used when present. When pmCode is empty, or for
                    // any other role, teamNo ends up as teamSysNo, because the empty-check below
                    // fills it in. Example: workRole "10" with an empty pmCode logs and then sends
                    // teamSysNo.
                    if (workRole == "10")
                    {
                        if (DataHandle.ToString(item["pmCode"], "") != "")
                        {
                            workerEntryExit.teamNo = DataHandle.ToString(item["pmCode"], "");
                        }
                        else
                        {
                            UploadLog.SetLog("pmCode为空");
                        }
                    }
                    else
                    {
                        workerEntryExit.teamNo = item["teamSysNo"].ToString();
                    }

                    workerEntryExit.projectNo = item["projectCode"].ToString();
                    if (string.IsNullOrEmpty(workerEntryExit.teamNo)) workerEntryExit.teamNo = item["teamSysNo"].ToString();
                    workerEntryExit.sourceAreaCode = item["sourceAreaCode"].ToString();
                    workerEntryExit.idCardType = item["idCardType"].ToString();
                    workerEntryExit.idCardNumber = AesEncryption.EncryptToJavaAes(item["PersonCode"].ToString(), AccountInformation.GetAppsecret());
                    // The date sent is the local date at upload time, not a date read from the
                    // row.
                    workerEntryExit.date = DateTime.Now.ToString("yyyy-MM-dd");
                    // IsWEE 1 sends type 1; any other value, including 0, sends type 2.
                    int type = DataHandle.ToInt(item["IsWEE"]) == 1 ? 1 : 2;//IsWEE 1进场 0出场
                    workerEntryExit.type = type;
                    string result = ExecuteUpload.Upload(APJson.Encode(workerEntryExit), ApiInterfaceName.GetWorkerEntryExitAdd());
                    // Only a returned serial number is recorded, with flag 1. An empty response,
                    // or one without a serial, leaves the row unchanged.
                    if (result != "")
                    {
                        InQueryResult outpart = APJson.JsonToModel<InQueryResult>(result);
                        if (outpart != null)
                        {
                            if (!string.IsNullOrEmpty(outpart.requestSerialNo))
                            {
                                dal.SetRequestSerialCode(item["ID"].ToString(), outpart.requestSerialNo, "", 1);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception is logged and ends this pass over the remaining rows.
                UploadLog.SetLog("上传工人进出场：" + ex.Message);
            }
        }
        private static void QueryResult()
        {
            try
            {
                DataTable dt = dal.QueryUploadListRequestSerialCode();
                foreach (DataRow item in dt.Rows)
                {
                    //requestSerialNo
                    InQueryResult inquery = new InQueryResult();
                    inquery.requestSerialNo = item["WEErequestSerialCode"].ToString();
                    string query = ExecuteUpload.Upload(APJson.Encode(inquery), ApiInterfaceName.GetAsyncHandleResultQuery());
                    object retQuery = ResultProcessing.Handle(query);
                    if (retQuery != null)
                    {
                        OutQueryResult outquery = APJson.JsonToModel<OutQueryResult>(retQuery.ToString());
                        if (outquery != null)
                        {
                            // Status 0, a null Handle result and a reply that does not deserialize
                            // all leave the serial in place.
                            if (outquery.status == "0")
                            {
                                //处理中
                            }
                            else if (outquery.status == "10")
                            {
                                // A status-10 result mentioning 重复 is written with flag 1, exactly
                                // like a status-20 success. Other status-10 results clear the
                                // serial through the two-argument overload.
                                if (DataHandle.ToString(outquery.result, "").Contains("重复"))
                                {
                                    dal.SetRequestSerialCode(item["ID"].ToString(), "", "", 1);
                                }
                                else
                                {
                                    dal.SetRequestSerialCode(item["ID"].ToString(), "");
                                }
                            }
                            else if (outquery.status == "20")
                            {
                                //成功
                                dal.SetRequestSerialCode(item["ID"].ToString(), "", "", 1);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UploadLog.SetLog("上传工人进出场QueryResult：" + ex.Message);
            }
        }
    }
}
