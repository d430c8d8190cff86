/*
 * Business layer for project workers that keeps database records and photo files in step. An edit
 * normalizes the JSON model, checks the card number and inserts or updates through
 * DALProjectWorker, writing the photo alongside. A delete is refused while the worker's exit state
 * blocks it, and the photo is removed only after the record is gone. ImportEmployee turns a list
 * of hashtables into workers, maps display names to IDs, marks each row with its outcome and
 * reports progress.
 */
using PrisaLio.BLL;
using PrisaLio.DAL;
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.IO;

namespace PrisaLio
{
    public class BLLProjectWorker
    {
        /// <summary>
        /// Fixed staging file: every photo write first saves the decoded PNG here before
        /// compressing it, so all writes share this one path.
        /// </summary>
        private string EmpPhotoUrl1 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Img", "EmpPhoto", "1.png");
        /// <summary>
        /// Read template, filled by GetEmpPhotoBase64. By default it appends .png to the given
        /// name; EmpPhotoUrl2 is the matching write and delete template.
        /// </summary>
        private string EmpPhotoUrl = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Img", "EmpPhoto", "{0}.png");
        private string EmpPhotoUrl2 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Img", "EmpPhoto", "{0}.png");
        public BLLProjectWorker()
        {
            // The EmpImg entry must exist in connectionStrings, because ToString on a missing
            // entry throws. An empty value keeps the default folder.
            string EmpImg = ConfigurationManager.ConnectionStrings["EmpImg"].ToString();
            if (!string.IsNullOrEmpty(EmpImg))
            {
                // With a configured folder F, reads use the name exactly as given (F\name) while
                // writes use F\id.png. A photo written for id abc is therefore read back only when
                // the name passed in is abc.png. The staging file stays under the application
                // base.
                EmpPhotoUrl = Path.Combine(EmpImg, "{0}");
                EmpPhotoUrl2 = Path.Combine(EmpImg, "{0}.png");
            }
        }

