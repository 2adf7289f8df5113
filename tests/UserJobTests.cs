/*
 * xUnit builds a new instance for every test, so the constructor gives each test its own signed-in
 * user id. Most tests first reset or seed the database rows and Redis keys they will inspect, call
 * one Action.aspx job as that user, and then check the stored result directly in MariaDB or Redis
 * as well as the reply. Seeded rows use separate activity ids and marker values so tests do not
 * read each other's data.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Xunit;

namespace LANNETRA.Tests
{
    /// <summary>
    /// Opinion, heartbeat, JS-SDK ticket, check-in and lottery, each through Action.aspx as a user
    /// signed in with the WeChat stand-in (profile 1, a new user per test). Activities 930101-930199.
    /// </summary>
    public class UserJobTests
    {
        private readonly Browser browser = new Browser();
        private readonly int user;

        public UserJobTests()
        {
            user = browser.SignInNew(1);
        }

        /// <summary>
        /// Unix seconds; timestamps are accepted within 60 seconds either side of this to allow for
        /// clock differences.
        /// </summary>
        private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        [Fact]
        public void AddOpinionStoresTheOpinion()
        {
            Browser.Sql("delete from opinion where phone_mail='op930101@test.cn'");
            // The memo holds +, & and =, so the stored text also proves the value survived form
            // encoding intact.
            Assert.Equal("1", browser.Action("AddOpinion", ("memo", "意见 a+b&c=930101"), ("phone_mail", "op930101@test.cn")));
            // -N -B makes the client print the row tab-separated with no header; the last column
            // is 1 when opinion_time lies within the last minute.
            Assert.Equal(user + "\t意见 a+b&c=930101\t1", Browser.Run("mariadb", "-N -B lannetra",
                "select user_id, memo, opinion_time > now() - interval 1 minute from opinion where phone_mail='op930101@test.cn'"));
        }

        [Fact]
        public void HeartBeatPutsTheUserInHeartUserList()
        {
            Browser.Redis("hdel HeartUserList " + user);
            Assert.Equal("1", browser.Action("HeartBeat"));
            // HeartUserList maps the user id to a Unix time in seconds, which must be close to
            // now.
            Assert.InRange(long.Parse(Browser.Redis("hget HeartUserList " + user)), Now() - 60, Now() + 60);
        }

        [Fact]
        public void JsapiTicketSignsTheTicketTheStandInKeepsInRedis()
        {
            string ticket = Browser.Redis("get dyh:wechat:jsapi_ticket");
            Assert.NotEmpty(ticket);
            // The ticket must exist with a TTL between 1 and 7200 seconds.
            Assert.InRange(long.Parse(Browser.Redis("ttl dyh:wechat:jsapi_ticket")), 1, 7200);
            string url = "http://127.0.0.1:8080/LANNETRADefault.aspx?index=1&a=930101";
            var reply = JsonDocument.Parse(browser.Action("JsapiTicket", ("url", url))).RootElement;
            string timestamp = reply.GetProperty("timestamp").GetString(), nonce = reply.GetProperty("nonceStr").GetString();
            // Fields are joined in alphabetical key order with lower-case names; the reply's
            // signature must equal the lower-case hex SHA-1 of this string's UTF-8 bytes.
            string signed = "jsapi_ticket=" + ticket + "&noncestr=" + nonce + "&timestamp=" + timestamp + "&url=" + url;
            Assert.Equal(Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(signed))).ToLower(), reply.GetProperty("signature").GetString());
            Assert.Equal("wx0000000000000001", reply.GetProperty("appId").GetString());
            Assert.InRange(long.Parse(timestamp), Now() - 60, Now() + 60);
        }

        [Fact]
        public void SignMarksTodaySignedAndGivesOneDraw()
        {
            // Two type-0 rows are seeded, for today and tomorrow; ordered by time the result must
            // read 1,0, so Sign marks only today's row.
            Browser.Sql("delete from lottery_record where active_id=930102; insert into activity_record values (" + user + ",0,curdate()),(" + user + ",0,curdate() + interval 1 day)");
            Assert.Equal("1", browser.Action("Sign", ("active_id", "930102")));
            Assert.Equal("1,0", Browser.Sql("select group_concat(record_type order by record_time) from activity_record where user_id=" + user));
            // Signing grants one draw, stored as times 1 with record_type 1.
            Assert.Equal("1\t1", Browser.Run("mariadb", "-N -B lannetra", "select times, record_type from lottery_record where active_id=930102 and user_id=" + user));
        }

        [Fact]
        public void GetLotteryCountSumsTheUsersDraws()
        {
            // Rows: 3 and -1 for this user on 930103, 5 on another activity and 7 for another
            // user; only the first two count, so 3 + (-1) = 2.
            Browser.Sql("delete from lottery_record where active_id in (930103,930104); insert into lottery_record values ("
                + user + ",now(),930103,3,1),(" + user + ",now(),930103,-1,100),(" + user + ",now(),930104,5,1),(" + (user + 1) + ",now(),930103,7,1)");
            Assert.Equal("2", browser.Action("GetLotteryCount", ("active_id", "930103")));
        }

        [Fact]
        public void AwardRotateDrawsAPrizeAndRecordsTheWin()
        {
            // the draw wins 3 times in 100 (setting Chance) and only while today's quota in Redis lasts
            Browser.Redis("hset Prize_" + DateTime.Now.ToString("yyyy-MM-dd") + " 1 1000 2 1000 3 1000 4 1000 5 1000 6 1000 7 1000");
            // 400 draws are granted; at 3 wins in 100 the chance of missing every spin is
            // 0.97^400, about 0.000005.
            Browser.Sql("delete from lottery_record where active_id=930105; delete from user_active_win where active_id=930105; insert into lottery_record values (" + user + ",now(),930105,400,1)");
            string[] names = { "", "福利购", "护肤套装", "洗面奶", "茅台酒", "签名足球", "补水面膜", "本田车模" };
            for (int left = 399; left >= 0; left--)
            {
                // A reply reads prize,draws left,win id; prize 8 is a miss and carries win id 0.
                string[] spin = browser.Action("awardRotate", ("active_id", "930105")).Split(',');
                // Each spin spends one draw, so the count left falls 399, 398 and so on.
                Assert.Equal(left.ToString(), spin[1]);
                if (spin[0] == "8") { Assert.Equal("0", spin[2]); continue; }
                // The names array maps prize ids 1 to 7 to the stored prize_name; index 0 is
                // unused.
                Assert.Equal(user + "\t930105\t" + names[int.Parse(spin[0])], Browser.Run("mariadb", "-N -B lannetra",
                    "select user_id, active_id, prize_name from user_active_win where win_id=" + spin[2]));
                // GetLotteryCount must agree with the count the spin reported, so the spend is
                // visible in the summed records.
                Assert.Equal(left.ToString(), browser.Action("GetLotteryCount", ("active_id", "930105")));
                return;
            }
            Assert.Fail("no prize in 400 draws");
        }

        [Fact]
        public void AwardRotateNeedsADrawLeft()
        {
            Browser.Sql("delete from lottery_record where active_id=930106");
            // With no draw at all the job answers -7 instead of a spin.
            Assert.Equal("-7", browser.Action("awardRotate", ("active_id", "930106")));
            Browser.Sql("insert into lottery_record values (" + user + ",now(),930106,1,1)");
            Assert.Equal("0", browser.Action("awardRotate", ("active_id", "930106")).Split(',')[1]);
            // The spend is stored as its own row with times -1 and record_type 100, leaving the
            // granted row as it was.
            Assert.Equal("-1\t100", Browser.Run("mariadb", "-N -B lannetra", "select times, record_type from lottery_record where times<0 and active_id=930106 and user_id=" + user));
            // Now 1 + (-1) = 0 draws remain, so the next spin is refused the same way.
            Assert.Equal("-7", browser.Action("awardRotate", ("active_id", "930106")));
        }

        [Fact]
        public void UpdtUserActiveWinWritesTheGivenContactDetails()
        {
            // The value read back here is the new win_id from last_insert_id().
            string win = Browser.Sql("delete from user_active_win where active_id=930107; insert into user_active_win(user_id,active_id,prize_name,win_time) values ("
                + user + ",930107,'洗面奶',now()); select last_insert_id()");
            Assert.Equal("1", browser.Action("Updtuser_active_win", ("win_id", win), ("user_name", "王五930107"), ("phone", "13800930107"), ("address", "北京"), ("remark", "r930107")));
            // empty fields are left as they were
            Assert.Equal("1", browser.Action("Updtuser_active_win", ("win_id", win), ("user_name", ""), ("phone", ""), ("address", "上海"), ("remark", "")));
            // Expected values combine both calls: name, phone and remark from the first, address
            // from the second, and prize_name unchanged.
            Assert.Equal("王五930107\t13800930107\t上海\tr930107\t洗面奶", Browser.Run("mariadb", "-N -B lannetra",
                "select user_name, phone, address, remark, prize_name from user_active_win where win_id=" + win));
            // another user's prize is left alone
            string other = Browser.Sql("insert into user_active_win(user_id,active_id,prize_name,win_time) values (" + (user + 1) + ",930107,'茅台酒',now()); select last_insert_id()");
            // A win_id owned by another user answers -1 and its address stays NULL.
            Assert.Equal("-1", browser.Action("Updtuser_active_win", ("win_id", other), ("user_name", "王五930107"), ("phone", "13800930107"), ("address", "北京"), ("remark", "")));
            Assert.Equal("NULL", Browser.Sql("select address from user_active_win where win_id=" + other));
        }
    }
}
