/*
 * Runs one upload: wraps the JSON payload in a new SignModel, signs it, and posts it to the base
 * URL plus the interface name. It returns the server's reply text, or an empty string after
 * logging any exception.
 */
using System;
using System.Collections.Generic;

namespace PrisaLio.API
{
    public class ExecuteUpload
    {
        /// <summary>
        /// 上传流程封装
        /// </summary>
        /// <param name="data"></param>
        /// <param name="interfaceName"></param>
        /// <returns></returns>
        public static string Upload(string data, string interfaceName)
        { 

            try
            {
                SignModel signModel = new SignModel();
                // body is set before signing because GetMD5Sign hashes it.
                signModel.body = data;

                List<KeyValuePair<string, string>> parameter = ApiParameterSplicing.GetApiParameter(signModel);
                string result = WebAPIClient.SendRequestByUrlAndData(AccountInformation.GetURL() + interfaceName, parameter, data);

                return result;


            }
            catch (Exception ex)
            {
                UploadLog.SetLog("Upload:" + ex.Message);

                return "";
            }

        }


    }
}
