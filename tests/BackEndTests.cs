/*
 * Posts forms straight to the back end's endpoints, then checks their replies and the rows they
 * leave in the database and Redis. Each test first deletes and reinserts its own rows through
 * Browser.Sql, so a rerun starts from the same state. It then calls the endpoint through Call,
 * which builds the form, posts it with the one shared Browser and reads the body as text.
 * Assertions read the reply and query the tables again. Not-found cases probe ids that the setup
 * deleted, and they expect an empty body rather than JSON.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json;
using Xunit;

namespace LANNETRA.Tests
{
    /// <summary>
    /// The back end's endpoints that no page calls, posted to as their proxies do (same fields,
    /// same forms), on rows in the 910000-919999 range that each test puts in first.
    /// </summary>
    public class BackEndTests
    {
        /// <summary>
        /// One Browser is shared by every test in the class. These endpoints take the user and
        /// other keys as form fields, so no test here signs in first.
        /// </summary>
        private static readonly Browser browser = new Browser();

        /// <summary>
        /// Builds the form from name/value pairs, posts it to the endpoint under Browser.BackEnd
        /// and returns the body text. If a name is given twice, the last value wins, because the
        /// dictionary indexer overwrites the earlier one.
        /// </summary>
        private static string Call(string endpoint, params (string, string)[] fields)
        {
            var form = new Dictionary<string, string>();
            foreach (var (k, v) in fields) form[k] = v;
            return Browser.Text(browser.Post(Browser.BackEnd + "/" + endpoint, form));
        }

        /// <summary>An activity whose active_place is a place of its own in dicts.</summary>
        private static void Activity(int id, string begin, string end)
        {
            // The dicts row is deleted and reinserted along with the activity so that reruns do
            // not collide. active_place is written as the quoted id, the same number the dicts row
            // gets as dict_value. GetMyEnrollList later answers that row's text, "BE place
            // 910201", as dict_desc.
            Browser.Sql("delete from activity where active_id=" + id + "; delete from dicts where dict_key='active_place' and dict_value=" + id
                + "; insert into dicts values('active_place'," + id + ",'BE place " + id + "')"
                + "; insert into activity(active_id,active_name,sub_name,active_begin_time,active_end_time,active_place) values("
                + id + ",'BE activity " + id + "','BE sub " + id + "'," + begin + "," + end + ",'" + id + "')");
        }

        [Fact]
        public void PhotoNewsEndpointsGiveAnEntryPerAlbumAndPerPhoto()
        {
            // datum_sub_no 919999 is cleared as well, so the not-found probes below meet no row.
            // Album 910001 gets three photos, and 910002, created a year later, gets two.
            Browser.Sql("delete from datum where datum_id in (910001,910002); delete from datum_detail where datum_id in (910001,910002) or datum_sub_no=919999;"
                + "insert into datum(datum_id,datum_type,title,title_img_path,create_time) values(910001,910001,'BE photos','t.jpg','2020-01-01'),(910002,910001,'BE newer','u.jpg','2021-01-01');"
                + "insert into datum_detail(datum_id,datum_sub_no,origin_path,small_img_path) values(910001,910001,'o1.jpg','s1.jpg'),(910001,910002,'o2.jpg','s2.jpg'),(910001,910003,'o3.jpg','s3.jpg'),"
                + "(910002,910004,'o4.jpg','s4.jpg'),(910002,910005,'o5.jpg','s5.jpg')");

            // 910002, with the later create_time and the higher id, is expected first. imaNum
            // counts each album's detail rows: 2 for 910002 and 3 for 910001. A type with no album
            // answers an empty body, not an empty array.
            var list = JsonDocument.Parse(Call("GetListPage", ("datum_type", "910001"))).RootElement;
            Assert.Equal("910002:2,910001:3", string.Join(",", list.EnumerateArray().Select(d => d.GetProperty("datum_id") + ":" + d.GetProperty("imaNum"))));
            Assert.Equal("", Call("GetListPage", ("datum_type", "919999")));

            // The order of the thumbnails is not asserted, so the entries are sorted before
            // comparing. The album title also appears in the reply.
            var thumbs = JsonDocument.Parse(Call("GetDetailedList", ("datum_id", "910001"))).RootElement;
            Assert.Equal("910001:s1.jpg,910002:s2.jpg,910003:s3.jpg", string.Join(",", thumbs.EnumerateArray().Select(d => d.GetProperty("datum_sub_no") + ":" + d.GetProperty("small_img_path")).OrderBy(x => x)));
            Assert.Contains("\"title\":\"BE photos\"", thumbs.GetRawText());
            Assert.Equal("", Call("GetDetailedList", ("datum_id", "919999")));

            // Looked up by datum_sub_no alone, photo 910002 answers its own original path together
            // with its album's title.
            string photo = Call("GetPhotoDetails", ("datum_sub_no", "910002"));
            Assert.Contains("\"origin_path\":\"o2.jpg\"", photo);
            Assert.Contains("\"title\":\"BE photos\"", photo);
            Assert.Equal("", Call("GetPhotoDetails", ("datum_sub_no", "919999")));
        }

        [Fact]
        public void GetHomePageActivityListsAnOngoingActivity()
        {
            // The activity begins at the moment of insertion and ends ten minutes later, so it is
            // running when the endpoint is queried straight after.
            Activity(910101, "NOW()", "NOW() + INTERVAL 10 MINUTE");
            string reply = Browser.Text(browser.Get(Browser.BackEnd + "/GetHomePageActivity"));
            Assert.Contains("\"active_id\":910101", reply);
        }

        [Fact]
        public void GetMyEnrollListListsTheUsersEnrolment()
        {
            Activity(910201, "'2030-01-01'", "'2030-01-02'");
            // The enrolment row ties user 910201 to team 910201 of activity 910201. team_users
            // supplies the name the list reports, and the place text comes from the dicts row that
            // Activity added.
            Browser.Sql("delete from activity_enroll where user_id=910201; delete from team_users where team_id=910201;"
                + "insert into activity_enroll(active_id,user_id,team_id,enroll_time,enroll_status) values(910201,910201,910201,NOW(),1);"
                + "insert into team_users(team_id,user_id,user_name) values(910201,910201,'BE enroller')");

            // Here the user is named by a form field, not by a session. Page 1 with count 10
            // leaves room for this single enrolment.
            string reply = Call("GetMyEnrollList", ("user_id", "910201"), ("page", "1"), ("count", "10"));
            Assert.Contains("\"active_id\":910201", reply);
            Assert.Contains("\"name\":\"BE enroller\"", reply);
            Assert.Contains("\"dict_desc\":\"BE place 910201\"", reply);
        }

        [Fact]
        public void GetFoundationListGivesTheFund()
        {
            // The insert names no columns, so its six values must follow the table's column order.
            Browser.Sql("delete from foundation where fund_id=910301; insert into foundation values(910301,'BE fund','desc','f.jpg','2020-01-01','2030-01-01')");
            string reply = Call("GetFoundationList", ("fund_id", "910301"));
            Assert.Contains("\"fund_id\":910301", reply);
            Assert.Contains("\"fund_name\":\"BE fund\"", reply);
        }

        [Fact]
        public void Addlottery_recordWritesTheRecord()
        {
            Browser.Sql("delete from lottery_record where user_id=910401");
            // lrStr carries the whole record as JSON. The reply "1" and the row read back with
            // times 3 and record_type 1 show the record was stored as sent.
            string reply = Call("Addlottery_record", ("lrStr", "{\"user_id\":910401,\"operating_time\":\"0001-01-01T00:00:00\",\"active_id\":910401,\"times\":3,\"record_type\":1}"));
            Assert.Equal("1", reply);
            Assert.Equal("3,1", Browser.Sql("select concat(times,',',record_type) from lottery_record where user_id=910401 and active_id=910401"));
        }

        [Fact]
        public void FindWechatUserIDGivesTheUserIdOrZero()
        {
            // Both openids are cleared first, so oBackEnd910502 has no row and the lookup answers
            // "0" in place of a user id.
            Browser.Sql("delete from wechat_users where openid in ('oBackEnd910501','oBackEnd910502'); insert into wechat_users(openid,user_id) values('oBackEnd910501',910501)");
            Assert.Equal("910501", Call("FindWechatUserID", ("openid", "oBackEnd910501")));
            Assert.Equal("0", Call("FindWechatUserID", ("openid", "oBackEnd910502")));
        }

        [Fact]
        public void SetWelfareVoteAddsThePointsAndRecordsTheVote()
        {
            // The activity runs from yesterday to tomorrow, so the vote falls inside it. Product
            // 910601 is entry 7 of that activity and starts at 100 points.
            Browser.Sql("delete from activity where active_id=910601; delete from product where product_id=910601 or active_id=910601;"
                + "delete from product_point_record where active_id=910601; delete from user_active_report where active_id=910601;"
                + "insert into activity(active_id,active_name,active_begin_time,active_end_time) values(910601,'BE vote',NOW() - INTERVAL 1 DAY,NOW() + INTERVAL 1 DAY);"
                + "insert into product(product_id,active_id,product_no,cur_point) values(910601,910601,7,100)");

            string reply = Call("SetWelfareVote", ("voteType", "0"), ("user_id", "910601"), ("active_id", "910601"), ("product_no", "7"));
            // The reply's message carries the points added, 298. The product then holds 100 + 298
            // = 398, the point record stores change and new total as 298/398, and the user's
            // report counts the same 298.
            Assert.Equal("{\"code\":1,\"message\":\"298\"}", reply);
            Assert.Equal("398", Browser.Sql("select cur_point from product where product_id=910601"));
            Assert.Equal("298/398", Browser.Sql("select concat(change_point,'/',cur_point) from product_point_record where active_id=910601 and product_id=910601"));
            Assert.Equal("298", Browser.Sql("select votetotal from user_active_report where active_id=910601 and user_id=910601"));
        }

        [Fact]
        public void UpdateOrdersChangesOnlyTheFieldsGiven()
        {
            // Every column is filled in so that the check below can show that all of them except
            // transaction_id are left as they were.
            Browser.Sql("delete from orders where out_trade_no='BE910703'; insert into orders(out_trade_no,transaction_id,user_id,total_fee,trade_create_time,trade_pay_status,order_type,product_name)"
                + " values('BE910703','',910703,10000,'2020-01-02 03:04:05',1,1,'BE goods')");
            // The JSON sent holds only out_trade_no, which picks the order, and the new
            // transaction_id.
            Assert.StartsWith("{\"code\":1,", Call("UpdateOrders", ("orderStr", "{\"out_trade_no\":\"BE910703\",\"transaction_id\":\"wx910703\"}")));
            // The mariadb client with -N -B prints the row without a header and tab-separated, so
            // one string compares all seven columns. total_fee reads back as 10000.00.
            Assert.Equal("wx910703\t910703\t10000.00\t2020-01-02 03:04:05\t1\t1\tBE goods", Browser.Run("mariadb", "-N -B lannetra",
                "select transaction_id, user_id, total_fee, trade_create_time, trade_pay_status, order_type, product_name from orders where out_trade_no='BE910703'"));
        }

        [Fact]
        public void LuckDrawWithoutADrawLeftWinsNothingAndKeepsTheQuota()
        {
            Browser.Sql("delete from lottery_record where user_id=910501 and active_id=910501");
            // The quota hash is keyed by today's date in yyyy-MM-dd form, so each day uses its own
            // hash. Fields 1 to 7 are all set to 5 before the draw.
            string quota = "Prize_" + System.DateTime.Now.ToString("yyyy-MM-dd");
            Browser.Redis("hset " + quota + " 1 5 2 5 3 5 4 5 5 5 6 5 7 5");
            // Chance 100 always draws a prize
            Assert.Equal("8,0", Call("LuckDraw", ("user_id", "910501"), ("active_id", "910501"), ("Number", "0"), ("Chance", "100")));
            // All seven fields read back as 5, one value per line, so the draw that won nothing
            // left the quota untouched.
            Assert.Equal("5\n5\n5\n5\n5\n5\n5", Browser.Redis("hmget " + quota + " 1 2 3 4 5 6 7"));
        }

        [Fact]
        public void DiscardedOrdersAreListedThenDeletedWithTheirDonation()
        {
            // Both orders date from 2000-01-01. Only BE910701, of order_type 2, has a donation
            // row, tied to it by out_trade_no.
            Browser.Sql("delete from orders where out_trade_no in ('BE910701','BE910702'); delete from donation where out_trade_no='BE910701';"
                + "insert into orders(out_trade_no,user_id,trade_create_time,order_type,product_name) values('BE910701',910701,'2000-01-01',2,'BE donation'),('BE910702',910701,'2000-01-01',1,'BE goods');"
                + "insert into donation(out_trade_no,user_id,fund_id,donation_time) values('BE910701',910701,910701,'2000-01-01')");

            // the proxy sends Convert.ToString(DateTime) under the site's culture zh-CN
            string list = Call("GetDiscardedOrdersList", ("time", "2000/1/2 0:00:00"));
            // The cutoff 2000/1/2 falls a day after both orders were created, so BE910702 shows up
            // in the list.
            Assert.StartsWith("{\"code\":1,", list);
            Assert.Contains("\"out_trade_no\":\"BE910702\"", list);

            // str is a JSON array of out_trade_no values. Afterwards neither order is left, and
            // neither is the donation of BE910701.
            string reply = Call("DeleteDiscardedOrdersList", ("str", "[\"BE910701\",\"BE910702\"]"));
            Assert.StartsWith("{\"code\":1,", reply);
            Assert.Equal("0", Browser.Sql("select count(*) from orders where out_trade_no in ('BE910701','BE910702')"));
            Assert.Equal("0", Browser.Sql("select count(*) from donation where out_trade_no='BE910701'"));
        }

        [Fact]
        public void GetActiveEndTimeGivesTheEndInTheSiteCulture()
        {
            // The end 2030-05-06 07:08:09 is expected as 2030/5/6 7:08:09. Month, day and hour
            // lose their leading zeros, while minutes and seconds keep them.
            Browser.Sql("delete from activity where active_id=910801; insert into activity(active_id,active_name,active_begin_time,active_end_time) values(910801,'BE end','2030-01-01','2030-05-06 07:08:09')");
            Assert.Equal("2030/5/6 7:08:09", Call("GetActiveEndTime", ("active_id", "910801")));
        }

        [Fact]
        public void SendMsgByWechatBindsThePhone()
        {
            Browser.Sql("delete from main_users where user_id=910901; insert into main_users(user_id,name) values(910901,'BE phone')");
            // The reply "1" together with the stored phone shows the number was written into
            // main_users for user 910901.
            Assert.Equal("1", Call("SendMsgByWechat", ("phone", "13900910901"), ("validateCode", "123456"), ("user_id", "910901")));
            Assert.Equal("13900910901", Browser.Sql("select phone from main_users where user_id=910901"));
        }

        [Fact]
        public void NullIsAnEmptyBodyAndFailuresAreErrorJson()
        {
            // Fund 919999 is deleted, so the lookup finds nothing. That empty result is expected
            // as status 200 with an empty body, not as an error.
            Browser.Sql("delete from foundation where fund_id=919999");
            var none = browser.Post(Browser.BackEnd + "/GetFoundationList", new Dictionary<string, string> { ["fund_id"] = "919999" });
            Assert.Equal(HttpStatusCode.OK, none.StatusCode);
            Assert.Equal("", Browser.Text(none));

            // An unknown endpoint and DeleteDiscardedOrdersList posted without its str field must
            // both fail. Each must answer a status other than 200, with a JSON body holding a
            // numeric err_no and a string err_msg.
            foreach (var response in new[] {
                browser.Get(Browser.BackEnd + "/NoSuchEndpoint"),
                browser.Post(Browser.BackEnd + "/DeleteDiscardedOrdersList", new Dictionary<string, string>()) })
            {
                Assert.NotEqual(HttpStatusCode.OK, response.StatusCode);
                using var json = JsonDocument.Parse(Browser.Text(response));
                Assert.Equal(JsonValueKind.Number, json.RootElement.GetProperty("err_no").ValueKind);
                Assert.Equal(JsonValueKind.String, json.RootElement.GetProperty("err_msg").ValueKind);
            }
        }
    }
}
