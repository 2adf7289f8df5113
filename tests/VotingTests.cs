/*
 * Drives product voting through Action.aspx on activity 940001. The constructor signs in a new
 * user, sets the activity to run from a day ago to a day ahead, and clears that activity's
 * product, point and report rows and its per-activity Redis keys, named key:activeId, so each test
 * starts with no products, votes or shares. Tests seed products straight into SQL, vote or share
 * through the helpers, then check the JSON replies and the stored rows.
 */
using System;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace LANNETRA.Tests
{
    /// <summary>Product voting (ActiveService through ShareProxy and Action.aspx), signed in.</summary>
    public class VotingTests
    {
        const int ActiveId = 940001;
        readonly Browser b = new Browser();
        readonly int userId;

        public VotingTests()
        {
            userId = b.SignInNew(2);
            Activity(ActiveId, "-1 day", "+1 day");
            Browser.Sql("delete from product where active_id=" + ActiveId + "; delete from product_point_record where active_id=" + ActiveId + "; delete from user_active_report where active_id=" + ActiveId);
            foreach (string key in new[] { "first_user_List", "user_share_control", "user_share_info", "user_Fabulous_control", "user_Fabulous_info", "user_list" })
                Browser.Redis("del " + key + ":" + ActiveId);
        }

        /// <summary>
        /// replace into overwrites any row with the same id, so a test can move the window after
        /// the constructor has set it; begin and end are SQL interval text such as -1 day.
        /// </summary>
        static void Activity(int id, string begin, string end) =>
            Browser.Sql($"replace into activity(active_id,active_name,active_begin_time,active_end_time) values({id},'投票活动',now() + interval {begin},now() + interval {end})");

        /// <summary>
        /// author_type 1 and group_com_type 1 match the filters GetActiveList is called with.
        /// </summary>
        static void Product(int no, int points) =>
            Browser.Sql($"insert into product(active_id,product_no,product_name,cur_point,author_type,group_com_type) values({ActiveId},{no},'作品{no}',{points},1,1)");

        /// <summary>
        /// Votes once for product no and returns the raw JSON reply.
        /// </summary>
        string Vote(int no) => b.Action("FabulousUniversal", ("active_id", ActiveId.ToString()), ("product_no", no.ToString()));

        static JsonElement Json(string text) => JsonDocument.Parse(text).RootElement;

        [Fact]
        public void FirstVisitOfTheDayIsCountedOnce()
        {
            Assert.Equal("1", b.Action("CheckFirstOneByDay", ("active_id", ActiveId.ToString())));
            // A second call on the same day answers 0.
            Assert.Equal("0", b.Action("CheckFirstOneByDay", ("active_id", ActiveId.ToString())));
        }

        [Fact]
        public void CountdownGivesTheActivityTimes()
        {
            var time = Json(b.Action("GetEndActiveTimeUniversal", ("active_id", ActiveId.ToString())));
            var now = DateTime.Parse(time.GetProperty("currentTime").GetString());
            // Begin and end are compared with the server's own currentTime, not the test clock,
            // allowing 5 seconds of slack.
            Assert.Equal(now.AddDays(-1), DateTime.Parse(time.GetProperty("active_begin_time").GetString()), TimeSpan.FromSeconds(5));
            Assert.Equal(now.AddDays(1), DateTime.Parse(time.GetProperty("active_end_time").GetString()), TimeSpan.FromSeconds(5));
        }

        [Fact]
        public void VoteChangesTheRanking()
        {
            Product(1, 3);
            Product(2, 3);
            string List() => b.Action("GetActiveList", ("active_id", ActiveId.ToString()), ("author_type", "1"), ("group_com_type", "1"));
            // Tied at 3 points, the list is ordered by product number.
            Assert.Equal(new[] { 1, 2 }, Json(List()).EnumerateArray().Select(p => p.GetProperty("product_no").GetInt32()));

            Assert.Equal(1, Json(Vote(2)).GetProperty("code").GetInt32());
            var ranking = Json(List()).EnumerateArray().ToArray();
            Assert.Equal(2, ranking[0].GetProperty("product_no").GetInt32());
            Assert.Equal(1, ranking[0].GetProperty("RankNo").GetInt32());
            // One vote raises product 2 from 3 to 4 points and moves it to first place.
            Assert.Equal(4, ranking[0].GetProperty("cur_point").GetInt32());
            // Differ_count is signed: the leader is 4 - 3 = 1 ahead of the next, the runner-up 1
            // behind the one above.
            Assert.Equal(1, ranking[0].GetProperty("Differ_count").GetInt32());
            Assert.Equal(-1, ranking[1].GetProperty("Differ_count").GetInt32());

            var info = Json(b.Action("GetActiveInfo", ("active_id", ActiveId.ToString()), ("product_no", "1")));
            Assert.Equal(2, info.GetProperty("RankNo").GetInt32());
            Assert.Equal("作品1", info.GetProperty("product_name").GetString());
            // An unknown product number gives an empty reply rather than JSON.
            Assert.Equal("", b.Action("GetActiveInfo", ("active_id", ActiveId.ToString()), ("product_no", "9")));
        }

        [Fact]
        public void OnlyASharingUserAddsAProduct()
        {
            Product(1, 0);
            (string, string)[] fields = { ("active_id", ActiveId.ToString()), ("active_imgurl", "a.jpg"), ("company", "公司"), ("remark", "说明"), ("author_name", "作者"), ("author_type", "2"), ("group_com_type", "1") };
            // A user who has not shared gets -1 and no product is added.
            Assert.Equal("-1", b.Action("AddActiveInfo", fields));

            Assert.Equal(1, Json(b.Action("ShareUniversal", ("active_id", ActiveId.ToString()))).GetProperty("code").GetInt32());
            // A second share on the same day answers code 0.
            Assert.Equal(0, Json(b.Action("ShareUniversal", ("active_id", ActiveId.ToString()))).GetProperty("code").GetInt32());
            // After sharing, the new product takes the next number, 2 after the seeded 1, and
            // starts at 0 points.
            Assert.Equal("2", b.Action("AddActiveInfo", fields));
            Assert.Equal("作者", Browser.Sql($"select author_name from product where active_id={ActiveId} and product_no=2 and cur_point=0"));
        }

        [Fact]
        public void OneFreeVoteADayAndOneMoreForASharing()
        {
            Product(1, 10);
            var first = Json(Vote(1));
            Assert.Equal(1, first.GetProperty("code").GetInt32());
            // The message carries the product's new points: 10 + 1 = 11.
            Assert.Equal("11", first.GetProperty("message").GetString());
            Assert.Equal(0, Json(Vote(1)).GetProperty("code").GetInt32());

            b.Action("ShareUniversal", ("active_id", ActiveId.ToString()));
            // Sharing grants one more vote, taking the points to 12; a vote after that is refused
            // again.
            Assert.Equal("12", Json(Vote(1)).GetProperty("message").GetString());
            Assert.Equal(0, Json(Vote(1)).GetProperty("code").GetInt32());

            // Point records use point_type 1 and reach 12, and the user's report counts the 2
            // accepted votes.
            Assert.Equal("12", Browser.Sql($"select max(cur_point) from product_point_record where active_id={ActiveId} and point_type=1"));
            Assert.Equal("2", Browser.Sql($"select votetotal from user_active_report where active_id={ActiveId} and user_id={userId}"));
        }

        [Fact]
        public void NoVoteOutsideTheActivityTime()
        {
            // Overwrites the window with one that ended a day ago.
            Activity(ActiveId, "-2 day", "-1 day");
            Product(1, 10);
            var vote = Json(Vote(1));
            // A closed activity answers code -2 and the product keeps its 10 points.
            Assert.Equal(-2, vote.GetProperty("code").GetInt32());
            Assert.Equal("10", Browser.Sql($"select cur_point from product where active_id={ActiveId}"));
        }
    }
}
