/*
 * Checks that each query key of LANNETRADefault.aspx serves the right view and puts the expected
 * data into its labels. Each test signs in a fresh user through Browser and seeds the rows it
 * needs with Browser.Sql. It then fetches the body with Body and reads label text with Label,
 * comparing against the seeded values. It also covers the login view for pages that need a bound
 * phone, the alert for an unknown named page, and the redirect to index when no known key is
 * given.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace LANNETRA.Tests
{
    /// <summary>LANNETRADefault.aspx: the H5 views by query key, with the data put into the page.</summary>
    public class PageTests
    {
        /// <summary>
        /// The trailing "?" lets callers append only the query, and an empty query gives the bare
        /// page URL used by the redirect test.
        /// </summary>
        const string Page = Browser.Site + "/LANNETRADefault.aspx?";

        /// <summary>A fresh user of profile 0, with the phone given (null: none bound).</summary>
        static Browser SignedIn(string phone)
        {
            var b = new Browser();
            // SignInNew(0) deletes profile 0's earlier rows and signs in again, so each call gives
            // a new user_id and leaves its cookie in this browser.
            int user = b.SignInNew(0);
            // Any other user holding the fixed test phone is cleared first, so binding it here
            // leaves one holder. A null phone writes SQL NULL; otherwise the value is quoted, as
            // in SignedIn("19920100001") giving phone='19920100001'.
            Browser.Sql("update main_users set phone=null where phone='19920100001'; update main_users set phone="
                + (phone == null ? "null" : "'" + phone + "'") + " where user_id=" + user);
            return b;
        }

        /// <summary>
        /// No status check is made, so a redirect's body comes back as it is and any title
        /// assertion on it fails.
        /// </summary>
        static string Body(Browser b, string query) => Browser.Text(b.Get(Page + query));

        /// <summary>
        /// Singleline lets label text span lines, and the optional spaces accept both id="x"&gt;
        /// and id ="x" &gt;. With no match Groups[1].Value is "", so a missing label compares as an
        /// empty string.
        /// </summary>
        static string Label(string body, string id) =>
            Regex.Match(body, "id ?=\"" + id + "\" ?>(.*?)</label>", RegexOptions.Singleline).Groups[1].Value;

        [Fact]
        public void StaticKeysServeTheirViews()
        {
            var b = SignedIn(null);
            // The key is the text after the first '/', so "activity/actList" asks "actList=1". For
            // "index", IndexOf gives -1 and Substring(0) keeps the whole name. The title carries
            // the full view path.
            foreach (string view in new[] { "index", "activity/actList", "news/newList", "search", "user/idea", "cooperate/apply",
                "user/contact", "user/collection", "vip", "user/signInfo" })
                Assert.Contains("<title>" + view + "</title>", Body(b, view.Substring(view.IndexOf('/') + 1) + "=1"));
        }

        [Fact]
        public void UserPageCarriesTheSignedInUsersData()
        {
            var b = SignedIn(null);
            string body = Body(b, "user=1");
            Assert.Contains("<title>user</title>", body);
            Assert.Equal("张小跑", Label(body, "mynickname"));
            // The head image URL carries profile 0's openid.
            Assert.Equal("http://127.0.0.1:8090/headimg/oStub0000000000000000000001/132", Label(body, "myHeadimgurl"));
            // markup in a nickname is shown as text, and a NULL cur_point does not stop the page
            Browser.Sql("update main_users set nickname='<b>小跑</b>', cur_point=null where user_id=(select user_id from wechat_users where openid='oStub0000000000000000000001')");
            // The angle brackets come back HTML-encoded, and the page still renders with cur_point
            // NULL.
            Assert.Equal("&lt;b&gt;小跑&lt;/b&gt;", Label(Body(b, "user=1"), "mynickname"));
        }

        [Fact]
        public void DatumDetailPagesCarryTitleAuthorTimesAndText()
        {
            // Row 920101 fills every field. Row 920102 has no sub title, author or time, and a
            // path the file server lacks, which drives the load error. Both ids are deleted first
            // so the test can run again.
            Browser.Sql("delete from datum where datum_id in (920101,920102); insert into datum(datum_id,datum_type,title,sub_title,author,datum_path,last_update_time) values"
                + " (920101,2,'标题920101','副题920101','作者920101','news1.html','2025-03-04 05:06:07'), (920102,2,'标题920102',null,null,'no920102.html',null)");
            var b = SignedIn(null);
            // These three keys are checked against the same datum row and expect different views.
            foreach (var (key, view) in new[] { ("newsDetail", "news/newsDetail"), ("activeNewsDetail", "news/activeNewsDetail"), ("vidoeDetail", "news/videoDetail") })
            {
                string body = Body(b, key + "=920101");
                Assert.Contains("<title>" + view + "</title>", body);
                Assert.Equal("标题920101", Label(body, "mytit"));
                Assert.Equal("副题920101", Label(body, "mysubtit"));
                Assert.Equal("作者920101", Label(body, "myname"));
                // Both the date and the time labels are expected to hold the full timestamp.
                Assert.Equal("2025-03-04 05:06:07", Label(body, "myymd"));
                Assert.Equal("2025-03-04 05:06:07", Label(body, "myhms"));
                Assert.Contains("社区健身步道将举行全民健步走活动", Label(body, "mytext"));
                // the text missing on the file server
                Assert.Equal("error:正文加载失败！", Label(Body(b, key + "=920102"), "mytext"));
            }
        }

        [Fact]
        public void ImgDetailPageCarriesThePictures()
        {
            // Deleting from both tables first leaves exactly two detail rows for 920103, with sub
            // numbers 1 and 2.
            Browser.Sql("delete from datum where datum_id=920103; delete from datum_detail where datum_id=920103;"
                + " insert into datum(datum_id,datum_type,title,author,datum_path) values (920103,3,'图集920103','摄影920103','news1.html');"
                + " insert into datum_detail(datum_id,datum_sub_no,origin_path,img_info) values (920103,1,'/uploadfile/p1.jpg','图一'),(920103,2,'/uploadfile/p2.jpg','图二')");
            string body = Body(SignedIn(null), "imgDetail=920103");
            Assert.Contains("<title>news/picDetail</title>", body);
            Assert.Equal("图集920103", Label(body, "mytit"));
            // Each picture label is "URL|img_info", and here sub number 1 lands in myimg_0. The
            // expected URL no longer has the /uploadfile part of origin_path.
            Assert.Equal("http://127.0.0.1:8090//p1.jpg|图一", Label(body, "myimg_0"));
            Assert.Equal("http://127.0.0.1:8090//p2.jpg|图二", Label(body, "myimg_1"));
        }

        [Fact]
        public void ActiveDetailPageCarriesTheActivityAndItsStatus()
        {
            // Each activity shifts its four times relative to now() to sit in one phase. 920110
            // has enrolment still ahead, and 920111 is enrolling. 920112's enrolment has closed
            // before the start, 920113 is running and 920114 has ended. The later loop expects
            // myStatus 0 to 4 in that order.
            Browser.Sql("replace into dicts values ('active_place',920001,'地点920001');"
                + " delete from activity where active_id between 920101 and 920199;"
                + " insert into activity(active_id,active_name,sub_name,active_type,active_place,active_text_path,img_path,enroll_begin_time,enroll_end_time,active_begin_time,active_end_time) values"
                + " (920110,'活动920110','子920110',3,'920001','news1.html','a/b920110.jpg',now()+interval 1 day,now()+interval 2 day,now()+interval 3 day,now()+interval 4 day),"
                + " (920111,'活动920111',null,3,'920001',null,null,now()-interval 1 day,now()+interval 2 day,now()+interval 3 day,now()+interval 4 day),"
                + " (920112,'活动920112',null,3,'920001',null,null,now()-interval 2 day,now()-interval 1 day,now()+interval 3 day,now()+interval 4 day),"
                + " (920113,'活动920113',null,3,'920001',null,null,now()-interval 3 day,now()-interval 2 day,now()-interval 1 day,now()+interval 4 day),"
                + " (920114,'活动920114',null,3,'920001',null,null,now()-interval 4 day,now()-interval 3 day,now()-interval 2 day,now()-interval 1 day)");
            var b = SignedIn(null);
            string body = Body(b, "activeDetail=920110");
            Assert.Contains("<title>activity/detail</title>", body);
            Assert.Equal("活动920110", Label(body, "mytit"));
            Assert.Equal("子920110", Label(body, "mysub_name"));
            Assert.Equal("地点920001", Label(body, "myactive_place"));
            Assert.Equal("3", Label(body, "myactive_type"));
            Assert.Contains("社区健身步道", Label(body, "mytext"));
            // The expected image URL joins a base path with img_path, repeated slashes included.
            Assert.Equal("http://127.0.0.1:8090///cesaimgs//a/b920110.jpg", Label(body, "myimg_path"));
            // before enrolment, enrolling, enrolment closed, running, ended
            for (int i = 0; i <= 4; i++)
                Assert.Equal(i.ToString(), Label(Body(b, "activeDetail=9201" + (10 + i)), "myStatus"));
        }

        [Fact]
        public void PagesThatNeedABoundPhoneServeLoginWithoutOne()
        {
            // Each query is paired with the view it should serve once a phone is bound, and the
            // signin key names its view in the value.
            var keys = new[] { ("minesign=1", "user/minesign"), ("myTeam=1", "user/myTeam"), ("teamInfo=1", "user/teamInfo"), ("sign=1", "user/sign"),
                ("writeInfo=1", "user/writeInfo"), ("registration=1", "user/registration"), ("signin=subInfo", "signin/subInfo") };
            var without = SignedIn(null);
            foreach (var (query, _) in keys)
                Assert.Contains("<title>login</title>", Body(without, query));
            // SignedIn first frees this phone from whichever user held it, so the fresh user is
            // its only holder.
            var with = SignedIn("19920100001");
            foreach (var (query, view) in keys)
                Assert.Contains("<title>" + view + "</title>", Body(with, query));
        }

        [Fact]
        public void SharePayCarriesTheUserAndTheFee()
        {
            string body = Body(SignedIn(null), "foundation=SharePay&totalFee=12.5");
            Assert.Contains("<title>foundation/SharePay</title>", body);
            // These labels use single quotes, which Label's pattern does not match, so the whole
            // markup is asserted instead.
            Assert.Contains("<label id='nickname'>张小跑</label>", body);
            Assert.Contains("<label id='totalFee'>12.5</label>", body);
        }

        [Fact]
        public void NamedPagesWithoutAFileAnswerUrlError()
        {
            var b = SignedIn(null);
            // For these four keys, a value naming no view file answers with the alert script
            // instead of a page.
            foreach (string key in new[] { "live", "foundation", "signin", "vote" })
                Assert.Contains("<script>alert('URL错误！')</script>", Body(b, key + "=no920100"));
        }

        [Fact]
        public void ARequestWithoutAKnownQueryKeyIsRedirectedToIndex()
        {
            var b = SignedIn(null);
            foreach (string query in new[] { "", "nokey920100=1" })
            {
                // Browser does not follow redirects, so the 302 and its Location header stay
                // visible.
                var response = b.Get(Page + query);
                Assert.Equal(HttpStatusCode.Found, response.StatusCode);
                // EndsWith accepts the Location whether it is absolute or relative.
                Assert.EndsWith("/LANNETRADefault.aspx?index=1", response.Headers.Location.ToString());
            }
        }
    }
}
