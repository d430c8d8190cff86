/*
 * Paged query shapes for the sub-contractor companies of a project. The input filters by project
 * code and company code; the output gives counts and paging values plus rows that carry only
 * corpCode.
 */
using System.Collections.Generic;

namespace PrisaLio.API
{
    /// <summary>
    /// 项目分包企业列表查询
    /// </summary>
    public class MProjectSubContractorQuery
    {
        public MProjectSubContractorQuery()
        {
        }

        /// <summary>
        /// 输入项目分包企业列表查询Model
        /// </summary>
        public class InProjectSubContractorQuery
        {
            public int pageIndex { get; set; }

            public int pageSize { get; set; }

            public string projectCode { get; set; }

            public string corpCode { get; set; }
        }

        /// <summary>
        /// 输出项目分包企业列表查询Model
        /// </summary>
        public class OutProjectSubContractorQuery
        {
            public int totalCount { get; set; }

            public int pageIndex { get; set; }

            public int pageSize { get; set; }

            /// <summary>
            /// rows stays null if never set, so check it before iterating even when totalCount is
            /// read.
            /// </summary>
            public List<Rows> rows { get; set; }
            public class Rows
            {
                public string corpCode { get; set; }
            }

        }

    }



}
