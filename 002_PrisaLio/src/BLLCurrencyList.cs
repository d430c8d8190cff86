/*
 * Supplies fixed code lists as List<MCurrencyList> pairs of string ID and display Name. They cover
 * project categories and statuses, participating unit types, ID documents, trades and roles, staff
 * categories, political status, education level, home area and unit type. Each getter builds a new
 * list on every call, in the order its Add calls run, so a caller may change what it receives
 * without affecting later calls. Two converters accept any of these lists:
 * MCurrencyListToHashtable maps ID to Name, and MCurrencyListToHashtableName maps Name to ID.
 */
using System.Collections.Generic;
using System.Collections;

namespace PrisaLio
{
    public class BLLCurrencyList
    {
        //字典表转换为Hashtable 键值对名字方式
        public Hashtable MCurrencyListToHashtable(List<MCurrencyList> Data)
        {
            try
            {
                // A null list gives an empty table instead of an exception, so callers can index
                // the result without a null check. Looking up a missing key in a Hashtable returns
                // null.
                if (Data == null)
                    return new Hashtable();

                Hashtable table = new Hashtable();
                foreach (MCurrencyList m in Data)
                {
                    // A null ID makes the Hashtable indexer throw, and a null element makes m.ID
                    // throw. Either one drops to the catch below, so a single bad entry empties
                    // the whole result, including entries already added.
                    table[m.ID] = m.Name;
                }
                return table;
            }
            catch
            { 
                // Any failure yields an empty table rather than a partial one, so an empty result
                // cannot tell a null list apart from a failed build.
                return new Hashtable(); 
            }
        }
        //字典表转换为Hashtable 键值对值的方式
        public Hashtable MCurrencyListToHashtableName(List<MCurrencyList> Data)
        {
            try
            {
                if (Data == null)
                    return new Hashtable();

                Hashtable table = new Hashtable();
                foreach (MCurrencyList m in Data)
                {
                    // A null Name throws here and sends control to the catch, which returns an
                    // empty table.
                    table[m.Name] = m.ID;
                }
                return table;
            }
            catch
            {
                return new Hashtable();
            }
        }
        /// <summary>
        /// 工地类型
        /// </summary>
        /// <returns></returns>
        public List<MCurrencyList> GetCategoryList()
        {
            // Two-digit codes run from "01" to "12", with "99" as the catch-all, so sorting by ID
            // string keeps the "99" entry last.
            List<MCurrencyList> list = new List<MCurrencyList>();
            list.Add(new MCurrencyList("01", "房屋建筑工程"));
            list.Add(new MCurrencyList("02", "市政公用工程"));
            list.Add(new MCurrencyList("03", "机电安装工程"));
            list.Add(new MCurrencyList("04", "铁路工程"));
            list.Add(new MCurrencyList("05", "公路工程"));
            list.Add(new MCurrencyList("06", "港口与航道工程"));
            list.Add(new MCurrencyList("07", "水利水电工程"));
            list.Add(new MCurrencyList("08", "电力工程"));
            list.Add(new MCurrencyList("09", "矿山工程"));
            list.Add(new MCurrencyList("10", "冶炼工程"));
            list.Add(new MCurrencyList("11", "化工石油工程"));
            list.Add(new MCurrencyList("12", "通信工程"));
            list.Add(new MCurrencyList("99", "其他"));
            return list;
        }
        /// <summary>
        /// 工地状态
        /// </summary>
        /// <returns></returns>
        public List<MCurrencyList> GetPrjStatusList()
        {
            // Codes are three digits with leading zeros, "001" to "005", and must stay strings.
            // DataHandle.ToIDString("003") parses to 3 and returns "3", which matches no key in a
            // table built from this list.
            List<MCurrencyList> list = new List<MCurrencyList>();
            list.Add(new MCurrencyList("001", "筹备"));
            list.Add(new MCurrencyList("002", "立项"));
            list.Add(new MCurrencyList("003", "在建"));
            list.Add(new MCurrencyList("004", "完工"));
            list.Add(new MCurrencyList("005", "停工"));
            return list;
        }

