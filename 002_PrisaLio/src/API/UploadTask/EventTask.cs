/*
 * Uploads card-swipe events to a remote attendance endpoint on a background loop, then polls for
 * the platform's asynchronous verdict on each one. Start queues a single worker that alternates
 * two steps. ExecuteTask sends each pending row and stores the request serial number that comes
 * back. QueryResult asks about each stored serial and writes the status back through DALEvent. The
 * two counters are static and GetShowNumberHashtable can read them while the loop runs, so they
 * show progress rather than a fixed snapshot.
 */
using PrisaLio.API.Model;
using PrisaLio.API.UploadTask;
using PrisaLio.DAL;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;

namespace PrisaLio.API.UploadTask
{
    /// <summary>
    ///上传刷卡
    /// </summary>
    public class EventTask
    {
        /// <summary>
        /// Guards Start so that only one worker loop is queued. The loop runs while this is true,
        /// and this class only ever sets it to true.
        /// </summary>
        private static bool isStart = false;
        static DALEvent dal = new DALEvent();

        static BLLProjectWorker bLLProjectWorker = new BLLProjectWorker();

        /// <summary>
        /// 定时任务执行的间隔时间5秒
        /// </summary>
        static int TaskTime = 5000;


        //上传刷卡计数器
        static int UploadingNumber = 0;
        static int UploadedNumber = 0;
        /// <summary>
        /// Builds a new table on each call with the current counter values under the keys
        /// UploadingNumber and UploadedNumber.
        /// </summary>
        public static Hashtable GetShowNumberHashtable() 
        {
            Hashtable table = new Hashtable();
            table["UploadingNumber"] = UploadingNumber;
            table["UploadedNumber"] = UploadedNumber;
            return table;
        }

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
            // One cycle is: upload, a 3-second pause, the result query, then a TaskTime pause.
            // With TaskTime at 5000 a cycle takes at least 8 seconds plus the time the remote
            // calls take.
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
                // Nothing is uploaded or counted while BLLAccountInformation.dog is false. The
                // check repeats every cycle, so uploads resume once it turns true.
                if (!BLLAccountInformation.dog)
                {
                    return;
                }
                DataTable dt = dal.GetUploadEvent();
                // Counts down from the batch size as rows are sent. For 4 rows the value goes 4,
                // 3, 2, 1, 0. Rows skipped below leave it higher until the reset after the loop.
                UploadingNumber = dt.Rows.Count;
                // The try wraps the whole loop. An exception on one row, such as an EventTime that
                // DateTime.Parse rejects, is logged and the remaining rows are not sent in this
                // cycle.
                foreach (DataRow item in dt.Rows)
                {
                    MApiEvent.InEvent mpw = new MApiEvent.InEvent();

                    mpw.projectNo = item["projectCode"].ToString();

                    mpw.teamNo = item["teamSysNo"].ToString();
                    List<MApiEvent.dataList> li = new List<MApiEvent.dataList>();
                    MApiEvent.dataList dataLi = new MApiEvent.dataList();
                    dataLi.idCardType = item["idCardType"].ToString();
                    // The identity number is AES-encrypted with the app secret before sending. An
                    // empty result skips the row with no upload and no database write.
                    dataLi.idCardNumber = AesEncryption.EncryptToJavaAes(item["PersonCode"].ToString(), AccountInformation.GetAppsecret());
                    // Normalises any value DateTime.Parse accepts into a fixed, zero-padded,
                    // 24-hour yyyy-MM-dd HH:mm:ss string.
                    dataLi.date = DateTime.Parse(item["EventTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    dataLi.direction = dal.InOutType[item["EventType"].ToString()].ToString();
                    if (string.IsNullOrEmpty(dataLi.idCardNumber))
                    {
                        //非法
                    }
                    else
                    {
                        // Each request carries exactly one swipe in dataList.
                        li.Add(dataLi);
                        mpw.dataList = li;
                        string json = APJson.Encode(mpw);
                        string result = ExecuteUpload.Upload(json, ApiInterfaceName.GetWorkerAttendanceAdd());
                        // A returned serial number is stored with flag 1 so that QueryResult picks
                        // the row up. A reply without one is only logged and the row is left as it
                        // was.
                        if (result != "")
                        {
                            InQueryResult outpart = APJson.JsonToModel<InQueryResult>(result);
                            if (outpart != null)
                            {
                                if (!string.IsNullOrEmpty(outpart.requestSerialNo))
                                {
                                    dal.SetRequestSerialCode(item["EventID"].ToString(), outpart.requestSerialNo, "", 1);
                                }
                                else
                                {
                                    UploadLog.SetLog("requestSerialCode为空,result:" + result);
                                }
                            }
                        }
                        UploadingNumber--;
                    }
                }
                // Resetting here clears any count left by skipped rows, so between batches the
                // display reads 0.
                UploadingNumber = 0;

            }
            catch (Exception ex)
            {
                UploadLog.SetLog("上传刷卡:"+ex.ToString());
            }
        }
        private static void QueryResult()
        {
            // Keeps the last raw response so the catch block can log it together with the
            // exception.
            string query = "";
            try
            {
                DataTable dt = dal.QueryUploadListRequestSerialCode();
                foreach (DataRow item in dt.Rows)
                {
                    //requestSerialNo

                    InQueryResult inquery = new InQueryResult();
                    inquery.requestSerialNo = item["requestSerialCode"].ToString();
                    string http = ExecuteUpload.Upload(APJson.Encode(inquery), ApiInterfaceName.GetAsyncHandleResultQuery());
                    query = http;
                    // ResultProcessing.Handle unwraps the reply. A null return skips the row with
                    // no log and no database write, so its serial stays in place.
                    object retQuery = ResultProcessing.Handle(http);
                    if (retQuery != null)
                    {
                        OutQueryResult outquery = APJson.JsonToModel<OutQueryResult>(retQuery.ToString());
                        if (outquery != null)
                        {
                            if (!string.IsNullOrEmpty(outquery.requestSerialNo))
                            {
                                // Status 0 marks the row through SetPending and logs. Status 10
                                // clears the serial with flag 1 and logs the platform's result.
                                // Status 20 counts a success and clears the serial through the
                                // two-argument overload. Any other status, or a reply without
                                // requestSerialNo, changes nothing.
                                if (outquery.status == "0")
                                {
                                    dal.SetPending(item["EventID"].ToString(), "待平台处理");
                                    UploadLog.SetLog("上传刷卡-异步待处理， 事件ID：" + item["EventID"].ToString() + outquery.result);
                                }
                                else if (outquery.status == "10")
                                {
                                    dal.SetRequestSerialCode(item["EventID"].ToString(), "", "", 1);//上传失败的发送成功时间
                                    UploadLog.SetLog("上传刷卡-异步失败status=10， 事件ID：" + item["EventID"].ToString() + outquery.result);
                                }
                                else if (outquery.status == "20")
                                {
                                    try
                                    {
                                        // Counts status-20 replies since the loop started. Only
                                        // the catch below ever sets it back to 0.
                                        UploadedNumber++;
                                    }
                                    catch
                                    {
                                        UploadedNumber = 0;
                                    }
                                    dal.SetRequestSerialCode(item["EventID"].ToString(), "");
                                }
                            }
                            else
                            {
                                //没有序列号..
                            }

                        }
                        else
                        {
                            // A reply that does not deserialize is logged with the raw response,
                            // and the row is left unchanged.
                            UploadLog.SetLog("eventTask.QueryResult：ret:" + http);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                UploadLog.SetLog("上传刷卡:QueryResult：" + ex.ToString()+",ret:"+query);
            }
        }

    }
}
