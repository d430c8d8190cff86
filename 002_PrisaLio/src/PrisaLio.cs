/*
 * Plain data holders for companies, projects, builder licences, subcontractors, workers and teams,
 * read and written through the DAL classes. Almost every field is a string, including dates and
 * most IDs. Records link by ID: MProject.CorpID points at a company, MbuilderLicenses.ProjectID
 * and MTeam.ProjectID point at a project, MTeam.ProjectSubContractorID points at a subcontractor,
 * and MProjectWorker.TeamID points at a team. The key types differ between classes, for example
 * string MCorp.ID against int MProject.CorpID. Code that joins them must convert between the two.
 */
using System.Net.Sockets;
using System.Security.Cryptography;
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Config;
using SuperSocket.SocketBase.Protocol;
using SuperWebSocket;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Management;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PrisaLio
{
    /// <summary>
    /// 企业
    /// </summary>
    public class MCorp
    {
        /// <summary>
        /// Held as text, but DALCorp.UpdateBaseCorp binds it to an Int parameter, so it must hold
        /// digits for an update to succeed.
        /// </summary>
        public string ID { get; set; }
        public string corpCode { get; set; }
        public string corpName { get; set; }
        public string corpType { get; set; }
        public string areaCode { get; set; }
        /// <summary>
        /// Held as text, but DALCorp binds it to a DateTime parameter, so it must be a string that
        /// converts to a date or the insert or update fails.
        /// </summary>
        public string registerDate { get; set; }
        public string sourceAreaCode { get; set; }
    }
    /// <summary>
    /// 工程项目
    /// </summary>
    public class MProject
    {
        public string ID { get; set; }
        public int CorpID { get; set; } 
        public string contractorCorpCode { get; set; }
        public string contractorCorpName { get; set; }
        public string name { get; set; }
        public string category { get; set; }
        public string areaCode { get; set; }
        public string prjStatus { get; set; }
        public string projectCode { get; set; }
        public string sourceAreaCode { get; set; }
        public string address { get; set; }
        public string prjSize { get; set; }
        public string propertyNum { get; set; }
        public string functionNum { get; set; }
        public string startDate { get; set; }
        public string completeDate { get; set; }
    }
    /// <summary>
    /// 项目建造师
    /// </summary>
    public class MbuilderLicenses
    {
        public string ID { get; set; }
        public int ProjectID { get; set; }
        public string builderLicenseNum { get; set; }
    }
    /// <summary>
    /// 分包项目
    /// </summary>
    public class MProjectSubContractor
    {
        public string ID { get; set; }
        public string ProjectID { get; set; }
        public string corpCode { get; set; }
        /// <summary>
        /// Unlike MProject.CorpID, this link is a string.
        /// </summary>
        public string CorpID { get; set; }
        public string corpName { get; set; }
        public string corpType { get; set; }
    }
    /// <summary>
    /// 人员实体类
    /// </summary>
    public class MProjectWorker
    {
        public string ID { get; set; }
        public string EmpID { get; set; }
        public string TeamID { get; set; }
        public string isTeamLeader { get; set; }
        public string idCardType { get; set; }
        public string workType { get; set; }
        public string workRole { get; set; }
        public string politicsType { get; set; }
        public string cultureLevelType { get; set; }
        public string grantOrg { get; set; }
        public string PersonCode { get; set; }

        public string CardNo { get; set; }
        public string Note4 { get; set; }
        public string Home { get; set; }
        public string headImage { get; set; }
        public string Sex { get; set; }
        

        /// <summary>
        /// Seeds the access-control fields, so a worker built without setting them has access group
        /// "1", department and job "0", an empty QR code and IsWEE "1". Object initialisers run
        /// after this constructor and override these values.
        /// </summary>
        public MProjectWorker()
        {
            //门禁功能
            this.ACCESSID = "1"; //默认可以通过
            this.DeptID = "0";
            this.JobID = "0";
            this.QRCode = "";
            this.IsWEE = "1";   //门禁基本信息 = 1
        }

        public string JobID { get; set; }
        public string DeptID { get; set; }
        public string ACCESSID { get; set; }
        public string EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string Phone { get; set; }
        public string Birthday { get; set; }
        public string base64img { get; set; }
        public string IsWEE { get; set; }
        public string QRCode { get; set; }
        public string manageType { get; set; }
        public string isWeeChange { get; set; }
        public string isUpdate { get; set; }
    }
    /// <summary>
    /// 班组
    /// </summary>
    public class MTeam
    {
        public string ID { get; set; }
        public int ProjectID { get; set; }
        public string ProjectSubContractorID { get; set; }
        public string teamName { get; set; }
    }
}
