/*
 * Business layer for projects. The list query replaces coded columns with display names. Single
 * lookups, selection lists, edits and deletes pass through to DALProject. An edit inserts or
 * updates depending on whether the JSON model carries an ID, and returns 1 or 0.
 */
using PrisaLio.DAL;
using System.Collections;
using System.Data;

namespace PrisaLio
{
    public class BLLProject
    {
        /// <summary>
        /// 查询项目
        /// </summary>
        public DataTable QueryProjectList()
        {
            DataTable dt = dALProject.QueryProjectList();
            // Both code lists become hashtables, so the value stored in each row can be looked up
            // directly.
            Hashtable htCate = bLLCurrencyList.MCurrencyListToHashtable(bLLCurrencyList.GetCategoryList());
            Hashtable htStatus = bLLCurrencyList.MCurrencyListToHashtable(bLLCurrencyList.GetPrjStatusList());

            foreach (DataRow dr in dt.Rows)
            {
                // Each row's stored value is overwritten in place with its display text. A value
                // missing from the table falls back to the default empty string, so the returned
                // table no longer holds the original codes.
                dr["category"] = DataHandle.ToString(htCate[dr["category"].ToString()], "");
                dr["prjStatus"] = DataHandle.ToString(htStatus[dr["prjStatus"].ToString()], "");
            }

            return dt;
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        public DataTable QueryOneProject(string id)
        {
            return dALProject.QueryOneProject(id);
        }

        /// <summary>
        /// 新增、修改项目表
        /// </summary>
        public int EditBaseProject(string json)
        {
            MProject m = APJson.JsonToModel<MProject>(json);
            bool isSuccess = false;
            //没有id,新增
            if (m.ID == null || string.IsNullOrEmpty(m.ID))
            {
                isSuccess = dALProject.AddBaseProject(m);

            }
            else
            {
                isSuccess = dALProject.UpdateBaseProject(m);
            }

            return isSuccess ? 1 : 0;
        }
        /// <summary>
        /// 删除项目
        /// </summary>
        public int DeleteBaseProject(string id)
        {
            return dALProject.DeleteBaseProject(id) ? 1 : 0;
        }

        public DataTable QueryProjectListSelect()
        {
            return dALProject.QueryProjectListSelect();
        }

        DALProject dALProject = new DALProject();
        BLLCurrencyList bLLCurrencyList = new BLLCurrencyList();
    }
}
