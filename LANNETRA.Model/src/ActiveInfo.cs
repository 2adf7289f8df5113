/*
 * Groups the activity type list and the activity place list in one object.
 */
using System.Collections.Generic;

namespace LANNETRA.Model
{
    public class ActiveInfo
    {
        /// <summary>
        /// 活动类型
        /// </summary>
        public List<ActiveType> type { get; set; }
        /// <summary>
        /// 活动地点
        /// </summary>
        public List<ActivePlace> place { get; set; }
        /// <summary>
        /// Leaves both lists null.
        /// </summary>
        public ActiveInfo()
        { }
    }
}
