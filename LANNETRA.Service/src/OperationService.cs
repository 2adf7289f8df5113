/*
 * Reads and writes the MySQL tables behind a points, sign-in, prize-draw, family-voting and order
 * system. Most methods build a parameterized statement and run it through MySqlHelper against the
 * connStr inherited from DBService. Most statements open their own connection and commit on their
 * own. CheckUser and InsertWinPrize group their inserts in one MySqlTransaction on a single
 * connection, while Sign, SetWelfareVote and the discarded-order methods wrap several calls in a
 * TransactionScope. CheckUser seeds activity_record rows with record_type 0 from the activity's
 * begin time, UpdateActivityRecord turns today's row to 1, and GetUserSignInfo, ActiveRecord,
 * SignStatus and TheLottery read those rows back. Failures come back as negative int codes, code
 * strings, or JSON from Show and orderListShow objects, while some read methods let exceptions
 * reach the caller.
 */
using LANNETRA.Model;
using log4net;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;

namespace LANNETRA.Service
{
    /// <summary>
    /// Declares no fields of its own; every query goes through connStr from DBService, so the
    /// methods keep no state between calls and can be called in any order.
    /// </summary>
    public class OperationService : DBService
    {

        /// <summary>
        /// 修改积分
        /// </summary>
        /// <returns></returns>
        public string ChangePoint(int userid, int changePoint, int pointtype, string memo)
        {
            // Returns the new balance as text when both the history row and the balance update
            // succeed. A change that would overdraw returns the negative would-be balance, and
            // "-3" means a write reported another row count or something threw. Example: a balance
            // of 120 with changePoint -50 gives "70"; a balance of 30 with -50 gives "-20", and
            // nothing is written.
            string majorcode = string.Empty;

            try
            {
                string sql = "select cur_point from main_users where user_id = @user_id";
                List<MySqlParameter> prlist = new List<MySqlParameter>();
                prlist.Add(new MySqlParameter("@user_id", userid));
                // Starts at 0, so a user_id with no main_users row is treated as holding 0 points.
                // A positive change then writes a point_record row, but the UPDATE matches nothing
                // and the method returns "-3".
                int curPoint = 0;
                using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, prlist.ToArray()))
                {
                    // Keeps the value of the last row read; one row is expected per user_id.
                    while (dr.Read())
                    {
                        curPoint = Convert.ToInt32(dr.GetValue(0));
                    }
                }


                curPoint = curPoint + changePoint;
                
                // The check runs before any write, so a refused change leaves both tables
                // untouched.
                if (curPoint < 0)
                {
                    majorcode = curPoint.ToString();
                    return majorcode;
                }


                // Stored as DateTime.ToString() text, so its format follows the current culture of
                // the process.
                string recordtime = DateTime.Now.ToString();

                // The history row records both the delta and the balance after it, and it is
                // written before main_users is updated. The two statements run on separate
                // connections with no shared transaction, so a failing update leaves the
                // point_record row behind.
                string sql1 = "insert into point_record(user_id,record_time,change_point,cur_point,point_type,memo) values (@user_id,@record_time,@change_point,@cur_point,@point_type,@memo)";
                List<MySqlParameter> pr = new List<MySqlParameter>();
                pr.Add(new MySqlParameter("@user_id", userid));
                pr.Add(new MySqlParameter("@record_time", recordtime));
                pr.Add(new MySqlParameter("@change_point", changePoint));
                pr.Add(new MySqlParameter("@cur_point", curPoint));
                pr.Add(new MySqlParameter("@point_type", pointtype));
                pr.Add(new MySqlParameter("@memo", memo));


                if (MySqlHelper.ExecuteNonQuery(connStr, sql1, pr.ToArray()) == 1)
                {
                    if (changePoint < 0)
                    {
                        changePoint = 0;
                    }
                    string updatestr = "UPDATE main_users SET cur_point=@cur_point  WHERE user_id=@userid";

                    List<MySqlParameter> prlist1 = new List<MySqlParameter>();
                    prlist1.Add(new MySqlParameter("@cur_point", curPoint));
                    prlist1.Add(new MySqlParameter("@userid", userid));
                    // Exactly one updated row counts as success. The returned balance is zero or
                    // positive here, which keeps it apart from the negative codes.
                    if (MySqlHelper.ExecuteNonQuery(connStr, updatestr, prlist1.ToArray()) == 1)
                    {
                        majorcode = curPoint.ToString();
                        return majorcode;
                    }
                    else
                    {
                        majorcode = "-3";
                        return majorcode;
                    }
                }
                else
                {
                    majorcode = "-3";
                    return majorcode;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the caller sees the same "-3" as for a
                // failed write.
                LogHelper.Error(ex.Message);
                majorcode = "-3";
                return majorcode;
            }
        }


