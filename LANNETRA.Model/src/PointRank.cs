/*
 * Carries a points leaderboard: the caller's own rank, nickname and points, plus a list of ranked
 * entries.
 */
using System.Collections.Generic;

namespace LANNETRA.Model
{
    public class PointRank
    {
        public int rank { get; set; }
        public string nick_name { get; set; }
        public int point { get; set; }
        public PointRank()
        { }
    }



    /// <summary>
    /// 排行榜
    /// </summary>
    public class PointRankResult
    {
        /// <summary>
        /// 我的排名
        /// </summary>
        public int my_rank { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        public string my_nick_name { get; set; }
        /// <summary>
        /// 我的积分
        /// </summary>
        public int my_point { get; set; }
        /// <summary>
        /// Each entry pairs a rank with a nickname and points; the list is null until set.
        /// </summary>
        public List<PointRank> rank_list { get; set; }

    }
}
