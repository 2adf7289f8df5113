using System.Collections.Generic;

namespace LANNETRA.Model
{
    /// <summary>
    /// Reply wrapping a status code, a message and a list of orders.
    /// </summary>
    public class orderListShow
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public int code { get; set; }
        /// <summary>
        /// 提示
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 记录集合
        /// </summary>
        public List<ordersModel> list { get; set; }
        /// <summary>
        /// list starts as null, not as an empty list, so readers must check it before iterating.
        /// </summary>
        public orderListShow()
        { }
    }
}
