using LANNETRA.Model;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;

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
            string sql = "update product set cur_point = cur_point + @cur_point where active_id = @active_id and product_no = @product_no";
            List<MySqlParameter> paras = new List<MySqlParameter>();
            paras.Add(new MySqlParameter("@cur_point", curPoint));
            paras.Add(new MySqlParameter("@active_id", active_id));
            paras.Add(new MySqlParameter("@product_no", product_no));
            try
            {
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
            using (MySqlDataReader dr = MySqlHelper.ExecuteReader(connStr, sql, paras.ToArray()))
            {
                if (dr.Read())
                {
                    return dr.GetInt32(0) + "," + dr.GetInt32(1);
                }
            }
            return "0,0";
        }

        public int AddUser_active_report(int user_id, int active_id)
        {
            string sql = "insert into user_active_report(user_id,active_id) values(@user_id,@active_id)";
            List<MySqlParameter> paras = new List<MySqlParameter>();
            paras.Add(new MySqlParameter("@user_id", user_id));
            paras.Add(new MySqlParameter("@active_id", active_id));
            return MySqlHelper.ExecuteNonQuery(connStr, sql, paras.ToArray());
        }

        public int UpdateUser_active_report(int user_id, int active_id, int userPhotoCount, int votetotal, int userCount)
        {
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
                        return dr.GetInt32(0) + "|" + dr.GetInt32(1);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetProductIDAndCurPoint error : " + ex.Message);
            }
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
                return MySqlHelper.ExecuteNonQuery(connStr, sql, paras.ToArray());
            }
            catch (Exception ex)
            {
                LogHelper.Error("AddPrductPointRecord error : " + ex.Message);
                return -1;
            }
        }
        #endregion
    }
}
