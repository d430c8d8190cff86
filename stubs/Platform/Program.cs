// Stands in for the regulator's real-name platform: its HTTP API on 127.0.0.1, as the uploader calls it
// (POST <ApiUrl><interface>?token=&provider=&timestamp=&signature= with a JSON body). It checks the token,
// provider, timestamp and MD5 signature, keeps every call (in memory and, with --data FILE, as one JSON line
// appended to FILE, read back at start), answers each upload with a new requestSerialNo and answers
// queryHandleResult for that number with the outcome of what was sent (project code, pmCode, team number ...).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Platform
{
    class Program
    {
        static string appid = ConfigurationManager.AppSettings["appid"];
        static string secret = ConfigurationManager.AppSettings["secret"];
        static string token = ConfigurationManager.AppSettings["token"];
        static string dataFile;

        static readonly string[] Uploads = { "addCorp", "addProject", "updateProject", "addProjectCorp", "updateProjectCorp",
            "addTeam", "updateTeam", "addWorker", "updateWorker", "addProjectWorker", "updateProjectWorker",
            "workerEntryExit", "addWorkerAttendance" };

        class Failed : Exception { public Failed(string m) : base(m) { } }

        class Project
        {
            public Dictionary<string, string> PmCodes = new Dictionary<string, string>();  // corpCode -> pmCode
            public Dictionary<string, string> Teams = new Dictionary<string, string>();    // teamSysNo -> corpCode/teamName
        }

        static readonly List<JObject> calls = new List<JObject>();
        static readonly Dictionary<string, JObject> handled = new Dictionary<string, JObject>();
        static readonly HashSet<string> corps = new HashSet<string>();
        static readonly Dictionary<string, Project> projects = new Dictionary<string, Project>();

        static void Main(string[] args)
        {
            int port = 8019;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--data": dataFile = args[i + 1]; break;
                    case "--appid": appid = args[i + 1]; break;
                    case "--secret": secret = args[i + 1]; break;
                    case "--token": token = args[i + 1]; break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            if (dataFile != null && File.Exists(dataFile))
            {
                foreach (string line in File.ReadAllLines(dataFile).Where(l => l.Trim() != ""))
                {
                    JObject call = JObject.Parse(line);
                    calls.Add(call);
                    if (call["requestSerialNo"] != null)
                        Upload((string)call["interface"], JObject.Parse((string)call["body"]), (string)call["requestSerialNo"]);
                }
            }
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + port);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try { Serve(ctx); }
                catch (Exception ex) { Console.Error.WriteLine(ex); try { ctx.Response.Abort(); } catch { } }
            }
        }

        static void Serve(HttpListenerContext ctx)
        {
            string name = ctx.Request.Url.AbsolutePath.Trim('/');
            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            var q = ctx.Request.QueryString;
            var call = new JObject
            {
                ["time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ["interface"] = name,
                ["token"] = q["token"], ["provider"] = q["provider"], ["timestamp"] = q["timestamp"], ["signature"] = q["signature"],
                ["body"] = body
            };
            JObject answer = Check(q, body);
            JObject data = null;
            try { data = JObject.Parse(body); } catch (JsonException) { }
            if (answer != null) { }
            else if (data == null) answer = Error("101", "body不是JSON对象");
            else if (name == "queryHandleResult")
            {
                string serial = (string)data["requestSerialNo"];
                JObject result;
                if (serial == null || !handled.TryGetValue(serial, out result))
                    result = new JObject { ["requestSerialNo"] = serial, ["status"] = "1", ["result"] = "不存在该请求流水号" };
                answer = new JObject { ["code"] = "0", ["message"] = "success", ["data"] = result };
            }
            else if (Array.IndexOf(Uploads, name) < 0) answer = Error("404", "接口不存在：" + name);
            else
            {
                string serial = DateTime.Now.ToString("yyMMddHHmmss") + "-" + Guid.NewGuid().ToString("N");
                Upload(name, data, serial);
                call["requestSerialNo"] = serial;
                answer = new JObject { ["code"] = "0", ["message"] = "success", ["requestSerialNo"] = serial };
            }
            call["answer"] = answer;
            calls.Add(call);
            if (dataFile != null) File.AppendAllText(dataFile, call.ToString(Formatting.None) + "\n");

            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        // null when the call's token, provider, timestamp and signature hold; else the error answer.
        static JObject Check(System.Collections.Specialized.NameValueCollection q, string body)
        {
            foreach (string key in new[] { "token", "provider", "timestamp", "signature" })
                if (string.IsNullOrEmpty(q[key])) return Error("101", key + "不能为空");
            if (q["token"] != token) return Error("401", "token无效");
            if (q["provider"] != appid) return Error("401", "provider无效");
            DateTime time;
            if (!DateTime.TryParseExact(q["timestamp"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time)
                || Math.Abs((DateTime.Now - time).TotalMinutes) > 10)
                return Error("401", "timestamp无效或已过期");
            string sign = Md5(q["token"] + "body" + body + "provider" + q["provider"] + "timestamp" + q["timestamp"] + "token" + q["token"] + q["token"]);
            return q["signature"] == sign ? null : Error("401", "签名错误");
        }

        static JObject Error(string code, string message)
        {
            return new JObject { ["code"] = code, ["message"] = message, ["data"] = null };
        }

        // Works the upload through and keeps its outcome for queryHandleResult: status 20 with the
        // result as JSON text, or 10 with the reason.
        static void Upload(string name, JObject b, string serial)
        {
            JObject outcome = new JObject { ["requestSerialNo"] = serial };
            try
            {
                outcome["result"] = Handle(name, b).ToString(Formatting.None);
                outcome["status"] = "20";
            }
            catch (Failed ex)
            {
                outcome["result"] = ex.Message;
                outcome["status"] = "10";
            }
            handled[serial] = outcome;
        }

        static JObject Handle(string name, JObject b)
        {
            Project p;
            string corp = Str(b, "corpCode");
            switch (name)
            {
                case "addCorp":
                    Need(b, "corpCode", "corpName");
                    if (!corps.Add(corp)) throw new Failed("企业已存在：" + corp);
                    return new JObject { ["corpCode"] = corp };
                case "addProject":
                    Need(b, "contractorCorpCode", "contractorCorpName", "name");
                    string code = Str(b, "areaCode") + Md5(Str(b, "contractorCorpCode") + "|" + Str(b, "name")).Substring(0, 8);
                    if (projects.ContainsKey(code)) throw new Failed("项目已存在：" + code);
                    projects[code] = new Project();
                    return new JObject { ["projectCode"] = code };
                case "updateProject":
                    Need(b, "projectNo", "contractorCorpCode", "contractorCorpName", "name");
                    ProjectOf(b);
                    return new JObject { ["projectCode"] = Str(b, "projectNo") };
                case "addProjectCorp":
                    Need(b, "projectNo", "corpCode", "corpName");
                    p = ProjectOf(b);
                    if (p.PmCodes.ContainsKey(corp)) throw new Failed("分包企业已存在：" + corp);
                    p.PmCodes[corp] = Str(b, "projectNo") + "-" + (p.PmCodes.Count + 1).ToString("D2");
                    return new JObject { ["pmCode"] = p.PmCodes[corp] };
                case "updateProjectCorp":
                    Need(b, "projectNo", "corpCode", "corpName");
                    p = ProjectOf(b);
                    if (!p.PmCodes.ContainsKey(corp)) throw new Failed("分包企业不存在：" + corp);
                    return new JObject { ["pmCode"] = p.PmCodes[corp] };
                case "addTeam":
                    Need(b, "projectNo", "corpCode", "corpName", "teamName");
                    p = ProjectOf(b);
                    if (!p.PmCodes.ContainsKey(corp)) throw new Failed("分包企业不存在：" + corp);
                    if (p.Teams.ContainsValue(corp + "/" + Str(b, "teamName"))) throw new Failed("班组已存在：" + Str(b, "teamName"));
                    string team = Str(b, "projectNo") + "T" + (p.Teams.Count + 1).ToString("D3");
                    p.Teams[team] = corp + "/" + Str(b, "teamName");
                    return new JObject { ["teamSysNo"] = team };
                case "updateTeam":
                    Need(b, "projectNo", "corpCode", "teamNo", "teamName");
                    p = ProjectOf(b);
                    if (!p.Teams.ContainsKey(Str(b, "teamNo"))) throw new Failed("班组不存在：" + Str(b, "teamNo"));
                    p.Teams[Str(b, "teamNo")] = corp + "/" + Str(b, "teamName");
                    return new JObject { ["teamSysNo"] = Str(b, "teamNo") };
                case "addWorker":
                case "updateWorker":
                    Person(b);
                    return new JObject { ["workerName"] = Str(b, "workerName") };
                case "addProjectWorker":
                case "updateProjectWorker":
                    Need(b, "projectNo", "corpCode", "teamNo");
                    p = TeamOf(b);
                    JArray list = name == "addProjectWorker" ? b["workerList"] as JArray : new JArray(b);
                    if (list == null || list.Count == 0) throw new Failed("workerList不能为空");
                    foreach (JObject w in list) Person(w);
                    JObject done = new JObject { ["projectNo"] = Str(b, "projectNo"), ["teamNo"] = Str(b, "teamNo"), ["count"] = list.Count };
                    if (p.PmCodes.ContainsKey(corp)) done["pmCode"] = p.PmCodes[corp];
                    return done;
                case "workerEntryExit":
                    Need(b, "projectNo", "teamNo", "date", "type");
                    TeamOf(b);
                    IdCard(b);
                    if (Str(b, "type") != "1" && Str(b, "type") != "2") throw new Failed("type只能是1（入场）或2（出场）");
                    return new JObject { ["projectNo"] = Str(b, "projectNo"), ["teamNo"] = Str(b, "teamNo"), ["type"] = b["type"] };
                default: // addWorkerAttendance
                    Need(b, "projectNo", "teamNo");
                    TeamOf(b);
                    JArray records = b["dataList"] as JArray;
                    if (records == null || records.Count == 0) throw new Failed("dataList不能为空");
                    foreach (JObject r in records) { Need(r, "date", "direction"); IdCard(r); }
                    return new JObject { ["projectNo"] = Str(b, "projectNo"), ["count"] = records.Count };
            }
        }

        static string Str(JObject b, string key)
        {
            JToken t = b[key];
            return t == null || t.Type == JTokenType.Null ? "" : t.ToString();
        }

        static void Need(JObject b, params string[] keys)
        {
            foreach (string key in keys)
                if (Str(b, key).Trim() == "") throw new Failed(key + "不能为空");
        }

        static Project ProjectOf(JObject b)
        {
            Project p;
            if (!projects.TryGetValue(Str(b, "projectNo"), out p)) throw new Failed("项目不存在：" + Str(b, "projectNo"));
            return p;
        }

        // teamNo is a team's number, or a subcontractor's pmCode for its managers.
        static Project TeamOf(JObject b)
        {
            Project p = ProjectOf(b);
            string team = Str(b, "teamNo");
            if (!p.Teams.ContainsKey(team) && !p.PmCodes.ContainsValue(team)) throw new Failed("班组不存在：" + team);
            return p;
        }

        static void Person(JObject w)
        {
            Need(w, "workerName");
            IdCard(w);
        }

        // The ID card number comes AES-128-ECB encrypted with the first 16 bytes of SHA1(SHA1(secret)).
        static void IdCard(JObject b)
        {
            Need(b, "idCardType", "idCardNumber");
            try
            {
                byte[] key;
                using (var sha1 = SHA1.Create()) key = sha1.ComputeHash(sha1.ComputeHash(Encoding.UTF8.GetBytes(secret))).Take(16).ToArray();
                using (var aes = new RijndaelManaged { Key = key, Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 })
                {
                    byte[] cipher = Convert.FromBase64String(Str(b, "idCardNumber"));
                    string number = Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
                    if (number.Trim() == "") throw new FormatException();
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
            {
                throw new Failed("证件号码无法解密");
            }
        }

        static string Md5(string text)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(x => x.ToString("X2")));
        }
    }
}