        /// <summary>
        /// 查询用户签到信息
        /// </summary>
        /// <returns></returns>
        public UserPointInfo GetUserSignInfo(int user_id)
        {
            // Fills UserPointInfo with the current balance, a day count, the number of record_type
            // 1 rows and the per-day list from ActiveRecord. Unlike ChangePoint, query errors are
            // rethrown to the caller.
            UserPointInfo up = new UserPointInfo();
            // days takes one of two meanings. It is either the whole days since the latest
            // record_type 0 row dated before today or, when no such row exists, the number of
            // record_type 1 rows.
            int days = 0;
            int point = 0;
            try
            {
                string sql = "select cur_point from main_users where user_id = @user_id";
                List<MySqlParameter> prlist = new List<MySqlParameter>();
                prlist.Add(new MySqlParameter("@user_id", user_id));
                using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, prlist.ToArray()))
                {
                    while (dr.Read())
                    {
                        point = Convert.ToInt32(dr.GetValue(0));
                    }
                }
                DateTime now = DateTime.Now;
                DateTime t1 = now;
                bool isRecord = false;
                string sql1 = "select record_time from activity_record where record_time < @time and record_type = 0 and user_id = @user_id ORDER BY record_time desc limit 1;";
                List<MySqlParameter> pr = new List<MySqlParameter>();
                // Passing only the date makes the test record_time < midnight today, so today's
                // row and any later seeded days are excluded.
                pr.Add(new MySqlParameter("@time", now.ToString("yyyy-MM-dd")));
                pr.Add(new MySqlParameter("@user_id", user_id));
                using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql1, pr.ToArray()))
                {
                    while (dr.Read())
                    {
                        isRecord = true;
                        // A null record_time falls back to the begin time of activity 1, fetched
                        // as text by GetActiveTime and parsed back with the current culture.
                        t1 = dr.IsDBNull(0) ? Convert.ToDateTime(GetActiveTime(1)) : dr.GetDateTime(0);
                        // Rebuilding the date from year, month and day drops the time of day, so
                        // the subtraction counts calendar days. Example: a latest row at day 3
                        // 18:00 and now at day 7 09:00 give 4, not 3.
                        var tt2 = Convert.ToDateTime(string.Format("{0}-{1}-{2}", t1.Year, t1.Month, t1.Day));// the day only of a DateTime structure
                        days = (Convert.ToDateTime(string.Format("{0}-{1}-{2}", now.Year, now.Month, now.Day)) - tt2).Days;

                    }
                }
                // Reached only when no record_type 0 row lies before today. Example: a user with 5
                // record_type 1 rows and no past type 0 row gets days 5.
                if (!isRecord)
                {
                    string sql2 = "select count(*) from activity_record where user_id = @user_id and record_type = 1;";
                    List<MySqlParameter> pr2 = new List<MySqlParameter>();
                    pr2.Add(new MySqlParameter("@user_id", user_id));
                    using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql2, pr2.ToArray()))
                    {
                        while (dr.Read())
                        {
                            days = dr.IsDBNull(0) ? 0 : dr.GetInt32(0);

                        }
                    }
                }
                // This is the same count as the fallback query above, so sumdays equals days
                // whenever that branch ran.
                string sql3 = @"select count(*) from activity_record where user_id = @user_id and record_type =1";
                List<MySqlParameter> pr3 = new List<MySqlParameter>();
                pr3.Add(new MySqlParameter("@user_id", user_id));
                using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql3, pr3.ToArray()))
                {
                    while (dr.Read())
                    {
                        up.sumdays = dr.IsDBNull(0) ? 0 : dr.GetInt32(0);
                    }
                }
            }
            catch (Exception)
            {
                // Rethrowing keeps the original stack trace; nothing is logged here.
                throw;
            }
            up.days = days;
            up.cur_point = point;
            // Called outside the try block; its own errors propagate the same way.
            up.timecity = ActiveRecord(user_id);
            return up;
        }

        /// <summary>
        /// 获取用户积分排名
        /// </summary>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public PointRankResult GetPointRank(int user_id)
        {
            // Builds the top-50 list and the caller's own rank with the same MySQL user-variable
            // ranking, so the two agree on rank numbers.
            PointRankResult rank = new PointRankResult();
            rank.rank_list = new List<PointRank>();
            PointRank r = null;
            //积分排名前50
            string sql = @"select @rownum:=@rownum+1 AS rownum, if(@cur_point=cur_point, @rank, @rank:=@rownum) AS rank, @cur_point:=cur_point, nickname, cur_point from main_users, (SELECT @rank:=0, @rownum:=0, @cur_point:=null) r ORDER BY cur_point desc limit 50;";
            // The ranking is competition style. @rownum counts rows, and a row whose cur_point
            // equals the previous one reuses @rank, otherwise @rank jumps to @rownum. Example:
            // points 90, 80, 80, 70 get ranks 1, 2, 2, 4.
            try
            {
                // Allow User Variables=True is appended so Connector/NET passes @rownum, @rank and
                // @cur_point through to the server instead of rejecting them as undefined
                // parameters.
                using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr + ";Allow User Variables=True", sql))
                {
                    while (dr.Read())
                    {
                        r = new PointRank();
                        // Column 1 is the rank; column 2 only carries the @cur_point assignment
                        // and is skipped.
                        r.rank = dr.GetInt32(1);
                        r.nick_name = dr.GetString(3);
                        r.point = dr.IsDBNull(4) ? 0 : dr.GetInt32(4);
                        rank.rank_list.Add(r);
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }
            //我的排名
            string sql2 = @"select rank, nickname, cur_point from (select @rownum:=@rownum+1 AS rownum, if(@cur_point=cur_point, @rank, @rank:=@rownum) AS rank, @cur_point:=cur_point, nickname, cur_point, user_id from main_users, (SELECT @rank:=0, @rownum:=0, @cur_point:=null) r ORDER BY cur_point desc) t where user_id=@user_id";
            List<MySqlParameter> prlist2 = new List<MySqlParameter>();
            prlist2.Add(new MySqlParameter("@user_id", user_id));
            try
            {
                using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr + ";Allow User Variables=True", sql2, prlist2.ToArray()))
                {
                    // If the user has no main_users row, the reader returns nothing and the my_
                    // fields keep their initial values.
                    while (dr.Read())
                    {
                        rank.my_rank = dr.GetInt32(0);
                        rank.my_nick_name = dr.GetString(1);
                        rank.my_point = dr.GetInt32(2);
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }
            return rank;
        }

        /// <summary>
        /// 添加中奖名单
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public int AddPrizeUser(UserPrize user)
        {
            // win_time comes from the server clock through NOW(), and prize_id is bound under the
            // name @prize.
            string sql = @"INSERT INTO user_prize(user_id,name,identity_no,phone,prize_id,win_time,active_id)
                                VALUES (@user_id,@name,@identity_no,@phone,@prize,NOW(),@active_id)";
            List<MySqlParameter> prlist = new List<MySqlParameter>();
            prlist.Add(new MySqlParameter("@user_id", user.user_id));
            prlist.Add(new MySqlParameter("@name", user.name));
            prlist.Add(new MySqlParameter("@identity_no", user.identity_no));
            prlist.Add(new MySqlParameter("@phone", user.phone));
            prlist.Add(new MySqlParameter("@prize", user.prize_id));
            prlist.Add(new MySqlParameter("@active_id", user.active_id));
            int majorcode = 0;
            try
            {
                // Holds the affected-row count, 1 for a normal insert. Any exception is logged and
                // reported as 0, the same as an insert that added no row.
                majorcode = MySqlHelper.ExecuteNonQuery(connStr, sql, prlist.ToArray());
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.Message);
                return 0;
            }
            return majorcode;
        }
        /// <summary>
        /// 获取对应得的活动开始时间
        /// </summary>
        /// <returns></returns>
        public string GetActiveTime(int active_id)
        {
            // Returns the begin time formatted by DateTime.ToString() in the current culture, the
            // current time's text when the column is null, and "" when no activity row matches.
            // Callers turn the text back with Convert.ToDateTime, which throws on "", so an
            // unknown active_id surfaces as an exception in SetWelfareVote, CheckUser and
            // CheckTPtime.
            string time = "";
            string sql = @"select active_begin_time from activity where active_id = @active_id ";
            List<MySqlParameter> prlist = new List<MySqlParameter>();
            prlist.Add(new MySqlParameter("@active_id", active_id));
            using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, prlist.ToArray()))
            {
                while (dr.Read())
                {
                    time = (dr.IsDBNull(0) ? DateTime.Now : dr.GetDateTime(0)).ToString();
                }
            }
            return time;
        }
        /// <summary>
        /// 获取对应得的活动结束时间
        /// </summary>
        /// <returns></returns>
        public string GetActiveEndTime(int active_id)
        {
            // Same contract as GetActiveTime, for active_end_time: culture-formatted text, the
            // current time for a null column, and "" for an unknown activity.
            string time = "";
            string sql = @"select active_end_time from activity where active_id = @active_id";
            List<MySqlParameter> prlist = new List<MySqlParameter>();
            prlist.Add(new MySqlParameter("@active_id", active_id));
            using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, prlist.ToArray()))
            {
                while (dr.Read())
                {
                    time = (dr.IsDBNull(0) ? DateTime.Now : dr.GetDateTime(0)).ToString();
                }
            }
            return time;
        }
        /// <summary>
        /// 验证用户是否能签到
        /// </summary>
        /// <param name="user_id"></param>
        /// <param name="active_id"></param>
        /// <returns></returns>
        public int CheckUser(int user_id, int active_id)
        {
            // Returns 1 when the user already has at least 10 activity_record rows or ten new rows
            // were committed. It returns -2 after rolling back when an insert reports another row
            // count. Exceptions, including a failed time lookup, are not caught here.
            int majorcode = 0;
            int count = 0;
            //查看签到的次数
            string sql = @"select count(*) from activity_record where user_id = @user_id";
            List<MySqlParameter> prlist = new List<MySqlParameter>();
            prlist.Add(new MySqlParameter("@user_id", user_id));
            // The count covers every record_type and every activity for this user, not only
            // active_id.
            using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, prlist.ToArray()))
            {
                while (dr.Read())
                {
                    count = dr.GetInt32(0);
                }
            }
            // Ten rows is both the threshold and the batch size. Each seeded row has record_type 0
            // and a record_time i days after the activity's begin time, keeping its time of day: a
            // begin time of day D 10:00 yields rows for D through D+9, each at 10:00.
            if (count < 10)
            {
                using (MySqlConnection conn = new MySqlConnection(connStr + ";Allow User Variables=True"))
                {
                    conn.Open();
                    using (MySqlTransaction sqlTran = conn.BeginTransaction())
                    {
                        //一次添加10天的记录
                        for (int i = 0; i < 10; i++)
                        {
                            string sql1 = @"INSERT INTO activity_record (user_id,record_type,record_time)
                               VALUES (@user_id,@record_type,@record_time)";
                            List<MySqlParameter> pr = new List<MySqlParameter>();
                            pr.Add(new MySqlParameter("@user_id", user_id));
                            // record_type is bound as the string "0"; MySQL converts it for the
                            // column.
                            pr.Add(new MySqlParameter("@record_type", 0.ToString()));
                            // Re-read on every pass through its own connection, so this lookup is
                            // not part of sqlTran; it only reads.
                            string t = GetActiveTime(active_id);
                            pr.Add(new MySqlParameter("@record_time", Convert.ToDateTime(t).AddDays(i).ToString()));
                            // Inserts run on conn, inside sqlTran, so a failed insert rolls back
                            // the rows inserted earlier in the loop.
                            if (MySqlHelper.ExecuteNonQuery(conn, sql1, pr.ToArray()) != 1)
                            {
                                sqlTran.Rollback();
                                majorcode = -2;
                                return majorcode;
                            }
                        }
                        // Set before Commit. If Commit throws, the exception leaves the method and
                        // the using blocks dispose the transaction and connection.
                        majorcode = 1;
                        sqlTran.Commit();
                    }
                }
            }
            else
            {
                majorcode = 1;
            }

            return majorcode;
        }
        /// <summary>
        /// 获取用户签到记录
        /// </summary>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public List<TimeOfCity> ActiveRecord(int user_id)
        {
            // Lists the user's rows up to and including today. Each entry holds its record_type,
            // its date as yyyy-MM-dd text and the city_name of the travel_planne row whose
            // rpt_date matches that date.
            List<TimeOfCity> timecity = new List<TimeOfCity>();
            TimeOfCity time = null;
            // DATE(record_time) is midnight of the row's day, so comparing it with NOW() keeps
            // today's row and drops future seeded days. Sorting by the yyyy-MM-dd text d gives
            // chronological order. Through the LEFT JOIN, a day without a travel_planne row still
            // appears with a null city, and a day matched by several rows appears once per match.
            string sql1 = @"SELECT
                    	a.record_type,
                    	DATE_FORMAT(a.record_time, '%Y-%m-%d') d,
                    	t.city_name
                    FROM
                    	activity_record a LEFT JOIN travel_planne t on DATE_FORMAT(a.record_time, '%Y-%m-%d') = t.rpt_date
                    where
                    	user_id = @user_id and DATE(a.record_time) < NOW() 
                    order by d";
            List<MySqlParameter> prlist1 = new List<MySqlParameter>();
            try
            {
                prlist1.Add(new MySqlParameter("@user_id", user_id));
                using (MySqlDataReader dr1 = MySqlHelper.ExecuteReader(connStr, sql1, prlist1.ToArray()))
                {
                    while (dr1.Read())
                    {
                        time = new TimeOfCity();
                        // Nulls map to 0 for the type and "" for date and city, so callers get no
                        // null strings from this list.
                        time.type = dr1.IsDBNull(0) ? 0 : dr1.GetInt32(0);
                        time.time = dr1.IsDBNull(1) ? "" : dr1.GetString(1);
                        time.city = dr1.IsDBNull(2) ? "" : dr1.GetString(2);
                        timecity.Add(time);
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }
            return timecity;
        }
        /// <summary>
        /// 已经签到
        /// </summary>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public int SignStatus(int user_id)
        {
            // Returns the record_type of today's row by the server's date: 1 once
            // UpdateActivityRecord has run today, and 0 when today's row is still type 0 or there
            // is no row for today. With several rows today, the last one read wins.
            int majorcode = 0;
            string sql = @"select record_type from activity_record where user_id = @user_id and  DATE_FORMAT(record_time, '%Y-%m-%d') = DATE_FORMAT(now(), '%Y-%m-%d')";
            List<MySqlParameter> pr = new List<MySqlParameter>();
            // user_id is bound as text here; MySQL converts it when comparing with the column.
            pr.Add(new MySqlParameter("@user_id", user_id.ToString()));
            try
            {
                using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, pr.ToArray()))
                {
                    while (dr.Read())
                    {
                        majorcode = dr.IsDBNull(0) ? 0 : dr.GetInt32(0);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return majorcode;
        }

        /// <summary>
        /// 查看用户表里是否有次人
        /// </summary>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public int GetUsers(int user_id)
        {
            // Returns how many main_users rows carry this user_id, 0 when none. COUNT(*) yields a
            // number rather than null, so the IsDBNull branch does not fire.
            int majorcode = 0;
            string sql = @"select count(*) from main_users where user_id = @user_id";
            List<MySqlParameter> pr = new List<MySqlParameter>();
            pr.Add(new MySqlParameter("@user_id", user_id.ToString()));
            try
            {
                using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, pr.ToArray()))
                {
                    while (dr.Read())
                    {
                        majorcode = dr.IsDBNull(0) ? 0 : dr.GetInt32(0);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return majorcode;
        }

        /// <summary>
        /// Draws every prize tier for one activity and writes each tier to win_prize. Returns "1",
        /// or a message naming the first tier whose insert failed, or "开奖失败！" on an exception
        /// (such as a pool too small for the draw), even if some tiers were already written.
        /// </summary>
        public string TheLottery(int active_id)
        {
            // userlist gets every user with 30 or more record_type 1 rows, and list1 gets the
            // first two of them in cur_point order.
            List<int> userlist = new List<int>();//全勤
            List<int> list1 = new List<int>();//一等奖
            List<int> list2 = new List<int>();//二等奖
            List<int> list3 = new List<int>();//三等奖
            List<int> list4 = new List<int>();//四等奖
            List<int> userNoList = new List<int>();//参与活动的用户
            try
            {
                // Ordering by cur_point descending with user_id as tiebreak makes the two tier-1
                // winners deterministic. Example: with candidates holding 500 points (id 7), 500
                // (id 3) and 300, ids 3 and 7 win.
                string sql = @"SELECT
                               	user_id
                               FROM
                               	main_users wu
                               WHERE
                               	wu.user_id IN (
                               		SELECT
                               			user_id
                               		FROM
                               			activity_record a
                               		WHERE
                               			a.record_type = 1
                               		GROUP BY
                               			a.user_id
                               		HAVING
                               			count(*) >= 30
                               	) ORDER by cur_point desc ,user_id;";
                List<MySqlParameter> pr = new List<MySqlParameter>();
                using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, pr.ToArray()))
                {
                    int i = 0;
                    while (dr.Read())
                    {
                        userlist.Add(dr.GetInt32(0));
                        // The counter i sends the first two rows, the highest balances, to list1
                        // as well. They stay in userlist, so they receive both tier 99 and tier 1.
                        if (i < 2)
                        {
                            list1.Add(dr.GetInt32(0));

                        }
                        i++;
                    }
                }
                // The random pool is every user with at least one record_type 1 row.
                // Full-attendance users other than the two tier-1 winners stay in it and can also
                // win tiers 2 to 4.
                string sql2 = @"SELECT
                               	user_id,cur_point
                               FROM
                               	main_users wu
                               WHERE
                               	wu.user_id IN (
                               		SELECT
                               			user_id
                               		FROM
                               			activity_record a
                               		WHERE
                               			a.record_type = 1
                               		GROUP BY
                               			a.user_id
                               		HAVING
                               			count(*) >= 1
                               	) ORDER by cur_point desc ,user_id;";
                List<MySqlParameter> pr2 = new List<MySqlParameter>();
                using (MySqlDataReader dr2 = MySqlHelper.ExecuteReader(connStr, sql2, pr2.ToArray()))
                {
                    while (dr2.Read())
                    {
                        // Only the tier-1 winners are kept out of the pool.
                        if (!list1.Contains(dr2.GetInt32(0)))
                        {
                            userNoList.Add(dr2.GetInt32(0));
                        }
                    }
                }
                // Each InsertWinPrize call commits its own transaction, so tiers are written one
                // after another in the order 99, 1, 2, 3, 4.
                if (InsertWinPrize(active_id, 99, userlist) != 1)
                {
                    return "全勤奖开奖失败！";
                }
                if (InsertWinPrize(active_id, 1, list1) != 1)
                {
                    return "一等奖开奖失败！";
                }
                // Draws without replacement: every pick is removed from userNoList, so nobody wins
                // two of tiers 2, 3 and 4. The three loops take 5 + 50 + 100 = 155 users, so the
                // pool must hold at least that many. With a smaller pool, Next(0) returns 0,
                // indexing the empty list throws, the catch returns the failure, and the earlier
                // tiers stay written.
                Random rd = new Random();
                for (int i = 0; i < 5; i++)
                {
                    // Next(count) picks an index from 0 to count - 1. Example with a pool of 200:
                    // 195 remain after tier 2, 145 after tier 3 and 45 after tier 4.
                    int p = rd.Next(userNoList.Count);
                    list2.Add(Convert.ToInt32(userNoList[p]));
                    userNoList.RemoveAt(p);
                }
                if (InsertWinPrize(active_id, 2, list2) != 1)
                {
                    return "二等奖开奖失败！";
                }
                for (int i = 0; i < 50; i++)
                {
                    int p = rd.Next(userNoList.Count);
                    list3.Add(Convert.ToInt32(userNoList[p]));
                    userNoList.RemoveAt(p);
                }
                if (InsertWinPrize(active_id, 3, list3) != 1)
                {
                    return "三等奖开奖失败！";
                }

                for (int i = 0; i < 100; i++)
                {
                    int p = rd.Next(userNoList.Count);
                    list4.Add(Convert.ToInt32(userNoList[p]));
                    userNoList.RemoveAt(p);
                }
                if (InsertWinPrize(active_id, 4, list4) != 1)
                {
                    return "四等奖开奖失败！";
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("TheLottery error : " + ex.Message);
                return "开奖失败！";
            }
            return "1";

        }

        /// <summary>
        /// Writes one win_prize row per user id in l for the given tier inside one transaction. It
        /// returns 1 after Commit and -1 when an insert reports another count or anything throws.
        /// An empty list commits nothing and still returns 1.
        /// </summary>
        public int InsertWinPrize(int active_id, int prize_id, List<int> l)
        {
            try
            {
                using (MySqlConnection conn = new MySqlConnection(connStr + ";Allow User Variables=True"))
                {
                    conn.Open();
                    using (MySqlTransaction sqlTran = conn.BeginTransaction())
                    {
                        foreach (int ll in l)
                        {
                            string sql = "insert into win_prize (active_id,user_id,win_time,prize_id) values (@active_id,@user_id,@win_time,@prize_id)";
                            List<MySqlParameter> prlist = new List<MySqlParameter>();
                            prlist.Add(new MySqlParameter("@active_id", active_id.ToString()));
                            prlist.Add(new MySqlParameter("@user_id", ll));
                            // win_time is taken per row from the application clock, so rows of one
                            // tier can differ slightly.
                            prlist.Add(new MySqlParameter("@win_time", DateTime.Now));
                            prlist.Add(new MySqlParameter("@prize_id", prize_id));
                            // Each insert runs on conn, inside sqlTran, so the Rollback and
                            // Commit calls cover every row of the tier.
                            if (MySqlHelper.ExecuteNonQuery(conn, sql, prlist.ToArray()) != 1)
                            {
                                sqlTran.Rollback();
                                return -1;
                            }

                        }

                        sqlTran.Commit();
                    }
                }
            }
            catch (Exception)
            {
                // An exception skips Commit, and disposing the uncommitted MySqlTransaction rolls
                // back the rows already inserted for this tier.
                return -1;
            }
            return 1;
        }

        /// <summary>
        /// Joins the names of every prize the user has won, across all activities, with commas,
        /// highest prize_id first. Example: wins of tiers 99 and 2 give the tier-99 name, then the
        /// tier-2 name. No wins give "", a null name adds an empty item, and exceptions propagate.
        /// </summary>
        public string GetUserPrize(int user_id)
        {
            List<string> l = new List<string>();
            string sql = @"SELECT
                        	prize_name
                        FROM
                        	win_prize w,prize_info p
                        where w.prize_id = p.prize_id and user_id = @user_id order by w.prize_id desc";
            List<MySqlParameter> pr = new List<MySqlParameter>();
            pr.Add(new MySqlParameter("@user_id", user_id));
            using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, pr.ToArray()))
            {
                while (dr.Read())
                {
                    l.Add(dr.IsDBNull(0) ? "" : dr.GetString(0));
                }
            }

            return string.Join(",", l.ToArray());
        }
        public int SubmitUserInfo(int user_id, string name, string phone, string address)
        {
            // Updates every win_prize row of the user at once, so a user holding tiers 99 and 1
            // gets 2 as the result. 0 means the user has no win_prize row. -1 means something
            // threw, including ToString on a null name or phone.
            int majorcode = 0;
            try
            {

                string sql = @"update win_prize set name = @name,phone = @phone,address=@address where user_id = @user_id";
                List<MySqlParameter> pr = new List<MySqlParameter>();
                pr.Add(new MySqlParameter("@user_id", user_id.ToString()));
                pr.Add(new MySqlParameter("@name", name.ToString()));
                pr.Add(new MySqlParameter("@phone", phone.ToString()));
                pr.Add(new MySqlParameter("@address", address));
                majorcode = MySqlHelper.ExecuteNonQuery(connStr, sql, pr.ToArray());
            }
            catch (Exception)
            {
                majorcode = -1;
            }
            return majorcode;
        }
        public int GetUserInfoStatus(int user_id)
        {
            // Returns 1 if any win_prize row of the user has a phone that reads as a non-zero
            // number, and 0 if none does or the user has no row. Any exception from the query or
            // the GetInt64 read gives -1.
            int majorcode = 0;
            string sql = @"select phone from win_prize where user_id = @user_id";
            List<MySqlParameter> pr = new List<MySqlParameter>();
            pr.Add(new MySqlParameter("@user_id", user_id.ToString()));
            try
            {
                using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, pr.ToArray()))
                {
                    while (dr.Read())
                    {
                        if ((dr.IsDBNull(0) ? 0 : dr.GetInt64(0)) != 0)
                        {
                            majorcode = 1;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return -1;
            }

            return majorcode;
        }
        public string GetUserInfo(int user_id)
        {
            // Returns the last row's name, phone and address joined as "name,phone,address", ",,"
            // when the user has no win_prize row, and "-1" on any exception. Null columns become
            // empty fields.
            string name = "", phone = "", address = "";
            string sql = @"select name,phone,address from win_prize where user_id = @user_id";
            List<MySqlParameter> pr = new List<MySqlParameter>();
            pr.Add(new MySqlParameter("@user_id", user_id.ToString()));
            try
            {
                using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, pr.ToArray()))
                {
                    while (dr.Read())
                    {
                        name = dr.IsDBNull(0) ? "" : dr.GetString(0);
                        phone = dr.IsDBNull(1) ? "" : dr.GetString(1);
                        address = dr.IsDBNull(2) ? "" : dr.GetString(2);
                    }
                }
            }
            catch (Exception)
            {
                return "-1";
            }
            return name + "," + phone + "," + address;
        }
        /// <summary>
        /// 增加票数
        /// </summary>
        /// <returns></returns>
        public string AddVote(int user_id, int family_id)
        {

            // Returns the family's vote total after this vote as text, or "-3" when either write
            // reports a row count other than 1. Example: a family with 41 votes gets a vote row
            // holding 42 and the result "42". A null count starts from 0, while a family_id with
            // no family row gets its vote row inserted, but the update finds nothing and the
            // result is "-3".
            string sql = @"select cur_vote_cnt from family where family_id = @family_id";
            List<MySqlParameter> pr = new List<MySqlParameter>();
            pr.Add(new MySqlParameter("@family_id", family_id));
            int majorcode = 0;
            using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, pr.ToArray()))
            {
                while (dr.Read())
                {
                    majorcode = dr.IsDBNull(0) ? 0 : dr.GetInt32(0);
                }
            }
            majorcode = majorcode + 1;
            // Only a stored negative count, or 1 added to int.MaxValue, can make the total
            // negative; it is then returned without writing.
            if (majorcode < 0)
            {
                return majorcode.ToString();
            }

            string time = DateTime.Now.ToString();

            // The vote row stores the family's total after this vote, and the family row's count
            // is then raised by one in the same statement, so concurrent votes are not lost. Both
            // steps commit separately.
            string sql1 = "insert into vote(user_id,family_id,vote_time,vote_cnt,cur_vote_cnt) values (@user_id,@family_id,now(),@vote_cnt,@cur_vote_cnt)";
            List<MySqlParameter> pr1 = new List<MySqlParameter>();
            pr1.Add(new MySqlParameter("@user_id", user_id.ToString()));
            pr1.Add(new MySqlParameter("@family_id", family_id.ToString()));
            pr1.Add(new MySqlParameter("@vote_cnt", "1"));
            pr1.Add(new MySqlParameter("@cur_vote_cnt", majorcode));


            if (MySqlHelper.ExecuteNonQuery(connStr, sql1, pr1.ToArray()) == 1)
            {
                string update = "UPDATE family SET cur_vote_cnt=IFNULL(cur_vote_cnt,0)+1  WHERE family_id=@family_id";
                List<MySqlParameter> pr2 = new List<MySqlParameter>();
                pr2.Add(new MySqlParameter("@family_id", family_id));
                if (MySqlHelper.ExecuteNonQuery(connStr, update, pr2.ToArray()) == 1)
                {
                    return majorcode.ToString();
                }
                else
                {
                    return "-3";
                }
            }
            else
            {
                return "-3";
            }
        }

        public FamilyInfo GetFamilyInfo(int family_id)
        {
            // Combines three reads: the family's children names, the family row with its place in
            // the vote ranking, and the vote count of the family one place above. Exceptions
            // propagate.
            FamilyInfo fi = new FamilyInfo();
            Child c = null;
            List<Child> childlist = new List<Child>();
            string sql = @"select children_name from children where family_id = @family_id";
            List<MySqlParameter> pr = new List<MySqlParameter>();
            pr.Add(new MySqlParameter("@family_id", family_id));
            using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, pr.ToArray()))
            {
                while (dr.Read())
                {
                    c = new Child();
                    c.Name = dr.GetString(0);
                    childlist.Add(c);
                }
            }
            // @rownum numbers families by cur_vote_cnt descending one at a time, so tied families
            // get different consecutive numbers, unlike the shared ranks in GetPointRank. The
            // numbering happens in the derived table before the family_id filter.
            string sql1 = @"SELECT
                            	rn,t.family_id,t.cur_vote_cnt,active_imgurl,t.remark,t.company,t.family_name,small_imgurl
                            FROM
                            	(
                            		SELECT
                            			@rownum :=@rownum + 1 rn,
                            			a.*
                            		FROM
                            			family a,
                            			(SELECT @rownum := 0) r
                            		ORDER BY
                            			a.cur_vote_cnt desc
                            	) t
                            WHERE
                            	t.family_id = @family_id";
            List<MySqlParameter> pr1 = new List<MySqlParameter>();
            pr1.Add(new MySqlParameter("@family_id", family_id.ToString()));
            using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr + ";Allow User Variables=True", sql1, pr1.ToArray()))
            {
                while (dr.Read())
                {
                    fi.RankNo = dr.GetInt32(0);
                    fi.Family_id = dr.GetInt32(1);
                    fi.cur_vote_cnt = dr.IsDBNull(2) ? 0 : dr.GetInt32(2);
                    fi.active_imgurl = dr.IsDBNull(3) ? null : dr.GetString(3);
                    fi.Remark = dr.IsDBNull(4) ? null : dr.GetString(4);
                    fi.company = dr.IsDBNull(5) ? 0 : dr.GetInt32(5);
                    fi.family_name = dr.IsDBNull(6) ? null : dr.GetString(6);
                }
            }


            string sql2 = @"SELECT
                              t.cur_vote_cnt
                            FROM
                            	(
                            		SELECT
                            			@rownum :=@rownum + 1 rn,
                            			a.*
                            		FROM
                            			family a,
                            			(SELECT @rownum := 0) r
                            		ORDER BY
                            			a.cur_vote_cnt desc
                            	) t
                            WHERE
                            	rn = @rn";
            List<MySqlParameter> pr2 = new List<MySqlParameter>();
            // Looks up the family ranked one place higher and stores how many votes this family
            // trails it by. Example: rank 3 with 40 votes behind rank 2 with 55 gives Differ_count
            // 15. For rank 1 the lookup asks for rn 0, which no row has, so Differ_count is not
            // set.
            pr2.Add(new MySqlParameter("@rn", (fi.RankNo - 1).ToString()));
            using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr + ";Allow User Variables=True", sql2, pr2.ToArray()))
            {
                while (dr.Read())
                {
                    int x = dr.IsDBNull(0) ? 0 : dr.GetInt32(0);
                    fi.Differ_count = x - fi.cur_vote_cnt;
                }
            }
            fi.ChildName = childlist;
            return fi;
        }


        public int AddFamilyInfo(AddFamilyInfo afi)
        {
            // Inserts the family, reads back its family_id by user_id, then inserts each child
            // with that id. It returns 1 at the end and -2 when no family_id is found or anything
            // throws. The statements run on separate connections with no transaction, so a failure
            // after the family insert keeps the rows already written.
            try
            {
                string sql = "insert into family(user_id,family_name,relatives_name,company,active_imgurl,create_time,remark) values (@user_id,@family_name,@relatives_name,@company,@active_imgurl,now(),@remark)";
                List<MySqlParameter> pr = new List<MySqlParameter>();
                pr.Add(new MySqlParameter("@user_id", afi.user_id));
                pr.Add(new MySqlParameter("@family_name", afi.family_name));
                pr.Add(new MySqlParameter("@relatives_name", afi.relatives_name));
                pr.Add(new MySqlParameter("@company", afi.company));
                pr.Add(new MySqlParameter("@active_imgurl", afi.active_imgurl));
                pr.Add(new MySqlParameter("@remark", afi.Remark));
                if (MySqlHelper.ExecuteNonQuery(connStr, sql, pr.ToArray()) == 1)
                {
                    // count holds the family_id of the user's last family row here, and it becomes
                    // each child's family_id below.
                    int count = GetAddStatus(afi.user_id);//查询这个userid有没有一条数据
                    if (count == 0)
                    {
                        return -2;
                    }
                    string sql2 = @"insert into children(family_id,children_name,children_sex,children_age,relationship) values (@family_id,@children_name,@children_sex,@children_age,@relationship)";
                    foreach (AddChile c in afi.child)
                    {
                        List<MySqlParameter> pr2 = new List<MySqlParameter>();
                        pr2.Add(new MySqlParameter("@family_id", count));
                        pr2.Add(new MySqlParameter("@children_name", c.children_name));
                        pr2.Add(new MySqlParameter("@children_sex", c.children_sex));
                        pr2.Add(new MySqlParameter("@children_age", c.children_age));
                        pr2.Add(new MySqlParameter("@relationship", c.relationship));
                        MySqlHelper.ExecuteNonQuery(connStr, sql2, pr2.ToArray());
                    }
                }
            }
            catch (Exception)
            {
                return -2;
            }

            return 1;
        }


        /// <summary>
        /// Returns the family_id of the last family row read for the user, or 0 when the user has
        /// none; AddFamilyInfo turns that 0 into -2.
        /// </summary>
        public int GetAddStatus(int user_id)
        {
            int majorcode = 0;
            string sql = @"select family_id from family where user_id = @user_id";
            List<MySqlParameter> pr = new List<MySqlParameter>();
            pr.Add(new MySqlParameter("@user_id", user_id));
            using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, pr.ToArray()))
            {
                while (dr.Read())
                {
                    majorcode = dr.IsDBNull(0) ? 0 : dr.GetInt32(0);
                }
            }

            return majorcode;
        }
        public List<Family> GetFamilyList()
        {
            Family f = null;
            List<Family> fl = new List<Family>();
            string sql = @"SELECT
                        	rn,
                        	t.family_id,
                        	t.cur_vote_cnt,
                        	active_imgurl,
                        	t.company,
                        	t.family_name
                        FROM
                        	(
                        		SELECT
                        			@rownum :=@rownum + 1 rn,
                        			a.*
                        		FROM
                        			family a,
                        			(SELECT @rownum := 0) r
                        		ORDER BY
                        			a.cur_vote_cnt desc
                        	) t";
            List<MySqlParameter> pr = new List<MySqlParameter>();

            using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr + ";Allow User Variables=True", sql, pr.ToArray()))
            {
                while (dr.Read())
                {
                    f = new Family();
                    f.RankNo = dr.GetInt32(0);
                    f.family_id = dr.GetInt32(1);
                    f.cur_vote_cnt = dr.IsDBNull(2) ? 0 : dr.GetInt32(2);
                    f.small_imgurl = dr.IsDBNull(3) ? "" : dr.GetString(3);
                    f.company = dr.IsDBNull(4) ? 0 : dr.GetInt32(4);
                    f.family_name = dr.IsDBNull(5) ? "" : dr.GetString(5);
                    fl.Add(f);
                }
            }
            return fl;
        }

        /// <summary>
        /// 根据userid查询相应的家庭信息
        /// </summary>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public FamilyInfo GetFamilyInfoByUserId(int user_id)
        {
            // Follows the same ranking and Differ_count steps as GetFamilyInfo, but finds the
            // family by user_id instead of family_id and skips the children list. A user with
            // several families gets the last row read, and a user with none leaves fi at its
            // initial values.
            FamilyInfo fi = new FamilyInfo();

            string sql1 = @"SELECT
                            	rn,t.family_id,t.cur_vote_cnt,active_imgurl,t.remark,t.company,t.family_name,small_imgurl
                            FROM
                            	(
                            		SELECT
                            			@rownum :=@rownum + 1 rn,
                            			a.*
                            		FROM
                            			family a,
                            			(SELECT @rownum := 0) r
                            		ORDER BY
                            			a.cur_vote_cnt desc
                            	) t
                            WHERE
                            	t.user_id = @user_id";
            List<MySqlParameter> pr1 = new List<MySqlParameter>();
            pr1.Add(new MySqlParameter("@user_id", user_id.ToString()));
            using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr + ";Allow User Variables=True", sql1, pr1.ToArray()))
            {
                while (dr.Read())
                {
                    fi.RankNo = dr.GetInt32(0);
                    fi.Family_id = dr.GetInt32(1);
                    fi.cur_vote_cnt = dr.IsDBNull(2) ? 0 : dr.GetInt32(2);
                    fi.active_imgurl = dr.GetString(3);
                    fi.Remark = dr.GetString(4);
                    fi.company = dr.IsDBNull(5) ? 0 : dr.GetInt32(5);
                    fi.family_name = dr.IsDBNull(6) ? "" : dr.GetString(6);
                }
            }


            string sql2 = @"SELECT
                              t.cur_vote_cnt
                            FROM
                            	(
                            		SELECT
                            			@rownum :=@rownum + 1 rn,
                            			a.*
                            		FROM
                            			family a,
                            			(SELECT @rownum := 0) r
                            		ORDER BY
                            			a.cur_vote_cnt desc
                            	) t
                            WHERE
                            	rn = @rn";
            List<MySqlParameter> pr2 = new List<MySqlParameter>();
            // Example: rank 2 with 30 votes and rank 1 with 31 give Differ_count 1; rank 1 itself
            // asks for rn 0, which matches no row.
            pr2.Add(new MySqlParameter("@rn", (fi.RankNo - 1).ToString()));
            using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr + ";Allow User Variables=True", sql2, pr2.ToArray()))
            {
                while (dr.Read())
                {
                    int x = dr.IsDBNull(0) ? 0 : dr.GetInt32(0);
                    fi.Differ_count = x - fi.cur_vote_cnt;
                }
            }

            return fi;
        }

        /// <summary>
        /// Runs the same query as GetAddStatus: the last family_id read for the user, or 0 when
        /// there is none.
        /// </summary>
        public int GetFamilyidByUserId(int user_id)
        {
            int count = 0;
            string sql = "select family_id from family where user_id = @user_id";
            List<MySqlParameter> pr = new List<MySqlParameter>();
            pr.Add(new MySqlParameter("@user_id", user_id));
            using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, pr.ToArray()))
            {
                while (dr.Read())
                {
                    count = dr.IsDBNull(0) ? 0 : dr.GetInt32(0);
                }
            }
            return count;
        }


        public int AddLotteryRecord(int user_id, int active_id, int times,int record_type)
        {
            // Returns the affected-row count, 1 for a normal insert, or -1 after logging an
            // exception; Sign treats only negative results as failure.
            int row = 0;
            string sql = "INSERT INTO lottery_record (user_id,operating_time,active_id,times,record_type)VALUES(@user_id,@operating_time,@active_id,@times,@record_type)";
            List<MySqlParameter> plist = new List<MySqlParameter>();
            plist.Add(new MySqlParameter("@user_id", user_id));
            // operating_time is bound as a DateTime, unlike the culture-formatted text ChangePoint
            // stores.
            plist.Add(new MySqlParameter("@operating_time", System.DateTime.Now));
            plist.Add(new MySqlParameter("@active_id", active_id));
            plist.Add(new MySqlParameter("@times", times));
            plist.Add(new MySqlParameter("@record_type", record_type));
            try
            {
                row = MySqlHelper.ExecuteNonQuery(connStr, sql, plist.ToArray());
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.Message);
                return -1;
            }


            return row;
        }


        /// <summary>
        /// Marks today's record as signed. The match is on the date of record_time, whatever its
        /// time of day. Returns rows changed (0 if none matched), or -1 on error.
        /// </summary>
        public int UpdateActivityRecord(int user_id)
        {
            string sql =
                "UPDATE activity_record set record_type=1 where user_id=@user_id and DATE(record_time)=@record_time";
            List<MySqlParameter> plist = new List<MySqlParameter>();
            plist.Add(new MySqlParameter("@user_id", user_id));
            // Today is decided by the application clock here, while SignStatus and ActiveRecord
            // compare against NOW() on the database server.
            plist.Add(new MySqlParameter("@record_time", System.DateTime.Now.ToString("yyyy-MM-dd")));
            try
            {
                return MySqlHelper.ExecuteNonQuery(connStr, sql, plist.ToArray());
            }
            catch (Exception ex)
            {
                LogHelper.Error("UpdateActivityRecord error:" + ex.Message);
                return -1;
            }

        }


        public string GetActiveRecordByUserID(int user_id)
        {
            // Serializes all the user's rows, across activities and in no set order, as a JSON
            // array of objects holding record_time as yyyy-MM-dd and record_type. A null type
            // becomes -1, no rows give "[]", and an exception gives "-1".
            ActiveRecord ar = null;
            List<ActiveRecord> arlist = new List<ActiveRecord>();
            string sql = "select record_time,record_type from activity_record where user_id=@user_id";
            List<MySqlParameter> plist = new List<MySqlParameter>();
            plist.Add(new MySqlParameter("@user_id", user_id));
            try
            {
                using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, plist.ToArray()))
                {
                    while (dr.Read())
                    {
                        ar = new ActiveRecord();
                        ar.record_time = dr.IsDBNull(0) ? null : dr.GetDateTime(0).ToString("yyyy-MM-dd");
                        ar.record_type = dr.IsDBNull(1) ? -1 : dr.GetInt32(1);
                        arlist.Add(ar);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetActiveRecordByUserID error:" + ex.Message);
                return "-1";
            }


            return JsonConvert.SerializeObject(arlist);
        }


        public int GetLotteryCount(int user_id, int active_id)
        {
            // SUM without GROUP BY returns one row even when nothing matches, with a null sum that
            // becomes 0 here. So the -10 start value is replaced whenever the query runs, and -1
            // means an exception.
            int times = -10;
            string sql = "select SUM(times)as sumCount from lottery_record where user_id=@user_id and active_id=@active_id";
            List<MySqlParameter> plist = new List<MySqlParameter>();
            plist.Add(new MySqlParameter("@user_id", user_id));
            plist.Add(new MySqlParameter("@active_id", active_id));
            try
            {
                using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, plist.ToArray()))
                {
                    while (dr.Read())
                    {
                        times =dr.IsDBNull(0) ? 0 : dr.GetInt32(0);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetLotteryCount error: " + ex.Message);
                return -1;
            }


            return times;
        }


        /// <summary>
        /// Marks today's row and adds a lottery record with times 1 as one unit, returning 1 or -1.
        /// Both helpers catch their own exceptions and return -1. The checks turn that into a
        /// throw, which leaves the scope without Complete and rolls back whatever enlisted work
        /// ran.
        /// </summary>
        public int Sign(int user_id, int active_id,int record_type)
        {
            try
            {
                // RequiresNew starts a fresh transaction even when the caller has one. The
                // helpers' connections are opened inside the scope and enlist in it when
                // auto-enlistment is on, the Connector/NET default.
                using (var ts = new TransactionScope(TransactionScopeOption.RequiresNew))
                {
                    //修改任务状态
                    if (UpdateActivityRecord(user_id) < 0)
                    {
                        throw new Exception("UpdateActivityRecord操作出错");
                    }
                    //增加抽奖记录
                    if (AddLotteryRecord(user_id, active_id, 1,record_type) < 0)
                    {
                        throw new Exception("AddLotteryRecord操作出错");
                    }

                    // Also reached when UpdateActivityRecord matched no row: 0 passes the check,
                    // so the lottery record is added even without an activity_record row for
                    // today.
                    ts.Complete();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("Sign error : " + ex.Message);

                return -1;
            }
            return 1;
        }


        public string GetOrdersList(int user_id)
        {
            // Returns JSON with code 1 and the list when orders match, 0 with an empty-list
            // message when none do, and -1 on any exception.
            orderListShow ok = new orderListShow();
            ordersModel o = null;
            List<ordersModel> olist = new List<ordersModel>();
            try
            {
                // select * is read by position 0 to 13 below, so the orders table's column order
                // has to match the explicit column list used in GetOrderInfo.
                string sql = @"select * from orders where transaction_id!=null or  transaction_id!='' and order_type=1 and user_id=@user_id  ORDER BY trade_create_time DESC";
                List<MySqlParameter> plist = new List<MySqlParameter>();
                plist.Add(new MySqlParameter("@user_id", user_id));
                using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, plist.ToArray()))
                {
                    while (dr.Read())
                    {
                        o = new ordersModel();
                        o.out_trade_no = dr.IsDBNull(0) ? null : dr.GetString(0);
                        o.transaction_id = dr.IsDBNull(1) ? null : dr.GetString(1);
                        // user_id, total_fee, trade_create_time, trade_pay_status, order_type and
                        // product_name are read without null checks, so a null in any of them
                        // throws and yields code -1.
                        o.user_id = dr.GetInt32(2);
                        o.total_fee = dr.GetDecimal(3);
                        o.trade_create_time = dr.GetDateTime(4);
                        // time_end and bill_last_time are nullable and stay null in the JSON when
                        // the column is null.
                        o.time_end = dr.IsDBNull(5) ? (DateTime?)null : dr.GetDateTime(5);
                        o.trade_pay_status = dr.GetInt32(6);
                        o.bill_last_time = dr.IsDBNull(7) ? (DateTime?)null : dr.GetDateTime(7);
                        o.order_type = dr.GetInt32(8);
                        o.product_name = dr.GetString(9);
                        o.u_name = dr.IsDBNull(10) ? null : dr.GetString(10);
                        o.product_address = dr.IsDBNull(11) ? null : dr.GetString(11);
                        o.product_tel = dr.IsDBNull(12) ? null : dr.GetString(12);
                        o.product_desc = dr.IsDBNull(13) ? null : dr.GetString(13);
                        olist.Add(o);
                    }
                }
                if (olist.Count > 0)
                {
                    ok.code = 1;
                    ok.message = "成功获取数据";
                    ok.list = olist;
                }
                else
                {
                    ok.code = 0;
                    ok.message = "订单列表为空";
                }
                return JsonConvert.SerializeObject(ok);
            }
            catch (Exception ex)
            {
                LogHelper.Error(" GetOrdersList error : " + ex.Message);
                ok.code = -1;
                ok.message = "程序错误";
                return JsonConvert.SerializeObject(ok);
            }

        }

        public string GetOrderInfo(string out_trade_no)
        {
            // Looks up orders by out_trade_no. The JSON code is 1 with the matching orders when
            // found, usually one, 0 when none match, and -1 on error.
            orderListShow ok = new orderListShow();
            ordersModel o = null;
            List<ordersModel> olist = new List<ordersModel>();
            string sql = "select out_trade_no,transaction_id,user_id,total_fee,trade_create_time,time_end,trade_pay_status,bill_last_time,order_type,product_name,u_name,product_address,product_tel,product_desc from orders where out_trade_no=@out_trade_no";
            List<MySqlParameter> plist = new List<MySqlParameter>();
            plist.Add(new MySqlParameter("@out_trade_no", out_trade_no));
            try
            {
                using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, plist.ToArray()))
                {
                    while (dr.Read())
                    {
                        o = new ordersModel();
                        o.out_trade_no = dr.IsDBNull(0) ? null : dr.GetString(0);
                        o.transaction_id = dr.IsDBNull(1) ? null : dr.GetString(1);
                        o.user_id = dr.GetInt32(2);
                        o.total_fee = dr.GetDecimal(3);
                        o.trade_create_time = dr.GetDateTime(4);
                        o.time_end = dr.IsDBNull(5) ? (DateTime?)null : dr.GetDateTime(5);
                        o.trade_pay_status = dr.GetInt32(6);
                        o.bill_last_time = dr.IsDBNull(7) ? (DateTime?)null : dr.GetDateTime(7);
                        o.order_type = dr.GetInt32(8);
                        o.product_name = dr.GetString(9);
                        o.u_name = dr.IsDBNull(10) ? null : dr.GetString(10);
                        o.product_address = dr.IsDBNull(11) ? null : dr.GetString(11);
                        o.product_tel = dr.IsDBNull(12) ? null : dr.GetString(12);
                        o.product_desc = dr.IsDBNull(13) ? null : dr.GetString(13);
                        olist.Add(o);
                    }
                }

                if (olist.Count > 0)
                {
                    ok.code = 1;
                    ok.message = "成功获取数据";
                    ok.list = olist;
                }
                else
                {
                    ok.code = 0;
                    ok.message = "没有找到该订单的相关信息";
                }
                return JsonConvert.SerializeObject(ok);
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetOrderInfo error" + ex.Message);
                ok.code = -1;
                ok.message = "程序错误";
                return JsonConvert.SerializeObject(ok);
            }


        }


        public string AddOrders(ordersModel order)
        {
            // Inserts every field of order as given, null ones included. It returns JSON with code
            // 1, or code -1 after logging any exception, such as a rejected insert.
            Show s = new Show();
            try
            {
                string sql = @"INSERT INTO 
                                    orders 
                                    (
                                    	out_trade_no,transaction_id,user_id,total_fee,trade_create_time,time_end,trade_pay_status,bill_last_time,order_type,product_name,u_name,product_address,product_tel,product_desc
                                    )
                                    VALUES
                                    (
                                    	@out_trade_no,@transaction_id,@user_id,@total_fee,@trade_create_time,@time_end,@trade_pay_status,@bill_last_time,@order_type,@product_name,@u_name,@product_address,@product_tel,@product_desc
                                    )";
                List<MySqlParameter> plist = new List<MySqlParameter>();
                plist.Add(new MySqlParameter("@out_trade_no",order.out_trade_no));
                plist.Add(new MySqlParameter("@transaction_id", order.transaction_id));
                plist.Add(new MySqlParameter("@user_id", order.user_id));
                plist.Add(new MySqlParameter("@total_fee", order.total_fee));
                plist.Add(new MySqlParameter("@trade_create_time", order.trade_create_time));
                plist.Add(new MySqlParameter("@time_end", order.time_end));
                plist.Add(new MySqlParameter("@trade_pay_status", order.trade_pay_status));
                plist.Add(new MySqlParameter("@bill_last_time", order.bill_last_time));
                plist.Add(new MySqlParameter("@order_type", order.order_type));
                plist.Add(new MySqlParameter("@product_name", order.product_name));
                plist.Add(new MySqlParameter("@u_name", order.u_name));
                plist.Add(new MySqlParameter("@product_address", order.product_address));
                plist.Add(new MySqlParameter("@product_tel", order.product_tel));
                plist.Add(new MySqlParameter("@product_desc", order.product_desc));
                if (MySqlHelper.ExecuteNonQuery(connStr, sql, plist.ToArray()) < 0)
                {
                    throw new Exception("AddOrders error");
                }
                s.code = 1;
                s.message = "添加成功";
                return JsonConvert.SerializeObject(s);
            }
            catch (Exception ex)
            {
                LogHelper.Error("AddOrders error : " + ex.Message);
                s.code = -1;
                s.message = "程序错误";
                return JsonConvert.SerializeObject(s);
            }
        }

        public string UpdateOrders(ordersModel order)
        {
            // Builds an UPDATE that sets only the fields carrying a value and returns JSON: code 1
            // when a row matched, 0 when no order has that out_trade_no, and -1 on error. Example:
            // an order with only u_name filled gives "update  orders SET
            // out_trade_no=@out_trade_no  ,u_name=@u_name where out_trade_no=@out_trade_no".
            Show s = new Show();
            try
            {
                // out_trade_no is set to itself. This keeps the SET clause non-empty, so every
                // later field can start with a comma.
                string sql = "update  orders SET out_trade_no=@out_trade_no ";
                List<MySqlParameter> plist = new List<MySqlParameter>();
                plist.Add(new MySqlParameter("@out_trade_no", order.out_trade_no));
                // A zero user_id or an empty string field counts as not given, so these fields
                // cannot be cleared or set to 0 through this method.
                if (order.user_id != 0)
                {
                    sql += " ,user_id=@user_id";
                    plist.Add(new MySqlParameter("@user_id", order.user_id));
                }
                if (!string.IsNullOrEmpty(order.transaction_id))
                {
                    sql += " ,transaction_id=@transaction_id";
                    plist.Add(new MySqlParameter("@transaction_id", order.transaction_id));

                }
                // total_fee, trade_create_time, trade_pay_status and order_type are written only
                // when they differ from their defaults. Null nullable dates convert to "" and are
                // skipped.
                if (order.total_fee != 0)
                {
                    sql += " ,total_fee=@total_fee";
                    plist.Add(new MySqlParameter("@total_fee", order.total_fee));

                }
                if (order.trade_create_time != DateTime.MinValue)
                {
                    sql += " ,trade_create_time=@trade_create_time";
                    plist.Add(new MySqlParameter("@trade_create_time", order.trade_create_time));

                }
                if (!string.IsNullOrEmpty(Convert.ToString(order.time_end)))
                {
                    sql += " ,time_end =@time_end ";
                    plist.Add(new MySqlParameter("@time_end", order.time_end));

                }
                if (order.trade_pay_status != 0)
                {
                    sql += " ,trade_pay_status=@trade_pay_status";
                    plist.Add(new MySqlParameter("@trade_pay_status", order.trade_pay_status));

                }
                if (!string.IsNullOrEmpty(Convert.ToString(order.bill_last_time)))
                {
                    sql += " ,bill_last_time=@bill_last_time";
                    plist.Add(new MySqlParameter("@bill_last_time", order.bill_last_time));

                }
                if (order.order_type != 0)
                {
                    sql += " ,order_type=@order_type";
                    plist.Add(new MySqlParameter("@order_type", order.order_type));

                }
                if (!string.IsNullOrEmpty(order.product_name))
                {
                    sql += " ,product_name=@product_name";
                    plist.Add(new MySqlParameter("@product_name", order.product_name));

                }
                if (!string.IsNullOrEmpty(order.u_name))
                {
                    sql += " ,u_name=@u_name";
                    plist.Add(new MySqlParameter("@u_name", order.u_name));

                }
                if (!string.IsNullOrEmpty(order.product_address))
                {
                    sql += " ,product_address=@product_address";
                    plist.Add(new MySqlParameter("@product_address", order.product_address));

                }
                if (!string.IsNullOrEmpty(order.product_tel))
                {
                    sql += " ,product_tel=@product_tel";
                    plist.Add(new MySqlParameter("@product_tel", order.product_tel));

                }
                if (!string.IsNullOrEmpty(order.product_desc))
                {
                    sql += " ,product_desc=@product_desc";
                    plist.Add(new MySqlParameter("@product_desc", order.product_desc));

                }
                // The same @out_trade_no parameter serves both the SET clause and the WHERE
                // clause.
                sql += " where out_trade_no=@out_trade_no";
                int row = MySqlHelper.ExecuteNonQuery(connStr, sql, plist.ToArray());
                if (row < 0)
                {
                    throw new Exception();
                }
                if (row == 0)
                {
                    s.code = 0;
                    s.message = "订单不存在";
                }
                else
                {
                    s.code = 1;
                    s.message = "修改成功";
                }
                return JsonConvert.SerializeObject(s);
            }
            catch (Exception ex)
            {
                LogHelper.Error("UpdateOrders error : " + ex.Message);
                s.code = -1;
                s.message = "程序错误";
                return JsonConvert.SerializeObject(s);
            }
        }


        /// <summary>
        /// 益心公益投票
        /// </summary>
        /// <param name="voteType">0:298 1:816</param>
        /// <param name="user_id"></param>
        /// <param name="active_id"></param>
        /// <param name="product_no"></param>
        /// <returns></returns>
        public string SetWelfareVote(int voteType, int user_id, int active_id, int product_no)
        {
            // Within the activity's time window, adds 298 points for voteType 0 or 816 for
            // voteType 1 to the product, updates the user's report row and writes a
            // product_point_record, all inside one TransactionScope. It returns JSON with code -2
            // outside the window, -1 on any error, and 1 with the points as its message on
            // success.
            Show s = new Show();
            OperationService os = new OperationService();
            ActiveService asc = new ActiveService();
            try
            {
                //判断是否开始和是否已经结束
                string activeStart = os.GetActiveTime(active_id);
                // An unknown activity makes GetActiveTime return "", which Convert.ToDateTime
                // rejects; the catch reports that as code -1.
                if (DateTime.Now < Convert.ToDateTime(activeStart))
                {
                    s.code = -2;
                    s.message = "不在活动时间范围内";
                    return JsonConvert.SerializeObject(s);
                }
                string activeEnd = os.GetActiveEndTime(active_id);
                // Both bounds are inclusive: a vote at exactly the begin or end time passes.
                if (DateTime.Now > Convert.ToDateTime(activeEnd))
                {
                    s.code = -2;
                    s.message = "不在活动时间范围内";
                    return JsonConvert.SerializeObject(s);
                }
                // The work inside rolls back together only as far as the ActiveService calls open
                // their connections within this scope and enlist in it.
                using (var ts = new TransactionScope(TransactionScopeOption.RequiresNew))
                {
                    //1.改变product的cur_point
                    int curPoint = 0;
                    // Any voteType other than 0 or 1 leaves curPoint at 0, so no points are added.
                    if (voteType == 0)
                    {
                        curPoint = 298;
                    }
                    if (voteType == 1)
                    {
                        curPoint = 816;
                    }
                    if (asc.UpdateCurPoint(active_id, product_no, curPoint) == -1)
                    {
                        throw new Exception("修改投票的数量出错");
                    }
                    //2.根据user 和active_id 更改uar表
                    string checkStr = asc.CheckUser_active_report(user_id, active_id);
                    // The result of CheckUser_active_report is split on commas, and its second
                    // item is read as the user's total so far. "0,0" means no report row yet, so
                    // one is added before the update. Example: "1,600" with voteType 1 gives
                    // votetotal 1416. A result without a comma makes checkStrArr[1] throw, which
                    // is reported as code -1.
                    List<string> checkStrArr = checkStr.Split(new char[] { ',' }).ToList();
                    if (checkStr == "0,0")
                    {
                        asc.AddUser_active_report(user_id, active_id);
                    }
                    int votetotal = 0;
                    if (voteType == 0)
                    {
                        votetotal = Convert.ToInt32(checkStrArr[1]) + 298;
                    }
                    if (voteType == 1)
                    {
                        votetotal = Convert.ToInt32(checkStrArr[1]) + 816;
                    }
                    int userPhotoCount = 0;
                    int userCount = 2;
                    asc.UpdateUser_active_report(user_id, active_id, userPhotoCount, votetotal, userCount);

                    //3.添加prduct_point_record
                    ProductPointRecord ppr = new ProductPointRecord();
                    ppr.active_id = active_id;
                    ppr.record_time = DateTime.Now;
                    if (voteType == 0)
                    {
                        ppr.change_point = 298;
                    }
                    if (voteType == 1)
                    {
                        ppr.change_point = 816;
                    }
                    ppr.point_type = 1;
                    ppr.memo = null;
                    // The result is "product_id|cur_point". The read cur_point already holds this
                    // vote's points (UpdateCurPoint ran first).
                    string productIdAndCurPoint = asc.GetProductIDAndCurPoint(active_id, product_no);//获取product_id 和cur_point
                    if (productIdAndCurPoint == "-1")
                    {
                        throw new Exception("查询该作品的product_id 和cur_point出错");
                    }
                    // Splits "product_id|cur_point" on '|': "12|900" gives product_id 12 and
                    // cur_point 900.
                    string[] idAndpoint = productIdAndCurPoint.Split(new char[] { '|' });
                    ppr.product_id = Convert.ToInt32(idAndpoint[0]);
                    ppr.cur_point = Convert.ToInt32(idAndpoint[1]);
                    if (asc.AddPrductPointRecord(ppr) == -1)
                    {
                        throw new Exception("添加 prduct_point_record数据出错");
                    }

                    ts.Complete();
                }
            }
            catch (Exception)
            {
                s.code = -1;
                s.message = "程序出错";
                return JsonConvert.SerializeObject(s);
            }
            s.code = 1;
            if (voteType == 0)
            {
                s.message = "298";
            }
            else
            {
                s.message = "816";
            }

            return JsonConvert.SerializeObject(s);

        }


        #region 退货
        /// <summary>
        /// 添加售后退货
        /// 2:已存在该订单的退货，0：无此订单信息，-1：程序错误，
        /// </summary>
        /// <param name="out_trade_no"></param>
        /// <param name="phone"></param>
        /// <param name="u_name"></param>
        /// <returns></returns>
        public int ReturnGoods(string out_trade_no, string phone, string u_name)
        {
            // Returns 2 when a sales_return row for out_trade_no already exists, 0 when no such
            // order exists, the insert's row count (1) on success, and -1 after logging an
            // exception. The duplicate check, order lookup and insert run as separate statements.
            int row = 0;
            int user_id = 0;
            string product_name = null;
            string sqlFindUserId = "select user_id,product_name from orders where out_trade_no=@out_trade_no";
            List<MySqlParameter> plist = new List<MySqlParameter>();
            plist.Add(new MySqlParameter("@out_trade_no", out_trade_no));
            string sql = @"INSERT into sales_return(user_id,product_name,out_trade_no,description,img_path,u_name,phone)
                                             VALUES(@user_id,@product_name,@out_trade_no,@description,@img_path,@u_name,@phone)";
            string hasReturnOut_trade_no = "select COUNT(*) as sumCount from sales_return where out_trade_no=@out_trade_no";
            List<MySqlParameter> plist2 = new List<MySqlParameter>();
            plist2.Add(new MySqlParameter("@out_trade_no", out_trade_no));
            int withOrNot = 0;//判断退货表中是否有该订单记录 0：无，1：有
            try
            {
                using (MySqlDataReader dr2 = MySqlHelper.ExecuteReader(connStr, hasReturnOut_trade_no, plist2.ToArray()))
                {
                    while (dr2.Read())
                    {
                        withOrNot = dr2.IsDBNull(0) ? 0 : dr2.GetInt32(0);
                    }
                }
                if (withOrNot > 0)
                {
                    return 2;
                }

                using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sqlFindUserId, plist.ToArray()))
                {
                    // Only the first matching order is used; its user_id and product_name are
                    // copied into the return row.
                    if (dr.Read())
                    {
                        user_id = dr.IsDBNull(0) ? 0 : dr.GetInt32(0);
                        product_name = dr.IsDBNull(1) ? null : dr.GetString(1);
                    }
                    else
                    {
                        return 0;
                    }
                }
                SalesReturn sales = new SalesReturn();
                sales.user_id = user_id;
                sales.product_name = product_name;
                sales.out_trade_no = out_trade_no;
                // This method inserts description and img_path as null.
                sales.description = null;
                sales.img_path = null;
                sales.u_name = u_name;
                sales.phone = phone;
                List<MySqlParameter> plist1 = new List<MySqlParameter>();
                plist1.Add(new MySqlParameter("@user_id", sales.user_id));
                plist1.Add(new MySqlParameter("@product_name", sales.product_name));
                plist1.Add(new MySqlParameter("@out_trade_no", sales.out_trade_no));
                plist1.Add(new MySqlParameter("@description", sales.description));
                plist1.Add(new MySqlParameter("@img_path", sales.img_path));
                plist1.Add(new MySqlParameter("@u_name", sales.u_name));
                plist1.Add(new MySqlParameter("@phone", sales.phone));
                row = MySqlHelper.ExecuteNonQuery(connStr, sql, plist1.ToArray());
                if (row < 0)
                {
                    throw new Exception("添加退货出错");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("ReturnGoods error : " + ex.Message);
                return -1;
            }

            return row;
        }
        #endregion

        #region 废弃的订单
        /// <summary>
        /// 获取废弃的订单
        /// </summary>
        /// <returns></returns>
        public string GetDiscardedOrdersList(string time)
        {

            // Selects orders with no transaction_id (null or empty) created at or before time.
            // time is bound as the caller's text and compared with trade_create_time by MySQL, and
            // the result uses the same JSON shape as GetOrdersList.
            orderListShow ok = new orderListShow();
            ordersModel o = null;
            List<ordersModel> olist = new List<ordersModel>();
            string sql = @"select out_trade_no,transaction_id,user_id,total_fee,trade_create_time,time_end,trade_pay_status,bill_last_time,order_type,product_name,u_name,product_address,product_tel,product_desc
                            from orders where (transaction_id is null or  transaction_id='') and trade_create_time<=@time";
            List<MySqlParameter> plist = new List<MySqlParameter>();
            plist.Add(new MySqlParameter("@time", time));
            try
            {
                using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, plist.ToArray()))
                {
                    while (dr.Read())
                    {
                        o = new ordersModel();
                        o.out_trade_no = dr.IsDBNull(0) ? null : dr.GetString(0);
                        o.transaction_id = dr.IsDBNull(1) ? null : dr.GetString(1);
                        o.user_id = dr.GetInt32(2);
                        o.total_fee = dr.GetDecimal(3);
                        o.trade_create_time = dr.GetDateTime(4);
                        o.time_end = dr.IsDBNull(5) ? (DateTime?)null : dr.GetDateTime(5);
                        o.trade_pay_status = dr.GetInt32(6);
                        o.bill_last_time = dr.IsDBNull(7) ? (DateTime?)null : dr.GetDateTime(7);
                        o.order_type = dr.GetInt32(8);
                        o.product_name = dr.GetString(9);
                        o.u_name = dr.IsDBNull(10) ? null : dr.GetString(10);
                        o.product_address = dr.IsDBNull(11) ? null : dr.GetString(11);
                        o.product_tel = dr.IsDBNull(12) ? null : dr.GetString(12);
                        o.product_desc = dr.IsDBNull(13) ? null : dr.GetString(13);
                        olist.Add(o);
                    }
                }
                if (olist.Count > 0)
                {
                    ok.code = 1;
                    ok.message = "成功获取数据";
                    ok.list = olist;
                }
                else
                {
                    ok.code = 0;
                    ok.message = "订单列表为空";
                }
                return JsonConvert.SerializeObject(ok);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.Message);
                ok.code = -1;
                ok.message = "程序错误";
                return JsonConvert.SerializeObject(ok);
            }
        }

        /// <summary>
        /// 删除废弃的订单（删除orders表和donation表中的相关数据）
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public string DeleteDiscardedOrdersList(List<string> list)
        {
            // Deletes the listed orders and, for those with order_type 2, their donation rows, all
            // in one TransactionScope. It returns JSON with code 1 on success, 0 for an empty list
            // and -1 on any error. Order numbers that match nothing delete zero rows and are not
            // errors.
            Show s = new Show();
            List<string> outTradeNo = new List<string>();

            string sql = "delete from orders where out_trade_no=@out_trade_no";
            string sql2 = "select order_type from orders where out_trade_no=@out_trade_no";
            try
            {
                if (list.Count > 0)
                {
                    using (var ts = new TransactionScope(TransactionScopeOption.RequiresNew))
                    {
                        // order_type has to be read in this first pass, before the orders are
                        // deleted; afterwards the lookup would find nothing and the donation rows
                        // would stay.
                        foreach (string o in list)
                        {
                            List<MySqlParameter> plist2 = new List<MySqlParameter>();
                            plist2.Add(new MySqlParameter("@out_trade_no", o));
                            using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql2, plist2.ToArray()))
                            {
                                while (dr.Read())
                                {
                                    if (dr.GetInt32(0) == 2)
                                    {
                                        outTradeNo.Add(o);
                                    }
                                }
                            }

                        }

                        // DeleteDonationByOutTradeNo joins this scope, so its deletes are undone
                        // too if deleting the orders fails later.
                        if (outTradeNo.Count > 0 && DeleteDonationByOutTradeNo(outTradeNo) == -1)
                        {
                            throw new Exception("删除donation表中的数据出错");
                        }

                        foreach (string o in list)
                        {
                            List<MySqlParameter> plist = new List<MySqlParameter>();
                            plist.Add(new MySqlParameter("@out_trade_no", o));
                            if (MySqlHelper.ExecuteNonQuery(connStr, sql, plist.ToArray()) < 0)
                            {
                                throw new Exception("删除orders表中的数据出错");
                            }
                        }
                        s.code = 1;
                        s.message = "数据删除成功";
                        ts.Complete();
                    }
                }
                else
                {
                    s.code = 0;
                    s.message = "list为空";
                }
                return JsonConvert.SerializeObject(s);

            }
            catch (Exception ex)
            {
                LogHelper.Error("DeleteDiscardedOrdersList error :" + ex.Message);
                s.code = -1;
                s.message = "程序出错";
                return JsonConvert.SerializeObject(s);
            }
        }



        /// <summary>
        /// 根据outTradeNoList中的out_trade_no删除donation表中的数据,1:删除成功，0：list为空，-1：删除失败
        /// </summary>
        /// <param name="outTradeNoList"></param>
        /// <returns></returns>
        public int DeleteDonationByOutTradeNo(List<string> outTradeNoList)
        {
            // Deletes the donation rows of each order number, returning 1 when done, 0 for an
            // empty list, and -1 after logging any exception. Required joins an ambient
            // transaction when there is one, as in DeleteDiscardedOrdersList, and otherwise starts
            // its own.
            string sql = "delete from donation where out_trade_no=@out_trade_no";
            try
            {
                if (outTradeNoList.Count > 0)
                {
                    using (var ts = new TransactionScope(TransactionScopeOption.Required))
                    {
                        foreach (string o in outTradeNoList)
                        {
                            List<MySqlParameter> plist = new List<MySqlParameter>();
                            plist.Add(new MySqlParameter("@out_trade_no", o));
                            if (MySqlHelper.ExecuteNonQuery(connStr, sql, plist.ToArray()) < 0)
                            {
                                throw new Exception("出错的out_trade_no ：" + o);
                            }
                        }

                        // Inside an outer scope, Complete only records this scope's consent, and
                        // the outer scope decides the commit. Disposing without Complete aborts
                        // the shared transaction, so the outer scope cannot commit either.
                        ts.Complete();
                    }
                    return 1;
                }
                return 0;

            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
                return -1;
            }
        }
        #endregion

        /// <summary>
        /// 判断是否在投票时间内
        /// </summary>
        /// <returns></returns>
        public int CheckTPtime(int active_id)
        {
            // Returns 1 when now is strictly after the begin time and strictly before the end time
            // minus one day, and -1 otherwise. Example: a begin at day 1 00:00 and an end at day
            // 10 00:00 accept votes from just after day 1 00:00 until just before day 9 00:00. An
            // unknown activity makes Convert.ToDateTime throw, and the exception reaches the
            // caller.
            OperationService os = new OperationService();
            DateTime end = Convert.ToDateTime(os.GetActiveEndTime(active_id));
            end = end.AddDays(-1);
            DateTime start = Convert.ToDateTime(os.GetActiveTime(active_id));
            DateTime now = DateTime.Now;
            if (now > start && now < end)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }
    }
}
