/*
 * Business layer for subcontractor records; list, single, edit and delete calls pass to
 * DALProjectSubContractor. An edit inserts when the JSON model has no ID and updates otherwise,
 * returning 1 or 0. The selection list can also be narrowed to one project in memory.
 */
using PrisaLio.DAL;
using System;
using System.Data;
using System.Linq;

namespace PrisaLio
{
    public class BLLProjectSubContractor
    {

        /// <summary>
        /// 查询分包
        /// </summary>
        public DataTable QueryProjectSubContractorList()
        {
            return dALProjectSubContractor.QueryProjectSubContractorList();
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        public DataTable QueryOneProjectSubContractor(string id)
        {
            return dALProjectSubContractor.QueryOneProjectSubContractor(id);
        }

        /// <summary>
        /// 新增、修改分包单位
        /// </summary>
        public int EditBaseProjectSubContractor(string json)
        {
            MProjectSubContractor m = APJson.JsonToModel<MProjectSubContractor>(json);
            bool isSuccess = false;
            //没有id,新增
            if (m.ID == null || string.IsNullOrEmpty(m.ID))
            {
                isSuccess = dALProjectSubContractor.AddBaseProjectSubContractor(m);
            }
            else
            {
                isSuccess = dALProjectSubContractor.UpdateBaseProjectSubContractor(m);
            }

            return isSuccess ? 1 : 0;
        }
        /// <summary>
        /// 删除分包单位
        /// </summary>
        public int DeleteBaseProjectSubContractor(string id)
        {
            return dALProjectSubContractor.DeleteBaseProjectSubContractor(id) ? 1 : 0;
        }


        /// <summary>
        /// 查询下拉列表
        /// </summary>
        public DataTable QueryProjectSubContractorListSelect()
        {
            return dALProjectSubContractor.QueryProjectSubContractorListSelect();
        }

        /// <summary>
        /// 查询下拉列表
        /// </summary>
        public DataTable QueryProjectSubContractorListSelect(string projectID)
        {
            // The full selection list is loaded and filtered here rather than in the query, so
            // that table must include a ProjectID column.
            DataTable dt = dALProjectSubContractor.QueryProjectSubContractorListSelect();
            //筛选类型
            var rows = dt.AsEnumerable().Where(t => t["ProjectID"].ToString() == projectID);

            // CopyToDataTable throws on an empty sequence, so when nothing matches the method
            // returns a new table with no columns, not a copy of the schema.
            if (rows.Count() > 0)
            {
                return rows.CopyToDataTable();
            }
            return new DataTable();
        }

        DALProjectSubContractor dALProjectSubContractor = new DALProjectSubContractor();
        BLLCurrencyList bLLCurrencyList = new BLLCurrencyList();
    }
}
