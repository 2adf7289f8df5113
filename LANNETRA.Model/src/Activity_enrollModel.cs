using System;

namespace LANNETRA.Model
{
    /// <summary>
    /// One enrollment, keyed by activity and user, plus a team.
    /// </summary>
    public class Activity_enrollModel
    {
        /// <summary>
        /// 活动ID
        /// </summary>
        public int active_id { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public int user_id { get; set; }
        /// <summary>
        /// 团队ID
        /// </summary>
        public int team_id { get; set; }
        /// <summary>
        /// 报名时间
        /// </summary>
        public DateTime enroll_time { get; set; }
        /// <summary>
        /// 报名人数
        /// </summary>
        public int enroll_amt { get; set; }
        /// <summary>
        /// 报名状态
        /// </summary>
        public int enroll_status { get; set; }
        /// <summary>
        /// team_id defaults to 0, and enroll_time defaults to DateTime.MinValue until it is set.
        /// </summary>
        public Activity_enrollModel()
        { }
    }
}
