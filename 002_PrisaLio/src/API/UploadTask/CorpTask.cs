/*
 * Uploads company rows to the platform on a background loop, then polls for how each upload ended.
 * Start queues one thread-pool loop that alternates two steps. ExecuteTask submits each row from
 * dal.QueryUploadList and stores the returned request serial or the error. QueryResult looks up
 * each row still holding a serial and settles it. Both steps share the static dal and write back
 * through its SetRequestSerialCode overloads.
 */
using PrisaLio.BLL;
using PrisaLio.DAL;
using System;
using System.Data;
using System.Threading;

namespace PrisaLio.API.UploadTask
{
    /// <summary>
    ///上传企业
    /// </summary>
    public class CorpTask
    {
        /// <summary>
        /// Guards Start so that calls after the first queue no second loop; nothing in this class
        /// sets it back to false, so once started the loop keeps running.
        /// </summary>
        private static bool isStart = false;
        static DALCorp dal = new DALCorp();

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
        /// One cycle is submit, a 3000 ms pause, poll, then a TaskTime (30000 ms) pause. A serial
        /// stored in the submit step is first polled about 3 seconds later, and a cycle takes about
        /// 33 seconds plus the time the calls take.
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

        private static void ExecuteTask()
        {
            try
            {
                // Without the dongle flag nothing is submitted, but QueryResult is not gated, so
                // serials already stored are still polled.
                if (!BLLAccountInformation.dog)
                {
                    return;
                }
                DataTable dt = dal.QueryUploadList();
                foreach (DataRow item in dt.Rows)
                {
                    MCorpUpload.InCorpUpload corp = new MCorpUpload.InCorpUpload();
                    corp.corpCode = DataHandle.ToString(item["corpCode"], "");
                    corp.corpName = DataHandle.ToString(item["corpName"], "");
                    corp.areaCode = DataHandle.ToString(item["areaCode"], "");
                    // A null date goes out as empty text; any other value is reformatted to
                    // year-month-day and its time part is dropped.
                    corp.registerDate = item["registerDate"] == DBNull.Value ? "" : Convert.ToDateTime(item["registerDate"]).ToString("yyyy-MM-dd");
                    corp.sourceAreaCode = DataHandle.ToString(item["sourceAreaCode"], "");
                    string result = ExecuteUpload.Upload(APJson.Encode(corp), ApiInterfaceName.GetCorpUpload());
                    InQueryResult outpart = APJson.JsonToModel<InQueryResult>(result);
                    // A reply that parses with a non-empty requestSerialNo counts as accepted, and
                    // its serial is stored with flag 1. Otherwise the reply is read as MModel for
                    // its message; a reply that does not parse gives the fixed no-answer text,
                    // which is stored with flag 0.
                    if (outpart != null && !string.IsNullOrEmpty(outpart.requestSerialNo))
                    {
                        dal.SetRequestSerialCode(item["ID"].ToString(), outpart.requestSerialNo, "", 1);
                        BLLUploadLog.SetOneLog("上传企业", corp.corpName + " 已提交，流水号：" + outpart.requestSerialNo);
                    }
                    else
                    {
                        MModel model = APJson.JsonToModel<MModel>(result);
                        string message = model != null ? model.message : "实名制平台无应答";
                        dal.SetRequestSerialCode(item["ID"].ToString(), "", message, 0);
                        BLLUploadLog.SetOneLog("上传企业", corp.corpName + " 上传失败：" + message);
                    }
                }
            }
            catch (Exception ex)
            {
                // One try covers the whole loop, so an exception on any row ends this pass for the
                // rows after it, and only its message is logged.
                UploadLog.SetLog("上传企业：" + ex.Message);
            }
        }

        /// <summary>
        /// 异步处理查询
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
                    // If Handle returns null, or the status is "0", the row is left as it is and
                    // is polled again next cycle.
                    if (outquery == null || outquery.status == "0")
                    {
                        continue;//处理中
                    }
                    string id = item["ID"].ToString();
                    // Status "20", or status "10" whose result text contains 已存在, counts as done.
                    // It goes to the two-argument SetRequestSerialCode with empty text for "20"
                    // and with the platform's result text for the exists case.
                    if (outquery.status == "20" || (outquery.status == "10" && outquery.result.Contains("已存在")))
                    {
                        dal.SetRequestSerialCode(id, outquery.status == "20" ? "" : outquery.result);
                        BLLUploadLog.SetOneLog("上传企业", "企业ID " + id + " 上传完成");
                    }
                    else
                    {
                        // Any other status, including "10" without that text, is a failure: an
                        // empty serial, the result text and flag 0 are stored.
                        dal.SetRequestSerialCode(id, "", outquery.result, 0);
                        BLLUploadLog.SetOneLog("上传企业", "企业ID " + id + " 上传失败：" + outquery.result);
                    }
                }
            }
            catch (Exception ex)
            {
                UploadLog.SetLog("上传企业QueryResult：" + ex.Message);
            }
        }
    }
}
