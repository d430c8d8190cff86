/*
 * Plain data shapes for a paged team lookup: the input carries page index and size, a project code
 * and a team number to filter by, and the output echoes the paging, gives totalCount, and lists
 * rows.
 */
using System.Collections.Generic;

namespace PrisaLio.API
{
    /// <summary>
    /// 班组查询类
    /// </summary>
    public class MTeamQuery
    {
        public MTeamQuery()
        {
        }

        /// <summary>
        /// 输入班组查询Model
        /// </summary>
        public class InMTeamQuery
        {
            public int pageIndex { get; set; }

            public int pageSize { get; set; }

            /// <summary>
            /// 项目Code
            /// </summary>
            public string projectCode { get; set; }

            /**
             * 班组唯一识别码
             */
            public string teamSysNo { get; set; }
        }

        /// <summary>
        /// 输出班组查询Model
        /// </summary>
        public class OutMTeamQuery
        {
            public int totalCount { get; set; }

            public int pageIndex { get; set; }

            public int pageSize { get; set; }

            public List<Rows> rows { get; set; }
            /// <summary>
            /// Each returned row carries only the team number, so anything else about a team has to
            /// be fetched separately.
            /// </summary>
            public class Rows
            {
                public string teamSysNo { get; set; }
            }

        }


    }
}
