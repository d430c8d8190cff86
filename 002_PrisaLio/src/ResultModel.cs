/*
 * Interprets the regulator platform's JSON replies and defines the request and reply shapes used
 * with it. Each Handle method parses a reply into MModel or InQueryResult and logs problems
 * through UploadLog. It returns JSON text of the reply's data, a message, a serial number or null.
 * The nested model classes cover teams, workers, single entry or exit records and batches of
 * records. Each has an In request shape and, where present, an Out shape carrying the serial code
 * of the asynchronous request.
 */
using System;
using System.Collections.Generic;

namespace PrisaLio
{
    public class ResultProcessing
    {

        /// <summary>
        /// Code "0" returns the data encoded as JSON text. Code "-1" is logged but still returns
        /// the data as JSON, or the message text when there is no data, so a non-null result does
        /// not by itself mean success. Any other code, or a reply that does not parse, is logged
        /// and returns null.
        /// </summary>
        public static object Handle(string json)
		{
            MModel item = APJson.JsonToModel<MModel>(json);
			if (item != null)
			{
				if (item.code == "0")
				{
                    // item.data is an untyped object, so it is encoded back to JSON text for the
                    // caller instead of being handed over as parsed.
                    return APJson.Encode(item.data);
				}
				else if (item.code == "-1")
				{
					UploadLog.SetLog("ResultProcessing.Handle 执行失败code=-1 返回的json：" + json);
					if (item.data != null)
					{
						return APJson.Encode(item.data);
					}
					else return item.message;
				}
				else
				{
					UploadLog.SetLog("ResultProcessing.Handle 执行失败 原因：" + item.message + ",json:" + json);
					return null;
				}
			}
			else
			{
				UploadLog.SetLog("ResultProcessing.Handle 解析json为null");
				return null;
			}
		}
        /// <summary>
        /// Looks only at requestSerialNo and ignores any status code. A parsed reply with an empty
        /// serial number gives null without a log entry, while a reply that does not parse is
        /// logged.
        /// </summary>
        public static object Handle2(string json)
		{
            InQueryResult item = APJson.JsonToModel<InQueryResult>(json);
			if (item != null)
			{
				if (!string.IsNullOrEmpty(item.requestSerialNo))
				{
					return item.requestSerialNo;
				}
				else
				{
					return null;
				}
			}
			else
			{
				UploadLog.SetLog("ResultProcessing.Handle 解析json为null");
				return null;
			}
		}
    	/// <summary>
    	/// Unlike the one-argument overload, every non-zero code, "-1" included, returns null and
    	/// puts the platform's message into Mess. empJson only goes into the log line. Mess keeps
    	/// its old value on success and when the reply does not parse.
    	/// </summary>
    	public static object Handle(string json, ref string Mess, string empJson = "")
		{
            MModel item = APJson.JsonToModel<MModel>(json);
			if (item != null)
			{
				if (item.code == "0")
				{
                    return APJson.Encode(item.data);
				}
				else
				{
					Mess = item.message;
					UploadLog.SetLog("ResultProcessing.Handle 执行失败 原因：" + item.message + "人员：" + empJson);
					return null;
				}
			}
			else
			{
				UploadLog.SetLog("ResultProcessing.Handle 解析json为null");
				return null;
			}
		}
    }
}

namespace PrisaLio
{
    /// <summary>
    /// 全局返回结果
    /// </summary>
    public class MModel
    {
        /// <summary>
        /// 状态码：正常返回（如果接口返回多个值,此解释参考各接口的描述）。
        /// -1：接口网关异常。
        /// 101：必填参数为空
        /// 其它：请查看message的返回说明
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 返回状态说明
        /// </summary>
        public string message { get; set; }


        /// <summary>
        /// 返回的参数数据
        /// </summary>
        public Object data { get; set; }

      
    } 
    /// <summary>
    /// 异步接口（团队信息接口、职员信息接口、出入场记录接口）·提交信息返回信ModelInQueryResult
    /// </summary>
    public class InQueryResult
    {
        /// <summary> 
        /// 请求流水号，用于接口异步返回后进行结果查询。
        /// </summary>
        public string requestSerialNo { get; set; }
    }

