/*
 * Checks sign-in through the page's redirect to authorize and then OAuth.aspx, which sets the
 * ticket_token cookie and redirects back. It also checks that a callback works only in the browser
 * that started the sign-in. Phone binding is checked through GetVerificationCode, which stores a
 * code in the Redis hash smsList, and SendMsgByNet, which checks it. SignedInFrom sets the client
 * address with X-Forwarded-For and clears the Redis keys for the phone and address, so earlier
 * runs do not block a send.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace LANNETRA.Tests
{
    /// <summary>Sign-in through the WeChat stand-in, phone binding and the Beijing rule.</summary>
    public class SignInTests
    {
        /// <summary>
        /// This is profile 2's openid, following SignInNew's rule of the number plus one.
        /// </summary>
        const string OpenId = "oStub0000000000000000000003";

        [Fact]
        public void SignInMakesTheUserOnceAndItsCookieOpensPages()
        {
            var b = new Browser();
            int userId = b.SignInNew(2);
            Assert.Equal("王游泳", Browser.Sql("select nickname from main_users where user_id=" + userId));
            Assert.Contains("王游泳", Browser.Text(b.Get(Browser.Site + "/LANNETRADefault.aspx?user=1")));

            // a later visit updates the same user; OAuth.aspx sends the browser back to the page asked for
            var again = new Browser();
            // A second sign-in is redirected to the page first asked for. It keeps the single
            // wechat_users row and the same user_id.
            Assert.Equal("/LANNETRADefault.aspx?newList=1", again.SignIn(2, "newList=1"));
            Assert.Equal("1", Browser.Sql("select count(*) from wechat_users where openid='" + OpenId + "'"));
            Assert.Equal(userId.ToString(), Browser.Sql("select user_id from wechat_users where openid='" + OpenId + "'"));
            // a plain visit sends no mypath, and a mypath that is not Base64 is passed on as it is
            Assert.Equal("/LANNETRADefault.aspx?", new Browser().SignIn(2, ""));
            var plain = new Browser();
            // This runs the flow by hand: the authorize URL cut at '#', then profile 2, giving
            // OAuth.aspx's callback.
            string callback = plain.Get(plain.Get(Browser.Site + "/LANNETRADefault.aspx?index=1").Headers.Location.ToString().Split('#')[0] + "&user=2").Headers.Location.ToString();
            // The mypath value is swapped for text that is not Base64, and it is expected back
            // unchanged in the Location.
            Assert.Equal("/LANNETRADefault.aspx?newList", plain.Get(Regex.Replace(callback, "mypath=[^&]*", "mypath=newList")).Headers.Location?.ToString());
            // a user whose main row is gone still signs in
            Browser.Sql("delete from main_users where user_id=" + userId);
            Assert.Equal("/LANNETRADefault.aspx?newList=1", new Browser().SignIn(2, "newList=1"));
        }

        [Fact]
        public void BadCodeOrAnotherBrowsersCallbackGivesNoCookie()
        {
            var b = new Browser();
            string authorize = b.Get(Browser.Site + "/LANNETRADefault.aspx?index=1").Headers.Location.ToString().Split('#')[0];
            // The state is taken from the authorize URL so the callback can be sent with a code
            // that was never issued.
            string state = Regex.Match(authorize, "state=([^&]*)").Groups[1].Value;
            b.Get(Browser.Site + "/OAuth.aspx?code=not-issued&state=" + state + "&mypath=");
            Assert.Null(b.Cookies.GetCookies(new Uri(Browser.Site))["ticket_token"]);
            var again = b.Get(Browser.Site + "/LANNETRADefault.aspx?user=1");
            // With no cookie set, the page still redirects to sign-in.
            Assert.Equal(HttpStatusCode.Found, again.StatusCode);

            // the callback of a sign-in that another browser started signs nobody in
            string callback = b.Get(again.Headers.Location.ToString().Split('#')[0] + "&user=2").Headers.Location.ToString();
            var other = new Browser();
            other.Get(callback);
            Assert.Null(other.Cookies.GetCookies(new Uri(Browser.Site))["ticket_token"]);
            Assert.Equal("/LANNETRADefault.aspx?user=1", b.Get(callback).Headers.Location?.ToString());
        }

        static Browser SignedInFrom(string ip, string phone)
        {
            var b = new Browser();
            b.SignInNew(2);
            // This header sets the client address seen by the site, which decides whether a code
            // is sent.
            b.Http.DefaultRequestHeaders.Add("X-Forwarded-For", ip);
            Browser.Sql("update main_users set phone=null where phone='" + phone + "'");
            Browser.Redis("hdel smsList " + phone);
            Browser.Redis("hdel smsFailList " + phone);
            Browser.Redis("del sms_phone:" + phone + " sms_ip:" + ip);
            Browser.Redis("hdel sms_ip_info_beijing " + ip);
            Browser.Redis("hdel sms_ip_info_other " + ip);
            return b;
        }

        /// <summary>
        /// Without an argument, every captcha field is "x".
        /// </summary>
        static string AskCode(Browser b, string phone, string captcha = "x") =>
            b.Action("GetVerificationCode", ("phone", phone), ("csessionid", captcha), ("sig", captcha), ("token", captcha), ("scene", captcha));

        [Fact]
        public void PhoneIsBoundWithTheCodeSent()
        {
            const string phone = "13912340001";
            var b = SignedInFrom("192.0.2.7", phone);
            // Without captcha fields the reply is "1". As asserted here, "-1" comes with a code
            // stored in smsList and "1" comes with none.
            Assert.Equal("1", b.Action("GetVerificationCode", ("phone", phone)));
            Assert.Equal("-1", AskCode(b, phone));
            string code = Browser.Redis("hget smsList " + phone).Split('|')[0];
            // The wrong code is always different from the real one.
            string wrong = code == "100000" ? "100001" : "100000";
            Assert.Equal("0", b.Action("SendMsgByNet", ("phone", phone), ("validateCode", wrong)));
            Assert.Equal("1", b.Action("SendMsgByNet", ("phone", phone), ("validateCode", code)));
            Assert.Equal(phone, Browser.Sql("select m.phone from main_users m join wechat_users w on w.user_id=m.user_id where w.openid='" + OpenId + "'"));
        }

        [Fact]
        public void CodeIsVoidAfterFiveWrongTries()
        {
            const string phone = "13912340003";
            var b = SignedInFrom("192.0.2.9", phone);
            Assert.Equal("-1", AskCode(b, phone));
            string code = Browser.Redis("hget smsList " + phone).Split('|')[0];
            string wrong = code == "100000" ? "100001" : "100000";
            // Five wrong codes each give 0, and after them even the right code gives -1.
            for (int i = 0; i < 5; i++)
                Assert.Equal("0", b.Action("SendMsgByNet", ("phone", phone), ("validateCode", wrong)));
            Assert.Equal("-1", b.Action("SendMsgByNet", ("phone", phone), ("validateCode", code)));
        }

        [Fact]
        public void CodeIsSentOnlyToBeijingAddressesAfterTheCaptcha()
        {
            const string phone = "13912340002";
            // No code is stored for this address. With the other address, an empty captcha stores
            // none either.
            var b = SignedInFrom("198.51.100.7", phone);
            Assert.Equal("1", AskCode(b, phone));
            Assert.Equal("", Browser.Redis("hget smsList " + phone));

            b = SignedInFrom("192.0.2.8", phone);
            Assert.Equal("1", AskCode(b, phone, ""));
            Assert.Equal("", Browser.Redis("hget smsList " + phone));
        }
    }
}
