/*
 * Passes corporation-unit reads and deletes straight to the DAL.DALCorp instance this object
 * holds. It turns a JSON payload into either an add or an update, depending on whether its ID is
 * set. Write results come back as int 1 for success and 0 for failure instead of bool.
 */
using System.Data;
using PrisaLio;

namespace PrisaLio
{
    public class BLLCorp
    {
        DAL.DALCorp dALCorp = new DAL.DALCorp();
        /// <summary>
        /// 查询单位表
        /// </summary>
        /// <returns></returns>
        public DataTable QueryCorpList()
        {
            return dALCorp.QueryCorpList();
        }

        /// <summary>
        /// 查询单位表简单数据
        /// </summary>
        /// <returns></returns>
        public DataTable QueryCorpListSelect()
        {
            return dALCorp.QueryCorpListSelect();
        }

        /// <summary>
        /// 查询单个单位
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable QueryOneCorp(string id)
        {
            return dALCorp.QueryOneCorp(id);
        }
        /// <summary>
        /// 编辑保存
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public int EditBaseCorp(string json)
        {
            MCorp m = APJson.JsonToModel<MCorp>(json);
            bool result = false;

            // A null or empty ID means a new record, so AddBaseCorp runs. Any other ID, such as
            // "15", goes to UpdateBaseCorp.
            if (string.IsNullOrEmpty(m.ID))
            {
                result = dALCorp.AddBaseCorp(m);
            }
            else
            {
                result = dALCorp.UpdateBaseCorp(m);
            }

            return result ? 1 : 0;
        }

        /// <summary>
        /// 删除单位
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int DeleteBaseCorp(string id)
        {
            return dALCorp.DeleteBaseCorp(id) ? 1 : 0;
        }
    }
}
