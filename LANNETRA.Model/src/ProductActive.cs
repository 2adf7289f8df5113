using System;

namespace LANNETRA.Model
{
    /// <summary>
    /// A product entry as stored. Every number and date is nullable, so a missing column stays null
    /// instead of becoming 0.
    /// </summary>
    public class ProductActive
    {
        /// <summary>
        /// 名次
        /// </summary>
        public int? RankNo { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int? product_id { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public int? product_no { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string product_name { get; set; }
        /// <summary>
        /// 当前计数
        /// </summary>
        public int? cur_point { get; set; }
        /// <summary>
        /// 活动图片
        /// </summary>
        public string active_imgurl { get; set; }
        /// <summary>
        /// 缩略图
        /// </summary>
        public string small_imgurl { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string remark { get; set; }
        /// <summary>
        /// 增加记录时间
        /// </summary>
        public DateTime? create_time { get; set; }
        /// <summary>
        /// 1 商家 2个人
        /// </summary>
        public int? author_type { get; set; }
        /// <summary>
        /// 1大众  2专业组
        /// </summary>
        public int? group_com_type { get; set; }
        /// <summary>
        /// 企业
        /// </summary>
        public string company { get; set; }
        /// <summary>
        /// 人或单位
        /// </summary>
        public string author_name { get; set; }
        /// <summary>
        /// Code that copies these values into ActiveLists, whose matching fields are non-null ints,
        /// has to decide what a null becomes, for example cur_point null becoming 0.
        /// </summary>
        public ProductActive()
        { }
    }
}
