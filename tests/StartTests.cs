/*
 * Checks that opening the default page with no sign-in answers with a 302 redirect to the WeChat
 * OAuth authorize endpoint, carrying the configured app id, a redirect_uri back to OAuth.aspx and
 * a fresh 32-hex-digit state.
 */
using System;
using System.Net;
using Xunit;

namespace LANNETRA.Tests
{
    public class StartTests
    {
        [Fact]
        public void PageWithoutTicketRedirectsToWechatSignIn()
        {
            var browser = new Browser();
            var response = browser.Get(Browser.Site + "/LANNETRADefault.aspx?newList=1");
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            string location = response.Headers.Location.ToString();
            Assert.Contains("/connect/oauth2/authorize?appid=wx0000000000000001&", location);
            // Both sides are lower-cased so the letter case of percent escapes in the encoded
            // redirect_uri does not matter.
            Assert.Contains("redirect_uri=" + WebUtility.UrlEncode("http://127.0.0.1:8080/OAuth.aspx?mypath=").ToLower(), location.ToLower());
            // a new state each time, kept in a cookie for OAuth.aspx
            Assert.Matches("&state=[0-9a-f]{32}#", location);
            Assert.Contains("&state=" + browser.Cookies.GetCookies(new Uri(Browser.Site))["wechat_state"].Value + "#", location);
        }
    }
}
