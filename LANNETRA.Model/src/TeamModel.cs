using System;

namespace LANNETRA.Model
{
	/// <summary>
	/// team model
	/// </summary>
	[Serializable]
	public partial class TeamModel
	{
		/// <summary>
		/// A team row with explicit backing fields, and create_time here is non-null.
		/// </summary>
		public TeamModel()
		{}
		#region Model
		private int _team_id;
		private int _active_id;
		private string _team_name;
		private string _create_man;
		private string _phone;
		/// <summary>
		/// An unset value reads as DateTime.MinValue, while Team keeps this field nullable.
		/// </summary>
		private DateTime _create_time;
		/// <summary>
		/// team_info is free text with no length limit enforced here.
		/// </summary>
		private string _team_info;
		/// <summary>
		/// 团队ID
		/// </summary>
		public int team_id
		{
			set{ _team_id=value;}
			get{return _team_id;}
		}
		/// <summary>
		/// 活动ID
		/// </summary>
		public int active_id
		{
			set{ _active_id=value;}
			get{return _active_id;}
		}
		/// <summary>
		/// 团队名称
		/// </summary>
		public string team_name
		{
			set{ _team_name=value;}
			get{return _team_name;}
		}
		/// <summary>
		/// 报名人
		/// </summary>
		public string create_man
		{
			set{ _create_man=value;}
			get{return _create_man;}
		}
		/// <summary>
		/// 手机号
		/// </summary>
		public string phone
		{
			set{ _phone=value;}
			get{return _phone;}
		}
		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTime create_time
		{
			set{ _create_time=value;}
			get{return _create_time;}
		}
		/// <summary>
		/// 团队信息
		/// </summary>
		public string team_info
		{
			set{ _team_info=value;}
			get{return _team_info;}
		}
		#endregion Model

	}
}