    /// <summary>
    /// 异步接口（团队信息接口、职员信息接口、出入场记录接口）·异步信息结果返回
    /// </summary>
    public class OutQueryResult
    {
        /// <summary> 
        /// 请求流水号，用于接口异步返回后进行结果查询。  
        /// </summary>
        public string requestSerialNo { get; set; }

        /// <summary>/// 任务执行详细结果。 /// </summary>
        public string result { get; set; }
        /// <summary>/// 异步任务的执行状态：1：不存在该请求流水号。2:尚未执行 ,3：执行成功。4：执行失败 。 /// </summary>
        public string status { get; set; }
    }

   
    /// <summary>
    /// Groups the team request and reply shapes; the outer class has no members of its own.
    /// </summary>
    public class MApiTeam
    {
        /// <summary>
        /// Request body for one team: project, labour company and team name, plus the source area
        /// codes.
        /// </summary>
        public class InTeam
        {
            /// <summary>
            /// 项目编号
            /// </summary>
            public string projectNo { get; set; }
            /// <summary>
            /// 所属劳务公司对应的工商注册代码
            /// </summary>
            public string corpCode { get; set; }
            /// <summary>
            /// 劳务公司名称，与corporation字典corp_name完全匹配
            /// </summary>
            public string corpName { get; set; }
            /// <summary>
            /// 班组名称
            /// </summary>
            public string teamName { get; set; }
            /// <summary>
            /// 劳务人员户籍地行政区划代码，详见地区代码标准或字典表A.11-专项治理系统行政区划代码(多个则用逗号隔开)
            /// </summary>
            public string sourceAreaCode { get; set; }
        }
        /// <summary>
        /// Reply shape whose field is requestSerialCode, while Handle2 reads requestSerialNo from
        /// InQueryResult.
        /// </summary>
        public class OutTeam
        {
            /// <summary>
            /// 请求流水号，用于接口异步返回后进行结果查询。
            /// </summary>
            public string requestSerialCode { get; set; }
        }
    }

    /// <summary>
    /// Groups the worker batch request, its per-person entries and its reply shape.
    /// </summary>
    public class MApiProjectWorker
    {
        /// <summary>
        /// Request body for one team's workers: the project, company and team fields appear once,
        /// and the people are listed in workerList.
        /// </summary>
        public class InProjectWorker
		{
			/// <summary>
			/// 项目编号
			/// </summary>
			public string projectNo { get; set; }
            /// <summary>
			/// 所属劳务公司对应的工商注册代码
			/// </summary>
			public string corpCode { get; set; }
			/// <summary>
			/// 劳务公司名称，与corporation字典corpName完全匹配
			/// </summary>
			public string corpName { get; set; }
			/// <summary>
			/// 班组代码，湖州项目必填
			/// </summary>
			public string teamNo { get; set;}
			/// <summary>
			/// 班组名称
			/// </summary>
			public string teamName { get; set; }
        	/// <summary>
			/// 劳务人员列表
			/// </summary>
			public List<WorkerList> workerList { get; set; }
		}
        /// <summary>
        /// One person in InProjectWorker.workerList; isTeamLeader and workRole are integers, while
        /// the other codes are strings.
        /// </summary>
        public class WorkerList
        {
			/// <summary>
			/// 劳务人员名称
			/// </summary>
			public string workerName { get; set; }
			/// <summary>
			/// 是否班组长
			/// </summary>
			public int isTeamLeader { get; set; }
			/// <summary>
			/// 证件类型，居民身份证的值是0（当证件类型是0时，Introducer参数无法读取身份证发证机关信息）
			/// </summary>
			public string idCardType { get; set; }
			/// <summary>
			/// 证件号码
			/// </summary>
			public string idCardNumber { get; set; }
			/// <summary>
			/// 劳务人员岗位楼栋代码+单元代码
			/// </summary>
			public string cardNumber { get; set; }
			/// <summary>
			/// 工种，详见工种代码标准或字典表A.13-专项治理系统工种类别
			/// </summary>
			public string workType { get; set; }
			/// <summary>
			/// 工人角色（0-工人、1-安全员、3-质量员、4-施工员、5-班组长、6-材料员、8-劳务负责人、9-项目负责人）
			/// </summary>
			public int workRole { get; set; }
			/// <summary>
			/// 民族，详见民族代码标准或字典表A.06-专项治理系统民族类别
			/// </summary>
			public string nation { get; set; }
			/// <summary>
			/// 家庭住址
			/// </summary>
			public string address { get; set; }
			/// <summary>
			/// 人员照片（base64编码图片文件），湖州项目必填
			/// </summary>
			public string headImage { get; set; }

