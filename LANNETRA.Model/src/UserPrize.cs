/*
 * Records a user's prize for an activity: who won, when, which prize, and the winner's identity
 * number and phone.
 */
using System;

namespace LANNETRA.Model
{
    public class UserPrize
    {
        public int active_id { get; set; }
        public int user_id { get; set; }
        public string name { get; set; }
        public DateTime win_time { get; set; }
        public int prize_id { get; set; }
        public string identity_no { get; set; }
        public string phone { get; set; }
        public UserPrize()
        { }
    }
}
