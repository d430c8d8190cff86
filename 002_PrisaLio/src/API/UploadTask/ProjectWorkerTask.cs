/*
 * Keeps worker records in step with a remote registry through two parallel channels that share one
 * background loop. Each cycle runs ExecuteTask and ExecuteTask2, pauses 3 seconds, runs
 * QueryResult and QueryResult2, then sleeps TaskTime. The upload steps choose add or update per
 * row, build JSON with the Set… helpers, post it and store the request serial number the platform
 * returns. The polling steps send each stored serial to the async result query and write the
 * outcome back. The first channel uses QueryUploadList, requestSerialCode and the DAL methods
 * without a 2; the second uses the …2 list, column and methods, so each channel keeps its own
 * serial state. Outcomes may also save a pmCode for the row's subcontractor through SetPMCode.
 */
using PrisaLio;
using PrisaLio.API;
using PrisaLio.API.Model;
using PrisaLio.API.UploadTask;
using PrisaLio.DAL;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;

namespace PrisaLio.API.UploadTask
{
    /// <summary>
    ///上传工人
    /// </summary>
   public class ProjectWorkerTask
    {
        /// <summary>
        /// Guards Start so that only one loop is queued. This class only ever sets it to true, so
        /// once started the loop keeps going.
        /// </summary>
        private static bool isStart = false;
        static DALProjectWorker dal = new DALProjectWorker();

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
            // A row uploaded in one cycle is first polled about 3 seconds later. If it is still at
            // status 0, it is polled again about 33 seconds after that, plus the time the calls
            // take.
            while (isStart)
            {
                ExecuteTask();
                ExecuteTask2();
                Thread.Sleep(3000);
                QueryResult();
                QueryResult2();
                Thread.Sleep(TaskTime);
            }
        }

        /// <summary>
        ///上传工人
        /// </summary>
        private static void ExecuteTask()
        {
            try
            {
                // Uploads stop entirely while BLLAccountInformation.dog is false. The polling
                // methods have no such check and keep running.
                if (!BLLAccountInformation.dog)
                {
                    return;
                }
                DataTable dt = dal.QueryUploadList();

                foreach (DataRow item in dt.Rows)
                {
                    bool isAdd = true;
                    // Update is chosen only when both flags read "1". Any other combination sends
                    // an add; for example, IsUpdate "1" with IsFinish "0" still sends an add.
                    if (DataHandle.ToString(item["IsUpdate"], "") == "1" && DataHandle.ToString(item["IsFinish"], "") == "1")//有序列号的时候是修改
                    {
                        isAdd = false;
                    }
                    string json = isAdd ? SetAddNormal(item) : SetUpdateNormal(item);
                    string url = isAdd ? ApiInterfaceName.GetProjectWorkerAdd() : ApiInterfaceName.GetProjectWorkerUpdate();
                    // The add and update paths differ only in the JSON builder and the endpoint.
                    // The response handling below is shared.
                    string result = ExecuteUpload.Upload(json, url);
                    // A serial from an update is stored with SetRequestSerialCodebyUpdate and flag
                    // 0; a serial from an add is stored with SetRequestSerialCode and flag 1. An
                    // empty response clears the serial with flag 0. A non-empty response without a
                    // serial, or one that does not deserialize, writes nothing.
                    if (result != "")
                    {                                         
                        InQueryResult outpart = APJson.JsonToModel<InQueryResult>(result);
                        if (outpart != null)
                        {
                            if (!string.IsNullOrEmpty(outpart.requestSerialNo))
                            {
                                if (!isAdd)
                                {
                                    dal.SetRequestSerialCodebyUpdate(item["ID"].ToString(), outpart.requestSerialNo, "", 0);
                                    continue;
                                }
                                dal.SetRequestSerialCode(item["ID"].ToString(), outpart.requestSerialNo, "", 1);
                            }
                        }
                    }
                    else
                    {
                         dal.SetRequestSerialCode(item["ID"].ToString(), "", "", 0);
                    }
                }

            }
            catch (Exception ex)
            {
                // Only ex.Message is logged. An exception ends this pass over the remaining rows,
                // but ExecuteTask2 still runs afterwards because it has its own try.
                UploadLog.SetLog("ExecutEMPTask:" + ex.Message);
            }
        }

