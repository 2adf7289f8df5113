using System;

namespace LANNETRA.Model
{
    /// <summary>
    /// A list item for one activity. The begin and end times are required here, but the enrollment
    /// times may be null.
    /// </summary>
    public class ActiveList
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
        /// 活动图片路径
        /// </summary>
        public string img_path { get; set; }
        /// <summary>
        /// 活动地点
        /// </summary>
        public string active_place { get; set; }
        /// <summary>
        /// 活动开始时间
        /// </summary>
        public DateTime active_begin_time { get; set; }
        /// <summary>
        /// 活动结束时间
        /// </summary>
        public DateTime active_end_time { get; set; }
        /// <summary>
        /// 报名结束时间
        /// </summary>
        public DateTime? enroll_end_time { get; set; }
        /// <summary>
        /// 活动倒计时天数
        /// </summary>
        public int? day { get; set; }
        /// <summary>
        /// 活动类型名称
        /// </summary>
        public string dict_desc { get; set; }
        /// <summary>
        /// 报名开始时间
        /// </summary>
        public DateTime? enroll_begin_time { get; set; }
        /// <summary>
        /// day is nullable and holds the countdown in days. A null day means it was not computed.
        /// </summary>
        public ActiveList()
        { }
    }
}
