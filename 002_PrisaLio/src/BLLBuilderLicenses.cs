/*
 * Business layer for builder licence records; queries and deletes go straight to
 * DALbuilderLicenses, and a JSON edit is turned into an insert or an update. Edit and delete
 * report success as 1 and failure as 0.
 */
using PrisaLio.DAL;
using System.Data;

namespace PrisaLio
{
    public class BLLBuilderLicenses
    {
        /// <summary>
        /// 查询施工单位资质
        /// </summary>
        public DataTable QueryBuilderLicensesList(string id)
        {
            return dALBuilderLicenses.QuerybuilderLicensesList(id);
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        public DataTable QueryOneBuilderLicenses(string id)
        {
            return dALBuilderLicenses.QueryOnebuilderLicenses(id);
        }

        /// <summary>
        /// 新增、修改施工单位资质
        /// </summary>
        public int EditBaseBuilderLicenses(string json)
        {
            // The JSON must give a non-null model. Its ID then picks the path: a null or empty ID
            // inserts, and any other value updates that record.
            MbuilderLicenses m = APJson.JsonToModel<MbuilderLicenses>(json);
            bool isSuccess = false;
            //没有id,新增
            if (m.ID == null || string.IsNullOrEmpty(m.ID))
            {
                isSuccess = dALBuilderLicenses.AddBasebuilderLicenses(m);
            }
            else
            {
                isSuccess = dALBuilderLicenses.UpdateBasebuilderLicenses(m);
            }

            return isSuccess ? 1 : 0;
        }
        /// <summary>
        /// 删除
        /// </summary>
        public int DeleteBaseBuilderLicenses(string id)
        {
            return dALBuilderLicenses.DeleteBasebuilderLicenses(id) ? 1 : 0;
        }

        /// <summary>
        /// One DAL object per BLL instance, shared by every method here.
        /// </summary>
        DALbuilderLicenses dALBuilderLicenses = new DALbuilderLicenses();
        BLLCurrencyList bLLCurrencyList = new BLLCurrencyList();
    }
}
