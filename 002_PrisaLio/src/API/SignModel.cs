using System;

namespace PrisaLio.API
{
    public class SignModel
    {

        /// <summary>
        /// 构造函数，保留一个加密令牌的属性信息
        /// </summary>
        public SignModel()
        {
            timestamp = GetTimestamp();
            provider = AccountInformation.GetAppid();
            token = AccountInformation.GetToken();

        }
        
        /// <summary>  
        /// 使用令牌 
        /// </summary> 
        public string token { get; set; }

        /// <summary>
        /// 服务商appid
        /// </summary>
        public string provider { get; set; }

        /// <summary>
        /// 操作数据的json
        /// </summary>
        public string data { get; set; }

        /// <summary>
        /// 时间戳，用于过期时间判断
        /// </summary>
        public string timestamp { get; set; }

        /// <summary>
        /// md5加密后的签名
        /// </summary>
        public string signature { get; set; }


        /// <summary>
        /// Post请求体
        /// </summary>
        public string body { get; set; }


        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        private string GetTimestamp()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 生成随机数
        /// </summary>
        /// <returns></returns>
        private string GetRandom()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
