namespace LANNETRA.Model
{
    /// <summary>
    /// The activity and team facts a user took part in. group_type uses the same codes as Team.
    /// </summary>
    public class PartInfo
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
        /// 团体报名数
        /// </summary>
        public int group_enroll_amt { get; set; }
        /// <summary>
        /// 团队名称
        /// </summary>
        public string team_name { get; set; }
        /// <summary>
        /// 团队组别
        /// </summary>
        public int group_type { get; set; }
        /// <summary>
        /// 比赛组别
        /// </summary>
        public int competition_type { get; set; }
        /// <summary>
        /// The ints default to 0.
        /// </summary>
        public PartInfo()
        { }
    }
}
