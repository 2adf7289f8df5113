using System;

namespace LANNETRA.Model
{
	/// <summary>
	/// user_active_win model
	/// </summary>
	[Serializable]
	public partial class user_active_win
	{
		/// <summary>
		/// One prize a user won in an activity, along with the delivery contact details.
		/// </summary>
		public user_active_win()
		{}
		#region Model
		private int _user_id;
		private int _active_id;
		private string _prize_name;
		private DateTime _win_time;
		private string _user_name;
		private string _phone;
		private string _address;
		private string _remark;
		private int _win_id;
		/// <summary>
		/// 自动ID
		/// </summary>
		public int win_id
		{
			// This value is assigned when the row is stored, so callers do not set it on insert.
			set{ _win_id=value;}
			get{return _win_id;}
		}

		/// <summary>
		/// 得奖者
		/// </summary>
		public int user_id
		{
			set{ _user_id=value;}
			get{return _user_id;}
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
		/// 卡片名称
		/// </summary>
		public string prize_name
		{
			// prize_name holds the name of the card or prize that was won.
			set{ _prize_name=value;}
			get{return _prize_name;}
		}
		/// <summary>
		/// 获得时间
		/// </summary>
		public DateTime win_time
		{
			// win_time is non-null and reads as DateTime.MinValue until it is set.
			set{ _win_time=value;}
			get{return _win_time;}
		}
		/// <summary>
		/// 获得姓名
		/// </summary>
		public string user_name
		{
			// user_name, phone and address are the recipient details, and each starts as null.
			set{ _user_name=value;}
			get{return _user_name;}
		}
		/// <summary>
		/// 获得电话
		/// </summary>
		public string phone
		{
			set{ _phone=value;}
			get{return _phone;}
		}
		/// <summary>
		/// 获得地址
		/// </summary>
		public string address
		{
			set{ _address=value;}
			get{return _address;}
		}
		/// <summary>
		/// 备注
		/// </summary>
		public string remark
		{
			set{ _remark=value;}
			get{return _remark;}
		}
		#endregion Model

	}
}
