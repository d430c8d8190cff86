/*
 * Sends HTTP requests and returns the reply body as text. SendRequest sends GET with parameters in
 * the query string, or POST with a form-urlencoded body. SendRequestByUrlAndData, the path uploads
 * take, always puts the parameters in the query string and sends the data as a JSON body. Both
 * build query strings the same way and escape values through EscapeDataString, which splits long
 * values into pieces. Failures are logged through UploadLog and turned into an empty string,
 * though SendRequest catches only WebException, so other exceptions reach its caller.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.IO;
using System.Web;

namespace PrisaLio.API
{
    /// <summary>
    /// 发送API请求工具类
    /// </summary>
    public class WebAPIClient
    {

        /// <summary>
        /// GET/POST请求函数
        /// </summary>
        /// <param name="paraList"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string SendRequest(string url, List<KeyValuePair<string, string>> paraList, string method)
        {
            try
            {
                string resultContext = string.Empty;
                // An empty URL returns a fixed message instead of throwing, so the caller gets a
                // non-empty string that is not a server reply.
                if (url == null || url == "")
                {
                    return "请求URL地址不能为空";
                }
                // A blank method means GET; a method that is neither GET nor POST runs neither
                // branch and returns an empty string.
                if (string.IsNullOrWhiteSpace(method))
                {
                    method = "GET";
                }
                if (method.ToUpper() == "GET")
                {
                    //如果请求的url没有带?，则加上
                    url = url.TrimEnd('?', '&') + (url.TrimEnd('?', '&').Contains("?") ? "&" : "?");
                    if (paraList != null)
                    {
                        foreach (KeyValuePair<string, string> param in paraList)
                        {
                            // A null value escapes to null, and concatenation turns it into "key="
                            // with nothing after it.
                            url += param.Key + "=" + EscapeDataString(param.Value) + "&";
                        }
                        // Removes the trailing & after the last parameter; with an empty list it
                        // also removes the lone ?.
                        url = url.TrimEnd('?', '&');
                    }


                    //指定请求url
                    WebRequest wResult = WebRequest.Create(url);
                    wResult.Method = "GET";
                    //此方法，是访问的服务器安全层设置的，指定采用何种方式进行请求资源
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    //获取网络响应
                    WebResponse response = wResult.GetResponse();
                    //根据网络响应流读写文本读取流
                    StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.GetEncoding("utf-8"));
                    resultContext = sr.ReadToEnd();
                    sr.Close();
                    response.Close();
                }


                if (method.ToUpper() == "POST")
                {
                    // Only a trailing ? is removed; any query already in the URL stays on it while
                    // the parameters go in the body.
                    url = url.TrimEnd('?');
                    HttpWebRequest wResult = System.Net.WebRequest.Create(url) as System.Net.HttpWebRequest;
                    // Turning off Expect: 100-continue sends the body at once instead of waiting
                    // for the server's 100 reply.
                    wResult.ServicePoint.Expect100Continue = false;
                    wResult.Method = "POST";
                    wResult.ContentType = "application/x-www-form-urlencoded";
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                    //拼接要提交参数数据
                    StringBuilder strtmp = new StringBuilder();
                    string postData = string.Empty;

                    //设置请求体
                    if (paraList != null)
                    {
                        foreach (KeyValuePair<string, string> param in paraList)
                        {
                            //这里对单个参数长度超过32766做分段处理
                            if (!string.IsNullOrWhiteSpace(param.Value) && param.Value.Length > 32766)
                            {
                                System.Text.StringBuilder strLongParam = new StringBuilder("");
                                for (int i = 0; i < param.Value.Length; i = i + 32766)
                                {
                                    string strTemp = Uri.EscapeDataString(param.Value.Substring(i, Math.Min(32766, param.Value.Length - i)));
                                    strLongParam.Append(strTemp);
                                }
                                strtmp.Append(param.Key + "=" + strLongParam + "&");
                            }
                            else
                            {
                                // A null value is sent as "key=".
                                strtmp.Append(param.Key + "=" + Uri.EscapeDataString(param.Value ?? "") + "&");
                            }

                        }
                        // Drops the & after the last pair, so three parameters give a=1&b=2&c=3.
                        postData = strtmp.ToString().TrimEnd('&');

                        //设置请求体
                        byte[] buf = Encoding.GetEncoding("utf-8").GetBytes(postData);
                        Stream stream = wResult.GetRequestStream();
                        stream.Write(buf, 0, buf.Length);
                        stream.Close();
                    }
                    else
                    {
                        // With no parameter list the POST goes out with an empty body.
                        wResult.ContentLength = 0;
                    }


                    WebResponse response = wResult.GetResponse();
                    Stream receiveStream = response.GetResponseStream();
                    Encoding code = Encoding.GetEncoding("utf-8");
                    StreamReader reader = new StreamReader(receiveStream, code);
                    Char[] read = new Char[256];
                    // Reads 256 characters at a time until Read returns 0, which collects the
                    // whole reply.
                    int count = reader.Read(read, 0, 256);

                    while (count > 0)
                    {
                        String str = new String(read, 0, count);
                        resultContext += str;

                        //读取缓冲区内容
                        count = reader.Read(read, 0, 256);
                    }
                    reader.Close();
                    response.Close();
                }
                return resultContext;
            }
            catch (WebException ex)
            {
                // Logs the full exception and its status; exceptions other than WebException, for
                // example from a malformed URL, are not caught here.
                UploadLog.SetLog("SendRequest:" + ex.ToString() + ex.Status.ToString());
                return "";
            }
        }



        /// <summary>
        /// 将参数拼接到url后，以JSON请求体发送数据
        /// </summary>
        /// <param name="url"></param>
        /// <param name="paraList"></param>
        /// <param name="data"></param>
        /// <param name="MethodType"></param>
        /// <returns></returns>
        public static string SendRequestByUrlAndData(string url, List<KeyValuePair<string, string>> paraList, string data, string MethodType = "POST")
        {
            try
            {
                // Builds the query string the same way as SendRequest's GET branch, so each call
                // repeats the signing parameters in the URL.
                string geturl = url.TrimEnd('?', '&') + (url.TrimEnd('?', '&').Contains("?") ? "&" : "?");

                if (paraList != null)
                {
                    foreach (KeyValuePair<string, string> param in paraList)
                    {
                        geturl += param.Key + "=" + EscapeDataString(param.Value) + "&";
                    }
                    geturl = geturl.TrimEnd('?', '&');
                }

                HttpWebRequest httpRequest = System.Net.WebRequest.Create(geturl) as System.Net.HttpWebRequest;
                httpRequest.Method = MethodType;
                httpRequest.ContentType = "application/json";
                // Starts at 0 so a POST with null data sends an empty body; it is replaced by the
                // real byte count below.
                httpRequest.ContentLength = 0;
                httpRequest.ServicePoint.Expect100Continue = false;
                // Timeout is in milliseconds: a reply slower than 3 seconds throws a WebException,
                // which the catch below turns into an empty string.
                httpRequest.Timeout = 3000;

                // The match is exact and case-sensitive; any other value, "post" included, takes
                // the branch that writes no body.
                if (MethodType == "POST")
                {
                    if (data != null)
                    {

                        byte[] postData = Encoding.UTF8.GetBytes(data);

                        // ContentLength counts UTF-8 bytes, not characters, so a body with
                        // multi-byte characters is longer than data.Length.
                        httpRequest.ContentLength = postData.Length;

                        Stream reqStream = httpRequest.GetRequestStream();

                        reqStream.Write(postData, 0, postData.Length);

                        reqStream.Flush();

                        reqStream.Close();

                    }

                    HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();

                    string encoding = httpResponse.ContentEncoding;

                    // Without a Content-Encoding header the reply is read as UTF-8; otherwise the
                    // header value is passed to Encoding.GetEncoding as the text encoding name.
                    if (encoding == null || encoding.Length < 1)
                    {

                        encoding = "UTF-8";

                    }

                    StreamReader strResponse = new StreamReader(httpResponse.GetResponseStream(), System.Text.Encoding.GetEncoding(encoding));

                    string xmlString = strResponse.ReadToEnd();

                    strResponse.Close();

                    return xmlString;
                }
                else
                {
                    // The non-POST branch always reads the reply as UTF-8.
                    HttpWebResponse response = (HttpWebResponse)httpRequest.GetResponse();

                    Stream dStream = response.GetResponseStream();

                    StreamReader reader = new StreamReader(dStream, Encoding.UTF8);

                    string result = reader.ReadToEnd();

                    reader.Close();
                    dStream.Close();

                    return result;
                }

            }
            catch (Exception ex)
            {
                // Only the message is logged here, and the empty return matches what ExecuteUpload
                // gives on failure, so callers cannot tell which step failed.
                UploadLog.SetLog("httphelper:" + ex.Message);
                return "";
            }


        }

        /// <summary>
        /// EscapeDataString 对象长度超过3000的分段处理方法
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeDataString(string value)
        {
            // Values longer than 3000 characters are escaped in 3000-character pieces and joined
            // in order.
            int limit = 3000;
            // Null or empty values come back unchanged, so null stays null.
            if (string.IsNullOrEmpty(value))
                return value;

            if (value.Length <= limit)
                return Uri.EscapeDataString(value);

            char[] chars = value.ToCharArray();
            StringBuilder builder = new StringBuilder();

            // This is a ceiling division: 7000 characters gives 7000/3000+1 = 3 loops, and 6000
            // gives exactly 2.
            int loops = value.Length % limit == 0 ? value.Length / limit : value.Length / limit+1;
            for (int i = 0; i < loops; i++)
            {
                // Only the last piece can be shorter: for 7000 characters it starts at 6000 and
                // takes 7000-6000 = 1000.
                int length = i == loops-1 ? value.Length - i * limit : limit;
                string part = new string(chars, i * limit, length);
                builder.Append(Uri.EscapeDataString(part));
            }

            return builder.ToString();
        }

    }
}
