namespace LANNETRA.Model
{
    /// <summary>
    /// Input for adding an entry to an activity. author_type and group_com_type take the same codes
    /// as in ActiveLists: 1 or 2, with 0 meaning unset.
    /// </summary>
    public class AddActiveInfo
    {
        /// <summary>
        /// 活动ID
        /// </summary>
        public int active_id { get; set; }
        /// <summary>
        /// 活动图片
        /// </summary>
        public string active_imgurl { get; set; }
        /// <summary>
        /// 公司
        /// </summary>
        public string company { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string remark { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string author_name { get; set; }
        /// <summary>
        /// 1 商家 2个人
        /// </summary>
        public int author_type { get; set; }
        /// <summary>
        /// 1大众  2专业组
        /// </summary>
        public int group_com_type { get; set; }
        /// <summary>
        /// All fields start at their defaults, so an unset active_id reads as 0.
        /// </summary>
        public AddActiveInfo()
        { }
    }
}