            /// <summary>
			/// 政治面貌，详见政治面貌代码标准或字典表A.18-专项治理系统政治面貌代码
			/// </summary>
			public string politicsType { get; set; }
			/// <summary>
			/// 人员手机号
			/// </summary>
			public string cellPhone { get; set; }
			/// <summary>
			/// 文化程度，详见文化程序代码标准或字典表A.08-专项治理系统文化程序代码
			/// </summary>
			public string cultureLevelType { get; set; }
			/// <summary>
			/// 发证机关
			/// </summary>
			public string grantOrg { get; set; }
			/// <summary>
			/// 核算类型，详见核算类型代码标准或字典表A.01-专项治理系统核算类型代码
			/// </summary>
			public string manageType { get; set; }
			/// <summary>
			/// 劳务人员籍贯省级行政区划代码，详见地区代码标准或字典表A.11-专项治理系统行政区划代码。如果劳务人员不是中国籍，此项为 ‘OTHER’
			/// </summary>
			public string sourceAreaCode { get; set; }
		}
        /// <summary>
        /// Reply shape for a worker batch, carrying only the serial code, like OutTeam.
        /// </summary>
        public class OutProjectWorker
        {
			/// <summary> 请求流水号，用于接口异步返回后进行结果查询。</summary>
			public string requestSerialCode { get; set; }
		}
    }

    public class MApiWorkerEntryExit
	{
        /// <summary>
        /// One entry or exit for one person on one project, identified by ID card type and number
        /// rather than by name.
        /// </summary>
        public class InWorkerEntryExit
	{
		/// <summary> 项目编号</summary>
		public string projectNo { get; set; }
		/// <summary> 班组代码，湖州项目必填</summary>
		public string teamNo { get; set;}
		/// <summary> 证件类型，居民身份证的值是0（当证件类型是0时，Introducer参数无法读取身份证发证机关信息）</summary>
		public string idCardType { get; set; }
		/// <summary> 证件号码</summary>
		public string idCardNumber { get; set;}
		/// <summary> 劳务人员出入场时间，格式: yyyy-MM-dd HH:mm:ss</summary>
		public string date { get; set; }
		/// <summary> 劳务人员籍贯省级行政区划代码，详见地区代码标准或字典表A.11-专项治理系统行政区划代码。 如果劳务人员不是中国籍，此项为 ‘OTHER’</summary> 
		public string sourceAreaCode { get; set;}
		/// <summary> 1入场，2出场</summary>
		public int type { get; set; }
	}

	/// <summary>
	/// Holds only the per-person part of InWorkerEntryExit, without the project, team or area code.
	/// </summary>
	public class WorkerList
	{
		/// <summary> 证件类型，居民身份证的值是0（当证件类型是0时，Introducer参数无法读取身份证发证机关信息）</summary>
		public string idCardType { get; set; }
		/// <summary> 证件号码</summary>
		public string idCardNumber { get; set; }
		/// <summary> 劳务人员出入场时间，格式: yyyy-MM-dd HH:mm:ss</summary>
		public string date { get; set; }
		/// <summary> 1入场，2出场</summary>
		public int type { get; set; }
	}
    /// <summary>
    /// Reply shape for a single entry or exit report, carrying only the serial code.
    /// </summary>
    public class OutWorkerEntryExit
	{ 
		/// <summary> 请求流水号，用于接口异步返回后进行结果查询。</summary>
		public string requestSerialCode { get; set; }
	}
    }

