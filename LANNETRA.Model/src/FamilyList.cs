using System.Collections.Generic;

namespace LANNETRA.Model
{
    /// <summary>
    /// A family together with a nested list of Family rows.
    /// </summary>
    public class FamilyList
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
        /// 家庭列表
        /// </summary>
        public List<Family> family_list { get; set; }
        /// <summary>
        /// family_list starts as null.
        /// </summary>
        public FamilyList()
        { }
    }
}
