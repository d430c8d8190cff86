/*
 * Paged query shapes for workers on a project. The input filters by project code, ID card type and
 * ID card number; the output gives counts and paging values plus rows with the worker's name and
 * ID card number.
 */
using System.Collections.Generic;

namespace PrisaLio.API
{
    /// <summary>
    /// 工人查询类
    /// </summary>
    public class MWorkerQuery
    {
        public MWorkerQuery()
        { }

        /// <summary>
        /// 输入工人查询Model
        /// </summary>
        public class InWorkerQuery
        {
            public int pageIndex { get; set; }

            public int pageSize { get; set; }

            public string projectCode { get; set; }

            /// <summary>
            /// 证件类型
            /// </summary>
            public string idCardType { get; set; }

            /// <summary>
            /// 证件号
            /// </summary>
            public string idCardNumber { get; set; }
        }

        /// <summary>
        /// 输出工人查询Model
        /// </summary>
        public class OutWorkerQuery
        {
            public int totalCount { get; set; }

            public int pageIndex { get; set; }

            public int pageSize { get; set; }

            /// <summary>
            /// Each row holds only a name and an ID number, so any other worker detail needs a
            /// separate call.
            /// </summary>
            public List<Rows> rows { get; set; }
            public class Rows
            {
                //工人姓名
                public string wokerName { get; set; }
                //证件号
                public string idCardNumber { get; set; }

            }

        }


    }
}
