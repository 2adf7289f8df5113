using System;

namespace LANNETRA.Model
{
	/// <summary>
	/// activity_enroll model
	/// </summary>
	[Serializable]
	public partial class activity_enroll
	{
		/// <summary>
		/// An enrollment row with the same fields as Activity_enrollModel, written with explicit
		/// backing fields.
		/// </summary>
		public activity_enroll()
		{}
		#region Model
		private int _active_id;
		private int _user_id;
		private int _team_id;
		/// <summary>
		/// This field is non-null and reads as DateTime.MinValue until it is set.
		/// </summary>
		private DateTime _enroll_time;
		private int _enroll_amt;
		private int _enroll_status;
		/// <summary>
		/// 活动ID
		/// </summary>
		public int active_id
		{
			set{ _active_id=value;}
			get{return _active_id;}
		}
		/// <summary>
		/// 用户ID
		/// </summary>
		public int user_id
		{
			set{ _user_id=value;}
			get{return _user_id;}
		}
		/// <summary>
		/// 团队ID
		/// </summary>
		public int team_id
		{
			set{ _team_id=value;}
			get{return _team_id;}
		}
		/// <summary>
		/// 报名时间
		/// </summary>
		public DateTime enroll_time
		{
			set{ _enroll_time=value;}
			get{return _enroll_time;}
		}
		/// <summary>
		/// 报名人数
		/// </summary>
		public int enroll_amt
		{
			set{ _enroll_amt=value;}
			// enroll_amt is the enrolled head count, and nothing here limits its range.
			get{return _enroll_amt;}
		}
		/// <summary>
		/// 报名状态
		/// </summary>
		public int enroll_status
		{
			set{ _enroll_status=value;}
			get{return _enroll_status;}
		}
		#endregion Model

	}
}
