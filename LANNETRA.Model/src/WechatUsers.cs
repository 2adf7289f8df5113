using System;

namespace LANNETRA.Model
{
	/// <summary>
	/// wechat_users model
	/// </summary>
	[Serializable]
	public partial class WechatUsers
	{
		/// <summary>
		/// A social-login profile that links an openid to the internal user_id.
		/// </summary>
		public WechatUsers()
		{}
		#region Model
		/// <summary>
		/// openid identifies the follower for one application, while unionid can tie accounts
		/// across applications.
		/// </summary>
		private string _openid;
		/// <summary>
		/// user_id is 0 until the profile is bound to an internal account.
		/// </summary>
		private int _user_id;
		private string _nickname;
		private string _headimgurl;
		/// <summary>
		/// sex is a non-null int code, so an unset value reads as 0.
		/// </summary>
		private int _sex;
		private string _city;
		private string _country;
		private string _province;
		private string _unionid;
		/// <summary>
		/// Only subscribe_time is nullable, which allows a record for a user who has never
		/// subscribed.
		/// </summary>
		private DateTime? _subscribe_time;
		/// <summary>
		/// 关注者
		/// </summary>
		public string openid
		{
			set{ _openid=value;}
			get{return _openid;}
		}
		/// <summary>
		/// user_id
		/// </summary>
		public int user_id
		{
			set{ _user_id=value;}
			get{return _user_id;}
		}
		/// <summary>
		/// 昵称
		/// </summary>
		public string nickname
		{
			set{ _nickname=value;}
			get{return _nickname;}
		}
		/// <summary>
		/// 头像
		/// </summary>
		public string headimgurl
		{
			set{ _headimgurl=value;}
			get{return _headimgurl;}
		}
		/// <summary>
		/// 性别
		/// </summary>
		public int sex
		{
			set{ _sex=value;}
			get{return _sex;}
		}
		/// <summary>
		/// 城市
		/// </summary>
		public string city
		{
			set{ _city=value;}
			get{return _city;}
		}
		/// <summary>
		/// 国家名
		/// </summary>
		public string country
		{
			set{ _country=value;}
			get{return _country;}
		}
		/// <summary>
		/// 省份
		/// </summary>
		public string province
		{
			set{ _province=value;}
			get{return _province;}
		}
		/// <summary>
		/// unionid
		/// </summary>
		public string unionid
		{
			set{ _unionid=value;}
			get{return _unionid;}
		}
		/// <summary>
		/// This stays null when no subscription time is known.
		/// </summary>
		public DateTime? subscribe_time
		{
			set{ _subscribe_time=value;}
			get{return _subscribe_time;}
		}
		#endregion Model

	}
}