      public class MApiEvent
	{
        /// <summary>
        /// Batch form of an entry or exit report: one project and team with many records in
        /// dataList.
        /// </summary>
        public class InEvent
		{
			/// <summary> 项目编号</summary>
			public string projectNo { get; set; }
			/// <summary> 班组代码，湖州项目必填</summary>
			public string teamNo { get; set; }
			/// <summary> 劳务人员出入场数据</summary>
			public List<dataList> dataList { get; set; }
		}
            /// <summary>
            /// Here direction is a string, while the matching type field in
            /// MApiWorkerEntryExit.InWorkerEntryExit is an int.
            /// </summary>
            public class dataList
        {
			/// <summary> 证件类型，居民身份证的值是0（当证件类型是0时，Introducer参数无法读取身份证发证机关信息）</summary>
			public string idCardType { get; set; }
			/// <summary> 证件号码</summary>
			public string idCardNumber { get; set; }
			/// <summary> 劳务人员出入场时间，格式: yyyy-MM-dd HH:mm:ss</summary>
			public string date { get; set; }
			/// <summary> 1入场，2出场</summary>
			public string direction { get; set; }
		}
        /// <summary>
        /// Reply shape for an event batch, carrying only the serial code.
        /// </summary>
        public class OutEvent
        {
			/// <summary> 请求流水号，用于接口异步返回后进行结果查询。</summary>
			public string requestSerialCode { get; set; }
		}
	}
    public class MApiProjectWorkerUp
    {
         /// <summary>
         /// Flat request for one worker that repeats the company and team fields beside the
         /// personal ones instead of using a worker list; unlike WorkerList it has no
         /// sourceAreaCode.
         /// </summary>
         public class InProjectWorker
		{
			/// <summary> 项目编号</summary>
			public string projectNo { get; set; }

            /// <summary>
			/// 所属劳务公司对应的工商注册代码
			/// </summary>
			public string corpCode { get; set; }
			/// <summary>
			/// 劳务公司名称，与corporation字典corpName完全匹配
			/// </summary>
			public string corpName { get; set; }

			/// <summary>班组代码，湖州项目必填</summary>
			public string teamNo { get; set; }

			/// <summary>班组名称</summary>
			public string teamName { get; set; }

			/// <summary>劳务人员名称</summary>
			public string workerName { get; set; }

			/// <summary>是否班组长</summary>
			public int isTeamLeader { get; set; }

			/// <summary>证件类型，居民身份证的值是0（当证件类型是0时，Introducer参数无法读取身份证发证机关信息）</summary>
			public string idCardType { get; set; }

			/// <summary>证件号码</summary>
			public string idCardNumber { get; set; }
			/// <summary>劳务人员岗位楼栋代码+单元代码</summary>
			public string cardNumber { get; set; }

			/// <summary>工种，详见工种代码标准或字典表A.13-专项治理系统工种类别</summary>
			public string workType { get; set; }

			/// <summary>工人角色（0-工人、1-安全员、3-质量员、4-施工员、5-班组长、6-材料员、8-劳务负责人、9-项目负责人）</summary>
			public int workRole { get; set; }

			/// <summary>民族，详见民族代码标准或字典表A.06-专项治理系统民族类别</summary>
			public string nation { get; set; }

			/// <summary>家庭住址</summary>
			public string address { get; set; }

			/// <summary>人员照片（base64编码图片文件），湖州项目必填</summary>
			public string headImage { get; set; }

			/// <summary>政治面貌，详见政治面貌代码标准或字典表A.18-专项治理系统政治面貌代码</summary>
			public string politicsType { get; set; }

			/// <summary>人员手机号</summary>
			public string cellPhone { get; set; }

			/// <summary>文化程度，详见文化程序代码标准或字典表A.08-专项治理系统文化程序代码</summary>
			public string cultureLevelType { get; set; }

			/// <summary>发证机关</summary>
			public string grantOrg { get; set; }

			/// <summary>核算类型，详见核算类型代码标准或字典表A.01-专项治理系统核算类型代码</summary>
			public string manageType { get; set; }


		}
    }

   
   
  
}
