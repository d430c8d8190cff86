using PrisaLio.DAL;
using System;
using System.Data;
using System.Web;

namespace PrisaLio.BLL
{
    public class BLLEvent
    {
        /// <summary>
        /// 查询刷卡事件列表
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="Size"></param>
        /// <param name="Index"></param>
        /// <param name="FrmDate"></param>
        /// <param name="ToDate"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public DataTable QueryEventList(string Key, int Size, int Index, string FrmDate, string ToDate, ref int count)
        {
            return dALEvent.QueryEventList(Key, Size, Index, FrmDate, ToDate, ref count);
        }

        DALEvent dALEvent = new DALEvent();
    }
}
