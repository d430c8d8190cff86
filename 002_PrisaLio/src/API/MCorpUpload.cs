namespace PrisaLio.API
{
    /// <summary>
    /// 单位上传类
    /// </summary>
    public class MCorpUpload
    {
        public MCorpUpload()
        { 
        }

        /// <summary>
        /// 输入单位信息Model
        /// </summary>
        public class InCorpUpload
        {
            //组织代码
            public string corpCode { get; set; }
            //单位名称
            public string corpName { get; set; }
            //企业所在区域编码
            public string areaCode { get; set; }
            //进入工地日期
            public string registerDate { get; set; }
            //上传端所属区域码
            public string sourceAreaCode { get; set; }


        }

        /// <summary>
        /// 输出单位信息Model
        /// </summary>
        public class OutCorpUpload
        {
            //请求操作唯一识别码,日期格式化(yymmddhhmmss) - uuid, api接口名, 返回操作状态
            public string requestSerialCode { get; set; }
        }

    }
}
