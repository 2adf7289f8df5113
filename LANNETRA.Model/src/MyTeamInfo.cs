using System;
using System.Collections.Generic;

namespace LANNETRA.Model
{
    /// <summary>
    /// One team together with its members.
    /// </summary>
    public class MyTeamInfo
    {
        /// <summary>
        /// The team key.
        /// </summary>
        public int team_id { get; set; }
        /// <summary>
        /// 团队名称
        /// </summary>
        public string team_name { get; set; }
        /// <summary>
        /// 活动类型
        /// </summary>
        public int active_type { get; set; }
        /// <summary>
        /// 活动开始时间
        /// </summary>
        public DateTime active_begin_time { get; set; }
        /// <summary>
        /// 活动结束时间
        /// </summary>
        public DateTime active_end_time { get; set; }
        /// <summary>
        /// 活动地点
        /// </summary>
        public string active_place { get; set; }
        /// <summary>
        /// UserList starts as null because the constructor does not set it.
        /// </summary>
        public List<BaseUserInfo> UserList { get; set; } 
        /// <summary>
        /// 活动图片路径
        /// </summary>
        public string img_path { get; set; }
        /// <summary>
        /// The constructor sets nothing.
        /// </summary>
        public MyTeamInfo()
        { }
    }


    /// <summary>
    /// One enrollment as shown to the user, with the fields joined from the activity, the
    /// enrollment and the team. The activity times are non-null, while enrollment times may be
    /// null. name holds the team name, not a person's name. enroll_status is an int code whose
    /// values are not given here.
    /// </summary>
    public class MyEnroll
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
        /// car_team_id links this row to a Car_team entry and is 0 when there is no crew.
        /// </summary>
        public int car_team_id { get; set; }
        /// <summary>
        /// Every field stays at its default.
        /// </summary>
        public MyEnroll()
        { }
    }

    /// <summary>
    /// The detail of one enrollment, together with the team leader and the user's own identity and
    /// contact data.
    /// </summary>
    public class MyEnrollInfo
    {
        /// <summary>
        /// The number of people enrolled.
        /// </summary>
        public int enroll_amt { get; set; }
        /// <summary>
        /// The status code for the enrollment.
        /// </summary>
        public int enroll_status { get; set; }
        /// <summary>
        /// 活动名称
        /// </summary>
        public string active_name { get; set; }
        /// <summary>
        /// 活动类型
        /// </summary>
        public int active_type { get; set; }
        /// <summary>
        /// 活动开始时间
        /// </summary>
        public DateTime active_begin_time { get; set; }
        /// <summary>
        /// 活动结束时间
        /// </summary>
        public DateTime active_end_time { get; set; }
        /// <summary>
        /// 活动地点
        /// </summary>
        public string active_place { get; set; }
        /// <summary>
        /// 活动子名称
        /// </summary>
        public string sub_name { get; set; }
        /// <summary>
        /// 团队名称
        /// </summary>
        public string team_name { get; set; }
        /// <summary>
        /// 领队姓名
        /// </summary>
        public string create_man { get; set; }
        /// <summary>
        /// 领队手机
        /// </summary>
        public string phone { get; set; }
        /// <summary>
        /// 用户姓名
        /// </summary>
        public string user_name { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public int? sex { get; set; }
        /// <summary>
        /// 证件号码
        /// </summary>
        public string identity_no { get; set; }
        /// <summary>
        /// 用户手机号
        /// </summary>
        public string userPhone { get; set; }
        /// <summary>
        /// 活动图片路径
        /// </summary>
        public string img_path { get; set; }
        /// <summary>
        /// sex may be null, while the activity times default to DateTime.MinValue.
        /// </summary>
        public MyEnrollInfo()
        { }
    }
}