        /// <summary>
        /// 查询工人
        /// </summary>
        public DataTable QueryProjectWorkerList(string projectID, string projectSubContractorID, string teamID, string key)
        {
            return dALProjectWorker.QueryProjectWorkerList(projectID, projectSubContractorID, teamID, key);
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        public DataTable QueryOneProjectWorker(string id)
        {
            DataTable dt = dALProjectWorker.QueryOneProjectWorker(id);
            if (dt != null && dt.Rows.Count > 0)
            {
                // Puts the photo, as Base64, into the first row, found by that row's PhotoName; a
                // missing file leaves an empty string. The table must already have a headImage
                // column.
                dt.Rows[0]["headImage"] = GetEmpPhotoBase64(dt.Rows[0]["PhotoName"].ToString());
            }
            return dt;
        }

        /// <summary>
        /// 新增、修改工人
        /// </summary>
        public int EditBaseProjectWorker(string json)
        {
            bool isSuccess = false;
            MProjectWorker m = APJson.JsonToModel<MProjectWorker>(json);
            if (m != null)
            {
                m.headImage = "";
                m.isTeamLeader = DataHandle.ToString(m.isTeamLeader, "0");
                // A date-only value such as "1990-05-01" gets a midnight time appended:
                // "1990-05-01 00:00:00".
                m.Birthday += " 00:00:00";
                if (m.JobID == "")
                {
                    m.JobID = "0";
                }
                if (m.DeptID == "")
                {
                    m.DeptID = "0";
                }
                uint i = 0;
                // CardNo must parse as an unsigned 32-bit number and is stored in canonical form,
                // so "00123" becomes "123". Empty, negative, non-numeric or too-large values end
                // the edit with 0 and nothing is saved.
                bool b = uint.TryParse(m.CardNo, out i);
                if (b)
                {
                    m.CardNo = i.ToString();
                }
                else
                {
                    return 0;
                }
                //没有id,新增
                if (m.ID == null || string.IsNullOrEmpty(m.ID))
                {
                    // A new worker gets a fresh GUID as EmpID, and the photo file is written under
                    // that ID before the insert runs.
                    m.EmpID = Guid.NewGuid().ToString();
                    Addimg(m.EmpID, m.base64img);
                    isSuccess = dALProjectWorker.AddBaseProjectWorker(m);
                }
                else
                {
                    isSuccess = dALProjectWorker.UpdateBaseProjectWorker(m);
                    // On update the photo is replaced only when new image data was sent, using the
                    // EmpID carried in the JSON.
                    if (!string.IsNullOrEmpty(m.base64img))
                    {
                        Addimg(m.EmpID, m.base64img);
                    }
                    //更新WEE
                    if (m.isWeeChange == "1")
                    {
                        // Runs only when isWeeChange is "1", and after the update whether or not
                        // the update succeeded.
                        dALProjectWorker.SetWEE(m.EmpID);
                    }
                }
            }

            return isSuccess ? 1 : 0;
        }

        /// <summary>
        /// 删除工人
        /// </summary>
        public int DeleteBaseProjectWorker(string id)
        {
            try
            {
                // Deletion needs exactly one matching worker row; none or several return 0 without
                // deleting.
                DataTable dt = dALProjectWorker.SelectEntryWorker(id);
                if (dt.Rows.Count == 1)
                {
                    if (dt.Rows[0]["WEEstate"] != null && dt.Rows[0]["IsWEE"] != null)
                    {
                        string WEEstate = DataHandle.ToString(dt.Rows[0]["WEEstate"], "");
                        string IsWEE = DataHandle.ToString(dt.Rows[0]["IsWEE"], "");
                        string IsFinish = DataHandle.ToString(dt.Rows[0]["IsFinish"], "");
                        // Deletion is refused when IsWEE is "1" with WEEstate "1", or IsWEE is "0"
                        // with WEEstate other than "1". IsWEE "1" with WEEstate "2", for example,
                        // is allowed. A refusal is logged and returns 0.
                        if ((IsWEE == "1" && WEEstate == "1") || (IsWEE == "0" && WEEstate != "1"))
                        {
                            UploadLog.SetLog("工人没有退场不允许删除！EmpID=" + id);
                        }
                        else
                        {
                            bool isSuccess = dALProjectWorker.DeleteBaseProjectWorker(id);
                            if (isSuccess)
                            {
                                // The photo is removed only after the record delete succeeds, so a
                                // failed delete keeps the file.
                                DeleteImg(id);
                            }

                            return isSuccess ? 1 : 0;

                        }
                    }
                }

                return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }


        public string GetEmpPhotoBase64(string EmpID)
        {
            string url = string.Format(EmpPhotoUrl, EmpID);
            return ImgHandle.GetEmployeePhotoBase64(url);
        }

        /// <summary>
        /// 添加工人照片
        /// </summary>
        private void Addimg(string EmpID, string strBase64)
        {
            string url = string.Format(EmpPhotoUrl2, EmpID);
            // Writes are skipped silently when the ID would place the file outside the photo
            // folder.
            if (!IsInPhotoFolder(url))
            {
                return;
            }
            // The staging path goes first: ImgHandle saves the full PNG there and then writes the
            // compressed copy to url.
            ImgHandle.AddImg(EmpPhotoUrl1, url, strBase64);
        }

        /// <summary>
        /// 删除工人照片
        /// </summary>
        private void DeleteImg(string EmpID)
        {
            string url = string.Format(EmpPhotoUrl2, EmpID);
            if (!IsInPhotoFolder(url))
            {
                return;
            }
            ImgHandle.DeleteFile(url);
        }

        /// <summary>
        /// 判断路径是否位于工人照片目录下
        /// </summary>
        private bool IsInPhotoFolder(string url)
        {
            try
            {
                // The reference folder is the directory of the write template filled with an empty
                // ID, and the candidate's directory must equal it, ignoring case. An ID like
                // "..\x" resolves one level up and fails; any path error also returns false.
                string folder = Path.GetDirectoryName(Path.GetFullPath(string.Format(EmpPhotoUrl2, "")));
                string dir = Path.GetDirectoryName(Path.GetFullPath(url));
                return string.Equals(dir, folder, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 导入工人
        /// </summary>
        public void ImportEmployee(object o)
        {
            try
            {

                // The argument must be an ArrayList of Hashtables; anything else throws, which
                // ends the import with progress set to 100.
                ArrayList list = (ArrayList)o;
                BLLCurrencyList bLLCurrencyList = new BLLCurrencyList();
                BLLTeam bLLTeam = new BLLTeam();
                Hashtable htACCESS = (new DALACCESS()).QueryAccessListToHashtable();//门禁组
                Hashtable htTeam = bLLTeam.QueryTeamListSelectToHashtable();//班组
                Hashtable htWorkTypeList = bLLCurrencyList.MCurrencyListToHashtableName(bLLCurrencyList.GetWorkTypeList());//职务列表
                Hashtable htWorkRoleList = bLLCurrencyList.MCurrencyListToHashtableName(bLLCurrencyList.GetWorkRoleList());//工作角色
                Hashtable htPoliticsTypeList = bLLCurrencyList.MCurrencyListToHashtableName(bLLCurrencyList.GetPoliticsTypeList());//政治面貌列表
                Hashtable htCultureLevelTypeList = bLLCurrencyList.MCurrencyListToHashtableName(bLLCurrencyList.GetCultureLevelTypeList());//文化等级列表

                int total = list.Count;
                decimal percent = 0;
                int done = 0;
                foreach (Hashtable item in list)
                {
                    done++;
                    MProjectWorker bean = new MProjectWorker();
                    bean.EmpID = Guid.NewGuid().ToString();
                    // The team, work type, role, politics and culture level columns hold display
                    // names that are mapped to IDs through the tables built above. An unknown name
                    // gives an empty value, and the row fails.
                    bean.TeamID = DataHandle.ToString(htTeam[DataHandle.ToString(item["TeamID"], "")], "");
                    // Yes/no columns are true only for the exact text 是, and Sex is "1" only for
                    // 女; any other value, including blank, gives "0".
                    bean.isTeamLeader = DataHandle.ToString(item["isTeamLeader"], "") == "是" ? "1" : "0";
                    bean.idCardType = "01";
                    bean.workType = DataHandle.ToString(htWorkTypeList[DataHandle.ToString(item["workType"], "")], "");
                    bean.workRole = DataHandle.ToString(htWorkRoleList[DataHandle.ToString(item["workRole"], "")], "");
                    bean.politicsType = DataHandle.ToString(htPoliticsTypeList[DataHandle.ToString(item["politicsType"], "")], "");
                    bean.cultureLevelType = DataHandle.ToString(htCultureLevelTypeList[DataHandle.ToString(item["cultureLevelType"], "")], "");
                    bean.grantOrg = DataHandle.ToString(item["grantOrg"], "");
                    bean.PersonCode = DataHandle.ToString(item["idCardNumber"], "");
                    bean.CardNo = DataHandle.ToString(item["cardNumber"], "");
                    bean.Note4 = DataHandle.ToString(item["nation"], "");
                    bean.Home = DataHandle.ToString(item["address"], "");
                    bean.headImage = "";
                    bean.Sex = DataHandle.ToString(item["Sex"], "") == "女" ? "1" : "0";
                    bean.ACCESSID = DataHandle.ToString(htACCESS[DataHandle.ToString(item["AccessName"], "")], "");//门禁组
                    bean.EmployeeCode = DataHandle.ToString(item["EmployeeCode"], "");
                    bean.EmployeeName = DataHandle.ToString(item["EmployeeName"], "");
                    bean.Phone = DataHandle.ToString(item["cellPhone"], "");
                    bean.Birthday = DataHandle.ToString(item["Birthday"], "");
                    bean.IsWEE = DataHandle.ToString(item["IsWEE"], "") == "是" ? "1" : "0";
                    bean.QRCode = DataHandle.ToString(item["QRCode"], "");
                    // A missing or unknown access group name falls back to ID "1".
                    if (bean.ACCESSID == "")
                    {
                        bean.ACCESSID = "1";
                    }

                    // Every field must be non-empty, and so must the row's headImage folder. A
                    // failed row is marked 失败 and skipped without moving the progress bar.
                    if (string.IsNullOrEmpty(bean.TeamID) ||
                        string.IsNullOrEmpty(bean.isTeamLeader) ||
                        string.IsNullOrEmpty(bean.idCardType) ||
                        string.IsNullOrEmpty(bean.workType) ||
                        string.IsNullOrEmpty(bean.workRole) ||
                        string.IsNullOrEmpty(bean.politicsType) ||
                        string.IsNullOrEmpty(bean.cultureLevelType) ||
                        string.IsNullOrEmpty(bean.grantOrg) ||
                        string.IsNullOrEmpty(bean.PersonCode) ||
                        string.IsNullOrEmpty(bean.CardNo) ||
                        string.IsNullOrEmpty(bean.Note4) ||
                        string.IsNullOrEmpty(bean.Home) ||
                        string.IsNullOrEmpty(bean.ACCESSID) ||
                        string.IsNullOrEmpty(bean.EmployeeCode) ||
                        string.IsNullOrEmpty(bean.EmployeeName) ||
                        string.IsNullOrEmpty(bean.Phone) ||
                        string.IsNullOrEmpty(bean.Birthday) ||
                        DataHandle.ToString(item["headImage"], "") == "" ||
                        string.IsNullOrEmpty(bean.IsWEE))
                    {
                        item["ImportState"] = "失败";
                        continue;
                    }

                    DateTime birthday;
                    // Birthday must parse as a date and is normalized: "1990/5/1" becomes
                    // "1990-05-01 00:00:00".
                    if (!DateTime.TryParse(bean.Birthday, out birthday))
                    {
                        item["ImportState"] = "失败";
                        continue;
                    }
                    bean.Birthday = birthday.ToString("yyyy-MM-dd") + " 00:00:00";
                    // headImage names a folder, and the photo is read from CardNo.jpg inside it:
                    // folder P with card 123 gives P\123.jpg. Unlike EditBaseProjectWorker, this
                    // path does not check CardNo as a number.
                    string url = Path.Combine(DataHandle.ToString(item["headImage"], ""), bean.CardNo + ".jpg");
                    string strBase64 = ImgHandle.GetEmployeePhotoBase64(url);
                    if (strBase64 == "")
                    {
                        item["ImportState"] = "失败";
                    }
                    else
                    {
                        bool isSuccess = dALProjectWorker.AddBaseProjectWorker(bean);
                        item["ImportState"] = isSuccess ? "成功" : "失败";
                        if (isSuccess)
                        {
                            // The photo is written only after a successful insert, the reverse of
                            // the order in EditBaseProjectWorker.
                            Addimg(bean.EmpID, strBase64);
                        }

                        // Progress is done over total as a percentage, so row 3 of 8 gives 37.5.
                        // It is reported only for rows that reached the insert.
                        percent = (decimal)done / total * 100;
                        UIShows.ShowPercent(percent);
                    }
                }

                // 100 is reported at the end whether the loop finished or an exception cut it
                // short.
                UIShows.ShowPercent(100);


            }
            catch
            {
                UIShows.ShowPercent(100);
            }
        }

        /// <summary>
        /// 查询门禁组
        /// </summary>
        public DataTable QueryAccessList()
        {
            return (new DALACCESS()).QueryAccessList();
        }

        /// <summary>
        /// 查询班组
        /// </summary>
        public DataTable QueryDeptList()
        {
            return (new DALDept()).QueryDeptList();
        }

        /// <summary>
        /// 查询角色
        /// </summary>
        public DataTable QueryJobList()
        {
            return (new DALJob()).QueryJobList();
        }

        /// <summary>
        /// 强制退场
        /// </summary>
        public bool OutAll()
        {
            return dALProjectWorker.OutAll();
        }
        DALProjectWorker dALProjectWorker = new DALProjectWorker();
        BLLCurrencyList bLLCurrencyList = new BLLCurrencyList();
    }
}
