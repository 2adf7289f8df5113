/*
 * Holds an openid plus access and refresh token strings, null until set.
 */
namespace LANNETRA.Model
{
    public class WechatUserToken
    {
        public string openid { get; set; }
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public WechatUserToken()
        { }
    }
}
