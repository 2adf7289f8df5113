/*
 * Reads and updates an activity's product votes in MySQL through MySqlHelper and connStr, and
 * keeps per-user counters for free and earned votes in RedisWebCache. The small helpers each run
 * one parameterized statement and report failure as -1 or "-1". FabulousUniversal turns those
 * failures into exceptions inside a TransactionScope, so the point increase, the user report and
 * the point record are written together or not at all. The ranking queries derive positions from
 * product.cur_point, and GetActiveList rebuilds each product's points before today from
 * product_point_record. Activity start and end times come from OperationService.
 */
using LANNETRA.Model;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;

namespace LANNETRA.Service
{
    /// <summary>
    /// Data access for product voting: the tables product, user_active_report and
    /// product_point_record.
    /// </summary>
    public class ActiveService : DBService
    {
        #region 投票
        /// <summary>
        /// 作品的cur_point增加curPoint，失败返回-1
        /// </summary>
        public int UpdateCurPoint(int active_id, int product_no, int curPoint)
        {
            // The increment happens inside the UPDATE on the row's current value, not on a value
            // read earlier in C#.
            string sql = "update product set cur_point = cur_point + @cur_point where active_id = @active_id and product_no = @product_no";
            List<MySqlParameter> paras = new List<MySqlParameter>();
            paras.Add(new MySqlParameter("@cur_point", curPoint));
            paras.Add(new MySqlParameter("@active_id", active_id));
            paras.Add(new MySqlParameter("@product_no", product_no));
            try
            {
                // Only exactly one affected row counts as success. No matching product (0 rows)
                // gives -1, and so do two rows sharing active_id and product_no, though those rows
                // are already updated.
                return MySqlHelper.ExecuteNonQuery(connStr, sql, paras.ToArray()) == 1 ? 1 : -1;
            }
            catch (Exception ex)
            {
                LogHelper.Error("UpdateCurPoint error : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// 用户在活动中的统计："user_photo_count,votetotal"，无记录为"0,0"
        /// </summary>
        public string CheckUser_active_report(int user_id, int active_id)
        {
            string sql = "select user_photo_count,votetotal from user_active_report where user_id = @user_id and active_id = @active_id";
            List<MySqlParameter> paras = new List<MySqlParameter>();
            paras.Add(new MySqlParameter("@user_id", user_id));
            paras.Add(new MySqlParameter("@active_id", active_id));
            // This helper has no try/catch, unlike UpdateCurPoint, so a database error here
            // propagates to the caller.
            using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, paras.ToArray()))
            {
                if (dr.Read())
                {
                    // A row holding zeros also gives "0,0", the same text as no row at all.
                    // FabulousUniversal uses that text to decide whether to insert a row.
                    return dr.GetInt32(0) + "," + dr.GetInt32(1);
                }
            }
            return "0,0";
        }

        public int AddUser_active_report(int user_id, int active_id)
        {
            // Only the key columns are written; the counters take the table's defaults.
            string sql = "insert into user_active_report(user_id,active_id) values(@user_id,@active_id)";
            List<MySqlParameter> paras = new List<MySqlParameter>();
            paras.Add(new MySqlParameter("@user_id", user_id));
            paras.Add(new MySqlParameter("@active_id", active_id));
            return MySqlHelper.ExecuteNonQuery(connStr, sql, paras.ToArray());
        }

        public int UpdateUser_active_report(int user_id, int active_id, int userPhotoCount, int votetotal, int userCount)
        {
            // The three counters are set to the given values, not added to, so callers must pass
            // totals that are already incremented.
            string sql = "update user_active_report set user_photo_count = @user_photo_count, votetotal = @votetotal, user_count = @user_count where user_id = @user_id and active_id = @active_id";
            List<MySqlParameter> paras = new List<MySqlParameter>();
            paras.Add(new MySqlParameter("@user_photo_count", userPhotoCount));
            paras.Add(new MySqlParameter("@votetotal", votetotal));
            paras.Add(new MySqlParameter("@user_count", userCount));
            paras.Add(new MySqlParameter("@user_id", user_id));
            paras.Add(new MySqlParameter("@active_id", active_id));
            return MySqlHelper.ExecuteNonQuery(connStr, sql, paras.ToArray());
        }

        /// <summary>
        /// "product_id|cur_point"，失败返回"-1"
        /// </summary>
        public string GetProductIDAndCurPoint(int active_id, int product_no)
        {
            string sql = "select product_id,cur_point from product where active_id = @active_id and product_no = @product_no";
            List<MySqlParameter> paras = new List<MySqlParameter>();
            paras.Add(new MySqlParameter("@active_id", active_id));
            paras.Add(new MySqlParameter("@product_no", product_no));
            try
            {
                using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, paras.ToArray()))
                {
                    if (dr.Read())
                    {
                        // For example, product_id 37 with 12 points gives "37|12"; callers split
                        // on '|'.
                        return dr.GetInt32(0) + "|" + dr.GetInt32(1);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetProductIDAndCurPoint error : " + ex.Message);
            }
            // Returned both when no product matches and when the query throws. The text has no
            // '|', so a caller that reads the second part after splitting gets an
            // IndexOutOfRangeException.
            return "-1";
        }

        public int AddPrductPointRecord(ProductPointRecord ppr)
        {
            string sql = @"insert into product_point_record(active_id,product_id,record_time,change_point,cur_point,point_type,memo)
                            values(@active_id,@product_id,@record_time,@change_point,@cur_point,@point_type,@memo)";
            List<MySqlParameter> paras = new List<MySqlParameter>();
            paras.Add(new MySqlParameter("@active_id", ppr.active_id));
            paras.Add(new MySqlParameter("@product_id", ppr.product_id));
            paras.Add(new MySqlParameter("@record_time", ppr.record_time));
            paras.Add(new MySqlParameter("@change_point", ppr.change_point));
            paras.Add(new MySqlParameter("@cur_point", ppr.cur_point));
            paras.Add(new MySqlParameter("@point_type", ppr.point_type));
            paras.Add(new MySqlParameter("@memo", ppr.memo));
            try
            {
                // Returns the affected row count on success, so 1 for a normal insert; -1 means
                // the insert threw.
                return MySqlHelper.ExecuteNonQuery(connStr, sql, paras.ToArray());
            }
            catch (Exception ex)
            {
                LogHelper.Error("AddPrductPointRecord error : " + ex.Message);
                return -1;
            }
        }
        #endregion
        #region 作品投票（通用）
        /// <summary>
        /// 当天首次进入返回1，之后返回0
        /// </summary>
        public int CheckFirstOneByDay(int user_id, int active_id)
        {
            // A non-null Redis entry for the pair means an earlier call already got 1. Otherwise
            // the entry is added and 1 is returned, so two calls in a row return 1 and then 0.
            if (RedisWebCache.Instance.GetFirstUser(user_id, active_id) != null)
            {
                return 0;
            }
            RedisWebCache.Instance.AddFirstUser(user_id, active_id);
            return 1;
        }

        /// <summary>
        /// 活动开始、结束时间和当前时间（TimeDown JSON）
        /// </summary>
        public string GetEndActiveTimeUniversal(int active_id)
        {
            OperationService os = new OperationService();
            TimeDown td = new TimeDown();
            td.active_begin_time = Convert.ToDateTime(os.GetActiveTime(active_id)).ToString("yyyy-MM-dd HH:mm:ss");
            td.active_end_time = Convert.ToDateTime(os.GetActiveEndTime(active_id)).ToString("yyyy-MM-dd HH:mm:ss");
            // currentTime is the server's local clock, in the same format as the two activity
            // times beside it.
            td.currentTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            return JsonConvert.SerializeObject(td);
        }

        /// <summary>
        /// 作品排行（ActiveLists JSON）；Differ_count为与今天之前的排名相比上升的名次
        /// </summary>
        public string GetActiveList(int active_id, int author_type, int group_com_type)
        {
            // The last column is the product's points before today: cur_point minus every
            // change_point recorded at or after midnight today. For example, 15 points now with
            // records of +2 and +3 today gives 10.
            string sql = @"select p.product_no,p.small_imgurl,p.company,p.product_name,p.cur_point,p.author_name,p.remark,p.author_type,p.group_com_type,
                            p.cur_point - ifnull((select sum(r.change_point) from product_point_record r where r.product_id = p.product_id and r.record_time >= @today),0)
                            from product p where p.active_id = @active_id and p.author_type = @author_type and p.group_com_type = @group_com_type
                            order by p.cur_point desc, p.product_no";
            List<MySqlParameter> paras = new List<MySqlParameter>();
            // DateTime.Today is local midnight, so "today" follows the server's clock.
            paras.Add(new MySqlParameter("@today", DateTime.Today));
            paras.Add(new MySqlParameter("@active_id", active_id));
            paras.Add(new MySqlParameter("@author_type", author_type));
            paras.Add(new MySqlParameter("@group_com_type", group_com_type));
            List<ActiveLists> list = new List<ActiveLists>();
            Dictionary<ActiveLists, int> oldPoints = new Dictionary<ActiveLists, int>();
            using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, paras.ToArray()))
            {
                while (dr.Read())
                {
                    ActiveLists al = new ActiveLists();
                    al.product_no = dr.GetInt32(0);
                    al.small_imgurl = dr.IsDBNull(1) ? null : dr.GetString(1);
                    al.company = dr.IsDBNull(2) ? null : dr.GetString(2);
                    al.product_name = dr.IsDBNull(3) ? null : dr.GetString(3);
                    al.cur_point = dr.GetInt32(4);
                    al.author_name = dr.IsDBNull(5) ? null : dr.GetString(5);
                    al.remark = dr.IsDBNull(6) ? null : dr.GetString(6);
                    al.author_type = dr.GetInt32(7);
                    al.group_com_type = dr.GetInt32(8);
                    // RankNo is the position in the ORDER BY result. Ties in cur_point go to the
                    // lower product_no, so no two products share a rank here.
                    al.RankNo = list.Count + 1;
                    list.Add(al);
                    // MySQL returns a SUM of integers as DECIMAL, which makes the subtraction a
                    // DECIMAL too. That is why this column is read with GetValue and converted,
                    // not with GetInt32.
                    oldPoints[al] = Convert.ToInt32(dr.GetValue(9));
                }
            }
            // The same objects are re-sorted by their points before today, with the same
            // product_no tie-break, to get the earlier ranking.
            List<ActiveLists> oldRanking = list.OrderByDescending(al => oldPoints[al]).ThenBy(al => al.product_no).ToList();
            foreach (ActiveLists al in list)
            {
                // Differ_count is the earlier rank minus the current rank. A product that was 3rd
                // and is now 1st gets 2, one pushed from 1st to 2nd gets -1, and an unchanged one
                // gets 0.
                al.Differ_count = oldRanking.IndexOf(al) + 1 - al.RankNo;
            }
            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// 作品信息及其在活动中的名次（ProductActive JSON），无则返回null
        /// </summary>
        public string GetActiveInfo(int product_no, int active_id)
        {
            // The rank is one plus the number of products in the same activity with strictly more
            // points, so equal scores share a rank: 12, 10, 10 gives 1, 2, 2. author_type and
            // group_com_type are ignored here, unlike in GetActiveList.
            string sql = @"select p.product_id,p.product_no,p.product_name,p.cur_point,p.active_imgurl,p.small_imgurl,p.remark,p.create_time,p.author_type,p.group_com_type,p.company,p.author_name,
                            (select count(*) + 1 from product o where o.active_id = p.active_id and o.cur_point > p.cur_point)
                            from product p where p.active_id = @active_id and p.product_no = @product_no";
            List<MySqlParameter> paras = new List<MySqlParameter>();
            paras.Add(new MySqlParameter("@active_id", active_id));
            paras.Add(new MySqlParameter("@product_no", product_no));
            using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, paras.ToArray()))
            {
                if (!dr.Read())
                {
                    // When no product matches, the result is null, which the handler sends as an
                    // empty body.
                    return null;
                }
                ProductActive pa = new ProductActive();
                pa.product_id = dr.GetInt32(0);
                pa.product_no = dr.GetInt32(1);
                pa.product_name = dr.IsDBNull(2) ? null : dr.GetString(2);
                pa.cur_point = dr.GetInt32(3);
                pa.active_imgurl = dr.IsDBNull(4) ? null : dr.GetString(4);
                pa.small_imgurl = dr.IsDBNull(5) ? null : dr.GetString(5);
                pa.remark = dr.IsDBNull(6) ? null : dr.GetString(6);
                pa.create_time = dr.IsDBNull(7) ? (DateTime?)null : dr.GetDateTime(7);
                pa.author_type = dr.IsDBNull(8) ? (int?)null : dr.GetInt32(8);
                pa.group_com_type = dr.IsDBNull(9) ? (int?)null : dr.GetInt32(9);
                pa.company = dr.IsDBNull(10) ? null : dr.GetString(10);
                pa.author_name = dr.IsDBNull(11) ? null : dr.GetString(11);
                // count(*) comes back as BIGINT, so the rank is converted and not read with
                // GetInt32.
                pa.RankNo = Convert.ToInt32(dr.GetValue(12));
                return JsonConvert.SerializeObject(pa);
            }
        }

        /// <summary>
        /// 添加作品，返回新作品编号，失败返回-1
        /// </summary>
        public int AddActiveInfo(AddActiveInfo ai)
        {
            // The new product_no is the activity's highest product_no plus one, so the first
            // product gets 1, and cur_point starts at 0. The second statement reads back the new
            // row's product_no through last_insert_id() on the same connection, and that value is
            // what ExecuteScalar returns.
            string sql = @"insert into product(active_id,product_no,cur_point,active_imgurl,remark,create_time,author_type,group_com_type,company,author_name)
                            select @active_id,ifnull(max(product_no),0) + 1,0,@active_imgurl,@remark,@create_time,@author_type,@group_com_type,@company,@author_name
                            from product where active_id = @active_id;
                            select product_no from product where product_id = last_insert_id();";
            List<MySqlParameter> paras = new List<MySqlParameter>();
            paras.Add(new MySqlParameter("@active_id", ai.active_id));
            paras.Add(new MySqlParameter("@active_imgurl", ai.active_imgurl));
            paras.Add(new MySqlParameter("@remark", ai.remark));
            paras.Add(new MySqlParameter("@create_time", DateTime.Now));
            paras.Add(new MySqlParameter("@author_type", ai.author_type));
            paras.Add(new MySqlParameter("@group_com_type", ai.group_com_type));
            paras.Add(new MySqlParameter("@company", ai.company));
            paras.Add(new MySqlParameter("@author_name", ai.author_name));
            try
            {
                return Convert.ToInt32(MySqlHelper.ExecuteScalar(connStr, sql, paras.ToArray()));
            }
            catch (Exception ex)
            {
                LogHelper.Error("AddActiveInfo error : " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// 分享：当天首次分享加入活动用户列表并增加一次投票机会（Show JSON，code 1），之后code 0
        /// </summary>
        public string ShareUniversal(int user_id, int active_id)
        {
            Show s = new Show();
            // The Redis share counter is queried with 1. A result above 1 counts as an earlier
            // share and ends the call with code 0 before anything is granted.
            if (RedisWebCache.Instance.GetUserShareControlUniversal(user_id, 1, active_id) > 1)
            {
                s.code = 0;
                s.message = "今天已分享";
                return JsonConvert.SerializeObject(s);
            }
            // These three Redis calls grant the reward: they register the user for the activity,
            // add one spare vote to the count that FabulousUniversal spends, and add one to the
            // share count.
            RedisWebCache.Instance.AddUser(user_id, active_id);
            RedisWebCache.Instance.AddUserFabulousRelCountUniversal(user_id, 1, active_id);
            RedisWebCache.Instance.AddUserShareRelCountUniversal(user_id, 1, active_id);
            s.code = 1;
            s.message = "分享成功";
            return JsonConvert.SerializeObject(s);
        }

        /// <summary>
        /// 点赞：每天一票免费，之后用分享得到的票；code 1时message为作品新的cur_point
        /// </summary>
        public string FabulousUniversal(int user_id, int active_id, int product_no)
        {
            Show s = new Show();
            OperationService os = new OperationService();
            // Outside the window between the activity's start and end, code -2 is returned before
            // any vote counter is read or written.
            if (DateTime.Now < Convert.ToDateTime(os.GetActiveTime(active_id)) || DateTime.Now > Convert.ToDateTime(os.GetActiveEndTime(active_id)))
            {
                s.code = -2;
                s.message = "不在活动时间范围内";
                return JsonConvert.SerializeObject(s);
            }
            // Queried with 0, a control counter of 0 marks the vote as free. Otherwise at least
            // one spare vote from sharing must remain, or the call returns code 0.
            bool freeVote = RedisWebCache.Instance.GetUserFabulousControlUniversal(user_id, 0, active_id) == 0;
            if (!freeVote && Convert.ToInt32(RedisWebCache.Instance.GetUserFabulousRelCountUniversal(user_id, active_id)) <= 0)
            {
                s.code = 0;
                s.message = "今天的票已用完";
                return JsonConvert.SerializeObject(s);
            }
            try
            {
                string productIdAndCurPoint;
                // RequiresNew opens a transaction of its own. The writes below commit together
                // only when ts.Complete() is reached, which is why each -1 from a helper is turned
                // into an exception that skips it.
                using (var ts = new TransactionScope(TransactionScopeOption.RequiresNew))
                {
                    if (UpdateCurPoint(active_id, product_no, 1) == -1)
                    {
                        throw new Exception("修改投票的数量出错");
                    }
                    string checkStr = CheckUser_active_report(user_id, active_id);
                    if (checkStr == "0,0")
                    {
                        AddUser_active_report(user_id, active_id);
                    }
                    // After a "0,0" check inserts the row, this update stores votetotal as the old
                    // total plus one, resets user_photo_count to 0 and sets user_count to 2. For
                    // example, "0,4" becomes votetotal 5.
                    UpdateUser_active_report(user_id, active_id, 0, Convert.ToInt32(checkStr.Split(',')[1]) + 1, 2);

                    // cur_point is read again after the increment, inside the same transaction, so
                    // the record and the reply carry the new total. If this returns "-1", the
                    // index [1] below throws and the scope is never completed.
                    productIdAndCurPoint = GetProductIDAndCurPoint(active_id, product_no);
                    string[] idAndpoint = productIdAndCurPoint.Split('|');
                    ProductPointRecord ppr = new ProductPointRecord();
                    ppr.active_id = active_id;
                    ppr.product_id = Convert.ToInt32(idAndpoint[0]);
                    ppr.record_time = DateTime.Now;
                    ppr.change_point = 1;
                    ppr.cur_point = Convert.ToInt32(idAndpoint[1]);
                    ppr.point_type = 1;
                    if (AddPrductPointRecord(ppr) == -1)
                    {
                        throw new Exception("添加 prduct_point_record数据出错");
                    }
                    ts.Complete();
                }
                // The Redis counters change only after the transaction block, so a database
                // failure leaves the user's votes unspent. The call with 1 marks the free vote as
                // used, and a spare vote is deducted only when this vote was not the free one.
                RedisWebCache.Instance.GetUserFabulousControlUniversal(user_id, 1, active_id);
                if (!freeVote)
                {
                    RedisWebCache.Instance.AddUserFabulousRelCountUniversal(user_id, -1, active_id);
                }
                s.code = 1;
                // message carries the new cur_point as text, for example "16" from "37|16".
                s.message = productIdAndCurPoint.Split('|')[1];
            }
            catch (Exception ex)
            {
                LogHelper.Error("FabulousUniversal error : " + ex.Message);
                // Any exception in the vote path, including those thrown above, ends the call with
                // code -1.
                s.code = -1;
                s.message = "程序出错";
            }
            return JsonConvert.SerializeObject(s);
        }
        #endregion
    }
}
