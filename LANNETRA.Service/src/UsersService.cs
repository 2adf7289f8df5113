/*
 * Reads and writes the wechat_users and main_users tables through parameterized MySQL statements
 * over the inherited connStr, running exactly one statement per call. The Query methods return the
 * matched row serialized to JSON, null when no row matches, or the string "-1" when the command
 * throws, so callers must test for "-1" before deserializing. AddWechatUser and the two update
 * methods return the affected-row count, or -1 after logging the exception. The update methods
 * build their SET clause from only those fields whose text form is non-empty. GetUserIDbyInsert
 * manages its own connection and transaction so it can return the new user_id, and
 * FindWechatUserID and SendMsgByWechat tie a WeChat openid to a main user and store that user's
 * phone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System.Transactions;
using LANNETRA.Model;
using StackExchange.Redis;
using JWT.Builder;
using JWT;
using JWT.Algorithms;
using JWT.Serializers;

namespace LANNETRA.Service
{
    /// <summary>
    /// Holds no fields of its own. Each method builds its SQL text and parameter list locally and
    /// relies only on connStr from DBService, so calls do not depend on one another or on call
    /// order.
    /// </summary>
    public class UsersService : DBService
    {

        
       
        /// <summary>
        /// 增加微信用户
        /// </summary>
        /// <param name="wechat_user"></param>
        /// <returns></returns>
        public int AddWechatUser(WechatUsers wechat_user)
        {
            // Stays 0 only if the statement succeeds but inserts nothing. An exception returns -1
            // before this value is used.
            int res = 0;


            // Writes all ten columns straight from the object. Unlike AddMain_Users, nothing here
            // fills in a missing value. openid is the column that UpdateWechatInfo and
            // QueryWechatUsersByOpenid later match on.
            string sql = @"insert into wechat_users(openid,user_id,nickname,sex,city,country,province,subscribe_time,unionid,headimgurl)
                            VALUES(@openid,@user_id,@nickname,@sex,@city,@country,@province,@subscribe_time,@unionid,@headimgurl)";
            List<MySqlParameter> paras = new List<MySqlParameter>();
            paras.Add(new MySqlParameter("@openid", wechat_user.openid));
            paras.Add(new MySqlParameter("@user_id", wechat_user.user_id));
            paras.Add(new MySqlParameter("@nickname", wechat_user.nickname));
            paras.Add(new MySqlParameter("@sex", wechat_user.sex));
            paras.Add(new MySqlParameter("@city", wechat_user.city));
            paras.Add(new MySqlParameter("@country", wechat_user.country));
            paras.Add(new MySqlParameter("@province", wechat_user.province));
            paras.Add(new MySqlParameter("@subscribe_time", wechat_user.subscribe_time));
            paras.Add(new MySqlParameter("@unionid", wechat_user.unionid));
            paras.Add(new MySqlParameter("@headimgurl", wechat_user.headimgurl));

            try
            {
                // MySqlHelper opens and closes its own connection for this one statement. The
                // result is the number of inserted rows, normally 1.
                res = MySqlHelper.ExecuteNonQuery(connStr, sql, paras.ToArray());
            }
            catch (Exception ex)
            {
                LogHelper.Error("微信用户表增加用户错误：" + ex.Message);
                // -1 keeps a thrown error distinct from a zero count. Only the exception message
                // is logged, not the stack trace.
                return -1;
            }

            return res;
        }

        /// <summary>
        /// 更新微信用户信息
        /// </summary>
        /// <param name="wechat_user"></param>
        /// <returns></returns>
        public int UpdateWechatInfo(WechatUsers wechat_user)
        {
            int res = 0;
            // Setting openid to itself does nothing, but it gives the SET clause a first item so
            // each optional column below can be appended with a leading comma. Example: if only
            // nickname is set, the final text is "update wechat_users set
            // openid=@openid,nickname=@nickname where openid=@openid".
            string sql = "update wechat_users set openid=@openid";
            // A field is written only when its text form is non-null and non-empty. This method
            // therefore can never clear a column to NULL or to an empty string. A numeric 0
            // becomes "0", so it is still written.
            if (!string.IsNullOrEmpty(Convert.ToString(wechat_user.user_id)))
            {
                sql += " ,user_id=@user_id";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(wechat_user.nickname)))
            {
                sql += ",nickname=@nickname";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(wechat_user.sex)))
            {
                sql += ",sex=@sex";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(wechat_user.city)))
            {
                sql += ",city=@city";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(wechat_user.country)))
            {
                sql += ",country=@country";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(wechat_user.province)))
            {
                sql += ",province=@province";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(wechat_user.subscribe_time)))
            {
                sql += ",subscribe_time=@subscribe_time";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(wechat_user.unionid)))
            {
                sql += ",unionid=@unionid";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(wechat_user.headimgurl)))
            {
                sql += ",headimgurl=@headimgurl";
            }
            // The row is matched by openid, so this method cannot change the openid itself. If no
            // row matches, the update affects 0 rows and 0 is returned.
            sql += " where openid=@openid";
            // All ten parameters are bound every time. The statement refers only to those whose
            // clauses were appended above.
            List<MySqlParameter> paras = new List<MySqlParameter>();
            paras.Add(new MySqlParameter("@openid", wechat_user.openid));
            paras.Add(new MySqlParameter("@user_id", wechat_user.user_id));
            paras.Add(new MySqlParameter("@nickname", wechat_user.nickname));
            paras.Add(new MySqlParameter("@sex", wechat_user.sex));
            paras.Add(new MySqlParameter("@city", wechat_user.city));
            paras.Add(new MySqlParameter("@country", wechat_user.country));
            paras.Add(new MySqlParameter("@province", wechat_user.province));
            paras.Add(new MySqlParameter("@subscribe_time", wechat_user.subscribe_time));
            paras.Add(new MySqlParameter("@unionid", wechat_user.unionid));
            paras.Add(new MySqlParameter("@headimgurl", wechat_user.headimgurl));

            try
            {
                // Same shape as the insert: one statement through MySqlHelper, returning the
                // affected-row count.
                res = MySqlHelper.ExecuteNonQuery(connStr, sql, paras.ToArray());
            }
            catch (Exception ex)
            {
                LogHelper.Error("微信用户表用户信息更新错误：" + ex.Message);
                return -1;
            }

            return res;
        }

        /// <summary>
        /// 根据openid查询
        /// </summary>
        /// <param name="openid"></param>
        /// <returns></returns>
        public string QueryWechatUsersByOpenid(string openid)
        {

            // Set to 1 once any row is read. This is what separates "no match" from "match with
            // empty columns", because wechat_user is created before the query runs.
            int found = 0;
            WechatUsers wechat_user = new WechatUsers();
            string sql = "select openid,user_id,nickname,sex,city,country,province,subscribe_time,unionid,headimgurl from wechat_users where openid=@openid";
            List<MySqlParameter> paras = new List<MySqlParameter>();
            paras.Add(new MySqlParameter("@openid", openid));

            try
            {
                // MySqlHelper.ExecuteReader creates the connection itself, and disposing the
                // reader at the end of this using block releases it.
                using (MySqlDataReader reader = MySqlHelper.ExecuteReader(connStr, sql, paras.ToArray()))
                {
                    // The same object is overwritten for every row. If several rows share this
                    // openid, the last row read is the one returned.
                    while (reader.Read())
                    {
                        found = 1;
                        wechat_user.openid = reader.IsDBNull(0) ? null : reader.GetString(0);
                        // user_id and sex are read without an IsDBNull check. A NULL in either
                        // column throws inside the try, and the method then returns "-1" instead
                        // of a partly filled object.
                        wechat_user.user_id = reader.GetInt32(1);
                        wechat_user.nickname = reader.IsDBNull(2) ? null : reader.GetString(2);
                        wechat_user.sex = reader.GetInt32(3);
                        wechat_user.city = reader.IsDBNull(4) ? null : reader.GetString(4);
                        wechat_user.country = reader.IsDBNull(5) ? null : reader.GetString(5);
                        wechat_user.province = reader.IsDBNull(6) ? null : reader.GetString(6);
                        // The (DateTime?) cast gives both branches of the conditional a common
                        // type, so a NULL column becomes a null subscribe_time instead of a
                        // compile error.
                        wechat_user.subscribe_time = reader.IsDBNull(7) ? (DateTime?)null : reader.GetDateTime(7);                       
                        wechat_user.unionid = reader.IsDBNull(8) ? null : reader.GetString(8);
                        wechat_user.headimgurl = reader.IsDBNull(9) ? null : reader.GetString(9);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.Message);
                // Errors come back as the string "-1", not as null. Callers must compare against
                // "-1" before handing the result to a JSON deserializer.
                return "-1";
            }
            // No row gives null rather than the JSON of an empty WechatUsers, because found is
            // checked before serializing.
            if (found == 0)
            {
                return null;
            }
            // Json.NET's default settings keep null properties, so NULL columns appear as JSON
            // nulls in the result.
            return JsonConvert.SerializeObject(wechat_user);
        }

        /// <summary>
        /// 根据phone查询主用户信息
        /// </summary>
        /// <param name="phone"></param>
        /// <returns></returns>
        public string QueryMainUsersByPhone(string phone)
        {

            int found = 0;
            Main_users main_user = new Main_users();
            // The order of this column list fixes the reader ordinals 0 to 18 below. Adding or
            // reordering a column means renumbering every GetXxx call that follows.
            string sql = @"SELECT
                            	user_id,
                            	user_name,
                            	passwd,
                            	nickname,
                            	sex,
                            	birthday,
                            	phone,
                            	email,
                            	country,
                            	province,
                            	city,
                            	cur_point,
                            	name,
                            	identity_type,
                            	identity_no,
                            	headimgurl,
                            	unit_name,
                            	create_time,
                            	user_level
                            FROM
                            	main_users
                            where phone=@phone";

            List<MySqlParameter> paras = new List<MySqlParameter>();
            // The query does not assume phone is unique. When several rows match, the loop leaves
            // the last row read in main_user.
            paras.Add(new MySqlParameter("@phone", phone));

            try
            {
                using (MySqlDataReader reader = MySqlHelper.ExecuteReader(connStr, sql, paras.ToArray()))
                {
                    while (reader.Read())
                    {
                        found = 1;
                        // Only user_id (ordinal 0) is read without a NULL check. Every other
                        // column maps NULL to a null property, using the casts to give the
                        // conditional a nullable type.
                        main_user.user_id = reader.GetInt32(0);
                        main_user.user_name = reader.IsDBNull(1) ? null : reader.GetString(1);
                        // passwd is copied into the object, so the JSON returned by this method
                        // contains the column's stored value.
                        main_user.passwd = reader.IsDBNull(2) ? null : reader.GetString(2);
                        main_user.nickname = reader.IsDBNull(3) ? null : reader.GetString(3);
                        main_user.sex = reader.IsDBNull(4) ? (int?)null : reader.GetInt32(4);
                        main_user.birthday = reader.IsDBNull(5) ? (DateTime?)null : reader.GetDateTime(5);
                        main_user.phone = reader.IsDBNull(6) ? null : reader.GetString(6);
                        main_user.email = reader.IsDBNull(7) ? null : reader.GetString(7);
                        main_user.country = reader.IsDBNull(8) ? null : reader.GetString(8);
                        main_user.province = reader.IsDBNull(9) ? null : reader.GetString(9);
                        main_user.city = reader.IsDBNull(10) ? null : reader.GetString(10);
                        main_user.cur_point = reader.IsDBNull(11) ? (int?)null : reader.GetInt32(11);
                        main_user.name = reader.IsDBNull(12) ? null : reader.GetString(12);
                        main_user.identity_type = reader.IsDBNull(13) ? (int?)null : reader.GetInt32(13);
                        main_user.identity_no = reader.IsDBNull(14) ? null : reader.GetString(14);
                        main_user.headimgurl = reader.IsDBNull(15) ? null : reader.GetString(15);
                        main_user.unit_name = reader.IsDBNull(16) ? (int?)null : reader.GetInt32(16);
                        main_user.create_time = reader.IsDBNull(17) ? (DateTime?)null : reader.GetDateTime(17);
                        main_user.user_level = reader.IsDBNull(18) ? (int?)null : reader.GetInt32(18);

                    }
                }
            }
            catch (Exception ex)
            {
                // The log line is prefixed with the lookup used, which tells it apart from the
                // user_id variant's log line.
                LogHelper.Error("通过phone查询主用户表错误：" + ex.Message);
                return "-1";
            }
            if (found == 0)
            {
                return null;
            }
            // Same three-way result as the WeChat queries: JSON for a hit, null for no row, "-1"
            // for an error.
            return JsonConvert.SerializeObject(main_user);
        }


        /// <summary>
        /// 根据userid查询主用户信息
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public string QueryMainUsersByUserId(int userId)
        {

            int found = 0;
            Main_users main_user = new Main_users();
            // Uses the same column list and ordinals as QueryMainUsersByPhone, and only the WHERE
            // clause differs. A schema change must be made in both methods, or their readers will
            // misalign.
            string sql = @"SELECT
                            	user_id,
                            	user_name,
                            	passwd,
                            	nickname,
                            	sex,
                            	birthday,
                            	phone,
                            	email,
                            	country,
                            	province,
                            	city,
                            	cur_point,
                            	name,
                            	identity_type,
                            	identity_no,
                            	headimgurl,
                            	unit_name,
                            	create_time,
                            	user_level
                            FROM
                            	main_users
                            where user_id=@user_id";

            List<MySqlParameter> paras = new List<MySqlParameter>();
            // The int id is bound directly, so no text conversion of the key takes place.
            paras.Add(new MySqlParameter("@user_id", userId));

            try
            {
                using (MySqlDataReader reader = MySqlHelper.ExecuteReader(connStr, sql, paras.ToArray()))
                {
                    while (reader.Read())
                    {
                        found = 1;
                        main_user.user_id = reader.GetInt32(0);
                        main_user.user_name = reader.IsDBNull(1) ? null : reader.GetString(1);
                        main_user.passwd = reader.IsDBNull(2) ? null : reader.GetString(2);
                        main_user.nickname = reader.IsDBNull(3) ? null : reader.GetString(3);
                        main_user.sex = reader.IsDBNull(4) ? (int?)null : reader.GetInt32(4);
                        main_user.birthday = reader.IsDBNull(5) ? (DateTime?)null : reader.GetDateTime(5);
                        main_user.phone = reader.IsDBNull(6) ? null : reader.GetString(6);
                        main_user.email = reader.IsDBNull(7) ? null : reader.GetString(7);
                        main_user.country = reader.IsDBNull(8) ? null : reader.GetString(8);
                        main_user.province = reader.IsDBNull(9) ? null : reader.GetString(9);
                        main_user.city = reader.IsDBNull(10) ? null : reader.GetString(10);
                        main_user.cur_point = reader.IsDBNull(11) ? (int?)null : reader.GetInt32(11);
                        main_user.name = reader.IsDBNull(12) ? null : reader.GetString(12);
                        main_user.identity_type = reader.IsDBNull(13) ? (int?)null : reader.GetInt32(13);
                        main_user.identity_no = reader.IsDBNull(14) ? null : reader.GetString(14);
                        main_user.headimgurl = reader.IsDBNull(15) ? null : reader.GetString(15);
                        main_user.unit_name = reader.IsDBNull(16) ? (int?)null : reader.GetInt32(16);
                        main_user.create_time = reader.IsDBNull(17) ? (DateTime?)null : reader.GetDateTime(17);
                        main_user.user_level = reader.IsDBNull(18) ? (int?)null : reader.GetInt32(18);

                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("通过userid查询主用户表错误：" + ex.Message);
                // On failure the caller cannot tell a bad id from a database error except through
                // this "-1".
                return "-1";
            }
            if (found == 0)
            {
                return null;
            }
            return JsonConvert.SerializeObject(main_user);
        }

        /// <summary>
        /// 更新主用户表信息
        /// </summary>
        /// <param name="mainuser"></param>
        /// <returns></returns>
        public int UpdateMainUsers(Main_users mainuser)
        {

            int res = 0;
            // user_id=@user_id is the no-op first SET item. user_id also keys the WHERE clause
            // below, so this method can never change a row's id.
            string sql = "update main_users set user_id=@user_id";
            // Same rule as UpdateWechatInfo: null or empty fields are left untouched. Nullable
            // numbers such as sex or cur_point are skipped when null, but 0 is written. A set
            // birthday or create_time always has non-empty text and is written.
            if (!string.IsNullOrEmpty(Convert.ToString(mainuser.user_name)))
            {
                sql += ",user_name=@user_name";
            }
            // passwd is stored exactly as passed in, so whatever transformation the stored value
            // needs has to happen before this call.
            if (!string.IsNullOrEmpty(Convert.ToString(mainuser.passwd)))
            {
                sql += ",passwd=@passwd";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(mainuser.nickname)))
            {
                sql += ",nickname=@nickname";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(mainuser.sex)))
            {
                sql += ",sex=@sex";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(mainuser.birthday)))
            {
                sql += ",birthday=@birthday";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(mainuser.phone)))
            {
                sql += ",phone=@phone";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(mainuser.email)))
            {
                sql += ",email=@email";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(mainuser.country)))
            {
                sql += ",country=@country";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(mainuser.province)))
            {
                sql += ",province=@province";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(mainuser.city)))
            {
                sql += ",city=@city";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(mainuser.cur_point)))
            {
                sql += ",cur_point=@cur_point";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(mainuser.name)))
            {
                sql += ",name=@name";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(mainuser.identity_type)))
            {
                sql += ",identity_type=@identity_type";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(mainuser.identity_no)))
            {
                sql += ",identity_no=@identity_no";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(mainuser.headimgurl)))
            {
                sql += ",headimgurl=@headimgurl";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(mainuser.unit_name)))
            {
                sql += ",unit_name=@unit_name";
            }
            // create_time is updatable too. Passing back an object read from a query writes its
            // stored create_time again, and leaving it null keeps the existing value.
            if (!string.IsNullOrEmpty(Convert.ToString(mainuser.create_time)))
            {
                sql += ",create_time=@create_time";
            }
            if (!string.IsNullOrEmpty(Convert.ToString(mainuser.user_level)))
            {
                sql += ",user_level=@user_level";
            }

            // Example: an object with user_id 7 and only phone set produces "update main_users set
            // user_id=@user_id,phone=@phone where user_id=@user_id", with @user_id bound to 7.
            sql += " where user_id=@user_id";

            // All nineteen parameters are bound whether or not their clause was appended.
            // Unreferenced ones do not affect the statement.
            List<MySqlParameter> paras = new List<MySqlParameter>();
            paras.Add(new MySqlParameter("@user_id", mainuser.user_id));
            paras.Add(new MySqlParameter("@user_name", mainuser.user_name));
            paras.Add(new MySqlParameter("@passwd", mainuser.passwd));
            paras.Add(new MySqlParameter("@nickname", mainuser.nickname));
            paras.Add(new MySqlParameter("@sex", mainuser.sex));
            paras.Add(new MySqlParameter("@birthday", mainuser.birthday));
            paras.Add(new MySqlParameter("@phone", mainuser.phone));
            paras.Add(new MySqlParameter("@email", mainuser.email));
            paras.Add(new MySqlParameter("@country", mainuser.country));
            paras.Add(new MySqlParameter("@province", mainuser.province));
            paras.Add(new MySqlParameter("@city", mainuser.city));
            paras.Add(new MySqlParameter("@cur_point", mainuser.cur_point));
            paras.Add(new MySqlParameter("@name", mainuser.name));
            paras.Add(new MySqlParameter("@identity_type", mainuser.identity_type));
            paras.Add(new MySqlParameter("@identity_no", mainuser.identity_no));
            paras.Add(new MySqlParameter("@headimgurl", mainuser.headimgurl));
            paras.Add(new MySqlParameter("@unit_name", mainuser.unit_name));
            paras.Add(new MySqlParameter("@create_time", mainuser.create_time));
            paras.Add(new MySqlParameter("@user_level", mainuser.user_level));

            try
            {
                // Returns the affected-row count, which is 0 when no row has this user_id.
                res = MySqlHelper.ExecuteNonQuery(connStr, sql, paras.ToArray());
            }
            catch (Exception ex)
            {

                // Unlike the other methods, this log line has no context prefix, only the
                // exception message.
                LogHelper.Error(ex.Message);
                return -1;
            }
            return res;
        }

        /// <summary>
        /// 增加main_users表
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public int AddMain_Users(Main_users m)
        {
            // An empty user_name is replaced by a new GUID string before the insert. The change is
            // made on the caller's object, so m.user_name stays set even if the insert then fails.
            if (string.IsNullOrEmpty(m.user_name))
            {
                m.user_name = Guid.NewGuid().ToString();
            }
            // user_id is not in the column list, so the database assigns it. This method does not
            // report the new id. GetUserIDbyInsert runs the same insert and returns it.
            string sql1 = @"INSERT INTO main_users(user_name,passwd,nickname,sex,birthday,phone,email,country,province,city,cur_point,name,identity_type,identity_no,headimgurl,unit_name,create_time,user_level) VALUES (@user_name,@passwd,@nickname,@sex,@birthday,@phone,@email,@country,@province,@city,@cur_point,@name,@identity_type,@identity_no,@headimgurl,@unit_name,@create_time,@user_level)";
            List<MySqlParameter> paras = new List<MySqlParameter>();
            paras.Add(new MySqlParameter("@user_name", m.user_name));
            paras.Add(new MySqlParameter("@passwd", m.passwd));
            paras.Add(new MySqlParameter("@nickname", m.nickname));
            paras.Add(new MySqlParameter("@sex", m.sex));
            paras.Add(new MySqlParameter("@birthday", m.birthday));
            paras.Add(new MySqlParameter("@phone", m.phone));
            paras.Add(new MySqlParameter("@email", m.email));
            paras.Add(new MySqlParameter("@country", m.country));
            paras.Add(new MySqlParameter("@province", m.province));
            paras.Add(new MySqlParameter("@city", m.city));
            paras.Add(new MySqlParameter("@cur_point", m.cur_point));
            paras.Add(new MySqlParameter("@name", m.name));
            paras.Add(new MySqlParameter("@identity_type", m.identity_type));
            paras.Add(new MySqlParameter("@identity_no", m.identity_no));
            paras.Add(new MySqlParameter("@headimgurl", m.headimgurl));
            paras.Add(new MySqlParameter("@unit_name", m.unit_name));
            paras.Add(new MySqlParameter("@create_time", m.create_time));
            paras.Add(new MySqlParameter("@user_level", m.user_level));

            try
            {
                // The row count is reduced to 1 or 0, so the result reads as inserted or not
                // inserted, with -1 kept for exceptions.
                if (MySqlHelper.ExecuteNonQuery(connStr, sql1, paras.ToArray()) > 0)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("插入用户表信息错误：" + ex.Message);
                return -1;
            }
        }

        
        /// <summary>
        /// 返回微信用户信息
        /// </summary>
        /// <param name="userid"></param>
        /// <returns></returns>
        public string QueryWechatUsersByUserID(int userid)
        {
            int found = 0;
            // Starts as null and is created only inside the loop, so it is non-null exactly when
            // found is 1. When one user_id has several WeChat rows, the last one read wins.
            WechatUsers wechat_user = null;
            string sql = "SELECT openid,user_id,nickname,sex,city,country,province,subscribe_time,unionid,headimgurl FROM wechat_users WHERE user_id=@userid";
            List<MySqlParameter> paras = new List<MySqlParameter>();
            paras.Add(new MySqlParameter("@userid", userid));

            try
            {
                using (MySqlDataReader reader = MySqlHelper.ExecuteReader(connStr, sql, paras.ToArray()))
                {
                    while (reader.Read())
                    {
                        found = 1;
                        wechat_user = new WechatUsers();
                        wechat_user.openid = reader.IsDBNull(0) ? null : reader.GetString(0);
                        // As in QueryWechatUsersByOpenid, a NULL user_id or sex throws here and
                        // the method returns "-1".
                        wechat_user.user_id = reader.GetInt32(1);
                        wechat_user.nickname = reader.IsDBNull(2) ? null : reader.GetString(2);
                        wechat_user.sex = reader.GetInt32(3);
                        wechat_user.city = reader.IsDBNull(4) ? null : reader.GetString(4);
                        wechat_user.country = reader.IsDBNull(5) ? null : reader.GetString(5);
                        wechat_user.province = reader.IsDBNull(6) ? null : reader.GetString(6);
                        wechat_user.subscribe_time = reader.IsDBNull(7) ? (DateTime?)null : reader.GetDateTime(7);
                        wechat_user.unionid = reader.IsDBNull(8) ? null : reader.GetString(8);
                        wechat_user.headimgurl = reader.IsDBNull(9) ? null : reader.GetString(9);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.Message);
                return "-1";
            }
            if (found == 0)
            {
                return null;
            }
            // Same three-way result: JSON, null for no row, "-1" on error.
            return JsonConvert.SerializeObject(wechat_user);
        }
        /// <summary>
        /// Inserts one main_users row inside its own transaction and returns the id the server
        /// assigned to it, or -1 if the insert or the commit throws.
        /// </summary>
        public int GetUserIDbyInsert(Main_users m)
        {
            int userid = -1;
            // The command is built by hand because MySqlHelper.ExecuteNonQuery only returns a row
            // count, while LastInsertedId has to be read from the command that ran the insert.
            MySqlConnection con = new MySqlConnection(connStr);
            // Open and BeginTransaction run before the try block. An exception from either goes
            // straight to the caller instead of becoming -1.
            con.Open();
            MySqlCommand command = con.CreateCommand();
            MySqlTransaction transaction = con.BeginTransaction(); //开启事物
            command.Transaction = transaction;

            // Same GUID default as AddMain_Users, and it likewise writes back onto the caller's
            // object.
            if (string.IsNullOrEmpty(m.user_name))
            {
                m.user_name = Guid.NewGuid().ToString();
            }

            // Identical column list to AddMain_Users. Keep the two statements in step when
            // main_users gains or loses a column.
            string sql1 = @"INSERT INTO main_users(user_name,passwd,nickname,sex,birthday,phone,email,country,province,city,cur_point,name,identity_type,identity_no,headimgurl,unit_name,create_time,user_level) VALUES (@user_name,@passwd,@nickname,@sex,@birthday,@phone,@email,@country,@province,@city,@cur_point,@name,@identity_type,@identity_no,@headimgurl,@unit_name,@create_time,@user_level)";

            List<MySqlParameter> paras = new List<MySqlParameter>();
            paras.Add(new MySqlParameter("@user_name", m.user_name));
            paras.Add(new MySqlParameter("@passwd", m.passwd));
            paras.Add(new MySqlParameter("@nickname", m.nickname));
            paras.Add(new MySqlParameter("@sex", m.sex));
            paras.Add(new MySqlParameter("@birthday", m.birthday));
            paras.Add(new MySqlParameter("@phone", m.phone));
            paras.Add(new MySqlParameter("@email", m.email));
            paras.Add(new MySqlParameter("@country", m.country));
            paras.Add(new MySqlParameter("@province", m.province));
            paras.Add(new MySqlParameter("@city", m.city));
            paras.Add(new MySqlParameter("@cur_point", m.cur_point));
            paras.Add(new MySqlParameter("@name", m.name));
            paras.Add(new MySqlParameter("@identity_type", m.identity_type));
            paras.Add(new MySqlParameter("@identity_no", m.identity_no));
            paras.Add(new MySqlParameter("@headimgurl", m.headimgurl));
            paras.Add(new MySqlParameter("@unit_name", m.unit_name));
            paras.Add(new MySqlParameter("@create_time", m.create_time));
            paras.Add(new MySqlParameter("@user_level", m.user_level));

            try
            {
                command.CommandText = sql1;
                command.Parameters.AddRange(paras.ToArray());
                command.ExecuteNonQuery();
                // LastInsertedId is a long and is cast to int to fit the method's return type. It
                // is read right after the insert on the same command.
                userid = (int)command.LastInsertedId;
                // If Commit throws after userid was read, the catch still returns -1. A result
                // other than -1 therefore always means the row was committed.
                command.Parameters.Clear();
                transaction.Commit();
            }
            catch (Exception ex)
            {
                LogHelper.Error("插入用户表信息错误：" + ex.Message);
                // Returning from the catch still runs the finally block. There the transaction is
                // disposed without a commit, which rolls back the insert.
                return -1;
            }
            finally
            {
                // Cleanup order is transaction, then command, then closing the connection. It runs
                // on both the success path and the failure path.
                transaction.Dispose();
                command.Dispose();
                con.Close();
            }
            return userid;
        }
        
        #region 微信用户与手机绑定
        /// <summary>
        /// 根据openid查询绑定的用户ID
        /// Returns the user_id of the wechat_users row as text, "0" when there is no row (the
        /// caller reads exactly "0" as not found), or "-1" on error.
        /// </summary>
        /// <param name="openid"></param>
        /// <returns></returns>
        public string FindWechatUserID(string openid)
        {
            // Starts as "0", so a row whose user_id column is NULL also gives "0", the same answer
            // as no row at all.
            string user_id = "0";
            string sql = "select user_id from wechat_users where openid=@openid";
            List<MySqlParameter> paras = new List<MySqlParameter>();
            paras.Add(new MySqlParameter("@openid", openid));

            try
            {
                using (MySqlDataReader reader = MySqlHelper.ExecuteReader(connStr, sql, paras.ToArray()))
                {
                    // Only the first row is read, and later rows with the same openid are ignored.
                    // Example: a stored user_id of 42 returns "42".
                    if (reader.Read() && !reader.IsDBNull(0))
                    {
                        user_id = reader.GetInt32(0).ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("通过openid查询微信用户ID错误：" + ex.Message);
                return "-1";
            }
            return user_id;
        }

        /// <summary>
        /// 微信端短信验证通过后绑定手机号
        /// The code has already been checked by the caller: this writes the phone onto the
        /// main_users row of user_id. Returns 1 when that row exists, 0 when it does not or on
        /// error.
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="validateCode"></param>
        /// <param name="user_id"></param>
        /// <returns></returns>
        public int SendMsgByWechat(string phone, int validateCode, int user_id)
        {
            // Only main_users is changed, and the statement leaves the wechat_users row untouched.
            string sql = "update main_users set phone=@phone where user_id=@user_id";
            List<MySqlParameter> paras = new List<MySqlParameter>();
            paras.Add(new MySqlParameter("@phone", phone));
            paras.Add(new MySqlParameter("@user_id", user_id));

            try
            {
                // The count is of matched rows (the connector's default), so binding the phone
                // the row already has still answers 1.
                if (MySqlHelper.ExecuteNonQuery(connStr, sql, paras.ToArray()) > 0)
                {
                    return 1;
                }
            }
            catch (Exception ex)
            {
                // After logging, execution falls through to return 0. This is the same value as
                // "no matching row", so the return value alone cannot tell the two cases apart.
                LogHelper.Error("微信用户绑定手机号错误：" + ex.Message);
            }
            return 0;
        }
        #endregion

    }
}
