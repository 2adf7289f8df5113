namespace LANNETRA.Model
{
    /// <summary>
    /// The minimal team header: its name and the leader's contact details.
    /// </summary>
    public class BaseTeamInfo
    {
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
        /// Every field starts as null.
        /// </summary>
        public BaseTeamInfo()
        { }
    }
}
