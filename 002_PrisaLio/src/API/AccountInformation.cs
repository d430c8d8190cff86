/*
 * Holds the enterprise-side connection settings as process-wide static strings that every caller
 * shares: application ID, its encrypted form, developer secret, token and interface server
 * address. Each value starts as an empty string and changes only through its Set method. A Get
 * called before the matching Set therefore returns empty. The setters store whatever they are
 * given, null included, without checks.
 */
using PrisaLio.BLL;
using System.Web;

namespace PrisaLio.API
{
    #region 账户 全局数据
    /// <summary>
    /// 账户 全局数据
    /// </summary>
    public static class AccountInformation
    {
        /// <summary>
        ///企业侧的应用ID唯一标识
        /// </summary>
        private static string Appid = "";
        /// <summary>
        ///企业开发者密匙
        /// </summary>
        private static string Appsecret = "";
        /// <summary>
        ///应用ID加密串
        /// </summary>
        private static string AppidEncrypt = "";
        /// <summary>
        ///当前账户
        ///企业侧的token值
        /// </summary>
        private static string Token = "";
        /// <summary>
        /// 接口服务器地址
        /// </summary>
        private static string URL = "";
        //--------------------------------Metod Set Get-------------------------------------------
        public static void SetAppid(string appid)
        {
            Appid = appid;
        }
        public static void SetAppidEncrypt(string appidEncrypt)
        {
            AppidEncrypt = appidEncrypt;
        }
        /// <summary>
        /// Replaces the shared token for every caller at once; there is no locking, so concurrent
        /// callers see whichever assignment ran last.
        /// </summary>
        public static void Settoken(string TK)
        {
            Token = TK;
        }
        public static void SetAppsecret(string appsecret)
        {
            Appsecret = appsecret;
        }
        public static void SetURL(string url)
        {
            URL = url;
        }
        public static string GetAppid()
        {
            return Appid;
        }
        public static string GetAppidEncrypt()
        {
            return AppidEncrypt;
        }
        
        public static string GetAppsecret()
        {
            return Appsecret;
        }
        public static string GetToken()
        {
            return Token;
        }
        public static string GetURL()
        {
            return URL;
        }
    }
    #endregion

}
