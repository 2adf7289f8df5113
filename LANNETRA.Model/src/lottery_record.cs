using System;

namespace LANNETRA.Model
{
	/// <summary>
	/// lottery_record model
	/// </summary>
	[Serializable]
	public partial class lottery_record
	{
		/// <summary>
		/// Draw-chance ledger entry. record_type 0 adds chances and 1 removes them, so a default
		/// object means an addition.
		/// </summary>
		public lottery_record()
		{}
		#region Model
		/// <summary>
		/// The backing fields hold the values directly, and the properties add no checks.
		/// </summary>
		private int _user_id;
		private DateTime _operating_time;
		private int _active_id;
		/// <summary>
		/// times is the number of draw chances available.
		/// </summary>
		private int _times;
		private int _record_type;
		/// <summary>
		/// use_id
		/// </summary>
		public int user_id
		{
			set{ _user_id=value;}
			get{return _user_id;}
		}
		/// <summary>
		/// 抽奖时间
		/// </summary>
		public DateTime operating_time
		{
			set{ _operating_time=value;}
			get{return _operating_time;}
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
		/// 可用抽奖次数
		/// </summary>
		public int times
		{
			// The setter accepts any int, including negative ones.
			set{ _times=value;}
			get{return _times;}
		}
		/// <summary>
		/// 操作类型 0增加 1减少
		/// </summary>
		public int record_type
		{
			// Only 0 and 1 are described, and nothing here rejects other values.
			set{ _record_type=value;}
			get{return _record_type;}
		}
		#endregion Model

	}
}