        /// <summary>
        ///上传工人2
        /// </summary>
        private static void ExecuteTask2()
        {
            try
            {
                if (!BLLAccountInformation.dog)
                {
                    return;
                }
                DataTable dt = dal.QueryUploadList2();

                foreach (DataRow item in dt.Rows)
                {
                    bool isAdd = true;
                    // Applies the same add/update rule as ExecuteTask, read from projectIsUpdate
                    // and projectIsFinish.
                    if (DataHandle.ToString(item["projectIsUpdate"], "") == "1" && DataHandle.ToString(item["projectIsFinish"], "") == "1")//有序列号的时候是修改
                    {
                        isAdd = false;
                    }
                    // If a row cannot be converted (for example a non-numeric isTeamLeader),
                    // SetAddParam and SetUpParam log the error and return an empty string. That
                    // empty string is still passed to Upload here.
                    string json = isAdd ? SetAddParam(item) : SetUpParam(item);
                    string url = isAdd ? ApiInterfaceName.GetProjectWorkerAdd2() : ApiInterfaceName.GetProjectWorkerUpdate2();
                    string result = ExecuteUpload.Upload(json, url);
                    if (result != "")
                    {
                        InQueryResult outpart = APJson.JsonToModel<InQueryResult>(result);
                        if (outpart != null)
                        {
                            if (!string.IsNullOrEmpty(outpart.requestSerialNo))
                            {
                                if (!isAdd)
                                {
                                    dal.SetRequestSerialCodebyUpdate2(item["ID"].ToString(), outpart.requestSerialNo, "", 0);
                                    continue;
                                }
                                dal.SetRequestSerialCode2(item["ID"].ToString(), outpart.requestSerialNo, "", 1);
                            }
                        }
                    }
                    else
                    {
                        dal.SetRequestSerialCode2(item["ID"].ToString(), "", "", 0);
                    }
                }

            }
            catch (Exception ex)
            {
                UploadLog.SetLog("ExecuteTask2:" + ex.Message);
            }
        }


        /// <summary>
        /// 把工人信息对应转为json，返回序列化json对象(普通工人)
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private static string SetAddNormal(DataRow dr)
        {
            // Builds the first channel's add payload. Sex goes through DataHandle.ToInt and nation
            // comes from Note4. The identity number is encrypted with the app secret. The photo is
            // sent as a PNG data-URI prefix followed by the base64 that GetEmpPhotoBase64 returns.
            MWorkerNormal mWorkNormal = new MWorkerNormal();
            mWorkNormal.workerName = DataHandle.ToString(dr["EmployeeName"], "");
            mWorkNormal.gender = DataHandle.ToInt(dr["Sex"]);
            mWorkNormal.idCardType = DataHandle.ToString(dr["idCardType"], "");
            mWorkNormal.idCardNumber = AesEncryption.EncryptToJavaAes(DataHandle.ToString(dr["PersonCode"], ""), AccountInformation.GetAppsecret());
            mWorkNormal.nation = DataHandle.ToString(dr["Note4"], "");
            mWorkNormal.address = DataHandle.ToString(dr["Home"], "");
            mWorkNormal.headImage = "data:image/png;base64," + bLLProjectWorker.GetEmpPhotoBase64(dr["PhotoName"].ToString());
            mWorkNormal.politicsType = DataHandle.ToString(dr["politicsType"], "");
            mWorkNormal.cellPhone = DataHandle.ToString(dr["Phone"], "");
            mWorkNormal.cultureLevelType = DataHandle.ToString(dr["cultureLevelType"], "");
            mWorkNormal.grantOrg = DataHandle.ToString(dr["grantOrg"], "");
            mWorkNormal.sourceAreaCode = DataHandle.ToString(dr["sourceAreaCode"], "");
            return APJson.Encode(mWorkNormal);
        }


