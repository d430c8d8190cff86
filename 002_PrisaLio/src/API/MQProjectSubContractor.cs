using System;

namespace PrisaLio.API
{
    /// <summary>
    /// 项目分包企业查询
    /// </summary>
    public class MQProjectSubContractor
    {
        public MQProjectSubContractor()
        { 
        }

        /// <summary>
        /// 输入项目分包查询Model
        /// </summary>
        public class InQProjectSubContractor
        {
            //项目唯一识别码
            public string projectNo { get; set; }
            /**
            单位代码；可用组织代码、宁静码或中方金安码
             **/
            public string corpCode { get; set; }

            //corpName	String	分包企业名称
            public string corpName { get; set; }

            //corpType	Int	分包企业性质；enumCode cdSelfCorpType；1	预拌混凝土及砂浆	2	钢材	3	构配件、半成品	4	电梯布线、冷暖通风、管道	5	消防	6	门窗	7	给排水管道	8	内外装饰装修、粉刷、擦洗	9	清帐	10	园林绿化	11	土石方工程	12	围墙	13	物业管理公司	14	客运企业	15	专业施工班组	16	派遣劳务	333	总包		, 运行时代入默认为专业施工班组

            public string corpType { get; set; }

            //上传端所属区域码
            public string sourceAreaCode { get; set; }
        }

        /// <summary>
        /// 输出项目分包查询Model
        /// </summary>
        public class OutQProjectSubContractor
        {
            //请求操作唯一识别码,日期格式化(yymmddhhmmss) - uuid, api接口名, 返回操作状态
            public string requestSerialCode { get; set; }
            public ResultSub result { get; set; }
        }

        /// <summary>
        /// 项目分包企业查询结果
        /// </summary>
        public class ResultSub
        {


            //监管端生成的唯一码，为项目排序后的序列号
            public string pmCode { get; set; }
            //用于返回验证失败原因
            public string memo { get; set; }

        }
    }
}
