/*
 * Signs a SignModel and turns its token, provider, timestamp and signature into the ordered
 * parameter list that WebAPIClient.SendRequestByUrlAndData appends to the URL as a query string.
 */
using System.Collections.Generic;

namespace PrisaLio.API
{
    public class ApiParameterSplicing
    {
        /// <summary>
        /// 组转API请求必要的参数列表并返回
        /// </summary>
        /// <returns></returns>
        public static List<KeyValuePair<string, string>> GetApiParameter(SignModel signModel)
        {
            // The signature must be computed and stored on the model first, because the list reads
            // it back; body must already be set, since it is part of the signed string.
            signModel.signature = SignAlgorithm.GetMD5Sign(signModel);
            List<KeyValuePair<string, string>> paraList = new List<KeyValuePair<string, string>>();
            paraList.Add(new KeyValuePair<string, string>("token", signModel.token));
            paraList.Add(new KeyValuePair<string, string>("provider", signModel.provider));
            paraList.Add(new KeyValuePair<string, string>("timestamp", signModel.timestamp));
            paraList.Add(new KeyValuePair<string, string>("signature", signModel.signature));
            return paraList;
        }
    }
}
