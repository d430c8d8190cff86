/*
 * Uploads team rows on a background loop, then polls for how each upload ended. ExecuteTask sends
 * rows without a team number to the add endpoint and the rest to the update endpoint, and stores
 * the returned request serial or the error. QueryResult polls each serial and, on success, stores
 * the team number the platform returns. The Start guard, the cycle timing and the dog gate work as
 * in the other upload tasks.
 */
using PrisaLio.BLL;
using PrisaLio.DAL;
using System;
using System.Collections;
using System.Data;
using System.Threading;

namespace PrisaLio.API.UploadTask
{
    /// <summary>
    ///上传班组
    /// </summary>
    public class TeamTask
    {
        /// <summary>
        /// Calls to Start after the first queue no second loop; nothing in this class clears the
        /// flag.
        /// </summary>
        private static bool isStart = false;
        static DALTeam dal = new DALTeam();

        /// <summary>
        /// 定时任务执行的间隔时间30秒
        /// </summary>
        static int TaskTime = 30000;

        /// <summary>
        /// 修改班组：新增的字段另带班组编号
        /// </summary>
        class InTeamUp : MApiTeam.InTeam
        {
            /// <summary>
            /// Filled from the row's teamSysNo. APJson.Encode serializes the runtime type, so an
            /// InTeamUp held as MApiTeam.InTeam still writes teamNo into the update JSON.
            /// </summary>
            public string teamNo { get; set; }
        }

        public static void Start()
        {
            if (!isStart)
            {
                isStart = true;
                ThreadPool.QueueUserWorkItem(new WaitCallback(UploadTask));
            }
        }

        /// <summary>
        /// Submit, 3000 ms, poll, 30000 ms; each pass repeats until the process ends.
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
        /// 没有班组编号的新增，有班组编号的修改
        /// </summary>
        private static void ExecuteTask()
        {
            try
            {
                // Without the dongle flag nothing is submitted; stored serials are still polled.
                if (!BLLAccountInformation.dog)
                {
                    return;
                }
                DataTable dt = dal.QueryUploadList();
                foreach (DataRow item in dt.Rows)
                {
                    string teamSysNo = DataHandle.ToString(item["teamSysNo"], "");
                    bool isAdd = teamSysNo == "";
                    // An empty teamSysNo gives a plain InTeam and the add endpoint. Any other
                    // value gives an InTeamUp carrying it as teamNo and the update endpoint. The
                    // shared fields below are filled the same way for both.
                    MApiTeam.InTeam team = isAdd ? new MApiTeam.InTeam() : new InTeamUp { teamNo = teamSysNo };
                    team.projectNo = DataHandle.ToString(item["projectCode"], "");
                    team.corpCode = DataHandle.ToString(item["corpCode"], "");
                    team.corpName = DataHandle.ToString(item["corpName"], "");
                    team.teamName = DataHandle.ToString(item["teamName"], "");
                    team.sourceAreaCode = DataHandle.ToString(item["sourceAreaCode"], "");
                    string result = ExecuteUpload.Upload(APJson.Encode(team), isAdd ? ApiInterfaceName.GetTeamAdd() : ApiInterfaceName.GetTeamUpdate());
                    InQueryResult outpart = APJson.JsonToModel<InQueryResult>(result);
                    // A non-empty requestSerialNo is stored with flag 1. Otherwise the platform's
                    // message, or the no-answer text when the reply does not parse, is stored with
                    // flag 0.
                    if (outpart != null && !string.IsNullOrEmpty(outpart.requestSerialNo))
                    {
                        dal.SetRequestSerialCode(item["ID"].ToString(), outpart.requestSerialNo, "", 1);
                        BLLUploadLog.SetOneLog("上传班组", team.teamName + " 已提交，流水号：" + outpart.requestSerialNo);
                    }
                    else
                    {
                        MModel model = APJson.JsonToModel<MModel>(result);
                        string message = model != null ? model.message : "实名制平台无应答";
                        dal.SetRequestSerialCode(item["ID"].ToString(), "", message, 0);
                        BLLUploadLog.SetOneLog("上传班组", team.teamName + " 上传失败：" + message);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception on any row stops the rest of this pass; only its message is logged.
                UploadLog.SetLog("上传班组：" + ex.Message);
            }
        }

        /// <summary>
        /// 异步处理查询，成功时保存平台返回的班组编号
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
                    // If Handle gives null, or the status is "0", the row stays pending for the
                    // next cycle.
                    if (outquery == null || outquery.status == "0")
                    {
                        continue;//处理中
                    }
                    string id = item["ID"].ToString();
                    // Only a "20" result is parsed. A teamSysNo found there is stored together
                    // with an empty serial through SetRequestSerialCodeSetteamSysNo.
                    Hashtable json = outquery.status == "20" ? APJson.JsonToModel<Hashtable>(outquery.result) : null;
                    string teamSysNo = json == null ? "" : DataHandle.ToString(json["teamSysNo"], "");
                    if (teamSysNo != "")
                    {
                        dal.SetRequestSerialCodeSetteamSysNo(id, "", teamSysNo);
                        BLLUploadLog.SetOneLog("上传班组", "班组ID " + id + " 上传完成，班组编号：" + teamSysNo);
                    }
                    else
                    {
                        // Any other outcome, including "10", is stored with an empty serial, the
                        // result text and flag 0.
                        dal.SetRequestSerialCode(id, "", outquery.result, 0);
                        BLLUploadLog.SetOneLog("上传班组", "班组ID " + id + " 上传失败：" + outquery.result);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops polling for the rest of this pass; only its message is
                // logged.
                UploadLog.SetLog("上传班组QueryResult：" + ex.Message);
            }
        }
    }
}
