using System;

namespace LANNETRA.Model
{
    /// <summary>
    /// Full activity record. The time windows are nullable, so an activity may lack an enrollment
    /// window altogether.
    /// </summary>
    public class ActivityModel
    {
        /// <summary>
        /// 活动ID
        /// </summary>
        public int active_id { get; set; }
        /// <summary>
        /// 活动名称
        /// </summary>
        public string active_name { get; set; }
        /// <summary>
        /// 活动子名称
        /// </summary>
        public string sub_name { get; set; }
        /// <summary>
        /// 活动类型
        /// </summary>
        public int active_type { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? create_time { get; set; }
        /// <summary>
        /// 活动开始时间
        /// </summary>
        public DateTime? active_begin_time { get; set; }
        /// <summary>
        /// 活动结束时间
        /// </summary>
        public DateTime? active_end_time { get; set; }
        /// <summary>
        /// 报名开始时间
        /// </summary>
        public DateTime? enroll_begin_time { get; set; }
        /// <summary>
        /// 报名结束时间
        /// </summary>
        public DateTime? enroll_end_time { get; set; }
        /// <summary>
        /// 团体报名人数
        /// </summary>
        public int? group_enroll_amt { get; set; }
        /// <summary>
        /// 个人报名人数
        /// </summary>
        public int? personal_enroll_amt { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime? last_update_time { get; set; }
        /// <summary>
        /// 活动地点
        /// </summary>
        public string active_place { get; set; }
        /// <summary>
        /// 单位 可多个 用逗号风格
        /// </summary>
        public string unit_id_list { get; set; }
        /// <summary>
        /// 上级活动
        /// </summary>
        public int? up_active_id { get; set; }
        /// <summary>
        /// 关键字
        /// </summary>
        public string active_keyword { get; set; }
        /// <summary>
        /// 活动介绍
        /// </summary>
        public string active_info { get; set; }
        /// <summary>
        /// 活动宣传图片
        /// </summary>
        public string img_path { get; set; }
        /// <summary>
        /// 删除标志
        /// </summary>
        public int del_flag { get; set; }
        /// <summary>
        /// 活动说明文档
        /// </summary>
        public string active_text_path { get; set; }
        /// <summary>
        /// 1个人  2集体
        /// </summary>
        public int enroll_type { get; set; }
        /// <summary>
        /// 活动类型名称
        /// </summary>
        public string dict_desc { get; set; }
        /// <summary>
        /// out_http carries no comment in the code, and its meaning is not stated here.
        /// </summary>
        public string out_http { get; set; }
        /// <summary>
        /// del_flag and enroll_type are non-null ints that default to 0. enroll_type is 1 for
        /// individual and 2 for group, so 0 means unset. unit_id_list holds several ids in one
        /// comma-separated string, for example "3,7". up_active_id links to the parent activity and
        /// is null when there is none.
        /// </summary>
        public ActivityModel()
        { }
    }
}
