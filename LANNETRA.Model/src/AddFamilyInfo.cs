using System.Collections.Generic;

namespace LANNETRA.Model
{
    /// <summary>
    /// Input for adding a family. user_id is the submitter, and child lists the children together
    /// with their relationship codes.
    /// </summary>
    public class AddFamilyInfo
    {
        /// <summary>
        /// 家庭名称
        /// </summary>
        public string family_name { get; set; }
        /// <summary>
        /// 亲戚姓名
        /// </summary>
        public string relatives_name { get; set; }
        /// <summary>
        /// 公司
        /// </summary>
        public int company { get; set; }
        /// <summary>
        /// 名次
        /// </summary>
        public int RankNo { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 活动图片
        /// </summary>
        public string active_imgurl { get; set; }
        /// <summary>
        /// 缩略图
        /// </summary>
        public string small_imgurl { get; set; }
        /// <summary>
        /// 提交人
        /// </summary>
        public int user_id { get; set; }
        /// <summary>
        /// 孩子名
        /// </summary>
        public List<AddChile> child { get; set; }
        /// <summary>
        /// child starts as null, so callers must handle a family sent without children.
        /// </summary>
        public AddFamilyInfo()
        { }
    }

    /// <summary>
    /// One child in the submission form. children_sex and relationship are int codes whose values
    /// are not given here.
    /// </summary>
    public class AddChile
    {
        /// <summary>
        /// 小孩姓名
        /// </summary>
        public string children_name { get; set; }
        /// <summary>
        /// 小孩性别
        /// </summary>
        public int children_sex { get; set; }
        /// <summary>
        /// 小孩年龄
        /// </summary>
        public int children_age { get; set; }
        /// <summary>
        /// 与主选手关系
        /// </summary>
        public int relationship { get; set; }
        /// <summary>
        /// The ints default to 0, so an unset age reads as 0.
        /// </summary>
        public AddChile()
        { }
    }
}
