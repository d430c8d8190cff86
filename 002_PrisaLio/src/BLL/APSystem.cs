/*
 * Reads and writes named settings groups as Hashtables through a single static APConfig, decoding
 * stored text on read. The static config is assigned only in the instance constructor, so an
 * APSystem must have been constructed before SetField, GetField or View are used. View loads the
 * "View" group; when it is empty, it fills in default titles and saves them back, so later reads
 * find stored values.
 */
using RalnonoSystem;
using System;
using System.Collections;
using System.Reflection;

namespace PrisaLio.BLL
{
    public class APSystem
    {
        public APSystem()
        {
            config = new APConfig();
        }
        private static APConfig config;
        
        /// <summary>
        /// 将一个对象转换为Hashtable
        /// 如果关键字不为空，根据关键字拆分字符串取得value
        /// </summary>
        /// <param name="o">object</param>
        /// <returns>Hashtable</returns>
        public static Hashtable ToHashtable(object o)
        {
            string str = GetStringValue(o, "");
            // A Hashtable's ToString yields its type name, so a match here means o is already a
            // Hashtable and is returned as is; an empty string gives a new empty table, and
            // anything else is handed to APJson.Decode as JSON text.
            if (str.Contains("Hashtable")) return (Hashtable)o;
            else if (str == "") return new Hashtable();
            else return (Hashtable)APJson.Decode(str);
        }
        #region "-- 根据字段存取 --"
        public static void SetField(string name, Hashtable data)
        {

            config.SetField(name, data);
        }
        /// <summary>
        /// 取得一个对象的字符串
        /// </summary>
        /// <param name="value">object</param>
        /// <param name="defstr">缺省值</param>
        /// <returns>string</returns>
        public static string GetStringValue(object value, string defstr)
        {
            try
            {
                if (value == null || value.ToString() == "") return defstr;
                return value.ToString();
            }
            catch
            {
                return defstr;
            }
        }

        private static Hashtable GetField(string field)
        {
            string value = config.GetField(field);
            if (GetStringValue(value, "") == "") return new Hashtable();
            else return ToHashtable(value);

        }


        #endregion

        public static Hashtable View()
        {
            Hashtable ht = GetField("View");
            if (ht.Count == 0)
            {
                ht["Title"] = "ACS门禁管理系统";
                ht["LoginTitle"] = "ACS门禁管理系统";
                ht["HomeTitle"] = "ACS门禁实名制上传系统";
                ht["HomeContent"] = "ACS门禁实名制上传系统";
                SetField("View", ht);
            }
            return ht;
        }
    }
}
