using System;

namespace LANNETRA.Model
{
    /// <summary>
    /// A team in an activity. group_type is 1 for public and 2 for professional.
    /// </summary>
    public class Team
    {
        /// <summary>
        /// 团队ID
        /// </summary>
        public int team_id { get; set; }
        /// <summary>
        /// 活动ID
        /// </summary>
        public int active_id { get; set; }
        /// <summary>
        /// 团队名称
        /// </summary>
        public string team_name { get; set; }
        /// <summary>
        /// 报名人
        /// </summary>
        public string create_man { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string phone { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? create_time { get; set; }
        /// <summary>
        /// 团队信息
        /// </summary>
        public string team_info { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public int? user_id { get; set; }
        /// <summary>
        /// 活动图片路径
        /// </summary>
        public string img_path { get; set; }
        /// <summary>
        /// 1大众  2专业组
        /// </summary>
        public int group_type { get; set; }
        /// <summary>
        /// competition_type
        /// </summary>
        public int competition_type { get; set; }
        /// <summary>
        /// user_id is nullable, and create_time stays null until it is set.
        /// </summary>
        public Team()
        { }
    }
}
