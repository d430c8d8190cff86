/*
 * Paged query shapes for projects. The input gives a page index and size plus name and code
 * filters, and the output gives a total count, the page index and size, and the rows of that page,
 * each with code, name, area code and register date.
 */
using System.Collections.Generic;

namespace PrisaLio.API
{
    /// <summary>
    /// 项目查询类
    /// </summary>
    public class MProjectQuery
    {
        public MProjectQuery()
        {
        }

        /// <summary>
        /// 输入项目查询Model
        /// </summary>
        public class InProjectQuery
        {
            public int pageIndex { get; set; }

            public int pageSize { get; set; }

            public string ProjectName { get; set; }

            public string ProjectCode { get; set; }
        }

        /// <summary>
        /// 输出项目查询Model
        /// </summary>
        public class OutProjectQuery
        {
            /// <summary>
            /// An int property that is never set reads as 0, and a list that is never set stays
            /// null, so callers must check rows before use.
            /// </summary>
            public int totalCount { get; set; }

            public int pageIndex { get; set; }

            public int pageSize { get; set; }

            public List<Rows> rows { get; set; }
            public class Rows
            {
                //项目唯一识别码
                public string ProjectCode { get; set; }
                //项目名称
                public string ProjectName { get; set; }

                public string areaCode { get; set; }

                public string registerDate { get; set; }
            }

        }


    }
}
