using System;

namespace LANNETRA.Model
{
	/// <summary>
    /// Main_users:实体类(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    [Serializable]
    public partial class Main_users
    {
        /// <summary>
        /// A user account. Most fields are nullable, so a partly filled profile keeps nulls instead
        /// of zeros.
        /// </summary>
        public Main_users()
        { }
		#region Model
		/// <summary>
		/// user_id is the key that other records use to point at this account.
		/// </summary>
		public int user_id { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>		
		public string user_name { get; set; }
        /// <summary>
        /// 密码
        /// </summary>		
		public string passwd { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>		
		public string nickname { get; set; }
        /// <summary>
        /// 性别
        /// </summary>		
		public int? sex { get; set; }
        /// <summary>
        /// 生日
        /// </summary>		
		public DateTime? birthday { get; set; }
        /// <summary>
        /// 移动电话
        /// </summary>		
		public string phone { get; set; }
        /// <summary>
        /// 电子邮件
        /// </summary>		
		public string email { get; set; }
        /// <summary>
        /// 国籍
        /// </summary>		
		public string country { get; set; }
        /// <summary>
        /// 省
        /// </summary>		
		public string province { get; set; }
        /// <summary>
        /// 市
        /// </summary>		
		public string city { get; set; }
        /// <summary>
        /// 积分
        /// </summary>		
		public int? cur_point { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>		
		public string name { get; set; }
        /// <summary>
        /// 证件类型
        /// </summary>		
		public int? identity_type { get; set; }
        /// <summary>
        /// 证件号码
        /// </summary>		
		public string identity_no { get; set; }
        /// <summary>
        /// 头像
        /// </summary>		
		public string headimgurl { get; set; }
        /// <summary>
        /// 所属单位
        /// </summary>		
		public int? unit_name { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>		
		public DateTime? create_time { get; set; }
        /// <summary>
        /// 用户级别：1游客用户
        /// </summary>		
		public int? user_level { get; set; }
		#endregion Model
	}
}
