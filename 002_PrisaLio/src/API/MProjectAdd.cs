/*
 * Describes the request and reply shapes for adding a project. InProjectAdd carries the
 * contractor, names, category, area codes, status, size figures and dates, with builderLicenses as
 * a list of InBuilderLicenses name and number pairs. OutProjectAdd carries the requestSerialCode
 * that the server returns. Every field except the licence list is a string, counts and dates
 * included, so formats such as the noted date pattern are not checked here.
 */
using System.Collections.Generic;

namespace PrisaLio.API
{
    /// <summary>
    /// 项目添加
    /// </summary>
    public class MProjectAdd
    {

        /// <summary>
        /// The outer class holds no state and its constructor does nothing; the nested types can be
        /// created without an instance of it.
        /// </summary>
        public MProjectAdd()
        {          }

        /// <summary>
        /// 输入项目添加Model
        /// </summary>
        public class InProjectAdd
        {
            //总包企业/代建企业的组织代码
            public string contractorCorpCode { get; set; }
            //总包企业/代建企业的企业名称
            public string contractorCorpName { get; set; }
            //项目名称
            public string name { get; set; }
            //建设单位名称
            public string supplierName { get; set; }

            //工程类别  市政 - Munic 房建 - Housing
            public string category { get; set; }
            //资质证书编号
            public List<MProjectAdd.InBuilderLicenses> builderLicenses { get; set; }
            //所在区域编码
            public string areaCode { get; set; }
            //项目状态
            public string prjStatus { get; set; }

            //上传端所属区域码
            public string sourceAreaCode { get; set; }
            //项目地址
            public string address { get; set; }
            //项目投资规模
            public string prjSize { get; set; }
            //楼栋数量
            public string propertyNum { get; set; }
            //功能单位数量
            public string functionNum { get; set; }

            //开工日期时间格式 (2018-01-01 12:00:12)
            public string startDate { get; set; }
            //预计竣工日期 时间格式 (2018-01-01 12:00:12)
            public string completeDate { get; set; }

        }

        /// <summary>
        /// 输出项目添加Model
        /// </summary>
        public class OutProjectAdd
        {
            /// <summary>
            /// 返回操作状态字段
            /// </summary>
            public string requestSerialCode { get; set; }
        }

        /// <summary>
        /// 项目许可证类型
        /// </summary>
        public class InBuilderLicenses
        {
            //项目资质名称
            public string prjName { get; set; }
            //资质证书编号
            public string builderLicenseNum { get; set; }

        }
    }
}
