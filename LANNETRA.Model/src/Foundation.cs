using System;

namespace LANNETRA.Model
{
    /// <summary>
    /// A charity fund that runs between begin_time and end_time.
    /// </summary>
    public class Foundation
    {
        /// <summary>
        /// 基金ID
        /// </summary>
        public int fund_id { get; set; }
        /// <summary>
        /// 基金名称
        /// </summary>
        public string fund_name { get; set; }
        /// <summary>
        /// 基金描述
        /// </summary>
        public string fund_desc { get; set; }
        /// <summary>
        /// 基金图片
        /// </summary>
        public string fund_img { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime begin_time { get; set; }       
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime end_time { get; set; }
        /// <summary>
        /// Both times are non-null and read as DateTime.MinValue when unset.
        /// </summary>
        public Foundation()
        { }
    }
    
}
