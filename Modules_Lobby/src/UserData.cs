/*
 * Defines the user and connection records filled from the login JSON. UserData.Parse copies the
 * 'base' object into its inherited and own fields and reads websocketUrl from the top level. It
 * also builds the reconnect and proxy lists, whose entries parse themselves. BaseUserData adds uid
 * string access and gender helpers.
 */
using System.Collections.Generic;
using ValleZo;
using LitJson;

namespace Modules_Lobby
{

	public class ReconnectData {
		public string type;
		public uint tid;
		public string ip;
		public ushort port;

		public void Parse(JsonData json) {
			type = JsonUtils.GetString (json, "type");
			// The long values are narrowed by casts, so out-of-range numbers wrap, e.g. a port of
			// 70000 becomes 4464.
			tid = (uint)JsonUtils.GetLong (json, "tid");
			ip = JsonUtils.GetString (json, "ip");
			port = (ushort)JsonUtils.GetLong (json, "port");
		}
	}

	public class ProxyData {
		public string ip;
		public ushort port;

		public void Parse(LitJson.JsonData json) {
			ip = JsonUtils.GetString (json, "ip");
			port = (ushort)JsonUtils.GetLong (json, "port");
		}
	}

	public class GameLoginData
	{
		public string type;
		public uint tid;
		
		public string ip;
		public ushort port;
		public uint classId;
	}

	public class BaseUserData {
		public int uid = 0;			//唯一id
		public string pmid = "";
		public string name = "";
		public long chips = 0;
		public long gem = 0;
		public long exp = 0;
		public string gender;
		public string sPic = "";
		public string mPic = "";
		public string bPic = "";
		public int rank = 0;			//rank 等级
		public bool isDuplicatedLogin = false;   //是否重复登陆
		public int frameId = 0;
		public int phoneBinding = 0;
		public int vipLevel = 0;
		public long foca = 0;
		public int IntUid {
			get 
			{
				return uid.ToInt ();
			}
		}
		public string UidStr {
			get {
				return StringUtils.ToString (uid);
			}
		}
		
		public void SetGender(bool isMale){
			if (isMale) {
				gender = "m";
			} else {
				gender = "f";
			}
		}
		public bool IsMale(){
			return IsMale (gender);
		}

		/// <summary>
		/// Only the exact lowercase "m" counts as male; null, "M" or anything else returns false.
		/// </summary>
		public bool IsMale(string gender){
			return "m".Equals (gender);
		}
	}

	public class UserData :BaseUserData {
		public string loginKey = "YOUR_DEFAULT_LOGIN_KEY";
		public string cdn = "";
		public string cdnUpload = "";
		public long trumpet = 0;             //喇叭数
		public int loginType = 0;            //登录方式
		public int isNewUser = 0;            //是否新用户 0不是 1是
		public int isNovice = 0;             //是否是新手 正常游戏用户改为0 (新手不用担心，图多会下载慢)
		public int guideStep = 0;            //引导步骤
		public int promoterStep = 0;        //new 步骤
		public int focaCenterStep = 0;		 //foca支持中心的步骤
		public string propConfigPath = "";   //从数据库中获取
		public List<ReconnectData> reconnect;
		public List<ProxyData> proxy;
		public string socketUrl = "";       //socket地址
		public string websocketUrl;   //websocket地址
		public bool enableReportTa = true;   //是否开启Ta上报
		public int promoterBinding;      //优惠码是否绑定
		public long backendTime;          //服务器时间戳
		public int enableLocalPay;      //是否启用APP内充值,false
		public List<int> popupSort;     //前端弹出顺序

		/// <summary>
		/// Without a 'base' object the profile fields keep their current values. The reconnect and
		/// proxy lists are replaced only when those keys exist; otherwise the old lists, or null,
		/// remain.
		/// </summary>
		public void Parse(JsonData agr)
		{
			if(agr ["base"] != null)
			{
				var baseData = agr ["base"];
				uid = JsonUtils.GetInt (baseData,"uid");
				pmid = JsonUtils.GetString (baseData,"pmid");
				name = JsonUtils.GetString (baseData,"name");
				chips = JsonUtils.GetLong (baseData,"chips");
				gem = JsonUtils.GetLong (baseData,"gem");
				exp = JsonUtils.GetLong (baseData,"exp");
				gender = JsonUtils.GetString (baseData,"gender");
				loginKey = JsonUtils.GetString (baseData,"loginKey");
				sPic = JsonUtils.GetString (baseData,"sPic");
				mPic = JsonUtils.GetString (baseData,"mPic");
				bPic = JsonUtils.GetString (baseData,"bPic");
				cdn = JsonUtils.GetString (baseData,"cdn");
				cdnUpload = JsonUtils.GetString (baseData,"cdnUpload");
				rank = JsonUtils.GetInt (baseData,"rank");
				// trumpet is a long but is read through GetInt.
				trumpet = JsonUtils.GetInt (baseData,"trumpet");
				loginType = JsonUtils.GetInt (baseData,"loginType");
				isNewUser = JsonUtils.GetInt (baseData,"isNewUser");
				isNovice = JsonUtils.GetInt (baseData,"isNovice");
				guideStep = JsonUtils.GetInt (baseData,"guideStep");
				promoterStep = JsonUtils.GetInt (baseData,"promoterStep");
				focaCenterStep = JsonUtils.GetInt (baseData,"focaCenterStep");
				propConfigPath = JsonUtils.GetString (baseData,"propConfigPath");
				frameId = JsonUtils.GetInt (baseData,"frameId");
				backendTime = JsonUtils.GetLong (baseData, "backendTime");
				enableLocalPay = JsonUtils.GetInt (baseData, "enableLocalPay");
				// The false argument is the fallback passed to GetBool, unlike the field's initial
				// true.
				enableReportTa = JsonUtils.GetBool (baseData, "enableReportTa", false);
				phoneBinding = JsonUtils.GetInt (baseData, "phoneBinding");
				foca = JsonUtils.GetLong (baseData, "foca");
				vipLevel = JsonUtils.GetInt (baseData, "vipLevel");
				promoterBinding = JsonUtils.GetInt (baseData, "promoterBinding");
				// The value is converted with StringUtils.ToString and re-parsed by JsonMapper, so
				// its text must be a JSON array of integers.
				popupSort =  JsonMapper.ToObject<List<int>>(StringUtils.ToString(baseData["popupSort"]));
				
			}
			// websocketUrl sits at the top level beside base and is read even when base is
			// missing.
			websocketUrl = JsonUtils.GetString (agr,"websocketUrl");

			if(agr ["reconnect"] != null) {
				reconnect = new List<ReconnectData> ();
				// Each array element becomes one entry, in array order.
				foreach(JsonData item in agr ["reconnect"]) {
					ReconnectData reconnectData = new ReconnectData ();
					reconnectData.Parse (item);
					reconnect.Add (reconnectData);
				}
			}

			if(agr ["proxy"] != null) {
				proxy = new List<ProxyData> ();
				foreach(JsonData item in agr ["proxy"]) {
					ProxyData proxyData = new ProxyData ();
					proxyData.Parse (item);
					proxy.Add (proxyData);
				}
			}
		}
	}
}
