namespace LANNETRA.Model
{
    /// <summary>
    /// A family row in the vote ranking.
    /// </summary>
    public class Family
    {
        /// <summary>
        /// 家庭ID
        /// </summary>
        public int family_id { get; set; }
        /// <summary>
        /// 名次
        /// </summary>
        public int RankNo { get; set; }
        /// <summary>
        /// 缩略图
        /// </summary>
        public string small_imgurl { get; set; }
        /// <summary>
        /// 公司
        /// </summary>
        public int company { get; set; }
        /// <summary>
        /// 家庭名称
        /// </summary>
        public string family_name { get; set; }
        /// <summary>
        /// 当前投票数
        /// </summary>
        public int cur_vote_cnt { get; set; }
        /// <summary>
        /// cur_vote_cnt and RankNo default to 0 until they are filled.
        /// </summary>
        public Family()
        { }
    }
}
