/*
 * Wraps a single user ID, which is zero until set.
 */
namespace LANNETRA.Model
{
    public class UserTokenInfo
    {
        public int user_id { get; set; }
        public UserTokenInfo()
        { }
    }
}
