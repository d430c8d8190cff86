/*
 * Flat data shape for one worker's record sent with a project-employment request. gender is its
 * only integer field; every other value, idCardType included, is a string.
 */
namespace PrisaLio.API.Model
{
    /// <summary>
    /// 工人项目用工请求JSON数据结构
    /// </summary>
    public class MWorkerNormal
    {
        public string workerName { get; set; }

        public int gender { get; set; }

        public string idCardType { get; set; }

        public string idCardNumber { get; set; }

        public string nation { get; set; }

        public string address { get; set; }

        public string headImage { get; set; }

        public string politicsType { get; set; }

        public string cellPhone { get; set; }

        public string cultureLevelType { get; set; }

        public string grantOrg { get; set; }

        public string sourceAreaCode { get; set; }
    }
}
