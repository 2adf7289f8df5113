using System;

namespace LANNETRA.Model
{
    /// <summary>
    /// Log entry for a single like change. point_type is 1 or -1, and cur_point is the total after
    /// change_point was applied. For example, 10 plus 1 gives 11.
    /// </summary>
    public class ProductPointRecord
    {
        /// <summary>
        /// id
        /// </summary>
        public int point_id { get; set; }
        /// <summary>
        /// 活动ID
        /// </summary>
        public int? active_id { get; set; }
        /// <summary>
        /// 产品ID
        /// </summary>
        public int? product_id { get; set; }
        /// <summary>
        /// 记录时间
        /// </summary>
        public DateTime record_time { get; set; }
        /// <summary>
        /// 变化的计数
        /// </summary>
        public int change_point { get; set; }
        /// <summary>
        /// 增加计数后的当前计数
        /// </summary>
        public int cur_point { get; set; }
        /// <summary>
        /// 1点赞 -1 取消点赞
        /// </summary>
        public int point_type { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string memo { get; set; }
        /// <summary>
        /// active_id and product_id are nullable, while the counts default to 0.
        /// </summary>
        public ProductPointRecord()
        { }
    }
}
