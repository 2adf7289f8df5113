using System.Collections.Generic;

namespace LANNETRA.Model
{
    /// <summary>
    /// A family entry with its vote rank. company is an int here, whereas the product models hold
    /// it as a string.
    /// </summary>
    public class FamilyInfo
    {
        /// <summary>
        /// 活动图片
        /// </summary>
        public string active_imgurl { get; set; }
        /// <summary>
        /// 家庭ID
        /// </summary>
        public int Family_id { get; set; }
        /// <summary>
        /// 当前投票数
        /// </summary>
        public int cur_vote_cnt { get; set; }
        /// <summary>
        /// 名次
        /// </summary>
        public int RankNo { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 孩子名称
        /// </summary>
        public List<Child> ChildName { get; set; }
        /// <summary>
        /// 公司
        /// </summary>
        public int company { get; set; }
        /// <summary>
        /// 家庭名称
        /// </summary>
        public string family_name { get; set; }
        /// <summary>
        /// 与上次排名相差的名次 负数减小  正数增加 0不变
        /// </summary>
        public int Differ_count { get; set; }
        /// <summary>
        /// Differ_count uses the sign rule from ActiveLists: negative means the rank fell, positive
        /// means it rose, and 0 means no change. ChildName starts as null.
        /// </summary>
        public FamilyInfo()
        { }
    }

    /// <summary>
    /// A child, holding only a name.
    /// </summary>
    public class Child
    {
        /// <summary>
        /// 小孩姓名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Name starts as null.
        /// </summary>
        public Child()
        { }
    }
}
