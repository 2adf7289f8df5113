/*
 * Builds WeChat OAuth sign-in URLs, swaps the callback code for a user token, loads the user's
 * profile and signs JS-SDK page configs. The constructor reads the app settings once and decrypts
 * the secret. Every later method builds its URLs from those fields. The sign-in flow runs in
 * order: GetWechatRedirectUrlForActive sets the state cookie and returns the authorize URL. The
 * code from the callback goes to GetWechatUserToken. Its openid and access_token then feed
 * GetWechatUserInfo or GetWechatUserInfo_wzg. JsapiTicket is separate and takes its ticket and
 * clock from the Redis queue singleton.
 */
using LANNETRA.Model;
using LANNETRA.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.Specialized;
using System.Net;
using System.Configuration;
using System.Web;

namespace LANNETRA.FrontProxy
{
    public class WechatProxy:DBProxy
    {
        private static readonly Random rand = new Random();

        private string appid_mp = string.Empty;
        private string secret_mp = string.Empty;
        private string share_appid_mp = string.Empty;
        private string redirect_uri = string.Empty;
        private string wechat_open_host = string.Empty;
        private string wechat_api_host = string.Empty;

        public WechatProxy() : base()
        {
            this.appid_mp = ConfigurationManager.AppSettings["appid_mp"];
            this.share_appid_mp = ConfigurationManager.AppSettings["share_appid_mp"];
            // The secret is kept DES-encrypted in config and is decrypted here on each
            // construction, so only the plain value lives in the field.
            string encryptedSecretMP = ConfigurationManager.AppSettings["secret_mp"];
            this.secret_mp = SecurityHelper.DecryptWithDES(encryptedSecretMP);
            this.redirect_uri = ConfigurationManager.AppSettings["redirect_uri"];
            this.wechat_open_host = ConfigurationManager.AppSettings["wechat_open_host"];
            this.wechat_api_host = ConfigurationManager.AppSettings["wechat_api_host"];

            // Only appid_mp, redirect_uri and the decrypted secret are checked. share_appid_mp and
            // the two hosts may be null, and string.Format then writes them as empty text, so the
            // URLs start with the bare path.
            if (string.IsNullOrEmpty(this.appid_mp) || string.IsNullOrEmpty(this.redirect_uri) || string.IsNullOrEmpty(this.secret_mp))
                throw new Exception("missing configuration");
        }

        public string GetWechatRedirectUrlForActive(string urlStr)
        {
            // A new state for each sign-in, kept in a cookie; OAuth.aspx signs in only when the
            // callback carries the same state.
            string state = Guid.NewGuid().ToString("N");
            HttpContext.Current.Response.Cookies.Add(new HttpCookie("wechat_state", state));
            string scope = "snsapi_userinfo";
            // redirect_uri is URL-encoded as a whole, so its own query string (mypath) travels as
            // one parameter and returns intact on the callback. For example, mypath=%2fa is sent
            // as mypath%3d%252fa.
            return string.Format("{4}/connect/oauth2/authorize?appid={0}&redirect_uri={1}&response_type=code&scope={2}&state={3}#wechat_redirect", 
                this.appid_mp, 
                HttpUtility.UrlEncode(MakeQueryStringForActive(this.redirect_uri, urlStr)), 
                scope, 
                state, this.wechat_open_host);
        }

        public string MakeQueryStringForActive(string base_url, string urlStr)
        {
            NameValueCollection queryString = HttpUtility.ParseQueryString(string.Empty);
            if (!string.IsNullOrEmpty(urlStr))
            {
                queryString.Add("mypath", urlStr);
            }
            // Joins with "?" even when the query is empty, so an empty urlStr yields "base_url?"
            // with a trailing question mark. "/a" yields "base_url?mypath=%2fa".
            return string.Join("?", base_url, queryString.ToString());
        }

        public WechatUserToken GetWechatUserToken(string code)
        {
            WebClient wc = new WebClient();
            WechatUserToken wut = null;
            string url = string.Format("{3}/sns/oauth2/access_token?appid={0}&secret={1}&code={2}&grant_type=authorization_code", this.appid_mp, this.secret_mp, code, this.wechat_api_host);

            // A network or HTTP error makes DownloadString throw, and nothing here catches it. An
            // error reply in JSON lacks the token keys and falls through to null.
            var dicc = JsonConvert.DeserializeObject<Dictionary<string, object>>(wc.DownloadString(url));
            if (dicc.ContainsKey("openid") && dicc.ContainsKey("access_token") && dicc.ContainsKey("refresh_token"))
            {
                wut = new WechatUserToken();
                wut.openid = dicc["openid"].ToString();
                wut.access_token = dicc["access_token"].ToString();
                wut.refresh_token = dicc["refresh_token"].ToString();
            }

            // Null unless all three of openid, access_token and refresh_token were present.
            return wut;
        }

