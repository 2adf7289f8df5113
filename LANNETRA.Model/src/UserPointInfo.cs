/*
 * Carries a user's current points and two day counts, with a list of time and city entries whose
 * type separates single from continuous participation.
 */
using System.Collections.Generic;

namespace LANNETRA.Model
{
    public class UserPointInfo
    {
        public int cur_point { get; set; }
        public int days { get; set; }
        public int sumdays { get; set; }
        /// <summary>
        /// Null until the caller assigns it.
        /// </summary>
        public List<TimeOfCity> timecity { get; set; }
    }

 public class TimeOfCity
    {
     /// <summary>
     /// 时间
     /// </summary>
     public string time { get; set; }
        /// <summary>
        /// 地点
        /// </summary>
     public string city { get; set; }
        /// <summary>
        /// 类型 0 1次参与 1 连续
        /// </summary>
     public int type { get; set; }
        
    }
}