        /// <summary>
        /// 参建单位
        /// </summary>
        /// <returns></returns>
        public List<MCurrencyList> GetProjectSubContractorTypeList()
        {
            // Codes start at "002", and no "001" entry is returned. A stored "001" therefore finds
            // nothing in an ID-to-Name table built from this list, and the lookup yields null.
            List<MCurrencyList> list = new List<MCurrencyList>();
            list.Add(new MCurrencyList("002", "设备分包"));
            list.Add(new MCurrencyList("003", "材料分包"));
            list.Add(new MCurrencyList("004", "后勤服务"));
            list.Add(new MCurrencyList("005", "特殊设备"));
            list.Add(new MCurrencyList("006", "劳务分包"));
            list.Add(new MCurrencyList("007", "监理"));
            list.Add(new MCurrencyList("008", "建设单位"));
            list.Add(new MCurrencyList("009", "总承包单位"));
            list.Add(new MCurrencyList("010", "勘察"));
            list.Add(new MCurrencyList("011", "设计单位"));
            list.Add(new MCurrencyList("012", "其他"));
            return list;
        }
        /// <summary>
        /// 证件类型
        /// </summary>
        /// <returns></returns>
        public List<MCurrencyList> GetIDTypeList()
        { 
            // Seventeen two-digit codes, "01" to "17", with no gaps, added in code order.
            List<MCurrencyList> list = new List<MCurrencyList>();
            list.Add(new MCurrencyList("01", "居民身份证"));
            list.Add(new MCurrencyList("02", "军官证"));
            list.Add(new MCurrencyList("03", "武警警官证"));
            list.Add(new MCurrencyList("04", "士兵证"));
            list.Add(new MCurrencyList("05", "军队离退休干部证"));
            list.Add(new MCurrencyList("06", "残疾人证"));
            list.Add(new MCurrencyList("07", "残疾军人证（1-8 级）"));
            list.Add(new MCurrencyList("08", "护照"));
            list.Add(new MCurrencyList("09", "港澳同胞回乡证"));
            list.Add(new MCurrencyList("10", "港澳居民来往内地通行证"));
            list.Add(new MCurrencyList("11", "中华人民共和国往来港澳通行证"));
            list.Add(new MCurrencyList("12", "台湾居民来往大陆通行证"));
            list.Add(new MCurrencyList("13", "大陆居民往来台湾通行证"));
            list.Add(new MCurrencyList("14", "外交官证"));
            list.Add(new MCurrencyList("15", "领事馆证"));
            list.Add(new MCurrencyList("16", "海员证"));
            list.Add(new MCurrencyList("17", "香港身份证"));
            return list;
        }
        //工种
        public List<MCurrencyList> GetWorkTypeList()
        {
            // Codes are mostly three digits with gaps; "260" and "370" are not present. The last
            // code, "1000", has four digits, and comparing codes as strings puts "1000" before
            // "110" because its second character '0' sorts before '1'.
            List<MCurrencyList> list = new List<MCurrencyList>();
            list.Add(new MCurrencyList("010", "砌筑工"));
            list.Add(new MCurrencyList("020", "钢筋工"));
            list.Add(new MCurrencyList("030", "架子工"));
            list.Add(new MCurrencyList("040", "混凝土工"));
            list.Add(new MCurrencyList("050", "模板工"));
            list.Add(new MCurrencyList("060", "机械设备安装工"));
            list.Add(new MCurrencyList("070", "通风工"));
            list.Add(new MCurrencyList("080", "安装起重工"));
            list.Add(new MCurrencyList("090", "安装钳工"));
            list.Add(new MCurrencyList("100", "电气设备安装调试工"));
            list.Add(new MCurrencyList("110", "管道工"));
            list.Add(new MCurrencyList("120", "变电安装工"));
            list.Add(new MCurrencyList("130", "建筑电工"));
            list.Add(new MCurrencyList("140", "司泵工"));
            list.Add(new MCurrencyList("150", "挖掘铲运和桩工机械司机"));
            list.Add(new MCurrencyList("160", "桩机操作工"));
            list.Add(new MCurrencyList("170", "起重信号工"));
            list.Add(new MCurrencyList("180", "建筑起重机械安装拆卸工"));
            list.Add(new MCurrencyList("190", "装饰装修工"));
            list.Add(new MCurrencyList("200", "室内成套设施安装工"));
            list.Add(new MCurrencyList("210", "建筑门窗幕墙安装工"));
            list.Add(new MCurrencyList("220", "幕墙制作工"));
            list.Add(new MCurrencyList("230", "防水工"));
            list.Add(new MCurrencyList("240", "木工"));
            list.Add(new MCurrencyList("250", "石工"));
            list.Add(new MCurrencyList("270", "电焊工"));
            list.Add(new MCurrencyList("280", "爆破工"));
            list.Add(new MCurrencyList("290", "除尘工"));
            list.Add(new MCurrencyList("300", "测量放线工"));
            list.Add(new MCurrencyList("310", "线路架设工"));
            list.Add(new MCurrencyList("320", "古建筑传统石工"));
            list.Add(new MCurrencyList("330", "古建筑传统瓦工"));
            list.Add(new MCurrencyList("340", "古建筑传统彩画工"));
            list.Add(new MCurrencyList("350", "古建筑传统木工"));
            list.Add(new MCurrencyList("360", "古建筑传统油工"));
            list.Add(new MCurrencyList("380", "金属工"));
            list.Add(new MCurrencyList("900", "管理人员"));
            // Added after "900", so this list is not in code order. The Hashtable converters
            // ignore order, but anything that iterates the list sees this sequence.
            list.Add(new MCurrencyList("390", "杂工"));
            list.Add(new MCurrencyList("1000", "其它"));
            return list;
        }
        //工种角色
        public List<MCurrencyList> GetWorkRoleList()
        {
            // Only two roles, "10" and "20". GetWorkTypeList also has an entry with the same name
            // as "10" here, but under "900", so IDs from the two lists are not interchangeable.
            List<MCurrencyList> list = new List<MCurrencyList>();
            list.Add(new MCurrencyList("10", "管理人员"));
            list.Add(new MCurrencyList("20", "建筑工人"));
            return list;
        }
        /// <summary>
        /// 人员管理类别
        /// </summary>
        /// <returns></returns>
        public List<MCurrencyList> GetmanageTypeList()
        {
            // The full staff-category set, "1001" to "1032" plus "1099". GetWorkTypeListJL,
            // GetWorkTypeListJS, GetWorkTypeListSG and GetWorkTypeListOther each return codes
            // drawn only from this set, so a code chosen from any of them resolves here. Their
            // names match, except that "1099" is named differently in JL and Other.
            List<MCurrencyList> list = new List<MCurrencyList>();
            list.Add(new MCurrencyList("1001", "总监理工程师"));
            list.Add(new MCurrencyList("1002", "副总监理工程师"));
            list.Add(new MCurrencyList("1003", "安全监理工程师"));
            list.Add(new MCurrencyList("1004", "专业监理工程师"));
            list.Add(new MCurrencyList("1005", "监理工程师"));
            list.Add(new MCurrencyList("1006", "监理员"));
            list.Add(new MCurrencyList("1007", "监理安全员"));
            list.Add(new MCurrencyList("1008", "项目总工程师"));
            list.Add(new MCurrencyList("1009", "项目经理"));
            list.Add(new MCurrencyList("1010", "工程经理"));
            list.Add(new MCurrencyList("1011", "项目技术负责人"));
            list.Add(new MCurrencyList("1012", "项目工程师"));
            list.Add(new MCurrencyList("1013", "项目管理员"));
            list.Add(new MCurrencyList("1014", "项目副经理"));
            list.Add(new MCurrencyList("1015", "项目总监"));
            list.Add(new MCurrencyList("1016", "施工员"));
            list.Add(new MCurrencyList("1017", "质量员"));
            list.Add(new MCurrencyList("1018", "安全员"));
            list.Add(new MCurrencyList("1019", "标准员"));
            list.Add(new MCurrencyList("1020", "材料员"));
            list.Add(new MCurrencyList("1021", "机械员"));
            list.Add(new MCurrencyList("1022", "劳务员"));
            list.Add(new MCurrencyList("1023", "资料员"));
            list.Add(new MCurrencyList("1024", "总监理工程师代表"));
            list.Add(new MCurrencyList("1025", "测量员"));
            list.Add(new MCurrencyList("1026", "试验员"));
            list.Add(new MCurrencyList("1027", "造价员"));
            list.Add(new MCurrencyList("1028", "质量负责人"));
            list.Add(new MCurrencyList("1029", "安全负责人"));
            list.Add(new MCurrencyList("1030", "技术负责人"));
            list.Add(new MCurrencyList("1031", "生产经理"));
            list.Add(new MCurrencyList("1032", "物资材料工程师"));
            list.Add(new MCurrencyList("1099", "其它"));
            return list;
        }
        /// <summary>
        /// 政治面貌
        /// </summary>
        /// <returns></returns>
        public List<MCurrencyList> GetPoliticsTypeList()
        {
            // Thirteen codes, "01" to "13", added in code order. The last code is a regular entry
            // rather than a "99" catch-all, so this list does not follow the pattern of
            // GetCategoryList and GetCultureLevelTypeList.
            List<MCurrencyList> list = new List<MCurrencyList>();
            list.Add(new MCurrencyList("01", "中共党员"));
            list.Add(new MCurrencyList("02", "中共预备党员"));
            list.Add(new MCurrencyList("03", "共青团员"));
            list.Add(new MCurrencyList("04", "民革党员"));
            list.Add(new MCurrencyList("05", "民盟盟员"));
            list.Add(new MCurrencyList("06", "民建会员"));
            list.Add(new MCurrencyList("07", "民进会员"));
            list.Add(new MCurrencyList("08", "农工党党员"));
            list.Add(new MCurrencyList("09", "致公党党员"));
            list.Add(new MCurrencyList("10", "九三学社社员"));
            list.Add(new MCurrencyList("11", "台盟盟员"));
            list.Add(new MCurrencyList("12", "无党派人士"));
            list.Add(new MCurrencyList("13", "群众"));       
            return list;
        }
        /// <summary>
        /// 文化程度
        /// </summary>
        /// <returns></returns>
        public List<MCurrencyList> GetCultureLevelTypeList()
        {
            // Codes "01" to "08" are added in rising order, and "99" covers anything else. A
            // stored value outside the set simply misses in the lookup tables built from this
            // list.
            List<MCurrencyList> list = new List<MCurrencyList>();
            list.Add(new MCurrencyList("01", "小学"));
            list.Add(new MCurrencyList("02", "初中"));
            list.Add(new MCurrencyList("03", "高中"));
            list.Add(new MCurrencyList("04", "中专"));
            list.Add(new MCurrencyList("05", "大专"));
            list.Add(new MCurrencyList("06", "本科"));
            list.Add(new MCurrencyList("07", "硕士"));
            list.Add(new MCurrencyList("08", "博士"));
            list.Add(new MCurrencyList("99", "其他"));
            return list;
        }
        /// <summary>
        /// 籍贯地
        /// </summary>
        /// <returns></returns>
        public List<MCurrencyList> GetSourceArea()
        {
            // Area codes are six characters but not all digits: entries such as "6105S2" and
            // "6101S1" contain a letter. int.Parse fails on them, so DataHandle.ToInt returns 0
            // and DataHandle.ToIDString returns its default; handle these IDs only as strings.
            List<MCurrencyList> list = new List<MCurrencyList>();
            list.Add(new MCurrencyList("610100", "西安市"));
            list.Add(new MCurrencyList("610101", "西安市市辖区"));
            list.Add(new MCurrencyList("610102", "新城区"));
            list.Add(new MCurrencyList("610103", "碑林区"));
            list.Add(new MCurrencyList("610104", "莲湖区"));
            list.Add(new MCurrencyList("610111", "灞河新区（含灞桥区）"));
            list.Add(new MCurrencyList("610112", "未央区"));
            list.Add(new MCurrencyList("610113", "雁塔区"));
            list.Add(new MCurrencyList("610114", "阎良区"));
            list.Add(new MCurrencyList("610115", "临潼区"));
            list.Add(new MCurrencyList("610116", "长安区"));
            list.Add(new MCurrencyList("610117", "曲江临潼新区"));
            list.Add(new MCurrencyList("610122", "蓝田县"));
            list.Add(new MCurrencyList("610124", "周至县"));
            list.Add(new MCurrencyList("610125", "鄠邑区"));
            list.Add(new MCurrencyList("610126", "高陵区"));
            list.Add(new MCurrencyList("610201", "铜川市市辖区"));
            list.Add(new MCurrencyList("610202", "王益区"));
            list.Add(new MCurrencyList("610203", "印台区"));
            list.Add(new MCurrencyList("610204", "耀州区"));
            list.Add(new MCurrencyList("610222", "宜君县"));
            list.Add(new MCurrencyList("610301", "宝鸡市市辖区"));
            list.Add(new MCurrencyList("610302", "渭滨区"));
            list.Add(new MCurrencyList("610303", "金台区"));
            list.Add(new MCurrencyList("610304", "陈仓区"));
            list.Add(new MCurrencyList("610322", "凤翔县"));
            list.Add(new MCurrencyList("610323", "岐山县"));
            list.Add(new MCurrencyList("610324", "扶风县"));
            list.Add(new MCurrencyList("610326", "眉县"));
            list.Add(new MCurrencyList("610327", "陇县"));
            list.Add(new MCurrencyList("610328", "千阳县"));
            list.Add(new MCurrencyList("610329", "麟游县"));
            list.Add(new MCurrencyList("610330", "凤县"));
            list.Add(new MCurrencyList("610331", "太白县"));
            list.Add(new MCurrencyList("610400", "咸阳市"));
            list.Add(new MCurrencyList("610401", "咸阳市市辖区"));
            list.Add(new MCurrencyList("610402", "秦都区"));
            list.Add(new MCurrencyList("610404", "渭城区"));
            list.Add(new MCurrencyList("610422", "三原县"));
            list.Add(new MCurrencyList("610423", "泾阳县"));
            list.Add(new MCurrencyList("610424", "乾县"));
            list.Add(new MCurrencyList("610425", "礼泉县"));
            list.Add(new MCurrencyList("610426", "永寿县"));
            list.Add(new MCurrencyList("610428", "长武县"));
            list.Add(new MCurrencyList("610429", "旬邑县"));
            list.Add(new MCurrencyList("610430", "淳化县"));
            list.Add(new MCurrencyList("610431", "武功县"));
            list.Add(new MCurrencyList("610481", "兴平市"));
            list.Add(new MCurrencyList("610482", "大西安文体功能区"));
            list.Add(new MCurrencyList("610483", "彬州市"));
            list.Add(new MCurrencyList("610500", "渭南市"));
            list.Add(new MCurrencyList("610501", "渭南市市辖区"));
            list.Add(new MCurrencyList("610502", "临渭区"));
            list.Add(new MCurrencyList("610521", "华县"));
            list.Add(new MCurrencyList("610522", "潼关县"));
            list.Add(new MCurrencyList("610523", "大荔县"));
            list.Add(new MCurrencyList("610524", "合阳县"));
            list.Add(new MCurrencyList("610525", "澄城县"));
            list.Add(new MCurrencyList("610526", "蒲城县"));
            list.Add(new MCurrencyList("610527", "白水县"));
            list.Add(new MCurrencyList("610528", "富平县"));
            list.Add(new MCurrencyList("610582", "华阴市"));
            list.Add(new MCurrencyList("6105S2", "华山风景区"));
            list.Add(new MCurrencyList("6105S3", "渭南市-高新区"));
            list.Add(new MCurrencyList("610601", "延安市市辖区"));
            // Added after "610601", so even within one city the entries are not in code order.
            list.Add(new MCurrencyList("610600", "延安市"));
            list.Add(new MCurrencyList("610602", "宝塔区"));
            list.Add(new MCurrencyList("610621", "延长县"));
            list.Add(new MCurrencyList("610622", "延川县"));
            list.Add(new MCurrencyList("610623", "子长县"));
            list.Add(new MCurrencyList("610624", "安塞县"));
            list.Add(new MCurrencyList("610625", "志丹县"));
            list.Add(new MCurrencyList("610626", "吴旗县"));
            list.Add(new MCurrencyList("610627", "甘泉县"));
            list.Add(new MCurrencyList("610628", "富县"));
            list.Add(new MCurrencyList("610629", "洛川县"));
            list.Add(new MCurrencyList("610630", "宜川县"));
            list.Add(new MCurrencyList("610631", "黄龙县"));
            list.Add(new MCurrencyList("610632", "黄陵县"));
            list.Add(new MCurrencyList("610700", "汉中市"));
            list.Add(new MCurrencyList("610701", "汉中市市辖区"));
            list.Add(new MCurrencyList("610702", "汉台区"));
            list.Add(new MCurrencyList("610721", "南郑县"));
            list.Add(new MCurrencyList("610722", "城固县"));
            list.Add(new MCurrencyList("610723", "洋县"));
            list.Add(new MCurrencyList("610724", "西乡县"));
            list.Add(new MCurrencyList("610725", "勉县"));
            list.Add(new MCurrencyList("610726", "宁强县"));
            list.Add(new MCurrencyList("610727", "略阳县"));
            list.Add(new MCurrencyList("610728", "镇巴县"));
            list.Add(new MCurrencyList("610729", "留坝县"));
            list.Add(new MCurrencyList("610730", "佛坪县"));
            list.Add(new MCurrencyList("610800", "榆林市"));
            list.Add(new MCurrencyList("610801", "榆林市市辖区"));
            list.Add(new MCurrencyList("610802", "榆阳区"));
            list.Add(new MCurrencyList("610823", "横山县"));
            list.Add(new MCurrencyList("610824", "靖边县"));
            list.Add(new MCurrencyList("610825", "定边县"));
            list.Add(new MCurrencyList("610826", "绥德县"));
            list.Add(new MCurrencyList("610827", "米脂县"));
            list.Add(new MCurrencyList("610828", "佳县"));
            list.Add(new MCurrencyList("610829", "吴堡县"));
            list.Add(new MCurrencyList("610830", "清涧县"));
            list.Add(new MCurrencyList("610831", "子洲县"));
            list.Add(new MCurrencyList("6108S1", "榆林市-高新区"));
            list.Add(new MCurrencyList("6108S2", "榆林市-榆神工业区"));
            list.Add(new MCurrencyList("6108S3", "榆林市-榆横工业区"));
            list.Add(new MCurrencyList("610900", "安康市"));
            list.Add(new MCurrencyList("610901", "安康市市辖区"));
            list.Add(new MCurrencyList("610902", "汉滨区"));
            list.Add(new MCurrencyList("610921", "汉阴县"));
            list.Add(new MCurrencyList("610922", "石泉县"));
            list.Add(new MCurrencyList("610923", "宁陕县"));
            list.Add(new MCurrencyList("610924", "紫阳县"));
            list.Add(new MCurrencyList("610925", "岚皋县"));
            list.Add(new MCurrencyList("610926", "平利县"));
            list.Add(new MCurrencyList("610927", "镇坪县"));
            list.Add(new MCurrencyList("610928", "旬阳县"));
            list.Add(new MCurrencyList("610929", "白河县"));
            list.Add(new MCurrencyList("610940", "安康市-高新区"));
            list.Add(new MCurrencyList("6109S2", "安康市-瀛湖示范区"));
            list.Add(new MCurrencyList("6109S3", "安康市-恒口示范区"));
            list.Add(new MCurrencyList("611000", "商洛市"));
            list.Add(new MCurrencyList("611001", "商洛市市辖区"));
            list.Add(new MCurrencyList("611002", "商州区"));
            list.Add(new MCurrencyList("611003", "洛南县"));
            list.Add(new MCurrencyList("611022", "丹凤县"));
            list.Add(new MCurrencyList("611023", "商南县"));
            list.Add(new MCurrencyList("611024", "山阳县"));
            list.Add(new MCurrencyList("611025", "镇安县"));
            list.Add(new MCurrencyList("611026", "柞水县"));
            list.Add(new MCurrencyList("6110S1", "商洛高新区"));
            // From here the entries no longer follow code order; for example, "610581" comes after
            // "611000". A caller that needs sorted output must sort the list itself.
            list.Add(new MCurrencyList("617000", "西咸新区"));
            list.Add(new MCurrencyList("6101S1", "能源金贸区"));
            list.Add(new MCurrencyList("610581", "韩城市"));
            list.Add(new MCurrencyList("617101", "杨凌示范区"));
            list.Add(new MCurrencyList("618101", "神木市"));
            list.Add(new MCurrencyList("618201", "府谷县"));
            list.Add(new MCurrencyList("610131", "经开区"));
            list.Add(new MCurrencyList("6101S2", "空港新城"));
            list.Add(new MCurrencyList("6101S3", "沣东新城"));
            list.Add(new MCurrencyList("6101S4", "秦汉新城"));
            list.Add(new MCurrencyList("6101S5", "沣西新城"));
            list.Add(new MCurrencyList("6101S6", "泾河新城"));
            list.Add(new MCurrencyList("610180", "西安市-高新区"));
            list.Add(new MCurrencyList("610181", "曲江新区"));
            list.Add(new MCurrencyList("610182", "浐灞生态区"));
            list.Add(new MCurrencyList("610183", "国际港务区"));
            list.Add(new MCurrencyList("610184", "航天基地"));
            // Same name as the "610482" entry above. An ID-to-Name table holds both codes, but
            // MCurrencyListToHashtableName keeps only this later one, so that name maps to
            // "610185".
            list.Add(new MCurrencyList("610185", "大西安文体功能区"));
            list.Add(new MCurrencyList("610186", "大兴未央区"));
            list.Add(new MCurrencyList("610187", "汉长安城特区"));
            list.Add(new MCurrencyList("610188", "曲江大明宫遗址区"));
            list.Add(new MCurrencyList("610189", "大兴新区"));
            list.Add(new MCurrencyList("6102S1", "铜川市-新区"));
            list.Add(new MCurrencyList("6102S2", "耀州窑文化基地"));
            list.Add(new MCurrencyList("610340", "宝鸡市-高新区"));
            list.Add(new MCurrencyList("6103S2", "宝鸡市-蟠龙新区"));
            list.Add(new MCurrencyList("6103S3", "宝鸡市-蔡家坡经开区"));
            return list;
        }
        /// <summary>
        /// 单位类型
        /// </summary>
        /// <returns></returns>
        public List<MCurrencyList> GetCorpList()
        {
            // Three-digit codes; in the data, a round code such as "140" is followed by narrower
            // kinds such as "141", "142", "143" and "149". Nothing in the code links them, so
            // looking up "141" returns only its own name and never its group.
            List<MCurrencyList> list = new List<MCurrencyList>();
            list.Add(new MCurrencyList("100", "内资企业"));
            list.Add(new MCurrencyList("110", "国有企业"));
            list.Add(new MCurrencyList("120", "集体企业"));
            list.Add(new MCurrencyList("130", "股份合作企业"));
            list.Add(new MCurrencyList("140", "联营企业"));
            list.Add(new MCurrencyList("141", "国有联营企业"));
            list.Add(new MCurrencyList("142", "集体联营企业"));
            list.Add(new MCurrencyList("143", "国有与集体联营企业"));
            list.Add(new MCurrencyList("149", "其他联营企业"));
            list.Add(new MCurrencyList("150", "有限责任公司"));
            list.Add(new MCurrencyList("151", "国有独资公司"));
            list.Add(new MCurrencyList("159", "其他有限责任公司"));
            list.Add(new MCurrencyList("160", "股份有限公司"));
            list.Add(new MCurrencyList("170", "私营企业"));
            list.Add(new MCurrencyList("171", "私营独资企业"));
            list.Add(new MCurrencyList("172", "私营合伙企业"));
            list.Add(new MCurrencyList("173", "私营有限责任公司"));
            list.Add(new MCurrencyList("174", "私营股份有限公司"));
            list.Add(new MCurrencyList("190", "其他企业"));
            list.Add(new MCurrencyList("200", "港、澳、台商投资企业"));
            list.Add(new MCurrencyList("210", "港合资经营企业（港或澳、台资）"));
            list.Add(new MCurrencyList("220", "合作经营企业（港或澳、台资）"));
            list.Add(new MCurrencyList("230", "港、澳、台商独资经营企业"));
            list.Add(new MCurrencyList("240", "港、澳、台商投资股份有限公司"));
            list.Add(new MCurrencyList("290", "其他港、澳、台商投资企业"));
            list.Add(new MCurrencyList("300", "外商投资企业"));
            list.Add(new MCurrencyList("310", "中外合资经营企业"));
            list.Add(new MCurrencyList("320", "中外合作经营企业"));
            list.Add(new MCurrencyList("330", "外资企业"));
            list.Add(new MCurrencyList("340", "外商投资股份有限公司"));
            list.Add(new MCurrencyList("390", "其他外商投资企业"));
            list.Add(new MCurrencyList("810", "军队单位"));
            return list;
        }
        
