/*
 * Exercises the donation and shop actions of Action.aspx and checks their replies and the rows
 * they leave in MariaDB. xUnit builds a new instance for each test, so the constructor gives every
 * test its own user and cookie. Order and Donation put orders straight into the database, with the
 * paid state set through trade_pay_status, and no payment step is run. Results are read back with
 * Row, which gives all columns of a row separated by tabs, or with Browser.Sql for one value.
 */
using System;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace LANNETRA.Tests
{
    /// <summary>
    /// Donations and the shop through Action.aspx as a user signed in with the WeChat stand-in
    /// (profile 1, a new user per test). Funds 930201-930229, activities 930231-930239, orders
    /// "9302..-"/"9303..-" and products named "...-9302xx". Nothing here pays: a paid order is
    /// marked paid in MariaDB by the test.
    /// </summary>
    public class ShopTests
    {
        /// <summary>
        /// Every Action call in a test goes through this browser, so it carries the signed-in
        /// user's cookie.
        /// </summary>
        private readonly Browser browser = new Browser();
        private readonly int user;

        public ShopTests()
        {
            user = browser.SignInNew(1);
        }

        /// <summary>
        /// Unlike Browser.Sql, this keeps the whole trimmed output, so a one-row query gives its
        /// columns joined by tabs. An empty transaction_id shows as nothing between two tabs, as in
        /// "0\t\t2...".
        /// </summary>
        private static string Row(string sql) => Browser.Run("mariadb", "-N -B lannetra", sql);

        private static JsonElement Json(string text) => JsonDocument.Parse(text).RootElement;

        /// <summary>The JS pay parameters of the WeChat Pay stand-in.</summary>
        private static void AssertPayParameters(string reply)
        {
            // The reply must parse as the JS pay object. It needs the fixed appId, a package
            // starting "prepay_id=wx", sign type MD5 and a 32-character paySign.
            var pay = Json(reply);
            Assert.Equal("wx0000000000000001", pay.GetProperty("appId").GetString());
            Assert.StartsWith("prepay_id=wx", pay.GetProperty("package").GetString());
            Assert.Equal("MD5", pay.GetProperty("signType").GetString());
            Assert.Equal(32, pay.GetProperty("paySign").GetString().Length);
        }

        /// <summary>Puts an order of the user into MariaDB.</summary>
        private string Order(string no, int paid, int type = 1, string product = "茅台-930300")
        {
            // The sales_return and donation rows for the number are deleted before the order, so a
            // test can reuse its numbers. An unpaid order gets an empty transaction_id and any
            // other gets "wxT" plus the number. Order("930303-a", 1) thus stores "wxT930303-a",
            // which the return test expects to survive. The fee is always 10000.
            Browser.Sql("delete from sales_return where out_trade_no='" + no + "'; delete from donation where out_trade_no='" + no + "'; delete from orders where out_trade_no='" + no + "'; "
                + "insert into orders(out_trade_no,transaction_id,user_id,total_fee,trade_create_time,trade_pay_status,order_type,product_name,u_name,product_tel) values ('"
                + no + "','" + (paid == 0 ? "" : "wxT" + no) + "'," + user + ",10000,now(),"  + paid + "," + type + ",'" + product + "','张三','13900930300')");
            return no;
        }

        private void Donation(string no, int fund, string name, int money, int anonymity, int paid = 1)
        {
            // A donation rides on an order of type 2.
            Order(no, paid, 2, "捐款");
            // The values go in by position: order number, user, fund, name, money, time now() and
            // anonymity.
            Browser.Sql("insert into donation values ('" + no + "'," + user + "," + fund + ",'" + name + "'," + money + ",now(),"+ anonymity + ")");
        }

        [Fact]
        public void SubmissionDonationsMakesAnUnpaidOrderAndDonation()
        {
            // Earlier rows for this fund are cleared so the lookup below finds just this donation.
            Browser.Sql("delete from orders where product_name='捐款-930201'; delete from donation where fund_id=930201");
            AssertPayParameters(browser.Action("SubmissionDonations", ("active_id", "930201"), ("total_fee", "100"), ("product_name", "捐款-930201"),
                ("u_name", "好心人930201"), ("fund_id", "930201"), ("anonymity", "0")));
            string no = Browser.Sql("select out_trade_no from donation where fund_id=930201 and user_id=" + user);
            // The new order is expected unpaid (0), with no transaction id, of type 2 and with the
            // fee at two decimals.
            Assert.Equal("0\t\t2\t100.00\t捐款-930201", Row("select trade_pay_status, transaction_id, order_type, total_fee, product_name from orders where out_trade_no='" + no + "'"));
            Assert.Equal("好心人930201\t100.00\t0", Row("select u_name, money, anonymity from donation where out_trade_no='" + no + "'"));
        }

        [Fact]
        public void GetDonationListShowsThePaidDonationsOfTheFund()
        {
            // Donations a and b are paid into fund 930211 and c is unpaid. Donation d goes to
            // another fund, so only a and b should be listed.
            Donation("930211-a", 930211, "好心人930211", 100, 0);
            Donation("930211-b", 930211, "隐名930211", 200, 1);
            Donation("930211-c", 930211, "未付930211", 300, 0, paid: 0);
            Donation("930212-d", 930212, "别的930212", 400, 0);
            // Making a an hour older puts b first and gives a the "1小时前" time text.
            Browser.Sql("update donation set donation_time=now() - interval 1 hour where out_trade_no='930211-a'");
            var list = Json(browser.Action("GetDonationList", ("fund_id", "930211"), ("page", "1"), ("count", "10")));
            // The anonymous donation b is listed with a generic name and an empty head URL. The
            // named one carries the user's head URL.
            Assert.Equal(new[] { "匿名捐款|200.00|", "好心人930211|100.00|http://127.0.0.1:8090/headimg/oStub0000000000000000000002/132" },
                list.EnumerateArray().Select(d => d.GetProperty("u_name").GetString() + "|" + d.GetProperty("money").GetRawText() + "|" + d.GetProperty("headimgurl").GetString()));
            Assert.Equal("1小时前", list[1].GetProperty("donation_time").GetString());
            // Page 2 with a count of 1 skips b and gives a.
            var second = Json(browser.Action("GetDonationList", ("fund_id", "930211"), ("page", "2"), ("count", "1")));
            Assert.Equal("好心人930211", second.EnumerateArray().Single().GetProperty("u_name").GetString());
        }

        [Fact]
        public void GetDonationPublicityListsDonationsAndRanksDonors()
        {
            // The large amount is meant to put this user first in the type 2 ranking.
            Donation("930221-a", 930221, "公示930221", 90000000, 0);
            var list = Json(browser.Action("GetDonationPublicity", ("type", "1"), ("page", "1"), ("count", "50")));
            Assert.Contains(list.EnumerateArray(), d => d.GetProperty("u_name").GetString() == "公示930221" && d.GetProperty("fund_id").GetInt32() == 930221);
            var top = Json(browser.Action("GetDonationPublicity", ("type", "2"), ("page", "1"), ("count", "1"))).EnumerateArray().Single();
            // The top row is expected to carry a name other than the donation's u_name.
            Assert.Equal("1|李跳跳|90000000", top.GetProperty("rownum").GetString() + "|" + top.GetProperty("u_name").GetString() + "|" + top.GetProperty("sumMoney").GetInt32());
        }

        [Fact]
        public void BuyProductMakesAnUnpaidOrder()
        {
            Browser.Sql("delete from orders where product_name='茅台-930241'");
            AssertPayParameters(browser.Action("BuyProduct", ("name", "张三"), ("tel", "13900930241"), ("address", "北京"), ("productName", "茅台-930241"),
                ("total_fee", "10000"), ("product_desc", "d930241"), ("voteType", "2"), ("active_id", "930241"), ("product_no", "1")));
            // The order is written unpaid with type 1 and with the buyer's fields copied from the
            // form.
            Assert.Equal(user + "\t0\t\t1\t10000.00\t张三\t13900930241\t北京\td930241", Row("select user_id, trade_pay_status, transaction_id, order_type, total_fee, u_name, product_tel, product_address, product_desc from orders where product_name='茅台-930241'"));
        }

        [Fact]
        public void BuyProductRefusesLowAmountsUnknownProductsAndClosedVotes()
        {
            // The activity ends in an hour, inside the last day, so its vote is already closed.
            Browser.Sql("delete from activity where active_id=930242; insert into activity(active_id,active_name,active_begin_time,active_end_time) values (930242,'t930242',now() - interval 1 day,now() + interval 1 hour)");
            string Buy(string product, string fee, string voteType) => browser.Action("BuyProduct", ("name", "张三"), ("tel", "13900930242"), ("address", "北京"),
                ("productName", product), ("total_fee", fee), ("product_desc", "d930242"), ("voteType", voteType), ("active_id", "930242"), ("product_no", "1"));
            Assert.Equal("-2", Buy("茅台-930242", "9999", "2"));     // product1 = 100 yuan
            Assert.Equal("-2", Buy("洁面乳-930242", "4999", "2"));   // product2 = 50 yuan
            Assert.Equal("-2", Buy("手表-930242", "999999", "2"));
            Assert.Equal("-1", Buy("茅台-930242", "100元", "2"));
            Assert.Equal("-1", Buy("洁面乳-930242", "5000", "0"));   // the vote of activity 930242 closes a day before its end
            // None of the refused calls leaves an order for this user.
            Assert.Equal("0", Browser.Sql("select count(*) from orders where user_id=" + user));
        }

        [Fact]
        public void CheckTPtimeIsOpenFromBeginToADayBeforeEnd()
        {
            // 930231 is open. 930232 ends within a day and 930233 has not begun, so both give -1.
            Browser.Sql("delete from activity where active_id between 930231 and 930233; insert into activity(active_id,active_name,active_begin_time,active_end_time) values "
                + "(930231,'t930231',now() - interval 1 day,now() + interval 3 day),(930232,'t930232',now() - interval 1 day,now() + interval 12 hour),(930233,'t930233',now() + interval 1 hour,now() + interval 5 day)");
            Assert.Equal("1", browser.Action("CheckTPtime", ("active_id", "930231")));
            Assert.Equal("-1", browser.Action("CheckTPtime", ("active_id", "930232")));
            Assert.Equal("-1", browser.Action("CheckTPtime", ("active_id", "930233")));
        }

        [Fact]
        public void GetOrderInfoGivesTheOrder()
        {
            var info = Json(browser.Action("GetOrderInfo", ("out_trade_no", Order("930301-a", 0))));
            Assert.Equal(1, info.GetProperty("code").GetInt32());
            var order = info.GetProperty("list").EnumerateArray().Single();
            Assert.Equal(user + "|茅台-930300|0|10000.00|13900930300", order.GetProperty("user_id").GetInt32() + "|" + order.GetProperty("product_name").GetString() + "|"
                + order.GetProperty("trade_pay_status").GetInt32() + "|" + order.GetProperty("total_fee").GetRawText() + "|" + order.GetProperty("product_tel").GetString());
            // An unknown order number answers code 0.
            Assert.Equal(0, Json(browser.Action("GetOrderInfo", ("out_trade_no", "930301-none"))).GetProperty("code").GetInt32());
        }

        [Fact]
        public void GetOrdersListGivesThePaidShopOrdersOfTheUser()
        {
            // Only the paid type 1 order should be listed, and the user is new, so no other orders
            // can appear.
            Order("930302-paid", 1);
            Order("930302-unpaid", 0);
            Order("930302-donation", 1, type: 2);
            var list = Json(browser.Action("GetOrdersList"));
            Assert.Equal(1, list.GetProperty("code").GetInt32());
            Assert.Equal("930302-paid", list.GetProperty("list").EnumerateArray().Single().GetProperty("out_trade_no").GetString());
        }

        [Fact]
        public void ReturnGoodsReturnsAPaidOrder()
        {
            string no = Order("930303-a", 1);
            // After the return, the order's status is 2 and its transaction id is kept. A
            // sales_return row records the user, the product and the given name and phone.
            Assert.Equal("1", browser.Action("ReturnGoods", ("out_trade_no", no), ("phone", "13900930303"), ("u_name", "李四")));
            Assert.Equal("2\twxT930303-a\t茅台-930300", Row("select trade_pay_status, transaction_id, product_name from orders where out_trade_no='" + no + "'"));
            Assert.Equal(user + "\t茅台-930300\t李四\t13900930303", Row("select user_id, product_name, u_name, phone from sales_return where out_trade_no='" + no + "'"));
        }

        [Fact]
        public void ReturnGoodsRefusesUnpaidUnknownAndReturnedOrders()
        {
            // The returned order has status 2 and a sales_return row already.
            string unpaid = Order("930304-unpaid", 0), returned = Order("930304-returned", 2);
            Browser.Sql("insert into sales_return(out_trade_no,user_id) values ('" + returned + "'," + user + ")");
            // An unpaid order is refused with -1 and its status stays 0. An unknown order gives 0
            // and an already returned one gives 2.
            Assert.Equal("-1", browser.Action("ReturnGoods", ("out_trade_no", unpaid), ("phone", "13900930304"), ("u_name", "李四")));
            Assert.Equal("0", Browser.Sql("select trade_pay_status from orders where out_trade_no='" + unpaid + "'"));
            Assert.Equal("0", browser.Action("ReturnGoods", ("out_trade_no", "930304-none"), ("phone", "13900930304"), ("u_name", "李四")));
            Assert.Equal("2", browser.Action("ReturnGoods", ("out_trade_no", returned), ("phone", "13900930304"), ("u_name", "李四")));
        }
    }
}
