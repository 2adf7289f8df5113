/*
 * Drives Action.aspx actions through signed-in Browser sessions and checks their replies, rows and
 * files. Content resets fixed dictionary entries, activities, news, picture sets and the tables
 * tied to them in the 920200-920299 range. Its times are set relative to now(), so each activity
 * stays in the same phase on every run. Enrolled then adds rows for one user, and SignedIn makes a
 * new user for each test. Act turns flat name/value lists into an action's fields. Upload tests
 * write under the web project's src folder and delete the folders and files they create.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace LANNETRA.Tests
{
    /// <summary>Action.aspx: content, activities, teams and enrolment, car teams, uploads.</summary>
    public class ContentTests
    {
        // a 40x20 PNG
        const string Png = "iVBORw0KGgoAAAANSUhEUgAAACgAAAAUCAIAAABwJOjsAAAAJElEQVR4nO3NMQ0AAAwEofdvupVxCwk7uy3RrGKxWCwWi8WJB336HQ594lo5AAAAAElFTkSuQmCC";
        /// <summary>
        /// This is the phone bound to the signed-in user wherever a test enrols. Enrolled also
        /// writes it into the team and member rows.
        /// </summary>
        const string Phone = "19920200001";
        /// <summary>
        /// Goes four levels up from the test binaries' folder and then into the web project's src
        /// folder. The upload tests look for their files there, under userimg and uploadImage.
        /// </summary>
        static readonly string Web = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../LANNETRA.Web/src"));
        /// <summary>
        /// Enrolment pictures of activity 920201 are expected below this folder, whose name is
        /// built from the activity id and the seeded activity name. Team and user folders sit
        /// inside it.
        /// </summary>
        static readonly string ActivityFolder = Path.Combine(Web, "userimg", "活动ID：920201(活动920201)");
        /// <summary>
        /// Car team pictures of activity 920201 are expected below this folder, with one folder per
        /// car team inside it.
        /// </summary>
        static readonly string CarFolder = Path.Combine(Web, "userimg", "活动ID：920201(七彩云南国际汽车拉力赛)");

        /// <summary>A fresh user of profile 0 with the phone given (null: none bound), and its user_id.</summary>
        static (Browser, int) SignedIn(string phone)
        {
            var b = new Browser();
            int user = b.SignInNew(0);
            // Rows of any user holding a 199202 phone are deleted first, so the phone bound next
            // belongs to one user only. Passing null leaves the new user with no phone.
            Browser.Sql("delete from main_users where phone like '199202%'; update main_users set phone="
                + (phone == null ? "null" : "'" + phone + "'") + " where user_id=" + user);
            return (b, user);
        }

        /// <summary>
        /// Places and types 920001/920002; activities 920201 (enrolling, starts in 10 days), 920202 (its sub-activity,
        /// running), 920203 (over), 920204 (enrolment not yet open, type and place 920002); the news, pictures and teams of 920201.
        /// </summary>
        static void Content()
        {
            // replace into lets the dictionary rows be rewritten on every run without
            // duplicate-key errors. All other rows are cleared in the range and refilled, with
            // times relative to now(). Picture set 920202 has no title image and four detail rows.
            // Teams and car teams are also deleted by active_id, which catches rows that
            // CreateTeam and AddCarteamEnroll made under ids they chose themselves. teamwork is
            // cleared by name for the same reason.
            Browser.Sql("replace into dicts values ('active_place',920001,'地点920001'),('active_place',920002,'地点920002'),('active_type',920001,'类型920001');"
                + " delete from activity where active_id between 920200 and 920299;"
                + " insert into activity(active_id,active_name,sub_name,active_type,enroll_type,active_place,up_active_id,img_path,group_enroll_amt,enroll_begin_time,enroll_end_time,active_begin_time,active_end_time) values"
                + " (920201,'活动920201','子920201',920001,1,'920001',null,'a/b920201.jpg',300,now()-interval 1 day,now()+interval 5 day,now()+interval 10 day,now()+interval 11 day),"
                + " (920202,'活动920202','子920202',920001,1,'920001',920201,null,null,now()-interval 5 day,now()-interval 3 day,now()-interval 1 day,now()+interval 1 day),"
                + " (920203,'活动920203','子920203',920001,1,'920001',null,null,null,now()-interval 15 day,now()-interval 12 day,now()-interval 10 day,now()-interval 9 day),"
                + " (920204,'活动920204','子920204',920002,1,'920002',null,null,null,now()+interval 1 day,now()+interval 2 day,now()+interval 3 day,now()+interval 4 day);"
                + " delete from datum where datum_id between 920200 and 920299; delete from datum_detail where datum_id between 920200 and 920299;"
                + " insert into datum(datum_id,datum_type,active_id,title,title_img_path) values (920201,2,920201,'资讯920201','t/920201.jpg'),(920202,3,920201,'图集920202',null);"
                + " insert into datum_detail(datum_id,datum_sub_no,origin_path) values (920202,1,'/uploadfile/p1.jpg'),(920202,2,'/uploadfile/p2.jpg'),(920202,3,'/uploadfile/p3.jpg'),(920202,4,'/uploadfile/p4.jpg');"
                + " delete from team where active_id between 920200 and 920299 or team_id between 920200 and 920299; delete from team_users where team_id between 920200 and 920299;"
                + " delete from activity_enroll where active_id between 920200 and 920299; delete from car_team where active_id between 920200 and 920299 or car_team_id between 920200 and 920299;"
                + " delete from teamwork where uname='合作920201'");
        }

        /// <summary>The user enrolled by rows: team 920201 of activity 920201, and car team 920201.</summary>
        static void Enrolled(int user)
        {
            // The team and member rows carry Phone. Every caller signs in with SignedIn(Phone)
            // first, so these rows match the user's bound phone. The enrolment is one hour old,
            // and the car team names an owner, two drivers and a contact.
            Browser.Sql("insert into team(team_id,active_id,team_name,create_man,phone,user_id,group_type,competition_type) values (920201,920201,'TM920201','队长920201','" + Phone + "'," + user + ",2,3);"
                + " insert into team_users(team_id,user_id,user_name,sex,identity_no,phone) values (920201," + user + ",'选手920201',1,'110920201','" + Phone + "');"
                + " insert into activity_enroll(active_id,user_id,team_id,enroll_time) values (920201," + user + ",920201,now()-interval 1 hour);"
                + " insert into car_team(car_team_id,active_id,user_id,user_name,team_name,name1,mobile1,name2,name3,enroll_time) values (920201,920201," + user + ",'车主920201','CT920201','车手920201','13900000001','副手920201','联系人920201',now())");
        }

        /// <summary>
        /// The list alternates names and values for AddEnroll, with the activity id at index 1 so
        /// that callers can replace it. The team id 0 is used for enrolling alone. img is a name
        /// answered by SubmitUserPic, or empty.
        /// </summary>
        static string[] EnrollFields(string phone, int team, string img) => new[] {
            "active_id", "920201", "active_name", "活动920201", "phone", phone, "team_id", team.ToString(), "team_name", "TM920201", "user_name", "选手920201",
            "sex", "1", "identity_type", "1", "identity_no", "110920201", "email", "e@920201", "country", "中国", "province", "北京", "city", "海淀",
            "cloth_size", "L", "add_service", "0", "img_path", img };

        /// <summary>
        /// Pairs element 2i with 2i+1 for each i below half the length. Ten strings therefore give
        /// five fields, and a trailing odd string is dropped. The pairs are posted as the named
        /// action under the given Browser's session.
        /// </summary>
        static string Act(Browser b, string action, params string[] kv) =>
            b.Action(action, Enumerable.Range(0, kv.Length / 2).Select(i => (kv[2 * i], kv[2 * i + 1])).ToArray());

        #region content
        [Fact]
        public void GetDatumListFindsActivitiesNewsAndPictureSets()
        {
            Content();
            var (b, _) = SignedIn(null);
            string activities = Act(b, "GetDatumList", "datum_type", "1", "character", "活动920201", "page", "1", "count", "10");
            Assert.Contains("\"active_id\":920201,\"active_name\":\"活动920201\"", activities);
            Assert.Contains("\"img_path\":\"http://127.0.0.1:8090/cesaimgs//a/b920201.jpg\"", activities);
            string news = Act(b, "GetDatumList", "datum_type", "2", "character", "资讯920201", "page", "1", "count", "10");
            Assert.Contains("\"datum_id\":920201", news);
            Assert.Contains("\"title_img_path\":\"http://127.0.0.1:8090/cesaimgs//t/920201.jpg\"", news);
            string pictures = Act(b, "GetDatumList", "datum_type", "3", "character", "图集920202", "page", "1", "count", "10");
            // A picture set without a title image is answered with its first three pictures and
            // the count after @. Its four detail rows give p1, p2 and p3, each with /uploadfile
            // dropped and the host added, then @4.
            Assert.Contains("\"title_img_path\":\"http://127.0.0.1:8090//p1.jpg,http://127.0.0.1:8090//p2.jpg,http://127.0.0.1:8090//p3.jpg@4\"", pictures);
        }

        [Fact]
        public void GetDatumListRefusesWhatSqlCheckerRefuses()
        {
            var (b, _) = SignedIn(null);
            // A quote followed by a -- comment in character is refused, and the SqlChecker message
            // is the whole reply.
            Assert.Equal("参数含有非法字符", Act(b, "GetDatumList", "datum_type", "2", "character", "x' or 1=1 --", "page", "1", "count", "10"));
        }

        [Fact]
        public void NewsListListsTheNewsOfAType()
        {
            Content();
            var (b, _) = SignedIn(null);
            // count 100000 puts every news item of the type on page 1, so the seeded row is found
            // however many others exist. Type 3 answers picture sets in the same first-three@count
            // form.
            Assert.Contains("\"datum_id\":920201,", Act(b, "NewsList", "datum_type", "2", "page", "1", "count", "100000"));
            Assert.Contains("http://127.0.0.1:8090//p3.jpg@4", Act(b, "NewsList", "datum_type", "3", "page", "1", "count", "100000"));
        }

        [Fact]
        public void GetDatumByIDAndTypeListsTheNewsOfAnActivity()
        {
            Content();
            var (b, _) = SignedIn(null);
            // Datum 920202 belongs to the same activity but is of type 3, so a request for type 2
            // must leave it out.
            string news = Act(b, "GetDatumByIDAndType", "active_id", "920201", "datum_type", "2", "page", "1", "count", "10");
            Assert.StartsWith("[{\"datum_id\":920201,", news);
            Assert.DoesNotContain("920202", news);
        }

        [Fact]
        public void GetRollPictureAnswersThePicturesInRedis()
        {
            // Deleting the hash first leaves only the two fields set next, so the reply can be
            // compared as a whole.
            Browser.Redis("del rollPictures");
            // Each value has the form title^image^link. The reply keeps the title and the link,
            // puts the image host path before the image name, and joins the entries with commas,
            // field 1 first.
            Browser.Redis("hset rollPictures 1 标题1^r1.jpg^http://x/1 2 标题2^r2.jpg^http://x/2");
            var (b, _) = SignedIn(null);
            Assert.Equal("标题1^http://127.0.0.1:8090//lannetraImgs/r1.jpg^http://x/1,标题2^http://127.0.0.1:8090//lannetraImgs/r2.jpg^http://x/2",
                Act(b, "GetRollPicture"));
        }

        [Fact]
        public void QueryHtmlDescAnswersTheTextFromTheFileServer()
        {
            var (b, _) = SignedIn(null);
            // news1.html is expected to exist on the file server. A missing page answers the error
            // text as the reply instead of failing the request.
            Assert.Contains("社区健身步道将举行全民健步走活动", Act(b, "QueryHtmlDesc", "html_path", "news1.html"));
            Assert.Equal("error:正文加载失败！", Act(b, "QueryHtmlDesc", "html_path", "no920200.html"));
        }
        #endregion

        #region activities
        [Fact]
        public void ActiveTypeAndPlaceAnswersTheDictionaries()
        {
            Content();
            var (b, _) = SignedIn(null);
            string answer = Act(b, "ActiveTypeAndPlace");
            // The pattern lets other dictionary entries stand around the seeded type and place,
            // because only their presence is checked.
            Assert.Matches("^\\{\"type\":\\[.*\\{\"dict_value\":920001,\"dict_desc\":\"类型920001\"\\}.*\\],\"place\":\\[.*\\{\"dict_value\":920002,\"dict_desc\":\"地点920002\"\\}", answer);
        }

        [Fact]
        public void ActiveListFiltersByListTypeActivityTypePlaceAndDays()
        {
            Content();
            var (b, _) = SignedIn(null);
            // List posts one ActiveList query built from a list type, an activity type, a place
            // and a day count. Ids pulls out the active_id values in reply order.
            string List(string type, string activeType, string place, string days) =>
                Act(b, "ActiveList", "type", type, "page", "1", "count", "100", "activeType", activeType, "activePlace", place, "activeTime", days);
            string Ids(string list) => string.Join(",", System.Text.RegularExpressions.Regex.Matches(list, "\"active_id\":(\\d+)").Select(m => m.Groups[1].Value));
            // Type 1 gives the running activity, type 2 those not yet started and type 3 those
            // that ended. With activity type 920001, type 2 gives 920201 alone, because 920204 has
            // type 920002. Place 920002 instead picks out 920204.
            Assert.Equal("920202", Ids(List("1", "920001", "920001", "")));
            Assert.Equal("920201", Ids(List("2", "920001", "", "")));
            Assert.Equal("920204", Ids(List("2", "", "920002", "")));
            Assert.Equal("920203", Ids(List("3", "920001", "920001", "")));
            // activeTime counts days back. 920203 ended nine days ago, which is inside -30 but
            // outside -5. With -5 the answer is an empty body, not an empty array.
            Assert.Equal("920203", Ids(List("3", "920001", "920001", "-30")));
            Assert.Equal("", List("3", "920001", "920001", "-5"));
            // The place comes back as its dictionary text, not as the stored id.
            Assert.Contains("\"dict_desc\":\"地点920001\"", List("1", "920001", "920001", ""));
        }

        [Fact]
        public void GetSubActivityByIDListsTheSubActivitiesWithTheirStatus()
        {
            Content();
            var (b, _) = SignedIn(null);
            string subs = Act(b, "GetSubActivityByID", "active_id", "920201", "page", "1", "count", "10");
            Assert.StartsWith("[{\"active_id\":920202,\"active_name\":\"活动920202\"", subs);
            // 920202 is the only seeded activity whose up_active_id is 920201. It is running now,
            // and its actStatus is expected as "3".
            Assert.Contains("\"actStatus\":\"3\"", subs);
        }

        /// <summary>
        /// Enrolment windows: 920204 opens tomorrow, 920201 runs from yesterday to five days on,
        /// and 920203 closed twelve days ago. Activity windows: 920201 starts in ten days, 920202
        /// is under way, and 920203 ended nine days ago. Being outside a window in either direction
        /// answers -5.
        /// </summary>
        [Fact]
        public void EnrollTimeAndActivityTimeAreOneOnlyWithinTheirSpan()
        {
            Content();
            var (b, _) = SignedIn(null);
            // before, within, after
            Assert.Equal(new[] { "-5", "1", "-5" }, new[] { "920204", "920201", "920203" }.Select(id => Act(b, "CheckEnrollTime", "active_id", id)));
            Assert.Equal(new[] { "-5", "1", "-5" }, new[] { "920201", "920202", "920203" }.Select(id => Act(b, "CheckActivityTime", "active_id", id)));
        }

        [Fact]
        public void GetInfoAnswersTheActivityAndTheTeam()
        {
            Content();
            var (b, user) = SignedIn(Phone);
            Enrolled(user);
            // The reply is compared as exact JSON, so both field order and the absence of any
            // other field matter. The activity fields come from Content and the team fields from
            // Enrolled.
            Assert.Equal("{\"active_name\":\"活动920201\",\"active_type\":920001,\"group_enroll_amt\":300,\"team_name\":\"TM920201\",\"group_type\":2,\"competition_type\":3}",
                Act(b, "GetInfo", "active_id", "920201", "team_id", "920201"));
        }
        #endregion

        #region teams and enrolment
        [Fact]
        public void CreateTeamMakesTheTeamOnceAndOnlyWhileEnrolling()
        {
            Content();
            var (b, user) = SignedIn(Phone);
            string[] team = { "create_man", "队长920201", "active_id", "920201", "team_name", "TN920201", "group_type", "2", "competition_type", "3" };
            // The reply is the new team's id. The row read back holds the user's bound Phone and
            // user_id, although neither is sent. Content's delete by active_id removes this row on
            // a later run, whatever id it got.
            int id = int.Parse(Act(b, "CreateTeam", team));
            Assert.Equal("920201|TN920201|队长920201|" + Phone + "|" + user + "|2|3",
                Browser.Sql("select concat_ws('|',active_id,team_name,create_man,phone,user_id,group_type,competition_type) from team where team_id=" + id));
            // Sending the same team again answers "0".
            Assert.Equal("0", Act(b, "CreateTeam", team));
            // Index 3 holds the active_id value. Activity 920203 closed enrolment twelve days ago,
            // so the request answers -5.
            team[3] = "920203";
            Assert.Equal("-5", Act(b, "CreateTeam", team));
        }

        [Fact]
        public void GetTeamByUserIDListsTheUsersTeamsOfAnActivity()
        {
            Content();
            var (b, user) = SignedIn(Phone);
            Enrolled(user);
            Assert.StartsWith("[{\"team_id\":920201,\"active_id\":920201,\"team_name\":\"TM920201\"", Act(b, "GetTeamByUserID", "active_id", "920201", "page", "1", "count", "10"));
        }

        [Fact]
        public void GetTeambyTeam_idAnswersTheTeam()
        {
            Content();
            var (b, user) = SignedIn(Phone);
            Enrolled(user);
            Assert.Contains("\"team_name\":\"TM920201\",\"create_man\":\"队长920201\",\"phone\":\"" + Phone + "\"", Act(b, "GetTeambyTeam_id", "team_id", "920201"));
        }

        [Fact]
        public void AddEnrollEnrolsAndMovesTheUploadedPictureIntoItsFolder()
        {
            Content();
            // Folders left from an earlier run are removed, so the file checks below cannot pass
            // on old files.
            if (Directory.Exists(ActivityFolder)) Directory.Delete(ActivityFolder, true);
            var (b, user) = SignedIn(Phone);
            // The user created team 920201, and AddEnroll enrols the user into it.
            Browser.Sql("insert into team(team_id,active_id,team_name,user_id) values (920201,920201,'TM920201'," + user + ")");
            // SubmitUserPic stores the picture under userimg and answers its file name, which is
            // then passed to AddEnroll as img_path.
            string picture = Act(b, "SubmitUserPic", "picBase64", "data:image/png;base64," + Png);
            Assert.Equal("1", Act(b, "AddEnroll", EnrollFields(Phone, 920201, picture)));
            // The enrolment is stored with enroll_status 0, and the member row keeps the name,
            // identity number and clothing size that were sent.
            Assert.Equal("920201|0", Browser.Sql("select concat_ws('|',team_id,enroll_status) from activity_enroll where active_id=920201 and user_id=" + user));
            Assert.Equal("选手920201|110920201|L", Browser.Sql("select concat_ws('|',user_name,identity_no,cloth_size) from team_users where team_id=920201 and user_id=" + user));
            // The picture is moved, not copied. It lands in the activity, team and user folders,
            // each named from an id and a name, and it is gone from userimg.
            Assert.True(File.Exists(Path.Combine(ActivityFolder, "团队ID：920201(TM920201)", "用户ID：" + user + "(选手920201)", picture)));
            Assert.False(File.Exists(Path.Combine(Web, "userimg", picture)));
            Directory.Delete(ActivityFolder, true);
        }

        [Fact]
        public void AddEnrollRefusesTwiceOutsideEnrolmentAndAnotherPhone()
        {
            Content();
            var (b, user) = SignedIn(Phone);
            // not the team's creator, under a phone other than the user's
            Browser.Sql("insert into team(team_id,active_id,team_name,user_id) values (920202,920201,'TM920202',1)");
            // Team 920202 belongs to user 1, and 19920200002 is not this user's phone, so the
            // request answers -2.
            Assert.Equal("-2", Act(b, "AddEnroll", EnrollFields("19920200002", 920202, "")));
            Enrolled(user);
            // After Enrolled the user is already in team 920201 of activity 920201, so the same
            // enrolment answers -4.
            Assert.Equal("-4", Act(b, "AddEnroll", EnrollFields(Phone, 920201, "")));
            string[] over = EnrollFields(Phone, 920201, "");
            // Index 1 holds the activity id. Activity 920203 closed enrolment twelve days ago, so
            // the request answers -5.
            over[1] = "920203";
            Assert.Equal("-5", Act(b, "AddEnroll", over));
        }

        [Fact]
        public void AddEnrollLetsAUserEnrolAloneInTwoActivities()
        {
            Content();
            var (b, user) = SignedIn(Phone);
            // Enrolment for 920202 closed three days ago. Moving its end to tomorrow opens it
            // again for this test.
            Browser.Sql("update activity set enroll_end_time=now()+interval 1 day where active_id=920202");
            string[] second = EnrollFields(Phone, 0, "");
            second[1] = "920202";
            // Both enrolments use team 0 and both answer "1". Two team_users rows with team 0 then
            // exist for the user.
            Assert.Equal("1", Act(b, "AddEnroll", EnrollFields(Phone, 0, "")));
            Assert.Equal("1", Act(b, "AddEnroll", second));
            Assert.Equal("2", Browser.Sql("select count(*) from team_users where team_id=0 and user_id=" + user));
            // Both sends keep the active_name of activity 920201, so the two folders differ only
            // in the activity id digit. The ? wildcard matches that one digit.
            foreach (string folder in Directory.GetDirectories(Path.Combine(Web, "userimg"), "活动ID：92020?(活动920201)"))
                Directory.Delete(folder, true);
        }

        [Fact]
        public void GetMyTeamListListsTheTeamsTheUserIsIn()
        {
            Content();
            var (b, user) = SignedIn(Phone);
            Enrolled(user);
            string teams = Act(b, "GetMyTeamList", "page", "1", "count", "10");
            Assert.StartsWith("[{\"team_id\":920201,\"team_name\":\"TM920201\",\"active_type\":920001,", teams);
            // As in GetDatumList, the place comes back as dictionary text and the image path
            // carries the host prefix.
            Assert.Contains("\"active_place\":\"地点920001\",\"img_path\":\"http://127.0.0.1:8090/cesaimgs//a/b920201.jpg\"", teams);
        }

        [Fact]
        public void GetMyTeamInfoByTeamIDAnswersTheTeamAndItsMembers()
        {
            Content();
            var (b, user) = SignedIn(Phone);
            Enrolled(user);
            string team = Act(b, "GetMyTeamInfoByTeamID", "team_id", "920201");
            Assert.Contains("\"team_name\":\"TM920201\"", team);
            Assert.Contains("\"active_place\":\"地点920001\"", team);
            // The member list is compared exactly. It holds only the member Enrolled added, with a
            // head image URL, a name and a phone.
            Assert.Contains("\"UserList\":[{\"headimgurl\":\"http://127.0.0.1:8090/headimg/oStub0000000000000000000001/132\",\"name\":\"选手920201\",\"phone\":\"" + Phone + "\"}]", team);
        }

        [Fact]
        public void GetMyEnrollListListsTeamAndCarTeamEnrolments()
        {
            Content();
            var (b, user) = SignedIn(Phone);
            // Before Enrolled the user has no enrolment, which answers an empty body.
            Assert.Equal("", Act(b, "GetMyEnrollList", "page", "1", "count", "10"));
            Enrolled(user);
            // Mylist holds both kinds of entry: the car team under its owner's name with
            // car_team_id, and the team under the member's name with team_id.
            string list = Act(b, "GetMyEnrollList", "page", "1", "count", "10");
            Assert.StartsWith("{\"Mylist\":[{\"active_name\":\"活动920201\"", list);
            Assert.Contains("\"name\":\"车主920201\"", list);
            Assert.Contains("\"car_team_id\":920201", list);
            Assert.Contains("\"name\":\"选手920201\"", list);
            Assert.Contains("\"team_id\":920201", list);
        }

        [Fact]
        public void GetMyEnrollInfoAnswersTheEnrolment()
        {
            Content();
            var (b, user) = SignedIn(Phone);
            Enrolled(user);
            // The same reply is expected whether phone is "0" or the user's own number.
            foreach (string phone in new[] { "0", Phone })
            {
                string info = Act(b, "GetMyEnrollInfo", "active_id", "920201", "team_id", "920201", "phone", phone);
                Assert.Contains("\"active_name\":\"活动920201\"", info);
                Assert.Contains("\"team_name\":\"TM920201\",\"create_man\":\"队长920201\"", info);
                Assert.Contains("\"user_name\":\"选手920201\",\"sex\":1,\"identity_no\":\"110920201\",\"userPhone\":\"" + Phone + "\"", info);
            }
        }

        [Fact]
        public void AddteamworkRecordsTheRequestOnce()
        {
            Content();
            var (b, _) = SignedIn(null);
            string[] request = { "name", "合作920201", "mail", "m@920201", "phone", "19920200003", "memo", "备注920201" };
            // Sending the request twice answers "1" both times. Yet the count read back is 1, and
            // the fields are as sent.
            Assert.Equal("1", Act(b, "Addteamwork", request));
            Assert.Equal("1", Act(b, "Addteamwork", request));
            Assert.Equal("1|m@920201|19920200003|备注920201", Browser.Sql("select concat_ws('|',count(*),mail,phone,memo) from teamwork where uname='合作920201'"));
        }
        #endregion

        #region car teams
        [Fact]
        public void AddCarteamEnrollEnrolsTheCarTeamWithItsPictures()
        {
            Content();
            // Folders left from an earlier run are removed, so the file check below cannot pass on
            // old files.
            if (Directory.Exists(CarFolder)) Directory.Delete(CarFolder, true);
            var (b, user) = SignedIn(Phone);
            string picture = Act(b, "SubmitUserPic", "picBase64", "data:image/png;base64," + Png);
            // These are the fields shared by the whole car team. The driver fields follow.
            var fields = new System.Collections.Generic.List<string> { "active_id", "920201", "user_name", "车主920201", "team_name", "CT920201", "telephone", "010",
                "mail", "c@920201", "address", "地址", "manufacturer", "m", "car_type", "t", "color", "c", "engine_no", "e", "insurance_no", "i", "drive_no", "d",
                "exhaust", "x", "groups", "g", "chassis_no", "ch", "person_no", "pn", "name3", "联系人920201", "relation", "r", "telephone3", "t3", "mobile3", "m3" };
            // Each driver field repeats with suffix 1 and 2. date_birth becomes 1990-01-01 and
            // 1990-01-02, and only image1 carries the uploaded picture name.
            foreach (string n in new[] { "1", "2" })
                fields.AddRange(new[] { "name" + n, "车手" + n, "blood_type" + n, "1", "sex" + n, "1", "date_birth" + n, "1990-01-0" + n, "place_birth" + n, "p",
                    "healthy" + n, "h", "id_card_no" + n, "id", "occupation" + n, "o", "passport_no" + n, "pp", "nationality" + n, "cn", "driver_license" + n, "dl",
                    "racing_license" + n, "rl", "mobile" + n, "1390000000" + n, "mail" + n, "m", "address" + n, "a", "image" + n, n == "1" ? picture : "" });
            // The reply is the new car team's id. The row read back checks the owner, team name,
            // driver 1, driver 2's birth date, group, contact and picture.
            int id = int.Parse(Act(b, "AddCarteamEnroll", fields.ToArray()));
            Assert.Equal(user + "|CT920201|车手1|1990-01-02|g|联系人920201|" + picture,
                Browser.Sql("select concat_ws('|',user_id,team_name,name1,date(date_birth2),`groups`,name3,image1) from car_team where car_team_id=" + id));
            // The picture is moved into the car team's folder, which is named from the new id and
            // the team name.
            Assert.True(File.Exists(Path.Combine(CarFolder, "车队ID：" + id + "(CT920201)", picture)));
            // a user without a phone, an activity outside enrolment
            Browser.Sql("update main_users set phone=null where user_id=" + user);
            // Once the user has no phone, the same fields answer -2.
            Assert.Equal("-2", Act(b, "AddCarteamEnroll", fields.ToArray()));
            // Index 1 holds active_id. Even with no phone bound, 920203 is expected to answer -5,
            // so the enrolment window is checked before the phone.
            fields[1] = "920203";
            Assert.Equal("-5", Act(b, "AddCarteamEnroll", fields.ToArray()));
            Directory.Delete(CarFolder, true);
        }

        [Fact]
        public void GetCarInfoAnswersTheActivityAndTheCrew()
        {
            Content();
            var (b, user) = SignedIn(Phone);
            Enrolled(user);
            // The reply joins the activity's fields, with its image path prefixed, to the crew of
            // car team 920201 added by Enrolled.
            string info = Act(b, "GetCarInfo", "active_id", "920201", "car_team_id", "920201");
            Assert.StartsWith("{\"active_name\":\"活动920201\",", info);
            Assert.Contains("\"img_path\":\"http://127.0.0.1:8090/cesaimgs//a/b920201.jpg\",\"name1\":\"车手920201\",\"mobile1\":\"13900000001\",\"name2\":\"副手920201\"", info);
            Assert.Contains("\"user_name\":\"车主920201\"", info);
        }
        #endregion

        #region uploads
        [Fact]
        public void SubmitUserPicSavesTheImageUnderUserimg()
        {
            var (b, _) = SignedIn(null);
            // The data:image/png;base64, prefix is optional, so both forms are tried.
            foreach (string picture in new[] { "data:image/png;base64," + Png, Png })
            {
                string name = Act(b, "SubmitUserPic", "picBase64", picture);
                // The answer is a number followed by .png or .jpg, naming the file under userimg.
                // Each file is deleted after the check.
                Assert.Matches("^\\d+\\.(png|jpg)$", name);
                string file = Path.Combine(Web, "userimg", name);
                Assert.True(File.Exists(file), file);
                File.Delete(file);
            }
        }

        [Fact]
        public void UploadImagesSavesTheImageResizedUnderUploadImage()
        {
            var (b, _) = SignedIn(null);
            // The picture has to fit a 20 by 20 box. The answer is the name of the saved file
            // under uploadImage.
            string name = Act(b, "UploadImages", "imagesCode", Png, "imgWidth", "20", "imgHight", "20", "imgType", "image/png");
            string file = Path.Combine(Web, "uploadImage", name);
            // The bytes are read first so the file can be deleted before the assertions run. In a
            // PNG, the width sits in bytes 16-19 and the height in 20-23, big-endian, and the low
            // two bytes of each are enough for sizes this small. Scaling 40x20 by 20/40 gives the
            // expected 20x10.
            byte[] png = File.ReadAllBytes(file);
            File.Delete(file);
            Assert.EndsWith(".png", name);
            // width and height in the IHDR chunk: 40x20 fitted into 20x20
            Assert.Equal((20, 10), (png[19] | png[18] << 8, png[23] | png[22] << 8));
        }
        #endregion
    }
}
