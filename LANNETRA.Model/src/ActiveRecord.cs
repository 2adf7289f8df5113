using System.Collections.Generic;

namespace LANNETRA.Model
{
    /// <summary>
    /// One dated entry. record_time is kept as a string, and record_type is 1 for a check-in, 2 for
    /// a granted draw chance and 3 for a draw.
    /// </summary>
    public class ActiveRecord
    {
        /// <summary>
        /// 日期
        /// </summary>
        public string record_time { get; set; }
        /// <summary>
        /// 1签到记录 2获得抽奖次数3抽奖记录
        /// </summary>
        public int? record_type { get; set; }
        /// <summary>
        /// record_type starts as null when nothing sets it.
        /// </summary>
        public ActiveRecord()
        { }
    }

    /// <summary>
    /// 签到model
    /// </summary>
    public class SignModel
    {
        /// <summary>
        /// 1正常签到 2是否首次签到成功
        /// </summary>
        public int IsFirstSign { get; set; }
        /// <summary>
        /// 抽奖次数
        /// </summary>
        public int LotteryCount { get; set; }
        /// <summary>
        /// 签到列表
        /// </summary>
        public List<ActiveRecord> list { get; set; }
        /// <summary>
        /// list starts as null. IsFirstSign is 1 for a normal check-in and 2 for the first
        /// successful one.
        /// </summary>
        public SignModel()
        { }
    }
    
}
