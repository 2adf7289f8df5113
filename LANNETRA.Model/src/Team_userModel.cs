using System;

namespace LANNETRA.Model
{
	/// <summary>
	/// team_user 个体model
	/// </summary>
	[Serializable]
	public partial class Team_userModel
	{
		/// <summary>
		/// One member of a team, keyed by team_id and user_id together.
		/// </summary>
		public Team_userModel()
		{}
		#region Model
		private int _team_id;
		private int _user_id;
		private string _user_name;
		private int _sex;
		/// <summary>
		/// identity_type is an int code, and identity_no is read according to it.
		/// </summary>
		private int _identity_type;
		private string _identity_no;
		private string _phone;
		private string _email;
		private string _country;
		private string _province;
		private string _city;
		private string _cloth_size;
		/// <summary>
		/// add_service is an int whose codes are not given here, and it defaults to 0.
		/// </summary>
		private int _add_service;
		/// <summary>
		/// The member image path starts as null.
		/// </summary>
		private string _img_path;
		/// <summary>
		/// 团队ID
		/// </summary>
		public int team_id
		{
			set{ _team_id=value;}
			get{return _team_id;}
		}
		/// <summary>
		/// 个人ID
		/// </summary>
		public int user_id
		{
			set{ _user_id=value;}
			get{return _user_id;}
		}
		/// <summary>
		/// 姓名
		/// </summary>
		public string user_name
		{
			set{ _user_name=value;}
			get{return _user_name;}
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
		/// 证件类型
		/// </summary>
		public int identity_type
		{
			set{ _identity_type=value;}
			get{return _identity_type;}
		}
		/// <summary>
		/// 证件号码
		/// </summary>
		public string identity_no
		{
			set{ _identity_no=value;}
			get{return _identity_no;}
		}
		/// <summary>
		/// 移动电话
		/// </summary>
		public string phone
		{
			set{ _phone=value;}
			get{return _phone;}
		}
		/// <summary>
		/// 电子邮件
		/// </summary>
		public string email
		{
			set{ _email=value;}
			get{return _email;}
		}
		/// <summary>
		/// 国籍
		/// </summary>
		public string country
		{
			set{ _country=value;}
			get{return _country;}
		}
		/// <summary>
		/// 省
		/// </summary>
		public string province
		{
			set{ _province=value;}
			get{return _province;}
		}
		/// <summary>
		/// 市
		/// </summary>
		public string city
		{
			set{ _city=value;}
			get{return _city;}
		}
		/// <summary>
		/// 服装尺寸
		/// </summary>
		public string cloth_size
		{
			set{ _cloth_size=value;}
			get{return _cloth_size;}
		}
		/// <summary>
		/// 附加服务
		/// </summary>
		public int add_service
		{
			set{ _add_service=value;}
			get{return _add_service;}
		}
		/// <summary>
		/// 图片路径
		/// </summary>
		public string img_path
		{
			set{ _img_path=value;}
			get{return _img_path;}
		}
		#endregion Model

    }
}
