using System;

namespace LANNETRA.Model
{
	/// <summary>
    /// Car_team:实体类(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    [Serializable]
    public partial class Car_team
    {
        /// <summary>
        /// The car-rally entry form for one crew. Fields ending in 1 belong to the first crew
        /// member, fields ending in 2 to the second, and fields ending in 3 to the third contact
        /// with the relation field. The vehicle data sits between them. The birth dates are
        /// non-null DateTime values, so an unfilled date reads as DateTime.MinValue, not null. sex1
        /// uses 1 for male and 0 for female, so an unset value reads as female. The blood types are
        /// int codes whose values are not given here. The class is marked Serializable, so renaming
        /// or retyping a field changes the serialized form. The class is partial, so members may
        /// also be declared elsewhere.
        /// </summary>
        public Car_team()
        { }
		#region Model
				/// <summary>
        /// 团队car_id
        /// </summary>		
		public int car_team_id { get; set; }
        /// <summary>
        /// 活动车队ID
        /// </summary>		
		public int active_id { get; set; }
        /// <summary>
        /// user_id
        /// </summary>		
		public int user_id { get; set; }
        /// <summary>
        /// 领队姓名
        /// </summary>		
		public string user_name { get; set; }
        /// <summary>
        /// 车队名称
        /// </summary>		
		public string team_name { get; set; }
        /// <summary>
        /// 联系电话
        /// </summary>		
		public string telephone { get; set; }
        /// <summary>
        /// 邮箱
        /// </summary>		
		public string mail { get; set; }
        /// <summary>
        /// 地址
        /// </summary>		
		public string address { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>		
		public string name1 { get; set; }
        /// <summary>
        /// 血型
        /// </summary>		
		public int blood_type1 { get; set; }
        /// <summary>
        /// 性别 1男  0女
        /// </summary>		
		public int sex1 { get; set; }
        /// <summary>
        /// 出生年月
        /// </summary>		
		public DateTime date_birth1 { get; set; }
        /// <summary>
        /// 出生地
        /// </summary>		
		public string place_birth1 { get; set; }
        /// <summary>
        /// 健康情况
        /// </summary>		
		public string healthy1 { get; set; }
        /// <summary>
        /// 身份证
        /// </summary>		
		public string id_card_no1 { get; set; }
        /// <summary>
        /// 职业
        /// </summary>		
		public string occupation1 { get; set; }
        /// <summary>
        /// 护照
        /// </summary>		
		public string passport_no1 { get; set; }
        /// <summary>
        /// 国籍
        /// </summary>		
		public string nationality1 { get; set; }
        /// <summary>
        /// 有效驾驶证
        /// </summary>		
		public string driver_license1 { get; set; }
        /// <summary>
        /// 赛车资格
        /// </summary>		
		public string racing_license1 { get; set; }
        /// <summary>
        /// 手机
        /// </summary>		
		public string mobile1 { get; set; }
        /// <summary>
        /// 电子邮箱
        /// </summary>		
		public string mail1 { get; set; }
        /// <summary>
        /// 地址
        /// </summary>		
		public string address1 { get; set; }
        /// <summary>
        /// 图片
        /// </summary>		
		public string image1 { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>		
		public string name2 { get; set; }
        /// <summary>
        /// 血型
        /// </summary>		
		public int blood_type2 { get; set; }
        /// <summary>
        /// 性别
        /// </summary>		
		public int sex2 { get; set; }
        /// <summary>
        /// 出生年月
        /// </summary>		
		public DateTime date_birth2 { get; set; }
        /// <summary>
        /// 出生地
        /// </summary>		
		public string place_birth2 { get; set; }
        /// <summary>
        /// 健康情况
        /// </summary>		
		public string healthy2 { get; set; }
        /// <summary>
        /// 身份证
        /// </summary>		
		public string id_card_no2 { get; set; }
        /// <summary>
        /// 职业
        /// </summary>		
		public string occupation2 { get; set; }
        /// <summary>
        /// 护照
        /// </summary>		
		public string passport_no2 { get; set; }
        /// <summary>
        /// 国籍
        /// </summary>		
		public string nationality2 { get; set; }
        /// <summary>
        /// 有效驾驶证
        /// </summary>		
		public string driver_license2 { get; set; }
        /// <summary>
        /// 赛车资格
        /// </summary>		
		public string racing_license2 { get; set; }
        /// <summary>
        /// 手机
        /// </summary>		
		public string mobile2 { get; set; }
        /// <summary>
        /// 电子邮箱
        /// </summary>		
		public string mail2 { get; set; }
        /// <summary>
        /// 地址
        /// </summary>		
		public string address2 { get; set; }
        /// <summary>
        /// 图片
        /// </summary>		
		public string image2 { get; set; }
        /// <summary>
        /// 制造厂
        /// </summary>		
		public string manufacturer { get; set; }
        /// <summary>
        /// 车型
        /// </summary>		
		public string car_type { get; set; }
        /// <summary>
        /// 颜色
        /// </summary>		
		public string color { get; set; }
        /// <summary>
        /// 发动机号
        /// </summary>		
		public string engine_no { get; set; }
        /// <summary>
        /// 保险号
        /// </summary>		
		public string insurance_no { get; set; }
        /// <summary>
        /// 行驶证编号
        /// </summary>		
		public string drive_no { get; set; }
        /// <summary>
        /// 排气量
        /// </summary>		
		public string exhaust { get; set; }
        /// <summary>
        /// 参赛组与车组别
        /// </summary>		
		public string groups { get; set; }
        /// <summary>
        /// 车架编号
        /// </summary>		
		public string chassis_no { get; set; }
        /// <summary>
        /// 车牌号
        /// </summary>		
		public string person_no { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>		
		public string name3 { get; set; }
        /// <summary>
        /// 关系
        /// </summary>		
		public string relation { get; set; }
        /// <summary>
        /// 联系电话
        /// </summary>		
		public string telephone3 { get; set; }
        /// <summary>
        /// 手机
        /// </summary>		
		public string mobile3 { get; set; }
		#endregion
	}
}
