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
            var response = new Browser().Get(Browser.Site + "/LANNETRADefault.aspx?newList=1");
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            string location = response.Headers.Location.ToString();
            Assert.Contains("/connect/oauth2/authorize?appid=wx0000000000000001&", location);
            Assert.Contains("redirect_uri=" + WebUtility.UrlEncode("http://127.0.0.1:8080/OAuth.aspx?mypath=").ToLower(), location.ToLower());
            Assert.Contains("state=100", location);
        }
    }
}