        public WechatUsers GetWechatUserInfo(string openid, string access_token)
        {
            WechatUsers wu = null;

            WebClient wc = new WebClient();
            string url = string.Format("{2}/sns/userinfo?access_token={0}&openid={1}&lang=zh_CN", access_token, openid, this.wechat_api_host);
            // Set to UTF-8 so non-ASCII nicknames and place names decode correctly.
            wc.Encoding = Encoding.GetEncoding("UTF-8");
            var dicc = JsonConvert.DeserializeObject<Dictionary<string, object>>(wc.DownloadString(url));

            // All eight keys must be present. If any one is missing, the whole profile is dropped
            // and null is returned.
            if (dicc.ContainsKey("openid") &&
                dicc.ContainsKey("nickname") &&
                dicc.ContainsKey("sex") &&
                dicc.ContainsKey("headimgurl") &&
                dicc.ContainsKey("province") &&
                dicc.ContainsKey("country") &&
                dicc.ContainsKey("unionid") &&
                dicc.ContainsKey("city"))
            {
                wu = new WechatUsers();

                wu.openid = dicc["openid"].ToString();
                wu.nickname = dicc["nickname"].ToString();
                // Json.NET reads JSON integers as long, which Convert.ToInt32 narrows.
                wu.sex = Convert.ToInt32(dicc["sex"]);
                wu.city = dicc["city"].ToString();
                wu.headimgurl = dicc["headimgurl"].ToString();
                // A URL longer than ten characters that ends in "/0" has that suffix replaced. For
                // example, ".../abc/0" becomes ".../abc/132". Shorter URLs are left as they are.
                if (wu.headimgurl.Length > 10 && wu.headimgurl.Substring(wu.headimgurl.Length - 2, 2) == "/0")
                {
                    wu.headimgurl = wu.headimgurl.Substring(0, wu.headimgurl.Length - 2) + "/132";
                }
                wu.province = dicc["province"].ToString();
                wu.country = dicc["country"].ToString();
                wu.unionid = dicc["unionid"].ToString();
            }
            return wu;
        }

        /// <summary>
        /// Unlike GetWechatUserInfo, this never returns null. It copies each key that is present
        /// and leaves the rest at their defaults: null strings and sex 0.
        /// </summary>
        public WechatUsers GetWechatUserInfo_wzg(string openid, string access_token)
        {
            WechatUsers wu = new WechatUsers();

            WebClient wc = new WebClient();
            string url = string.Format("{2}/sns/userinfo?access_token={0}&openid={1}&lang=zh_CN", access_token, openid, this.wechat_api_host);
            wc.Encoding = Encoding.GetEncoding("UTF-8");
            var dicc = JsonConvert.DeserializeObject<Dictionary<string, object>>(wc.DownloadString(url));

            if (dicc.ContainsKey("openid"))
            {
                wu.openid = dicc["openid"].ToString();
            }
            if (dicc.ContainsKey("nickname"))
            {
                wu.nickname = dicc["nickname"].ToString();
            }
            if (dicc.ContainsKey("sex"))
            {
                wu.sex = Convert.ToInt32(dicc["sex"]);
            }
            if (dicc.ContainsKey("headimgurl"))
            {
                wu.headimgurl = dicc["headimgurl"].ToString();
                if (wu.headimgurl.Length > 10 && wu.headimgurl.Substring(wu.headimgurl.Length - 2, 2) == "/0")
                {
                    wu.headimgurl = wu.headimgurl.Substring(0, wu.headimgurl.Length - 2) + "/132";
                }
            }
            if (dicc.ContainsKey("province"))
            {
                wu.province = dicc["province"].ToString();
            }
            if (dicc.ContainsKey("country"))
            {
                wu.country = dicc["country"].ToString();
            }
            if (dicc.ContainsKey("unionid"))
            {
                wu.unionid = dicc["unionid"].ToString();
            }
            if (dicc.ContainsKey("city"))
            {
                wu.city = dicc["city"].ToString();
            }
            return wu;
        }

        /// <summary>
        /// Same as MakeQueryStringForActive but with the parameter named "index", including the
        /// trailing "?" when qs_index is empty.
        /// </summary>
        public string MakeQueryString(string base_url, string qs_index)
        {
            NameValueCollection queryString = HttpUtility.ParseQueryString(string.Empty);
            if (!string.IsNullOrEmpty(qs_index))
            {
                queryString.Add("index", qs_index);
            }
            return string.Join("?", base_url, queryString.ToString());
        }

        public string JsapiTicket(string url)
        {
            RedisSMSStatusQueue redis_queue = RedisSMSStatusQueue.Instance;

            string wechat_jsapi_ticket = redis_queue.GetWechatJsapiTicket();
            // The ticket and timestamp both come from the Redis queue, so this needs that store
            // reachable.
            long timestamp = redis_queue.UnixTimeNow();
            // The lower bound keeps the nonce at least eight digits long. Random is static and
            // shared by every request thread, so it is used under a lock.
            int noncestr;
            lock (rand) noncestr = rand.Next(10000000, int.MaxValue);

            // The four fields are joined in this fixed order and hashed with SHA1. For example,
            // noncestr 12345678 gives "jsapi_ticket=T&noncestr=12345678&timestamp=S&url=U". The
            // url must be passed exactly as the page will be verified, since any change alters the
            // hash.
            string signature = SecurityHelper.CalculateSHA1(string.Format(@"jsapi_ticket={0}&noncestr={1}&timestamp={2}&url={3}", wechat_jsapi_ticket, noncestr, timestamp, url));

            // The appId comes from share_appid_mp, not appid_mp. The timestamp and nonce are sent
            // as strings so they match the text that was signed.
            return JsonConvert.SerializeObject(new
            {
                appId = this.share_appid_mp,
                timestamp = timestamp.ToString(),
                nonceStr = noncestr.ToString(),
                signature = signature
            });
        }
    }
}