        /// <summary>
        /// 工程监理类别
        /// </summary>
        /// <returns></returns>
        public List<MCurrencyList> GetWorkTypeListJL()
        {
            // Supervision staff categories: "1001" to "1007", "1024" and "1099". Because "1099"
            // carries a different name here, looking up this list's "1099" name in a Name-to-ID
            // table built from GetmanageTypeList finds nothing.
            List<MCurrencyList> list = new List<MCurrencyList>();
            list.Add(new MCurrencyList("1001", "总监理工程师"));
            list.Add(new MCurrencyList("1002", "副总监理工程师"));
            list.Add(new MCurrencyList("1003", "安全监理工程师"));
            list.Add(new MCurrencyList("1004", "专业监理工程师"));
            list.Add(new MCurrencyList("1005", "监理工程师"));
            list.Add(new MCurrencyList("1006", "监理员"));
            list.Add(new MCurrencyList("1007", "监理安全员"));
            list.Add(new MCurrencyList("1024", "总监理工程师代表")); 
            list.Add(new MCurrencyList("1099", "其它-管理人员"));
            return list;
        }

        /// <summary>
        /// 建设单位人员类别
        /// </summary>
        /// <returns></returns>
        public List<MCurrencyList> GetWorkTypeListJS()
        {
            // Five categories, "1008" to "1012". "1012" also appears in GetWorkTypeListSG, so the
            // same code is offered for both unit types.
            List<MCurrencyList> list = new List<MCurrencyList>();
            list.Add(new MCurrencyList("1008", "项目总工程师"));
            list.Add(new MCurrencyList("1009", "项目经理"));
            list.Add(new MCurrencyList("1010", "工程经理"));
            list.Add(new MCurrencyList("1011", "项目技术负责人"));
            list.Add(new MCurrencyList("1012", "项目工程师"));
            return list;
        }

