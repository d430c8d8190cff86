/*
 * Holds the fixed interface names of the real-name platform API and hands each one out through a
 * matching static getter. The strings are private static fields, so code outside the class can
 * only read them. ExecuteUpload.Upload takes such a name as interfaceName and appends it to the
 * base URL from AccountInformation.GetURL with no separator added, so each value must be exactly
 * the path segment the server expects.
 */
using System.Web;

namespace PrisaLio.API
{
    /// <summary>
    /// API接口名 参数获取方法
    /// </summary>
    public class ApiInterfaceName
    {
        //异步回调
        private static string AsyncHandleResultQuery = "queryHandleResult";

        //  实名制平台文档(服务器文档)>对外开发文档>API接口名
        // 单位
        private static string CorpUpload = "addCorp";

        //项目
        private static string ProjectAdd = "addProject";

        private static string ProjectUpdate = "updateProject";

        //分包企业
        private static string ProjectSubContractorAdd = "addProjectCorp";

        private static string ProjectSubContractorUpdate = "updateProjectCorp";

        /// <summary>
        /// Unlike the camel-case names, the two query names use a dotted form; they are sent
        /// exactly as written.
        /// </summary>
        private static string ProjectSubContractorQuery = "ProjectSubContractor.Query";

        //班组
        private static string TeamAdd = "addTeam";

        private static string TeamUpdate = "updateTeam";

        //项目人员
        private static string ProjectWorkerAdd = "addWorker";

        private static string WorkerEntryExitAdd = "workerEntryExit";

        private static string WorkerAttendanceAdd = "addWorkerAttendance";

        private static string ProjectWorkerUpdate = "updateWorker";

        private static string ProjectWorkerQuery = "ProjectWorker.Query";

        /// <summary>
        /// addProjectWorker and updateProjectWorker are different names from addWorker and
        /// updateWorker, so the endpoint a call reaches depends only on which getter the caller
        /// picks.
        /// </summary>
        private static string ProjectWorkerAdd2 = "addProjectWorker";
        private static string ProjectWorkerupdate2 = "updateProjectWorker";

        /// <summary>
        /// Each getter returns its field unchanged; there is no lookup or formatting step between
        /// the field and the URL.
        /// </summary>
        public static string GetAsyncHandleResultQuery()
        {
            return AsyncHandleResultQuery;
        }

        public static string GetCorpUpload()
        {
            return CorpUpload;
        }

        public static string GetProjectAdd()
        {
            return ProjectAdd;
        }

        public static string GetProjectUpdate()
        {
            return ProjectUpdate;
        }

        public static string GetProjectSubContractorAdd()
        {
            return ProjectSubContractorAdd;
        }

        public static string GetProjectSubContractorUpdate()
        {
            return ProjectSubContractorUpdate;
        }

        public static string GetProjectSubContractorQuery()
        {
            return ProjectSubContractorQuery;
        }

        public static string GetTeamAdd()
        {
            return TeamAdd;
        }

        public static string GetTeamUpdate()
        {
            return TeamUpdate;
        }

        public static string GetProjectWorkerAdd()
        {
            return ProjectWorkerAdd;
        }

        public static string GetProjectWorkerAdd2()
        {
            return ProjectWorkerAdd2;
        }

        public static string GetProjectWorkerUpdate2()
        {
            return ProjectWorkerupdate2;
        }

        public static string GetProjectWorkerUpdate()
        {
            return ProjectWorkerUpdate;
        }

        public static string GetWorkerEntryExitAdd()
        {
            return WorkerEntryExitAdd;
        }

        public static string GetWorkerAttendanceAdd()
        {
            return WorkerAttendanceAdd;
        }

        public static string GetProjectWorkerQuery()
        {
            return ProjectWorkerQuery;
        }
    }
}