        /// <summary>
        /// 把工人信息对应转为json，返回序列化json对象(普通工人)
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private static string SetUpdateNormal(DataRow dr)
        {
            // Produces the same payload as SetAddNormal, except that sourceAreaCode is left unset.
            MWorkerNormal mWorkNormal = new MWorkerNormal();
            mWorkNormal.workerName = DataHandle.ToString(dr["EmployeeName"], "");
            mWorkNormal.gender = DataHandle.ToInt(dr["Sex"]);
            mWorkNormal.idCardType = DataHandle.ToString(dr["idCardType"], "");
            mWorkNormal.idCardNumber = AesEncryption.EncryptToJavaAes(DataHandle.ToString(dr["PersonCode"], ""), AccountInformation.GetAppsecret());
            mWorkNormal.nation = DataHandle.ToString(dr["Note4"], "");
            mWorkNormal.address = DataHandle.ToString(dr["Home"], "");
            mWorkNormal.headImage = "data:image/png;base64," + bLLProjectWorker.GetEmpPhotoBase64(dr["PhotoName"].ToString());
            mWorkNormal.politicsType = DataHandle.ToString(dr["politicsType"], "");
            mWorkNormal.cellPhone = DataHandle.ToString(dr["Phone"], "");
            mWorkNormal.cultureLevelType = DataHandle.ToString(dr["cultureLevelType"], "");
            mWorkNormal.grantOrg = DataHandle.ToString(dr["grantOrg"], "");
            return APJson.Encode(mWorkNormal);
        }