        /// <summary>
        /// 施工单位人员类别
        /// </summary>
        /// <returns></returns>
        public List<MCurrencyList> GetWorkTypeListSG()
        {
            // Starts with "1012" and then "1009", so list order here is not code order. It leaves
            // out "1008", "1010", "1011", "1024", "1031", "1032" and "1099".
            List<MCurrencyList> list = new List<MCurrencyList>();
            list.Add(new MCurrencyList("1012", "项目工程师"));
            list.Add(new MCurrencyList("1009", "项目经理"));
            list.Add(new MCurrencyList("1013", "项目管理员"));
            list.Add(new MCurrencyList("1014", "项目副经理"));
            list.Add(new MCurrencyList("1015", "项目总监"));
            list.Add(new MCurrencyList("1016", "施工员"));
            list.Add(new MCurrencyList("1017", "质量员"));
            list.Add(new MCurrencyList("1018", "安全员"));
            list.Add(new MCurrencyList("1019", "标准员"));
            list.Add(new MCurrencyList("1020", "材料员"));
            list.Add(new MCurrencyList("1021", "机械员"));
            list.Add(new MCurrencyList("1022", "劳务员"));
            list.Add(new MCurrencyList("1023", "资料员"));
            list.Add(new MCurrencyList("1025", "测量员"));
            list.Add(new MCurrencyList("1026", "试验员"));
            list.Add(new MCurrencyList("1027", "造价员"));
            list.Add(new MCurrencyList("1028", "质量负责人"));
            list.Add(new MCurrencyList("1029", "安全负责人"));
            list.Add(new MCurrencyList("1030", "技术负责人"));
            return list;
        }

        /// <summary>
        /// 其他单位人员类别
        /// </summary>
        /// <returns></returns>
        public List<MCurrencyList> GetWorkTypeListOther()
        {
            // Mixes codes also in GetWorkTypeListSG ("1009", "1022", "1018", "1030") with "1031"
            // and "1032", which no other per-unit list returns. It ends with "1099", named as in
            // GetWorkTypeListJL.
            List<MCurrencyList> list = new List<MCurrencyList>();
            list.Add(new MCurrencyList("1009", "项目经理"));
            list.Add(new MCurrencyList("1022", "劳务员"));
            list.Add(new MCurrencyList("1018", "安全员"));
            list.Add(new MCurrencyList("1030", "技术负责人"));
            list.Add(new MCurrencyList("1031", "生产经理"));
            list.Add(new MCurrencyList("1032", "物资材料工程师"));
            list.Add(new MCurrencyList("1099", "其它-管理人员"));
            return list;
        }

    }
}
