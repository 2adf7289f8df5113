using System;
using System.Collections.Generic;

namespace LANNETRA.Model
{
    /// <summary>
    /// A user's car-activity enrollment row, with the same fields as MyEnroll apart from
    /// car_team_id.
    /// </summary>
    public class MyCarEnroll
    {
        /// <summary>
        /// 活动名称
        /// </summary>
        public string active_name { get; set; }
        /// <summary>
        /// 活动类型
        /// </summary>
        public int active_type { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime active_begin_time { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime active_end_time { get; set; }
        /// <summary>
        /// 地点
        /// </summary>
        public string active_place { get; set; }
       
        /// <summary>
        /// 团队名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 报名状态
        /// </summary>
        public int enroll_status { get; set; }
        /// <summary>
        /// 活动ID
        /// </summary>
        public int active_id { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public int user_id { get; set; }
        /// <summary>
        /// 活动子名称
        /// </summary>
        public string sub_name { get; set; }
        /// <summary>
        /// 团体报名数
        /// </summary>
        public int group_enroll_amt { get; set; }
        /// <summary>
        /// 预约开始时间
        /// </summary>
        public DateTime? enroll_begin_time { get; set; }
        /// <summary>
        /// 预约结束时间
        /// </summary>
        public DateTime? enroll_end_time { get; set; }
        /// <summary>
        /// 活动图片路径
        /// </summary>
        public string img_path { get; set; }
        /// <summary>
        /// 活动类型名
        /// </summary>
        public string dict_desc { get; set; }
        /// <summary>
        /// 团队ID
        /// </summary>
        public int team_id { get; set; }
        /// <summary>
        /// 报名时间
        /// </summary>
        public DateTime? enroll_time { get; set; }
        /// <summary>
        /// enroll_time and the enrollment window are nullable, while the activity times are not.
        /// </summary>
        public MyCarEnroll()
        { }
    }


    /// <summary>
    /// A wrapper holding a list of MyEnroll rows, despite the name MyandMyCarEnroll.
    /// </summary>
    public class MyandMyCarEnroll 
    {
    
        /// <summary>
        /// Mylist starts as null because the class has no constructor that sets it.
        /// </summary>
        public List<MyEnroll> Mylist { get; set; }
    }

}