        /// <summary>
        /// 把工人信息对应转为json，返回序列化json对象2
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private static string SetAddParam(DataRow dr)
        {
            try
            {
                MApiProjectWorker.InProjectWorker mpw = new MApiProjectWorker.InProjectWorker();
                List<MApiProjectWorker.WorkerList> li = new List<MApiProjectWorker.WorkerList>();
                MApiProjectWorker.WorkerList workList = new MApiProjectWorker.WorkerList();

                // workType starts from the row, but for rows whose workRole is "10" it is replaced
                // with "900" below.
                workList.workType = dr["workType"].ToString();
                mpw.projectNo = dr["projectCode"].ToString();
                mpw.corpCode = dr["corpCode"].ToString();
                mpw.corpName = dr["corpName"].ToString();
                // For workRole "10", teamNo comes from pmCode; if pmCode is empty it falls back to
                // teamSysNo with a log entry, and manageType is sent. Every other role uses
                // teamSysNo and leaves manageType unset. Example: workRole "10" with an empty
                // pmCode gives teamNo = teamSysNo and workType "900".
                if (dr["workRole"].ToString() == "10")
                {
                    mpw.teamNo = DataHandle.ToString(dr["pmCode"], "");
                    if (string.IsNullOrEmpty(DataHandle.ToString(dr["pmCode"], "")))
                    {
                        UploadLog.SetLog("pmCode为空:"+dr["EmployeeName"].ToString());
                        mpw.teamNo = dr["teamSysNo"].ToString();
                    }
                    workList.workType = "900";
                    workList.manageType = dr["manageType"].ToString();
                }
                else
                {
                    mpw.teamNo = dr["teamSysNo"].ToString();
                }
                workList.workerName = dr["EmployeeName"].ToString();
                // int.Parse throws on an empty or non-numeric isTeamLeader or workRole. The catch
                // below turns that into an empty return.
                workList.isTeamLeader = int.Parse(dr["isTeamLeader"].ToString());
                workList.idCardType = dr["idCardType"].ToString();
                workList.idCardNumber = AesEncryption.EncryptToJavaAes(dr["PersonCode"].ToString(), AccountInformation.GetAppsecret());
                workList.workRole = int.Parse(dr["workRole"].ToString());
                workList.nation = dr["Note4"].ToString();
                workList.address = dr["Home"].ToString();
                workList.headImage = "data:image/png;base64," + bLLProjectWorker.GetEmpPhotoBase64(dr["PhotoName"].ToString());
                workList.politicsType = dr["politicsType"].ToString();
                workList.cellPhone = dr["Phone"].ToString();
                workList.cultureLevelType = dr["cultureLevelType"].ToString();
                workList.grantOrg = dr["grantOrg"].ToString();
                workList.sourceAreaCode = dr["sourceAreaCode"].ToString();
                // The add endpoint takes a list, but each call sends exactly one worker.
                li.Add(workList);
                mpw.workerList = li;
                return APJson.Encode(mpw);
            }
            catch (Exception ex)
            {
                UploadLog.SetLog("SetAddParam:" + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// 把工人信息对应转为json，返回序列化json对象2
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private static string SetUpParam(DataRow dr)
        {
            try
            {
                // The update model is flat, with worker fields directly on mpw instead of in a
                // workerList. It also carries teamName and cardNumber, which the add payload
                // lacks.
                MApiProjectWorkerUp.InProjectWorker mpw = new MApiProjectWorkerUp.InProjectWorker();


                mpw.workType = dr["workType"].ToString();
                mpw.projectNo = dr["projectCode"].ToString();
                mpw.corpCode = dr["corpCode"].ToString();
                mpw.corpName = dr["corpName"].ToString();
                if (dr["workRole"].ToString() == "10")
                {
                    mpw.teamNo = DataHandle.ToString(dr["pmCode"], "");
                    if (string.IsNullOrEmpty(DataHandle.ToString(dr["pmCode"], "")))
                    {
                        UploadLog.SetLog("pmCode为空:" + dr["EmployeeName"].ToString());
                        mpw.teamNo = dr["teamSysNo"].ToString();
                    }
                    mpw.workType = "900";
                }
                else
                {
                    mpw.teamNo = dr["teamSysNo"].ToString();
                }
                mpw.teamName = dr["teamName"].ToString();
                mpw.workerName = dr["EmployeeName"].ToString();
                mpw.isTeamLeader = int.Parse(dr["isTeamLeader"].ToString());
                mpw.idCardType = dr["idCardType"].ToString();
                mpw.idCardNumber = AesEncryption.EncryptToJavaAes(DataHandle.ToString(dr["PersonCode"], ""), AccountInformation.GetAppsecret());
                mpw.cardNumber = DataHandle.ToString(dr["CardNo"], "");
                mpw.workRole = int.Parse(dr["workRole"].ToString());
                mpw.nation = dr["Note4"].ToString();
                mpw.address = dr["Home"].ToString();
                mpw.headImage = "data:image/png;base64," + bLLProjectWorker.GetEmpPhotoBase64(dr["PhotoName"].ToString());
                mpw.politicsType = dr["politicsType"].ToString();
                mpw.cellPhone = dr["Phone"].ToString();
                mpw.cultureLevelType = dr["cultureLevelType"].ToString();
                mpw.grantOrg = dr["grantOrg"].ToString();
                // manageType is set for every role here, whereas SetAddParam sets it only for
                // workRole "10". No sourceAreaCode is sent on update.
                mpw.manageType = dr["manageType"].ToString();
                return APJson.Encode(mpw);
            }
            catch (Exception ex)
            {
                UploadLog.SetLog("SetUpParam:" + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// 异步处理查询 1040002
        /// </summary>
        private static void QueryResult()
        {
            try
            {
                // Each row returned here is queried by the serial held in requestSerialCode.
                DataTable dt = dal.QueryUploadListRequestSerialCode();
                foreach (DataRow item in dt.Rows)
                {
                    //requestSerialNo
                    InQueryResult inquery = new InQueryResult();
                    inquery.requestSerialNo = item["requestSerialCode"].ToString();
                    string query = ExecuteUpload.Upload(APJson.Encode(inquery), ApiInterfaceName.GetAsyncHandleResultQuery());
                    // A null from ResultProcessing.Handle leaves the row as it is.
                    object retQuery = ResultProcessing.Handle(query);
                    if (retQuery != null)
                    {
                        OutQueryResult outquery = APJson.JsonToModel<OutQueryResult>(retQuery.ToString());
                        if (outquery != null)
                        {
                            // Status 0 writes nothing, so the serial is kept for later polls.
                            if (outquery.status == "0")
                            {
                                //处理中
                            }
                            else if (outquery.status == "10")
                            {
                                // A status-10 result containing 已存在 is stored through the update
                                // setter with flag 1 and the full message. Any other status-10
                                // result is stored with flag 0 and a shortened message.
                                if (outquery.result.Contains("已存在"))
                                {
                                    dal.SetRequestSerialCodebyUpdate(item["ID"].ToString(), "", outquery.result, 1);
                                }
                                else
                                {
                                    try
                                    {
                                        string str = "";

                                        // The result text may itself be JSON carrying a pmCode; if
                                        // so, it is saved for the row's ProjectSubcontractorID. A
                                        // parse error here is caught by this inner try, so it
                                        // skips the SetRequestSerialCode below but not the other
                                        // rows.
                                        Hashtable json = APJson.JsonToModel<Hashtable>(outquery.result);
                                        if (json != null)
                                        {
                                            string pmCode = DataHandle.ToString(json["pmCode"], "");
                                            if (pmCode != "")
                                            {
                                                dal.SetPMCode(pmCode, DataHandle.ToString(item["ProjectSubcontractorID"], ""));
                                            }
                                        }
                                        // Shortens the stored message: a 250-character result
                                        // becomes its first 199 characters, while one of exactly
                                        // 200 is stored whole.
                                        if (outquery.result.Length > 200)
                                        {
                                            str = outquery.result.Substring(0, 199);
                                        }
                                        else
                                        {
                                            str = outquery.result;
                                        }

                                        dal.SetRequestSerialCode(item["ID"].ToString(), "", str, 0);
                                    }
                                    catch (Exception ex)
                                    {
                                        UploadLog.SetLog("projectWorker:status=10," + ex.Message);
                                    }
                                }
                            }
                            else if (outquery.status == "20")
                            {
                                //成功
                                dal.SetRequestSerialCode(item["ID"].ToString(), "");
                                // The serial is cleared before the result is parsed, so a pmCode
                                // parse failure does not change the row's status.
                                try
                                {
                                    Hashtable json = APJson.JsonToModel<Hashtable>(outquery.result);
                                    if (json != null)
                                    {
                                        string pmCode = DataHandle.ToString(json["pmCode"], "");
                                        if (pmCode != "")
                                        {
                                            dal.SetPMCode(pmCode, DataHandle.ToString(item["ProjectSubcontractorID"], ""));
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    UploadLog.SetLog("projectWorker:status=20," + ex.Message);
                                }
                            }

                        }
                        else//实名制系统异常!
                        {
                            // A reply that deserializes to null clears the serial with flag 0, the
                            // same write an empty upload response gets in ExecuteTask.
                            dal.SetRequestSerialCode(item["ID"].ToString(), "", "", 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged, and the exception ends this pass over the remaining
                // rows.
                UploadLog.SetLog("workerQueryResult:" + ex.Message);
            }
        }


        /// <summary>
        /// 异步处理查询 1040002  实名制 云
        /// </summary>
        private static void QueryResult2()
        {
            try
            {
                // Follows the same flow as QueryResult on the second channel, reading
                // requestSerialCode2 and writing through the …2 setters. It also logs the
                // status-10 and status-20 result text whenever it parses as JSON.
                DataTable dt = dal.QueryUploadListRequestSerialCode2();
                foreach (DataRow item in dt.Rows)
                {
                    //requestSerialNo
                    InQueryResult inquery = new InQueryResult();
                    inquery.requestSerialNo = item["requestSerialCode2"].ToString();
                    string query = ExecuteUpload.Upload(APJson.Encode(inquery), ApiInterfaceName.GetAsyncHandleResultQuery());
                    object retQuery = ResultProcessing.Handle(query); //解析最外层的 code 和 result 到这里只剩result
                    if (retQuery != null)
                    {
                        OutQueryResult outquery = APJson.JsonToModel<OutQueryResult>(retQuery.ToString());
                        if (outquery != null)
                        {
                            if (outquery.status == "0")
                            {
                                //处理中
                            }
                            else if (outquery.status == "10")
                            {
                                if (outquery.result.Contains("已存在"))
                                {
                                    dal.SetRequestSerialCodebyUpdate2(item["ID"].ToString(), "", outquery.result, 1);
                                }
                                else
                                {
                                    try
                                    {
                                        string str = "";

                                        Hashtable json = APJson.JsonToModel<Hashtable>(outquery.result);
                                        if (json != null)
                                        {
                                            UploadLog.SetLog("上传项目工人异步返回：" + outquery.result);
                                            string pmCode = DataHandle.ToString(json["pmCode"], "");
                                            if (pmCode != "")
                                            {
                                                dal.SetPMCode(pmCode, DataHandle.ToString(item["ProjectSubcontractorID"], ""));
                                            }
                                        }
                                        if (outquery.result.Length > 200)
                                        {
                                            str = outquery.result.Substring(0, 199);
                                        }
                                        else
                                        {
                                            str = outquery.result;
                                        }

                                        dal.SetRequestSerialCode2(item["ID"].ToString(), "", str, 0);
                                    }
                                    catch (Exception ex)
                                    {
                                        UploadLog.SetLog("projectWorker:status=10," + ex.Message);
                                    }
                                }
                            }
                            else if (outquery.status == "20")
                            {
                                //成功
                                dal.SetRequestSerialCode2(item["ID"].ToString(), "", "", 1);
                                // Status 20 here stores flag 1 through the four-argument setter,
                                // whereas QueryResult uses the two-argument overload.
                                try
                                {
                                    Hashtable json = APJson.JsonToModel<Hashtable>(outquery.result);
                                    if (json != null)
                                    {
                                        UploadLog.SetLog("state:20,上传项目工人异步返回：" + outquery.result);
                                        string pmCode = DataHandle.ToString(json["pmCode"], "");
                                        if (pmCode != "")
                                        {
                                            dal.SetPMCode(pmCode, DataHandle.ToString(item["ProjectSubcontractorID"], ""));
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    UploadLog.SetLog("projectWorker:status=20," + ex.Message);
                                }
                            }
                        }
                        else//实名制系统异常!
                        {
                            dal.SetRequestSerialCode2(item["ID"].ToString(), "", "", 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UploadLog.SetLog("workerQueryResult2:" + ex.Message);
            }
        }

        /// <summary>
        ///判断查询工人是否存在
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private static bool IsWorkerExistence(DataRow dr)
        {
            try
            {
                // Asks the project worker query endpoint for the first page, at most 10 rows,
                // matching project, identity type and identity number. It returns true when at
                // least one row comes back.
                MWorkerQuery.InWorkerQuery workerQuery = new MWorkerQuery.InWorkerQuery();
                workerQuery.pageIndex = 0;
                workerQuery.pageSize = 10;
                workerQuery.projectCode = dr["projectCode"].ToString();
                workerQuery.idCardType = dr["idCardType"].ToString();
                // This identity number is encrypted with AesEncryption.Encrypt in CBC mode with
                // PKCS7 padding, not with EncryptToJavaAes as the upload payloads are.
                workerQuery.idCardNumber = AesEncryption.Encrypt(dr["PersonCode"].ToString(), AccountInformation.GetAppsecret(),System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
                string workerquery = ExecuteUpload.Upload(APJson.Encode(workerQuery), ApiInterfaceName.GetProjectWorkerQuery());
                object workerqueryobj = ResultProcessing.Handle(workerquery);
                // A null from ResultProcessing.Handle falls through to the final false. Any
                // exception, including a null deserialized reply or a null rows list, is logged
                // and also gives false.
                if (workerqueryobj != null)
                {
                    MWorkerQuery.OutWorkerQuery res = APJson.JsonToModel<MWorkerQuery.OutWorkerQuery>(workerqueryobj.ToString());
                    if (res.rows.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                UploadLog.SetLog("IsWorkerExistence:" + ex.Message);
                return false;
            }
            return false;
        }
    }
}
