namespace LANNETRA.Model
{
    /// <summary>
    /// One row of the product ranking. RankNo, cur_point and Differ_count are plain ints, so a
    /// missing value reads as 0, which for Differ_count also means the rank did not change.
    /// </summary>
    public class ActiveLists
    {
        /// <summary>
        /// 商品排行
        /// </summary>
        public int product_no { get; set; }
        /// <summary>
        /// 名次
        /// </summary>
        public int RankNo { get; set; }
        /// <summary>
        /// 缩略图
        /// </summary>
        public string small_imgurl { get; set; }
        /// <summary>
        /// 企业
        /// </summary>
        public string company { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string product_name { get; set; }
        /// <summary>
        /// 当前的点赞数
        /// </summary>
        public int cur_point { get; set; }
        /// <summary>
        /// 与上次排名相差的名次 负数减小  正数增加 0不变
        /// </summary>
        public int Differ_count { get; set; }
        /// <summary>
        /// 人或单位
        /// </summary>
        public string author_name { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string remark { get; set; }
        /// <summary>
        /// 1 商家 2个人
        /// </summary>
        public int author_type { get; set; }
        /// <summary>
        /// 1大众  2专业组
        /// </summary>
        public int group_com_type { get; set; }
        /// <summary>
        /// The parameterless constructor sets nothing, so every string starts as null and every int
        /// as 0.
        /// </summary>
        public ActiveLists()
        { }
    }
}
