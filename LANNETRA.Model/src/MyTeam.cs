using System;

namespace LANNETRA.Model
{
    /// <summary>
    /// A summary of one team the user belongs to, joined with its activity.
    /// </summary>
    public class MyTeam
    {
        /// <summary>
        /// 团队ID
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
        /// 活动图片路径
        /// </summary>
        public string img_path { get; set; }
        /// <summary>
        /// The activity times read as DateTime.MinValue when unset.
        /// </summary>
        public MyTeam()
        { }
    }
}
