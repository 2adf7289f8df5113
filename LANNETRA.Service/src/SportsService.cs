/*
 * Serves a MySQL-backed data layer for activities (events), news and photo material, teams and
 * enrollments, rally car entries, a lottery, and charity donations, returning most results as JSON
 * text. Nearly every reader follows one pattern: build a parameterized query, page it with LIMIT
 * begin,count where begin = page*count - count, map reader columns by position into a model, and
 * serialize the list. Such readers return null when no row came back and "-1" after logging an
 * error. Writers return 1, a new row id, or negative status codes, and the multi-step flows
 * (CreateTeam, AddEnroll, AddCarteam, SubmissionDonations) check the enrollment window first or
 * wrap their inserts in a transaction. Composite pages such as GetMyEnrollInfo, GetInfo and
 * GetCarInfo call the single-item readers, deserialize their JSON back into models and copy fields
 * across, skipping any part whose reader answered "-1".
 */
namespace LANNETRA.Service
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using System.Security.Cryptography;
	using System.Text;
	using System.Web;
	using MySql.Data.MySqlClient;
	using LANNETRA.Model;
	using Newtonsoft.Json;
	using System.Transactions;

	/// <summary>
	/// 体育赛事接口
	/// </summary>
	public class SportsService : DBService
	{
		/// <summary>
		/// 资料管理列表信息
		/// </summary>
		/// <param name="datum_type">类型</param>
		/// <param name="character">关键字</param>
		/// <param name="page">页码</param>
		/// <param name="count">每页记录条数</param>
		/// <returns></returns>
		public string GetDatumList(int datum_type, string character, int page, int count)
		{
			// i acts as an "any row read" flag: it stays 0 when the query returns nothing, which
			// makes the method return null rather than an empty JSON array. list_a collects
			// activities for datum_type 1 and list_d collects datum rows for every other type;
			// only one of them is filled per call.
			var i = 0;
			DatumModel datum = null;
			ActivityModel active = null;
			string sql;
			string result = null;
			List<DatumModel> list_d = new List<DatumModel>();
			List<ActivityModel> list_a = new List<ActivityModel>();
			// datum_type 1 switches the search from the datum table to the activity table,
			// matching the keyword against name, sub name and keyword of top-level activities only
			// (up_active_id is NULL) that are not deleted, latest start time first.
			if (datum_type == 1)
			{
				sql = @"SELECT
                    	active_id,
                    	active_name,
                    	img_path,
                    	create_time,
                    	active_text_path,
                    	last_update_time
                    FROM
                    	activity
                    WHERE
                    	(active_name LIKE CONCAT('%', @title, '%') OR
                                                  sub_name LIKE CONCAT('%', @sub_title, '%') OR
                                                  active_keyword LIKE CONCAT('%', @datum_keyword, '%'))  
                           AND  up_active_id is  NULL and del_flag=0  ORDER BY active_begin_time DESC  LIMIT @begin, @count";
			}
			else
			{
				// Every other datum_type searches datum rows of exactly that type by title, sub
				// title and keyword, newest first. An empty keyword makes each pattern '%%', which
				// matches any non-null value; a null keyword makes CONCAT yield NULL, so nothing
				// matches and the method returns null.
				sql = @"SELECT
                    	datum_id,
                    	active_id,
                    	title,
                    	title_img_path,
                    	create_time,
                        last_update_time
                    FROM
                    	datum
                    WHERE
                    	datum_type = @datum_type
                    AND (
                    	title LIKE CONCAT('%', @title, '%') OR
                        sub_title LIKE CONCAT('%', @sub_title, '%') OR
                        datum_keyword LIKE CONCAT('%', @datum_keyword, '%')) ORDER BY create_time DESC LIMIT @begin, @count";
			}
			// Pages are 1-based: page 3 with count 10 gives begin = 30 - 10 = 20, so LIMIT 20,10
			// returns rows 21 to 30.
			int begin = page * count - count;

			List<MySqlParameter> para = new List<MySqlParameter>();
			// Only the datum query contains @datum_type, so that parameter is bound just for the
			// non-activity branch.
			if (datum_type != 1)
			{
				para.Add(new MySqlParameter("@datum_type", datum_type));
			}
			// The same keyword is bound under three names so each LIKE clause has its own
			// parameter.
			para.Add(new MySqlParameter("@title", character));
			para.Add(new MySqlParameter("@sub_title", character));
			para.Add(new MySqlParameter("@datum_keyword", character));
			para.Add(new MySqlParameter("@begin", begin));
			para.Add(new MySqlParameter("@count", count));

			try
			{
				// The reader is consumed inside using so it is closed even when mapping a column
				// throws and control jumps to the catch.
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					// Columns are read by ordinal, so the indexes below must stay in step with the
					// SELECT list of the chosen query; nullable columns go through IsDBNull first
					// because GetString and GetDateTime throw on NULL.
					if (datum_type == 1)
					{
						while (dr.Read())
						{
							i = 1;
							active = new ActivityModel();
							active.active_id = dr.GetInt32(0);
							active.active_name = dr.GetString(1);
							active.img_path = dr.IsDBNull(2) ? null : dr.GetString(2);
							active.create_time = dr.GetDateTime(3);
							active.active_text_path = dr.IsDBNull(4) ? null : dr.GetString(4);
							active.last_update_time = dr.IsDBNull(5) ? null : (DateTime?)dr.GetDateTime(5);
							list_a.Add(active);
						}
					}
					else 
					{
						while (dr.Read())
						{
							i = 1;
							datum = new DatumModel();
							datum.datum_id = dr.GetInt32(0);
							datum.active_id = dr.IsDBNull(1) ? null : (int?)dr.GetInt32(1);
							datum.title = dr.IsDBNull(2) ? null : dr.GetString(2);
							datum.title_img_path = dr.IsDBNull(3) ? null : dr.GetString(3);
							datum.create_time = dr.IsDBNull(4) ? null : (DateTime?)dr.GetDateTime(4);
							datum.last_update_time = dr.IsDBNull(5) ? null : (DateTime?)dr.GetDateTime(5);
							list_d.Add(datum);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any query or mapping failure is logged and reported as the string "-1", which
				// callers tell apart from null (no rows) and from a JSON array.
				LogHelper.Error("根据输入的内容查询错误："  + ex.Message);
				return "-1";
			}
			// Reached only when at least one row was read or none was; a read of zero rows returns
			// null instead of "[]".
			if (i == 0)
			{
				return null;
			}
			if (datum_type == 1)
			{
				result = JsonConvert.SerializeObject(list_a);
			}
			else 
			{
				result = JsonConvert.SerializeObject(list_d);
			}
			return result;
		}

		/// <summary>
		/// 根据赛事ID查询赛事信息
		/// </summary>
		/// <param name="active_id">赛事ID</param>
		/// <returns></returns>
		public string GetActiveByID(int active_id)
		{
			// json starts as "0" but is only returned after a row set i to 1, and each row
			// overwrites it, so with several matching rows the last one wins.
			string json = "0";
			var i = 0;
			ActivityModel active = null;
			// The INNER JOIN to dicts with dict_key 'active_place' supplies the place description;
			// an activity whose place code has no such dictionary entry, or that is flagged
			// deleted, yields no row and the method returns null.
			string sql = @"SELECT
                        	a.active_id,
                        	a.active_name,
                        	a.sub_name,
                        	a.active_type,
                        	a.create_time,
                        	a.active_begin_time,
                        	a.active_end_time,
                        	a.enroll_begin_time,
                        	a.enroll_end_time,
                        	a.group_enroll_amt,
                        	a.personal_enroll_amt,
                        	a.active_place,
                        	a.unit_id_list,
                        	a.up_active_id,
                        	a.active_keyword,
                        	a.active_info,
                        	a.img_path,
                        	a.del_flag,
                        	a.last_update_time,
                        	a.active_text_path,
                        	a.enroll_type,
                        	d.dict_desc
                        FROM
                        	activity a
                        INNER JOIN dicts d ON a.active_place = d.dict_value
                        WHERE
                        	a.active_id =@active_id  AND d.dict_key='active_place' and a.del_flag=0";

			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@active_id", active_id));
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						i = 1;
						active = new ActivityModel();
						active.active_id = dr.GetInt32(0);
						active.active_name = dr.GetString(1);
						active.sub_name = dr.IsDBNull(2) ? null : dr.GetString(2);
						active.active_type = dr.GetInt32(3);
						active.create_time = dr.GetDateTime(4);
						active.active_begin_time = dr.GetDateTime(5);
						active.active_end_time = dr.GetDateTime(6);
						active.enroll_begin_time = dr.IsDBNull(7) ? null : (DateTime?)dr.GetDateTime(7);
						active.enroll_end_time = dr.IsDBNull(8) ? null : (DateTime?)dr.GetDateTime(8);
						active.group_enroll_amt = dr.IsDBNull(9) ? null : (int?)dr.GetInt32(9);
						active.personal_enroll_amt = dr.IsDBNull(10) ? null : (int?)dr.GetInt32(10);
						active.active_place = dr.IsDBNull(11) ? null : dr.GetString(11);
						active.unit_id_list = dr.IsDBNull(12) ? null : dr.GetString(12);
						active.up_active_id = dr.IsDBNull(13) ? null : (int?)dr.GetInt32(13);
						active.active_keyword = dr.IsDBNull(14) ? null : dr.GetString(14);
						active.active_info = dr.IsDBNull(15) ? null : dr.GetString(15);
						active.img_path = dr.IsDBNull(16) ? null : dr.GetString(16);
						active.del_flag = dr.GetInt32(17);
						active.last_update_time = dr.IsDBNull(18) ? null : (DateTime?)dr.GetDateTime(18);
						active.active_text_path = dr.IsDBNull(19) ? null : dr.GetString(19);
						active.enroll_type = dr.GetInt32(20);
						// dict_desc comes from the joined dictionary; the check below normalizes
						// NULL and empty to "" so the serialized model never carries null for it.
						String dict_desc = dr.IsDBNull(21) ? null : dr.GetString(21);

						if (dict_desc != "" && dict_desc != null)
						{
							active.dict_desc =dict_desc;
						}
						else 
						{
							active.dict_desc = "";
						}
						json = JsonConvert.SerializeObject(active);
					}
				}
			}
			catch (Exception ex)
			{
				// A failure while reading is logged and reported as "-1"; a partly built model is
				// discarded.
				LogHelper.Error("获取活动详情信息出错：" + ex.Message);
				return "-1";
			}
			if (i == 0)
			{
				return null;
			}
			
			return json;
			
		}
		/// <summary>
		/// 根据资料ID查询资料信息
		/// </summary>
		/// <param name="datum_id">资料ID</param>
		/// <returns></returns>
		public string GetDatumByID(int datum_id)
		{
			// Reads one datum row by id with no delete or type filter and returns it as JSON, null
			// when the id does not exist, or "-1" on error. title and create_time are read without
			// NULL checks, so a NULL there raises and the method returns "-1".
			var i = 0;
			string json = "0";
			DatumModel datum=null;
			string sql = @"SELECT
                        	datum_id,
                        	datum_type,
                        	active_id,
                        	create_time,
                        	title,
                        	sub_title,
                        	datum_keyword,
                        	datum_info,
                        	datum_amt,
                        	datum_path,
                        	datum_path_zip,
                        	last_update_time,
                        	author,
                            title_img_path
                        FROM
                        	datum
                        WHERE
                        	datum_id = @datum_id";

			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@datum_id", datum_id));
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						i = 1;
						datum = new DatumModel();
						datum.datum_id = dr.GetInt32(0);
						datum.datum_type = dr.GetInt32(1);
						datum.active_id = dr.IsDBNull(2) ? null : (int?)dr.GetInt32(2);
						datum.create_time =dr.GetDateTime(3);
						datum.title = dr.GetString(4);
						datum.sub_title = dr.IsDBNull(5) ? null : dr.GetString(5);
						datum.datum_keyword = dr.IsDBNull(6) ? null : dr.GetString(6);
						datum.datum_info = dr.IsDBNull(7) ? null : dr.GetString(7);
						datum.datum_amt = dr.IsDBNull(8) ? null : (int?)dr.GetInt32(8);
						datum.datum_path = dr.IsDBNull(9) ? null : dr.GetString(9);
						datum.datum_path_zip = dr.IsDBNull(10) ? null : dr.GetString(10);
						datum.last_update_time =dr.IsDBNull(11) ? null : (DateTime?)dr.GetDateTime(11);
						datum.author = dr.IsDBNull(12) ? null : dr.GetString(12);
						datum.title_img_path = dr.IsDBNull(13) ? null : dr.GetString(13);
						

						// Rows of datum_type 3 get their datum_detail entries, which
						// GetDatumDetail's summary describes as picture-news details; that call
						// runs its own query and gives null when there are none, and that null is
						// what gets serialized as list.
						if (datum.datum_type == 3) {
							datum.list = GetDatumDetail(datum.datum_id);
						}
						json = JsonConvert.SerializeObject(datum);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("查询新闻列表出错：" + ex.Message);
				return "-1";
			}
			if (i == 0)
			{
				return null;
			}
			return json;
		

		}
		/// <summary>
		/// 图片新闻资料明细
		/// </summary>
		/// <param name="datum_id">资料ID</param>
		/// <returns></returns>
		public List<Datum_detailModel> GetDatumDetail(int datum_id) {

			// Returns the typed list directly instead of JSON so it can be embedded in a
			// DatumModel; entries come ordered by datum_sub_no, and origin_path is read without a
			// NULL check.
			var i = 0;
			Datum_detailModel datum = null;
			List<Datum_detailModel> datums_list = new List<Datum_detailModel>();
			string sql = "select datum_id,datum_sub_no,origin_path,watermark_img_path,small_img_path,img_info from datum_detail where datum_id=@datum_id ORDER BY datum_sub_no";

			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@datum_id", datum_id));
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						i = 1;
						datum = new Datum_detailModel();
						datum.datum_id = dr.GetInt32(0);
						datum.datum_sub_no = dr.GetInt32(1);
						datum.origin_path = dr.GetString(2);
						datum.watermark_img_path = dr.IsDBNull(3) ? null : dr.GetString(3);
						datum.small_img_path = dr.IsDBNull(4) ? null : dr.GetString(4);
						datum.img_info = dr.IsDBNull(5) ? null : dr.GetString(5);				
						datums_list.Add(datum);
					}
				}
			}
			catch (Exception ex)
			{
				// There is no "-1" result here: a failure before any row is read leaves i at 0 and
				// the caller gets null, the same as for a datum without details, while a failure
				// midway returns the rows read so far.
				LogHelper.Error("查询 图片新闻 的资料明细出错："  + ex.Message);
			}
			if (i == 0)
			{
				return null;
			}
			return datums_list;		

		}

		/// <summary>
		/// 获取图片新闻列表页
		/// </summary>
		/// <param name="datum_type">资料类型</param>
		/// <returns></returns>
		public string GetListPage(int datum_type)
		{
			// Lists every datum of one type that has at least one datum_detail row, newest first
			// and without paging; the inner join drops datum rows that have no details.
			var i = 0;
			DatumModel datum=null;
			List<DatumModel> list = new List<DatumModel>();
			// GROUP BY d.datum_id collapses each datum's detail rows into one line, so imaNum is
			// its number of detail entries: a datum with 12 detail rows yields one row with imaNum
			// 12.
			string sql = @"SELECT
                        	d.datum_id,
                        	d.title,
                        	d.title_img_path,
                        	d.create_time,
                        	COUNT(dd.datum_sub_no) imaNum
                        FROM
                        	datum d,
                        	datum_detail dd
                        WHERE
                        	d.datum_id = dd.datum_id
                        AND d.datum_type = @datum_type
                        GROUP BY d.datum_id
                        ORDER BY
                        	create_time DESC";

			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@datum_type", datum_type));
			try
			{

				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						i = 1;
						datum = new DatumModel();
						datum.datum_id = dr.GetInt32(0);
						datum.title = dr.IsDBNull(1) ? null : dr.GetString(1);
						datum.title_img_path = dr.IsDBNull(2) ? null : dr.GetString(2);
						datum.create_time = dr.IsDBNull(3) ? null : (DateTime?)(dr.GetDateTime(3));
						datum.imaNum = dr.IsDBNull(4) ? null : (int?)dr.GetInt32(4);					
						list.Add(datum);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("获取列表页错误：" + ex.Message);
				return "-1";
			}
			if (i == 0)
			{
				return null;
			}

			return JsonConvert.SerializeObject(list);
		}

		/// <summary>
		/// 获取照片缩略图列表
		/// </summary>
		/// <param name="datum_id">资料ID</param>
		/// <returns></returns>
		public string GetDetailedList(int datum_id)
		{
			// Grouping by datum_sub_no instead of datum_id yields one row per detail entry of the
			// given datum, each repeating the parent's title and cover image beside its own sub
			// number and thumbnail path; imaNum then counts the detail rows sharing that sub
			// number within this datum, not the datum's total.
			var i = 0;
			DatumModel datum=null;
			List<DatumModel> list = new List<DatumModel>();
			string sql = @"SELECT
                        	d.datum_id,
                        	d.title,
                        	d.title_img_path,
                        	d.create_time,
                        	COUNT(dd.datum_sub_no) imaNum,
                        	dd.datum_sub_no,
                        	dd.small_img_path
                        FROM
                        	datum d,
                        	datum_detail dd
                        WHERE
                        	d.datum_id = dd.datum_id
                        AND dd.datum_id = @datum_id
                        GROUP BY dd.datum_sub_no";

			List<MySqlParameter> para = new List<MySqlParameter>();
			
			para.Add(new MySqlParameter("@datum_id", datum_id));
			try
			{

				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						i = 1;
						datum = new DatumModel();
						datum.datum_id = dr.GetInt32(0);
						datum.title = dr.IsDBNull(1) ? null : dr.GetString(1);
						datum.title_img_path = dr.IsDBNull(2) ? null : dr.GetString(2);
						datum.create_time = dr.IsDBNull(3) ? null : (DateTime?)(dr.GetDateTime(3));
						datum.imaNum = dr.IsDBNull(4) ? null : (int?)dr.GetInt32(4);
						datum.datum_sub_no = dr.IsDBNull(5) ? null : (int?)dr.GetInt32(5);
						datum.small_img_path = dr.IsDBNull(6) ? null : dr.GetString(6);
						list.Add(datum);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("获取照片缩略图错误：" + ex.Message);
				return "-1";
			}
			if (i == 0)
			{
				return null;
			}

			return JsonConvert.SerializeObject(list);
		}

		/// <summary>
		/// 获取照片详情
		/// </summary>
		/// <param name="datum_sub_no">子资料编号</param>
		/// <returns></returns>
		public string GetPhotoDetails(int datum_sub_no)
		{
			// The filter is on datum_sub_no alone, so detail rows with that sub number are matched
			// across every datum; GROUP BY datum_sub_no collapses them into a single row whose
			// imaNum is how many matched, with origin_path and title taken from one row of that
			// group.
			var i = 0;
			Datum_detailModel dd=null;
			List<Datum_detailModel> list = new List<Datum_detailModel>();
			string sql = @"SELECT
                        	dd.origin_path,
                        	d.title,
                        	COUNT(dd.datum_sub_no) imaNum
                        FROM
                        	datum d,
                        	datum_detail dd
                        WHERE
                        	d.datum_id = dd.datum_id
                        AND dd.datum_sub_no = @datum_sub_no
                        GROUP BY dd.datum_sub_no";

			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@datum_sub_no", datum_sub_no));
			try
			{

				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						i = 1;
						dd = new Datum_detailModel();
						dd.origin_path = dr.IsDBNull(0) ? null : dr.GetString(0);
						dd.title = dr.IsDBNull(1) ? null : dr.GetString(1);
						dd.imaNum = dr.IsDBNull(2) ? null : (int?)(dr.GetInt32(2));
						list.Add(dd);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("获取照片详情错误：" + ex.Message);
				return "-1";
			}
			if (i == 0)
			{
				return null;
			}
			return JsonConvert.SerializeObject(list);
		}
		
		/// <summary>
		/// 根据手机号查询是否存在主用户表
		/// </summary>
		/// <param name="phone"></param>
		/// <returns></returns>
		public int GetVerification(string phone)
		{
			// Return codes: 2 when any main_users row has this phone, 1 when none does, -1 when
			// the count query fails.
			string sql = "SELECT COUNT(*) FROM main_users WHERE phone=@phone";
			try
			{
				List<MySqlParameter> para = new List<MySqlParameter>();
				para.Add(new MySqlParameter("@phone", phone));
				// ExecuteScalar yields the COUNT(*) value as an object; Convert.ToInt32 turns it
				// into an int for the > 0 test.
				if (Convert.ToInt32(MySqlHelper.ExecuteScalar(this.connStr, sql, para.ToArray())) > 0)
				{
					return 2;
				}
				else
				{
					return 1;
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("根据手机号查询用户是否存在主用户表错误："  + ex.Message);
				return -1;
			}
		}
		/// <summary>
		/// 获取 首页赛事列表
		/// </summary>
		/// <param name="type">1表示最新赛事，2表示可报名赛事，3表示往期赛事</param>
		/// <param name="page">当前页</param>
		/// <param name="count">每页条数</param>
		/// <param name="activeType">活动类型</param>
		/// <param name="activeTime">活动时间</param>
		/// <param name="activePlace">活动地点</param>
		/// <returns></returns>
		public string GetActivities(int type, int page, int count, string activeType, string activeTime, string activePlace)
		{
			// beginTime and endTime stay null unless activeTime is given; they are still bound as
			// parameters further down even when the SQL does not name them.
			var i = 0;
			ActiveList active = null;
			List<ActiveList> list = new List<ActiveList>();
			string sql = "";
			string beginTime=null;
			string endTime=null;
			// activeTime is expected as "begin|end"; a value without '|' makes data[1] throw
			// IndexOutOfRangeException, and because this runs before the try block the exception
			// reaches the caller instead of producing "-1".
			if (!string.IsNullOrEmpty(activeTime))
			{
				//将从时间网页获取的时间进行分割
				string[] data = activeTime.Split('|');
				//获取分割的活动开始时间
				beginTime = data[0];
				//获取分割的活动结束时间
				endTime = data[1];
			}

			// Type 2 adds enroll_type != 0 to the shared base query; both bases inner-join the
			// place dictionary and drop deleted activities, so an activity with an unknown place
			// code never appears.
			if (type == 2)
			{
				sql = @"SELECT
                        	a.active_id,
                        	a.sub_name,
                        	a.img_path,
                        	a.active_place,
                        	a.active_begin_time,
                        	a.active_end_time,
                        	a.enroll_end_time,
                        	d.dict_desc,
                            a.enroll_begin_time
                        FROM
                        	activity a
                        INNER JOIN dicts d ON a.active_place = d.dict_value
                        WHERE
                        	a.del_flag = 0 AND d.dict_key='active_place'  AND a.enroll_type !=0 ";

			}
			else {
				sql = @"SELECT
                        	a.active_id,
                        	a.sub_name,
                        	a.img_path,
                        	a.active_place,
                        	a.active_begin_time,
                        	a.active_end_time,
                        	a.enroll_end_time,
                        	d.dict_desc,
                            a.enroll_begin_time
                        FROM
                        	activity a
                        INNER JOIN dicts d ON a.active_place = d.dict_value
                        WHERE
                        	a.del_flag = 0 AND d.dict_key='active_place' ";
			}
			// Optional filters are appended only when their argument is non-empty; their
			// parameters are bound unconditionally below, and ones the statement does not name are
			// simply not used.
			if (!string.IsNullOrEmpty(activeType))
			{
				sql += " and a.active_type=@active_type";
			}
			if (!string.IsNullOrEmpty(activePlace))
			{
				sql += " and a.active_place=@active_place";
			}

			// type selects the time window: 1 keeps activities running now (begin <= NOW() <=
			// end), 2 keeps ones not yet started, 3 keeps finished ones, and with a date range
			// only finished ones overlapping it (begin <= endTime and end >= beginTime). Any other
			// type adds no time filter.
			switch (type)
			{
				case 1:
					sql += " and a.active_begin_time <= NOW() AND a.active_end_time >= NOW() ";
					break;
				case 2:
					sql += " and a.active_begin_time>NOW()";
					break;
				case 3:
					if (!string.IsNullOrEmpty(activeTime))
					{
						sql += " and a.active_end_time<=NOW() and a.active_begin_time<=@endTime and a.active_end_time>=@beginTime ";
					}
					else
					{
						sql += " and a.active_end_time < NOW()";
					}
					break;
				default:
					break;
			}
			// The ORDER BY and LIMIT must come last, after every optional filter has been
			// appended.
			sql += " ORDER BY a.active_begin_time desc LIMIT @begin, @count";
			// 1-based paging: page 2 with count 10 gives begin 10, so rows 11 to 20 are returned.
			int begin = page * count - count;
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@begin", begin));
			para.Add(new MySqlParameter("@count", count));
			para.Add(new MySqlParameter("@active_type", activeType));
			para.Add(new MySqlParameter("@beginTime", beginTime));
			para.Add(new MySqlParameter("@endTime", endTime));
			para.Add(new MySqlParameter("@active_place", activePlace));
			try
			{

				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						i = 1;
						active = new ActiveList();
						active.active_id = dr.GetInt32(0);
						// active_name is filled from sub_name (column 1 of the SELECT), not from
						// the activity's name column.
						active.active_name = dr.IsDBNull(1) ? null : dr.GetString(1);
						active.img_path = dr.IsDBNull(2) ? null : dr.GetString(2);
						active.active_place = dr.IsDBNull(3) ? null : dr.GetString(3);
						active.active_begin_time =dr.GetDateTime(4);
						active.active_end_time = dr.GetDateTime(5);
						active.enroll_end_time = dr.IsDBNull(6) ? null : (DateTime?)dr.GetDateTime(6);

						//计算出报名剩余天数，获取报名截止日，计算与现在时间相差的天数.
						DateTime? date = dr.IsDBNull(6) ? null : (DateTime?)dr.GetDateTime(6);
						// day is measured against the last second of the deadline's date. Up to
						// that moment the difference is negative, .Days truncates toward zero and
						// 1 is subtracted: now 1st 10:00, deadline date 3rd gives -2 days
						// 13:59:59, Days -2, day -3. After it 1 is added: now 5th 10:00 gives 1
						// day 10:00:01, day 2.
						if (date != null )
						{
							DateTime time = DateTime.Now;																
							// Formatting the deadline as "yyyy-MM-dd 23:59:59" and parsing it back
							// moves it to the end of its own day; the same expression is rebuilt
							// in each branch.
							int result=time.CompareTo(DateTime.Parse(date.Value.ToString("yyyy-MM-dd 23:59:59")));
							int day = 0;
							if (result > 0)
							{
								day = (time - DateTime.Parse(date.Value.ToString("yyyy-MM-dd 23:59:59"))).Days + 1;
							}
							else
							{
								day = (time - DateTime.Parse(date.Value.ToString("yyyy-MM-dd 23:59:59"))).Days - 1;
							}
							active.day = day;
						}
						else
						{
							// Computed values are never 0: they are at least 1 after the deadline
							// and at most -1 up to it, so the -999 used for a NULL deadline cannot
							// be confused with a real count.
							active.day = -999;
						}
						
						//报名地点描述
						String dict_desc = dr.IsDBNull(7) ? null : dr.GetString(7);		
						if (dict_desc != "" && dict_desc != null)
						{
							active.dict_desc =dict_desc;
						}
						else 
						{
							active.dict_desc = "";
						}

						// enroll_begin_time is column 8, the last item of the SELECT list in both
						// query variants.
						active.enroll_begin_time =
							dr.IsDBNull(8) ? null : (DateTime?)dr.GetDateTime(8);
						
						
						list.Add(active);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("首页查询活动出错："  + ex.Message);
				return "-1";
			}
			if (i == 0)
			{
				return null;
			}
			return JsonConvert.SerializeObject(list);
			
		}
		/// <summary>
		/// 获取 活动类型列表
		/// </summary>
		/// <returns></returns>
		public string GetActiveType()
		{
			// Reads all 'active_type' dictionary entries ordered by value, with no parameters, so
			// the parameterless ExecuteReader overload is used.
			var i = 0;
			ActiveType type = null;
			List<ActiveType> list = new List<ActiveType>();
			string sql = @"SELECT dict_value,dict_desc from dicts where dict_key='active_type' ORDER BY dict_value";
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql))
				{
					while (dr.Read())
					{
						i = 1;
						type = new ActiveType();
						// A NULL dict_value becomes -1 so the int field always holds something.
						type.dict_value = dr.IsDBNull(0) ? -1 : dr.GetInt32(0);
						type.dict_desc = dr.IsDBNull(1) ? null : dr.GetString(1);	
						list.Add(type);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("查询活动类型错误：" + ex.Message);
				return "-1";
			}
			if (i == 0)
			{
				return null;
			}
			return JsonConvert.SerializeObject(list);
			
		}
		/// <summary>
		/// 查询 活动地点列表
		/// </summary>
		/// <returns></returns>
		public string GetActivePlace()
		{
			// Same shape as GetActiveType but for the 'active_place' dictionary; a NULL dict_value
			// becomes -1.
			var i = 0;
			ActivePlace place = null;
			List<ActivePlace> list = new List<ActivePlace>();
			string sql = @"SELECT dict_value,dict_desc from dicts where dict_key='active_place' ORDER BY dict_value";
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql))
				{
					while (dr.Read())
					{
						i = 1;
						place = new ActivePlace();
						place.dict_value = dr.IsDBNull(0) ? -1 : dr.GetInt32(0);
						place.dict_desc = dr.IsDBNull(1) ? null : dr.GetString(1);
						list.Add(place);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("查询活动地点错误：" + ex.Message);
				return "-1";
			}
			if (i == 0)
			{
				return null;
			}
			return JsonConvert.SerializeObject(list);
		}
		/// <summary>
		/// 资讯 新闻
		/// </summary>
		/// <param name="datum_type">资料类型</param>
		/// <param name="page">页码</param>
		/// <param name="count">每页记录条数</param>
		/// <returns></returns>
		public string GetInformationNews(int datum_type, int page, int count)
		{
			// Pages datum rows of one type, newest create_time first with last_update_time
			// breaking ties. create_time is read without a NULL check, so a NULL there raises and
			// the method returns "-1".
			var i = 0;
			InfomationNews news=null;
			List<InfomationNews> list = new List<InfomationNews>();	
			string sql = @"SELECT
                            	datum_id,create_time,last_update_time,title,title_img_path
                            FROM
                            	datum
                            WHERE
                            	datum_type = @datum_type
                            ORDER BY create_time DESC ,last_update_time DESC 
                            LIMIT @begin, @count";
			// 1-based paging, as in the other list readers: page 1 starts at row 0.
			int begin = page * count - count;
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@begin", begin));
			para.Add(new MySqlParameter("@count", count));
			para.Add(new MySqlParameter("@datum_type", datum_type));
			
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						i = 1;
						news = new InfomationNews();
						news.datum_id = dr.GetInt32(0);
                        news.create_time = dr.GetDateTime(1);
						news.last_update_time = dr.IsDBNull(2) ? null : (DateTime?)dr.GetDateTime(2);
						news.title = dr.IsDBNull(3) ? null : dr.GetString(3);
						news.title_img_path = dr.IsDBNull(4) ? null : dr.GetString(4);
						list.Add(news);
					}
				}
			}
			catch (Exception ex)
			{
                LogHelper.Error(ex.Message);
                return "-1";
			}
			if (i == 0)
			{
				return null;
			}
			return JsonConvert.SerializeObject(list);
			
		
		}
		/// <summary>
		/// 根据资讯新闻查询资料
		/// </summary>
		/// <param name="active_id">赛事ID</param>
		/// <param name="datum_type">资料类型</param>
		/// <param name="page">页码</param>
		/// <param name="count">每页记录条数</param>
		/// <returns></returns>
		public string GetDatumByIDAndType(int active_id, int datum_type, int page, int count)
		{
			// Same projection and paging as GetInformationNews, additionally restricted to datum
			// rows linked to one activity.
			var i = 0;
			InfomationNews news=null;
			List<InfomationNews> list = new List<InfomationNews>();
			string sql = @"SELECT
                            	datum_id,create_time,last_update_time,title,title_img_path
                            FROM
                            	datum
                            WHERE
                            	active_id =@active_id AND datum_type =@datum_type
                            LIMIT @begin, @count";
			int begin = page * count - count;
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@begin", begin));
			para.Add(new MySqlParameter("@count", count));
			para.Add(new MySqlParameter("@active_id", active_id));
			para.Add(new MySqlParameter("@datum_type", datum_type));
			
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						i = 1;
						news = new InfomationNews();
						news.datum_id = dr.GetInt32(0);
						news.create_time = dr.GetDateTime(1);
						news.last_update_time = dr.IsDBNull(2) ? null : (DateTime?)dr.GetDateTime(2);
						news.title = dr.IsDBNull(3) ? null : dr.GetString(3);
						news.title_img_path = dr.IsDBNull(4) ? null : dr.GetString(4);
						list.Add(news);
					}
				}
			}
			catch (Exception ex)
			{
                LogHelper.Error(ex.Message);
                return "-1";
			}
			if (i == 0)
			{
				return null;
			}
			return JsonConvert.SerializeObject(list);
			
		
		}
		/// <summary>
		/// 根据赛事ID查询子赛事信息
		/// </summary>
		/// <param name="active_id">赛事ID</param>
		/// <param name="page">当前页</param>
		/// <param name="count">每页条数</param>
		/// <returns></returns>
		public string GetSubActivityByID(int active_id,int page,int count)
		{
			// Lists child activities whose up_active_id equals active_id and that are not deleted,
			// newest created first; the ordinals below differ from GetActiveByID because the
			// SELECT order differs, and out_http is read here as well.
			var i = 0;
			ActivityModel active = null;
			List<ActivityModel> list = new List<ActivityModel>();
			string sql = @"SELECT
                            	active_id,active_name,sub_name,active_type,enroll_type,create_time,active_begin_time,active_end_time,enroll_begin_time,
                            	enroll_end_time,group_enroll_amt,personal_enroll_amt,last_update_time,active_place,unit_id_list,up_active_id,active_keyword,
                            	active_info,img_path,del_flag,active_text_path,out_http
                            FROM
                            	activity
                            WHERE
                            	del_flag = 0
                                AND up_active_id = @up_active_id
                            ORDER BY create_time DESC
                            LIMIT @begin, @count";
			// 1-based paging applied to the child list.
			int begin = page * count - count;
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@begin", begin));
			para.Add(new MySqlParameter("@count", count));
			para.Add(new MySqlParameter("@up_active_id", active_id));
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						i = 1;
						active = new ActivityModel();
						active.active_id = dr.GetInt32(0);
						active.active_name = dr.GetString(1);
						active.sub_name = dr.IsDBNull(2) ? null : dr.GetString(2);
						active.active_type = dr.GetInt32(3);
						active.enroll_type = dr.GetInt32(4);
						active.create_time = dr.GetDateTime(5);
						active.active_begin_time = dr.GetDateTime(6);
						active.active_end_time = dr.GetDateTime(7);
						active.enroll_begin_time = dr.IsDBNull(8) ? null : (DateTime?)dr.GetDateTime(8);
						active.enroll_end_time = dr.IsDBNull(9) ? null : (DateTime?)dr.GetDateTime(9);
						active.group_enroll_amt = dr.IsDBNull(10) ? null : (int?)dr.GetInt32(10);
						active.personal_enroll_amt = dr.IsDBNull(11) ? null : (int?)dr.GetInt32(11);
						active.last_update_time = dr.IsDBNull(12) ? null : (DateTime?)dr.GetDateTime(12);
						active.active_place = dr.IsDBNull(13) ? null : dr.GetString(13);
						active.unit_id_list = dr.IsDBNull(14) ? null : dr.GetString(14);
						active.up_active_id = dr.IsDBNull(15) ? null : (int?)dr.GetInt32(15);
						active.active_keyword = dr.IsDBNull(16) ? null : dr.GetString(16);
						active.active_info = dr.IsDBNull(17) ? null : dr.GetString(17);
						active.img_path = dr.IsDBNull(18) ? null : dr.GetString(18);
						active.del_flag = dr.GetInt32(19);
						active.active_text_path = dr.IsDBNull(20) ? null : dr.GetString(20);
						active.out_http = dr.IsDBNull(21) ? null : dr.GetString(21);
						list.Add(active);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("查询某一活动下的子活动出错：" + ex.Message);
				return "-1";
			}
			if (i == 0)
			{
				return null;
			}
			return JsonConvert.SerializeObject(list);
			
		}

		/// <summary>
        /// 查询我的报名列表
        /// </summary>
        /// <param name="user_id">用户ID</param>
        /// <param name="page">当前页</param>
        /// <param name="count">每页条数</param>
        /// <returns></returns>
		public string GetMyEnrollList(int user_id, int page, int count)
		{
			// Joins each enrollment of the user to its activity, to the team_users row for the
			// same user and team (supplying the participant name), and to the place dictionary; an
			// enrollment missing any of these rows is left out. Results are sorted by enrollment
			// time, newest first, then paged.
			var i = 0;
			MyEnroll myEnroll=null;
			List<MyEnroll> list = new List<MyEnroll>();
			string sql = @"select a.active_name,a.active_type,a.active_begin_time,a.active_end_time,a.active_place,tu.user_name,b.enroll_status,b.active_id,b.user_id,a.enroll_begin_time,a.enroll_end_time,a.img_path,d.dict_desc,b.team_id,b.enroll_time
                            from activity a  INNER JOIN activity_enroll b 
                             on a.active_id=b.active_id 
                            INNER JOIN team_users tu on tu.user_id=b.user_id and tu.team_id=b.team_id
                            INNER JOIN dicts d on d.dict_value=a.active_place
                            where b.user_id=@user_id and d.dict_key='active_place' and a.del_flag=0
                            ORDER BY b.enroll_time DESC
                            LIMIT @begin, @count";
			int begin = page * count - count;
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@begin", begin));
			para.Add(new MySqlParameter("@count", count));
			para.Add(new MySqlParameter("@user_id", user_id));
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						i = 1;
						myEnroll = new MyEnroll();
						myEnroll.active_name = dr.IsDBNull(0) ? null : dr.GetString(0);
						myEnroll.active_type = dr.GetInt32(1);
						myEnroll.active_begin_time = dr.GetDateTime(2);
						myEnroll.active_end_time = dr.GetDateTime(3);
						myEnroll.active_place = dr.IsDBNull(4) ? null : dr.GetString(4);
						myEnroll.name = dr.IsDBNull(5) ? null : dr.GetString(5);
                        myEnroll.enroll_status = dr.GetInt32(6);
						myEnroll.active_id = dr.GetInt32(7);
                        myEnroll.user_id = dr.GetInt32(8);
                        myEnroll.enroll_begin_time = dr.IsDBNull(9)?null:(DateTime?)dr.GetDateTime(9);
                        myEnroll.enroll_end_time = dr.IsDBNull(10)?null:(DateTime?)dr.GetDateTime(10);
						myEnroll.img_path = dr.IsDBNull(11) ? null : dr.GetString(11);
                        //报名地点描述
						String dict_desc = dr.IsDBNull(12) ? null : dr.GetString(12);						
						if (dict_desc != "" && dict_desc != null)
						{
							myEnroll.dict_desc =dict_desc;
						}
						else 
						{
							myEnroll.dict_desc = "";
						}
						// A NULL team_id becomes 0.
						myEnroll.team_id = dr.IsDBNull(13) ? 0 : dr.GetInt32(13);
						myEnroll.enroll_time = dr.IsDBNull(14) ? null : (DateTime?)dr.GetDateTime(14);

						list.Add(myEnroll);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("查询我的报名列表出错：" + ex.Message);
				return "-1";
			}
			if (i == 0)
			{
				return null;
			}
			return JsonConvert.SerializeObject(list);
			
		}

		/// <summary>
		/// 查询 报名详情页中的活动信息
		/// </summary>
		/// <param name="active_id">活动ID</param>
		/// <returns></returns>
		public string GetActiveInfoByID(int active_id)
		{
			// This reader never returns null: when no row matches it serializes a MyEnroll left at
			// its defaults. GetMyEnrollInfo, GetInfo and GetCarInfo deserialize any answer other
			// than "-1", so they receive that empty model too.
			MyEnroll myEnroll = new MyEnroll();
			// active_place here is the dictionary description aliased over the raw code, so
			// callers get readable text rather than the code.
			string sql = @"SELECT
                            	a.active_name,
                            	a.active_type,
                            	a.active_begin_time,
                            	a.active_end_time,
                            	d.dict_desc as active_place,
                            	a.sub_name,
                            	a.img_path,
                            	a.group_enroll_amt
                            FROM
                            	activity a INNER JOIN dicts d ON a.active_place=d.dict_value
                            WHERE
                            	a.active_id =@active_id and d.dict_key='active_place' and a.del_flag=0";
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@active_id", active_id));
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						myEnroll.active_name = dr.IsDBNull(0) ? null : dr.GetString(0);
						myEnroll.active_type = dr.GetInt32(1);
						myEnroll.active_begin_time = dr.GetDateTime(2);
						myEnroll.active_end_time = dr.GetDateTime(3);
						myEnroll.active_place = dr.GetString(4);
                        myEnroll.sub_name = dr.IsDBNull(5) ? null : dr.GetString(5);
						myEnroll.img_path = dr.IsDBNull(6) ? null : dr.GetString(6);
						// A NULL group_enroll_amt becomes 0.
						myEnroll.group_enroll_amt = dr.IsDBNull(7) ? 0 : dr.GetInt32(7);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("查询 报名详情页中的活动信息 出错：" + ex.Message);
				return "-1";
			}
			// Serialized even when no row was read, as described above.
			return JsonConvert.SerializeObject(myEnroll);

		}
		/// <summary>
		/// 查询 报名详情页中的团队信息
		/// </summary>
		/// <param name="team_id">团队ID</param>
		/// <returns></returns>
		public string GetTeamInfoByID(int team_id)
		{
			// Fills a BaseTeamInfo from the team row; with no matching team the empty object is
			// serialized, so callers get JSON with null fields rather than null.
			BaseTeamInfo bti = new BaseTeamInfo();
			string sql = "select team_name,create_man,phone from team where team_id=@team_id";
			try
			{

				List<MySqlParameter> para = new List<MySqlParameter>();
				para.Add(new MySqlParameter("@team_id", team_id));
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						bti.team_name = dr.IsDBNull(0) ? null : dr.GetString(0);
						bti.create_man = dr.IsDBNull(1) ? null : dr.GetString(1);
						bti.phone = dr.IsDBNull(2) ? null : dr.GetString(2);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("查询 报名详情页中的团队信息 出错：" + ex.Message);
				return "-1";
			}
			return JsonConvert.SerializeObject(bti);

		}

		/// <summary>
		/// 查询 用户信息
		/// </summary>
		/// <param name="active_id">活动ID</param>
		/// <param name="user_id">用户ID</param>
		/// <param name="team_id">团队ID</param>
		/// <param name="phone">手机号</param>
		/// <returns></returns>
		public string GetUserInfoByID(int active_id,int user_id,int team_id,string phone=null)
		{
			// A supplied phone takes precedence over user_id: GetUserIDByPhone gives the matching
			// id, 0 for an unknown phone or -1 on a failed lookup, and that value goes straight
			// into the query; 0 or -1 then finds no row and the empty model is returned.
			var user = 0;
			if (!string.IsNullOrEmpty(phone))
			{
				user = GetUserIDByPhone(phone);
			}
			else
			{
				user = user_id;
			}
			Team_userModel tuser = new Team_userModel();
			string sql = "select user_name,sex,identity_no,phone from team_users where team_id=@team_id and user_id=@user_id";
			try
			{
				
				List<MySqlParameter> para = new List<MySqlParameter>();
				para.Add(new MySqlParameter("@team_id", team_id));
				para.Add(new MySqlParameter("@user_id", user));
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						tuser.user_name = dr.IsDBNull(0) ? null : dr.GetString(0);
						tuser.sex = dr.GetInt32(1);
						tuser.identity_no = dr.IsDBNull(2) ? null : dr.GetString(2);
						tuser.phone = dr.IsDBNull(3) ? null : dr.GetString(3);
					}
				}



			}
			catch (Exception ex)
			{
				LogHelper.Error("查询 报名详情页中的团队信息 出错：" + ex.Message);
				return "-1";
			}
			return JsonConvert.SerializeObject(tuser);

		}
		/// <summary>
		/// 查询 报名详情页中的报名信息
		/// </summary>
		/// <param name="active_id">活动ID</param>
		/// <param name="user_id">用户ID</param>
		/// <param name="phone">手机号</param>
		/// <returns></returns>
		public string GetActivityEnrollInfoByID(int active_id, int user_id,string phone=null)
		{
			// Same phone precedence as GetUserInfoByID; reads the enrollment amount and status for
			// that user and activity, and a missing enrollment serializes a default
			// activity_enroll.
			var user = 0;
			if (!string.IsNullOrEmpty(phone))
			{
				user = GetUserIDByPhone(phone);
			}
			else
			{
				user = user_id;
			}
			// Both enrollment columns are read without NULL checks, so a NULL there raises and the
			// method returns "-1".
			activity_enroll ae = new activity_enroll();
			string sql = "select enroll_amt,enroll_status from activity_enroll where active_id=@active_id and user_id=@user_id";
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@active_id", active_id));
			para.Add(new MySqlParameter("@user_id", user));
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						ae.enroll_amt = dr.GetInt32(0);
						ae.enroll_status = dr.GetInt32(1);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("查询 报名详情页中的报名信息 出错：" + ex.Message);
				return "-1";
			}
			return JsonConvert.SerializeObject(ae);

		}

		/// <summary>
		/// 查询 报名详情页的信息
		/// </summary>
		/// <param name="active_id">活动ID</param>
		/// <param name="user_id">用户ID</param>
		/// <param name="team_id">团队ID</param>
		/// <param name="phone">手机号</param>
		/// <returns></returns>
		public string GetMyEnrollInfo(int active_id, int user_id, int team_id,string phone)
		{
			// Assembles the enrollment detail page from four independent reads; a part whose
			// reader fails ("-1") is skipped and its fields stay at their defaults, so the result
			// is always serialized.
			MyEnrollInfo mei = new MyEnrollInfo();
			# region 查询 活动报名表信息
			string e;
			// The string "0" stands for "no phone" and makes the call use user_id; any other
			// value, including null or empty, is passed on, and the callee treats null or empty
			// the same as no phone.
			if (phone == "0")
			{
				e = GetActivityEnrollInfoByID(active_id, user_id);
			}
			else
			{
				e = GetActivityEnrollInfoByID(active_id, user_id, phone);
			}
			
			// Only "-1" is excluded; the callee never returns null, so deserialization always has
			// an object to read.
			if (e != "-1")
			{
				activity_enroll ae = JsonConvert.DeserializeObject<activity_enroll>(e);
				mei.enroll_amt = ae.enroll_amt;
				mei.enroll_status = ae.enroll_status;
			}
			#endregion
			#region 查询 活动信息
			string a = GetActiveInfoByID(active_id);
			if (a != "-1")
			{
				MyEnroll ai = JsonConvert.DeserializeObject<MyEnroll>(a);
				mei.active_name = ai.active_name;
				mei.active_type = ai.active_type;
				mei.active_begin_time = ai.active_begin_time;
				mei.active_end_time =ai.active_end_time;
				mei.active_place = ai.active_place;
                mei.sub_name = ai.sub_name;
                mei.img_path = ai.img_path;
			}
			#endregion

			#region 查询 团队信息
			string tm = GetTeamInfoByID(team_id);
			if (tm != "-1")
			{
				BaseTeamInfo ti = JsonConvert.DeserializeObject<BaseTeamInfo>(tm);
				mei.team_name = ti.team_name;
				mei.create_man = ti.create_man;
				mei.phone = ti.phone;
			}
			#endregion

			#region 查询 用户团队表信息
			string u;
			if (phone == "0")
			{
				u = GetUserInfoByID(active_id, user_id, team_id);
			}
			else
			{
				u = GetUserInfoByID(active_id, user_id, team_id, phone);
			}
			if (u != "-1")
			{
				// The member's own phone goes to userPhone because mei.phone already holds the
				// team contact phone copied in the previous section.
				Team_userModel ti = JsonConvert.DeserializeObject<Team_userModel>(u);
				mei.user_name = ti.user_name;
				mei.sex = ti.sex;
				mei.identity_no = ti.identity_no;
				mei.userPhone = ti.phone;
				
			}
			#endregion

			
			
				return JsonConvert.SerializeObject(mei);
		}


		/// <summary>
		/// 查询我的团队列表
		/// </summary>
		/// <param name="user_id">用户ID</param>
		/// <param name="page">当前页</param>
		/// <param name="count">每页条数</param>
		/// <returns></returns>
		public string GetMyTeamList(int user_id, int page, int count)
		{
			// Lists teams the user belongs to for undeleted activities, with the place
			// description; the join to activity_enroll on both activity and user supplies
			// enroll_time for ordering, so a membership without a matching enrollment is left out.
			var i = 0;
			MyTeam mt=null;
			List<MyTeam> list = new List<MyTeam>();
			string sql = @"SELECT
                        	t.team_name,
                        	a.active_type,
                        	a.active_begin_time,
                        	a.active_end_time,
                        	(d.dict_desc) AS active_place,
                        	t.team_id,
                        	a.img_path
                        FROM
                        	team_users tu
                        INNER JOIN team t ON tu.team_id = t.team_id
                        INNER JOIN activity a ON t.active_id = a.active_id
                        INNER JOIN dicts d ON d.dict_value = a.active_place
                        INNER JOIN activity_enroll ae on a.active_id=ae.active_id and tu.user_id=ae.user_id
                        WHERE
                        	tu.user_id = @user_id
                        AND d.dict_key = 'active_place'
                        and a.del_flag=0 
                        ORDER BY ae.enroll_time DESC
                            LIMIT @begin, @count";
			int begin = page * count - count;
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@begin", begin));
			para.Add(new MySqlParameter("@count", count));			
			para.Add(new MySqlParameter("@user_id", user_id));			
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						i = 1;
						mt = new MyTeam();
						mt.team_name = dr.IsDBNull(0) ? null : dr.GetString(0);
						mt.active_type = dr.GetInt32(1);
						mt.active_begin_time = dr.GetDateTime(2);
						mt.active_end_time = dr.GetDateTime(3);
						mt.active_place = dr.IsDBNull(4) ? null : dr.GetString(4);
						mt.team_id = dr.GetInt32(5);
						mt.img_path = dr.IsDBNull(6) ? null : dr.GetString(6);
						list.Add(mt);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("查询我的团队列表出错："  + ex.Message);
				return "-1";
			}
			if (i == 0)
			{
				return null;
			}
			return JsonConvert.SerializeObject(list);
			
		}


		/// <summary>
		/// 查询我的团队详情页面
		/// </summary>
		/// <param name="team_id">团队ID</param>
		/// <returns></returns>
		public string GetMyTeamInfoByTeamID(int team_id)
		{
			// Runs two queries with the same @team_id: the first fills the team and activity
			// header, the second lists the members joined to main_users for their avatar. i is set
			// by either, so null comes back only when both are empty; with members but no header
			// row the header fields stay at defaults.
			var i = 0;
			BaseUserInfo bui=null;
			List<BaseUserInfo> list = new List<BaseUserInfo>();
			MyTeamInfo mti = new MyTeamInfo();
			string sql = @"SELECT
                                    	t.team_id,
                                    	t.team_name,
                                    	a.active_begin_time,
                                    	a.active_end_time,
                                    	a.active_type,
                                    	(d.dict_desc) AS active_place,
                                    	a.img_path
                                    FROM
                                    	team t
                                    INNER JOIN activity a ON t.active_id = a.active_id
                                    INNER JOIN dicts d ON d.dict_value = a.active_place
                                    WHERE
                                    	team_id = @team_id
                                    AND d.dict_key = 'active_place' and a.del_flag=0";

			string sql1 = @"SELECT
                            	mu.headimgurl,
                            	tu.user_name,
                            	tu.phone
                            FROM
                            	team_users tu
                            INNER JOIN main_users mu ON tu.user_id = mu.user_id
                            WHERE
                            	tu.team_id = @team_id";
			List<MySqlParameter> para = new List<MySqlParameter>();			
			para.Add(new MySqlParameter("@team_id", team_id));			
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						i = 1;
						mti.team_id = dr.GetInt32(0);
						mti.team_name = dr.IsDBNull(1) ? null : dr.GetString(1);
						mti.active_begin_time = dr.GetDateTime(2);
						mti.active_end_time = dr.GetDateTime(3);
						mti.active_type = dr.GetInt32(4);
						mti.active_place = dr.IsDBNull(5) ? null : dr.GetString(5);
						mti.img_path = dr.IsDBNull(6) ? null : dr.GetString(6);
					}
				}
				
				
				// Members are read through a second reader only after the first using block has
				// closed the header reader.
				using (MySqlDataReader dr1 = MySqlHelper.ExecuteReader(this.connStr, sql1, para.ToArray()))
				{
					while (dr1.Read())
					{
						i = 1;
						bui = new BaseUserInfo();
						bui.headimgurl = dr1.IsDBNull(0) ? null : dr1.GetString(0);
						bui.name = dr1.IsDBNull(1) ? null : dr1.GetString(1);
						bui.phone = dr1.IsDBNull(2) ? null : dr1.GetString(2);
						list.Add(bui);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("查询我的团队详情页面出错："  + ex.Message);
				return "-1";
			}
			if (i == 0)
			{
				return null;
			}
			// The member list is attached after both readers finish; it is an empty list rather
			// than null when the header exists but the team has no members.
			mti.UserList = list;
			return JsonConvert.SerializeObject(mti);
			
		}

		/// <summary>
		/// 创建团队
		/// </summary>
		/// <param name="t">创建团队模型层对象</param>
		/// <returns></returns>
		public int CreateTeam(Team t)
		{
			// Return codes: -5 when the activity is outside its enrollment window, missing or
			// deleted, -1 when that check or any later step fails, 0 when the activity already has
			// a team with this name, otherwise the new team_id.
			int a = CheckEnrollTime(t.active_id);
			if (a == -5 || a == -1)
			{
				return a;
			}

			int x = -1;
			//在写公共方法时，一定带有此参数，要不然后面MySqlCommand会报错
			MySqlConnection conn = new MySqlConnection(connStr);
			// The connection is opened before the try, so a failure to connect propagates to the
			// caller instead of returning -1.
			conn.Open();

			MySqlCommand comm = conn.CreateCommand();
			// The transaction is bound to comm so the insert below runs inside it; nothing is
			// committed until tran.Commit.
			MySqlTransaction tran = conn.BeginTransaction();
			comm.Transaction = tran;

			try
			{
				int team_count = 0;
				string sql = "select COUNT(*) as teamCount from team where active_id=@active_id and team_name=@team_name";
				List<MySqlParameter> para = new List<MySqlParameter>();
				para.Add(new MySqlParameter("@active_id", t.active_id));
				para.Add(new MySqlParameter("@team_name", t.team_name));
				// The duplicate-name count goes through MySqlHelper with connStr, a separate call
				// that uses neither comm nor tran.
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						team_count = dr.GetInt32(0);
					}
				}
				if (team_count > 0)
				{
					// Returning 0 here still runs finally, which disposes the uncommitted
					// transaction and closes the connection; nothing has been written at this
					// point.
					return 0;
				}
				string sql1 = @"insert into team(active_id,team_name,create_man,phone,create_time,team_info,user_id,group_type,competition_type )
                                            VALUES(@active_id,@team_name,@create_man,@phone,@create_time,@team_info,@user_id,@group_type,@competition_type )";

				List<MySqlParameter> para1 = new List<MySqlParameter>();
				para1.Add(new MySqlParameter("@active_id", t.active_id));
				para1.Add(new MySqlParameter("@team_name", t.team_name));
				para1.Add(new MySqlParameter("@create_man", t.create_man));
				para1.Add(new MySqlParameter("@phone", t.phone));
				para1.Add(new MySqlParameter("@create_time", t.create_time));
				para1.Add(new MySqlParameter("@team_info", t.team_info));
				para1.Add(new MySqlParameter("@user_id", t.user_id));
				para1.Add(new MySqlParameter("@group_type", t.group_type));
				para1.Add(new MySqlParameter("@competition_type", t.competition_type));

				comm.CommandText = sql1;
				comm.Parameters.AddRange(para1.ToArray());
				comm.ExecuteNonQuery();
				// LastInsertedId is the auto-increment key of the team row just inserted, narrowed
				// to int for the return value.
				x = (int)comm.LastInsertedId;
				comm.Parameters.Clear();
				
				tran.Commit();

			}
			catch (Exception e)
			{
				// A failed insert or commit is rolled back before the error is logged and -1
				// returned.
				if (tran != null)
					tran.Rollback();
				LogHelper.Error("创建团队出错：" + e.Message);
				return -1;
			}
			finally
			{
				// Disposal and Close run on every exit from the try, including the early return of
				// 0.
				tran.Dispose();
				comm.Dispose();
				conn.Close();
			}

			return x;
		}

		/// <summary>
		/// JSON格式 根据team_ID查询创建团队信息
		/// </summary>
		/// <param name="team_id"></param>
		/// <returns></returns>
		public string GetTeamByID(int team_id)
		{
			// Always serializes a Team, empty when the id is unknown; NULL group_type and
			// competition_type become 0.
			Team t = new Team();
			string sql = "select team_name,create_man,phone,group_type,competition_type from team where team_id=@team_id";
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@team_id", team_id));
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						t.team_name = dr.IsDBNull(0) ? null : dr.GetString(0);
						t.create_man = dr.IsDBNull(1) ? null : dr.GetString(1);
						t.phone = dr.IsDBNull(2)?null:dr.GetString(2);
						t.group_type = dr.IsDBNull(3) ? 0 : dr.GetInt32(3);
						t.competition_type = dr.IsDBNull(4) ? 0 : dr.GetInt32(4);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("根据团队ID查询团队信息出错：" + ex.Message);
				return "-1";
			}
			return JsonConvert.SerializeObject(t);
		}

		public string GetInfo(int active_id,int team_id)
		{
			// Combines the activity name, type and group fee with the team's name, group type and
			// competition type; a part whose reader answered "-1" is skipped, and the try mainly
			// guards the deserialization.
			PartInfo pi = new PartInfo();
			try
			{
				string m = GetActiveInfoByID(active_id);
				if (m != "-1")
				{
					MyEnroll ac = JsonConvert.DeserializeObject<MyEnroll>(m);
					pi.active_name = ac.active_name;
					pi.active_type = ac.active_type;
					pi.group_enroll_amt = ac.group_enroll_amt;
				}
				string n = GetTeamByID(team_id);
				if (n != "-1")
				{	
					Team  te= JsonConvert.DeserializeObject<Team>(n);
					pi.team_name = te.team_name;
					pi.group_type = te.group_type;
					pi.competition_type = te.competition_type;
				}
					
			}
			catch (Exception ex)
			{
				LogHelper.Error(ex.Message);
				return "-1";
			}		
			return JsonConvert.SerializeObject(pi);
		
		}
		/// <summary>
		/// 根据活动ID和用户ID验证该选手是否已报名
		/// </summary>
		/// <param name="active_id">活动ID</param>
		/// <param name="user_id">用户ID</param>
		/// <returns></returns>
		public int GetUserExistence(int active_id, int user_id) 
		{
			// 1 when the user already has an enrollment row for this activity, 0 when not, -1 on
			// error; AddEnroll refuses a second enrollment only on 1.
			string sql = "SELECT COUNT(*) UserCount from activity_enroll where  active_id=@active_id AND user_id=@user_id";
			try
			{
				List<MySqlParameter> para = new List<MySqlParameter>();
				para.Add(new MySqlParameter("@active_id", active_id));
				para.Add(new MySqlParameter("@user_id", user_id));
				if (Convert.ToInt32(MySqlHelper.ExecuteScalar(this.connStr, sql, para.ToArray())) > 0)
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
				LogHelper.Error("根据活动ID和用户ID验证是否已报名错误：" + ex.Message);
				return -1;
			}
		
		}
		/// <summary>
        /// 记录登陆用户是否是创建人
        /// </summary>
        /// <param name="active_id">活动ID</param>
        /// <param name="user_id">用户ID</param>
        /// <returns></returns>
		public int CheckCreateUser(int active_id, int user_id) 
		{
			// 1 when the user created at least one team for this activity (team.user_id matches),
			// otherwise 0.
			var i = 0;
			string sql = "select COUNT(*) as userCount from team where active_id=@active_id and user_id=@user_id";
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@active_id", active_id));
			para.Add(new MySqlParameter("@user_id", user_id));
			// There is no try block here, so a database error propagates; when called from
			// AddEnroll it lands in that method's catch and becomes -1.
			using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
			{
				while (dr.Read())
				{
					i = dr.IsDBNull(0) ? 0 : dr.GetInt32(0);
				}
			}
			if (i > 0)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}
		/// <summary>
		/// 添加报名人信息
		/// </summary>
		/// <param name="tm">团队成员模型层对象</param>
		/// <returns></returns>
		public int AddTeamUser(Team_userModel tm) 
		{
			// Inserts one team member row from tm; when called from AddEnroll, tm.user_id has
			// already been set to the id resolved by phone. Returns 1 on success and -1 after
			// logging a failure.
			string sql = @"INSERT INTO team_users (
                                                        	team_id,
                                                        	user_id,
                                                        	user_name,
                                                        	sex,
                                                        	identity_type,
                                                        	identity_no,
                                                        	phone,
                                                        	email,
                                                        	country,
                                                        	province,
                                                        	city,
                                                        	cloth_size,
                                                        	add_service,
                                                        	img_path
                                                        )
                                                        VALUES
                                                        	(
                                                        		@team_id ,@user_id ,@user_name ,@sex ,@identity_type ,@identity_no ,@phone ,
                                                                @email ,@country ,@province ,@city ,@cloth_size ,@add_service ,@img_path
                                                        	)";
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@team_id", tm.team_id));
			para.Add(new MySqlParameter("@user_id", tm.user_id));
			para.Add(new MySqlParameter("@user_name", tm.user_name));
			para.Add(new MySqlParameter("@sex", tm.sex));
			para.Add(new MySqlParameter("@identity_type", tm.identity_type));
			para.Add(new MySqlParameter("@identity_no", tm.identity_no));
			para.Add(new MySqlParameter("@phone", tm.phone));
			para.Add(new MySqlParameter("@email", tm.email));
			para.Add(new MySqlParameter("@country", tm.country));
			para.Add(new MySqlParameter("@province", tm.province));
			para.Add(new MySqlParameter("@city", tm.city));
			para.Add(new MySqlParameter("@cloth_size", tm.cloth_size));
			para.Add(new MySqlParameter("@add_service", tm.add_service));
			para.Add(new MySqlParameter("@img_path", tm.img_path));
			try
			{
				MySqlHelper.ExecuteNonQuery(this.connStr, sql, para.ToArray());
			}
			catch (Exception ex)
			{
				LogHelper.Error("提交报名，添加团队成员表出错：" + ex.Message);
				return -1;
			}
			return 1;
		}

		/// <summary>
        /// 添加活动报名信息
        /// </summary>
        /// <param name="ae">活动报名表模型层对象</param>
        /// <returns></returns>
		public int AddActiveEnroll(activity_enroll ae)
		{
			// Inserts one enrollment row from ae; when called from AddEnroll, ae.user_id holds the
			// id resolved by phone. Returns 1 or -1.
			string sql = @"insert into activity_enroll(active_id,user_id,team_id,enroll_time,enroll_amt,enroll_status)
                                                            VALUES(@active_id,@user_id,@team_id,@enroll_time,@enroll_amt,@enroll_status)";
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@active_id", ae.active_id));
			para.Add(new MySqlParameter("@user_id", ae.user_id));
			para.Add(new MySqlParameter("@team_id", ae.team_id));
			para.Add(new MySqlParameter("@enroll_time", ae.enroll_time));
			para.Add(new MySqlParameter("@enroll_amt", ae.enroll_amt));
			para.Add(new MySqlParameter("@enroll_status", ae.enroll_status));
			
			try
			{
				MySqlHelper.ExecuteNonQuery(this.connStr, sql, para.ToArray());
			}
			catch (Exception ex)
			{
				LogHelper.Error("提交报名，添加活动报名表出错：" + ex.Message);
				return -1;
			}
			return 1;
		}
		/// <summary>
		/// 事务添加报名信息
		/// </summary>
		/// <param name="active_id">活动ID</param>
		/// <param name="user_id">用户ID</param>
		/// <param name="phone">手机号</param>
		/// <param name="tm">团队成员表模型层对象</param>
		/// <param name="ae">活动报名表模型层对象</param>
		/// <param name="mu">主用户模型层对象</param>
		/// <returns></returns>
		public int AddEnroll(int active_id, int user_id, string phone, Team_userModel tm, activity_enroll ae,Main_users mu) 
		{

			// Return codes: -5 or -1 from the enrollment-window check, -2 when a non-creator's
			// stored phone differs from the given one, -3 when user_id has no main_users row, -4
			// when the resolved user is already enrolled, -1 on any failure inside the scope, and
			// 1 on success.
			int ii=CheckEnrollTime(active_id);
			if (ii == -5 || ii == -1) {
				return ii;
			}
			// UsersService supplies the main_users lookups and insert; its query methods answer
			// "-1" on error and null or empty when no user matches.
			UsersService us = new UsersService();

			try
			{
				// RequiresNew starts a fresh ambient transaction; work enlisted in it is committed
				// only if scope.Complete is reached, so the early returns of -2, -3 and -4 and
				// every thrown exception leave the scope uncompleted.
				using (TransactionScope scope = new TransactionScope(TransactionScopeOption.RequiresNew))
				{
					//先判断是否是创建用户
					if (CheckCreateUser(active_id, user_id) == 1)
					{
						// Team creators are identified by phone: an unknown phone gets a new
						// main_users row built from mu, a known one has its profile overwritten
						// from mu by matching phone (UpdateMainUsers type 0).
						string users_info = us.QueryMainUsersByPhone(phone);
                        if (users_info == "-1")
                        {
							throw new Exception("根据手机号查询主用户表出错");
						}
						// The "-1" error answer was handled above, so null or empty here means no
						// user has this phone.
						if (string.IsNullOrEmpty(users_info)) {
							if (us.AddMain_Users(mu) < 0)
							{
								throw new Exception("主用户表添加数据出错");
							}
						}
						else
						{
							mu.phone = phone;
							// UpdateMainUsers returns the affected row count, so an update that
							// matched no row (0) still passes this < 0 test.
							if (UpdateMainUsers(0, mu) < 0)
							{
								throw new Exception("修改main_users表中的信息错误");
							}
						}
					}
					else
					{
						// Other users must already exist under user_id, and the phone they submit
						// must equal the stored one; if it does, mu is written by user_id (type
						// 1), which can also change their other profile fields.
						string users_info = us.QueryMainUsersByUserId(user_id);
                        if (users_info == "-1")
                        {
							throw new Exception("通过user_id查询主用户表错误");
						}
						if (!string.IsNullOrEmpty(users_info))
						{
							Main_users mus = JsonConvert.DeserializeObject<Main_users>(users_info);
							// Convert.ToString turns a null stored phone into "", so such a user
							// fails this comparison against any non-empty phone.
							if (Convert.ToString(mus.phone) != phone)
							{
								return -2;
							}
							mu.user_id = user_id;
							if (UpdateMainUsers(1, mu) < 0)
							{
								throw new Exception("修改main_users表中的信息错误");
							}
						}
						else
						{
							return -3;
						}
					}

					// The user is read back by phone so both paths end with the same id, including
					// a row just inserted by AddMain_Users whose id was not known before.
					string new_users_info = us.QueryMainUsersByPhone(phone);
					if (new_users_info != "-1" && !string.IsNullOrEmpty(new_users_info))
					{
						Main_users mus = JsonConvert.DeserializeObject<Main_users>(new_users_info);
						int new_user = mus.user_id;
						// Only 1 blocks the enrollment: the resolved user already has a row for
						// this activity.
						if (GetUserExistence(active_id, new_user) == 1)
						{
							return -4;
						}
						// ae and tm are written with the resolved id, overriding whatever user_id
						// the caller put in them.
						ae.user_id = new_user;
						if (AddActiveEnroll(ae) < 0)
						{
							throw new Exception("添加活动报名表出错");
						}
						tm.user_id = new_user;
						if (AddTeamUser(tm) < 0)
						{
							throw new Exception("添加团队成员表出错");
						}
					}else
					{
						throw new Exception("根据手机号查询主用户表出错");
					}
					// Reached only when every step succeeded; after this the using block ends the
					// scope and its work is committed.
					scope.Complete();
				}
			}
			catch (Exception e)
			{
				LogHelper.Error(e.Message);
				return -1;
			}
			return 1;
			
		}

		/// <summary>
		/// 修改主用户的信息
		/// </summary>
		/// <param name="type">0表示手机号，1表示用户ID</param>
		/// <param name="mu">用户参数</param>
		/// <returns></returns>
		public int UpdateMainUsers(int type, Main_users mu)
		{
			// Builds an UPDATE whose SET list holds only members of mu that are non-empty after
			// Convert.ToString, so null strings and null nullable values leave their columns
			// untouched, while a non-nullable numeric member always converts to text and is always
			// written. The key column opens the SET list so each optional column can be appended
			// with a leading comma.
			int i = 0;
			string sql = null;
			// type 0 keys on phone and type 1 on user_id. With type 1 and only nickname and email
			// filled, the result is "update main_users set user_id=@user_id ,nickname=@nickname
			// ,email=@email where user_id=@user_id".
			if (type == 0)
			{
				//查询条件是手机号
				sql = "update main_users set phone=@phone";
			}
			if (type == 1)
			{
				//查询条件是用户ID
				sql = "update main_users set user_id=@user_id";
			}
			//以下判断是拼辏成SQL语句
			if (!string.IsNullOrEmpty(Convert.ToString(mu.user_name)))
			{
				sql += " ,user_name=@user_name";
			}
			if (!string.IsNullOrEmpty(Convert.ToString(mu.passwd)))
			{
				sql += " ,passwd=@passwd";
			}
			if (!string.IsNullOrEmpty(Convert.ToString(mu.nickname)))
			{
				sql += " ,nickname=@nickname";
			}
			if (!string.IsNullOrEmpty(Convert.ToString(mu.sex)))
			{
				sql += " ,sex=@sex";
			}
			if (!string.IsNullOrEmpty(Convert.ToString(mu.birthday)))
			{
				sql += " ,birthday=@birthday";
			}
			// Under type 1 the phone itself may change; under type 0 it is the key and already
			// leads the SET list.
			if (type == 1)
			{
				if (!string.IsNullOrEmpty(Convert.ToString(mu.phone)))
				{
					sql += " ,phone=@phone";
				}
			}
			if (!string.IsNullOrEmpty(Convert.ToString(mu.email)))
			{
				sql += " ,email=@email";
			}
			if (!string.IsNullOrEmpty(Convert.ToString(mu.country)))
			{
				sql += " ,country=@country";
			}
			if (!string.IsNullOrEmpty(Convert.ToString(mu.province)))
			{
				sql += " ,province=@province";
			}
			if (!string.IsNullOrEmpty(Convert.ToString(mu.city)))
			{
				sql += " ,city=@city";
			}
			if (!string.IsNullOrEmpty(Convert.ToString(mu.cur_point)))
			{
				sql += " ,cur_point=@cur_point";
			}
			if (!string.IsNullOrEmpty(Convert.ToString(mu.name)))
			{
				sql += " ,name=@name";
			}
			if (!string.IsNullOrEmpty(Convert.ToString(mu.identity_type)))
			{
				sql += " ,identity_type=@identity_type";
			}
			if (!string.IsNullOrEmpty(Convert.ToString(mu.identity_no)))
			{
				sql += " ,identity_no=@identity_no";
			}
			if (!string.IsNullOrEmpty(Convert.ToString(mu.headimgurl)))
			{
				sql += " ,headimgurl=@headimgurl";
			}
			if (!string.IsNullOrEmpty(Convert.ToString(mu.unit_name)))
			{
				sql += " ,unit_name=@unit_name";
			}
			if (!string.IsNullOrEmpty(Convert.ToString(mu.create_time)))
			{
				sql += " ,create_time=@create_time";
			}
			if (!string.IsNullOrEmpty(Convert.ToString(mu.user_level)))
			{
				sql += " ,user_level=@user_level";
			}
			//到此SQL语句拼辏完

			if (type == 0)
			{
				sql += " where phone=@phone";
			}
			if (type == 1)
			{
				sql += " where user_id=@user_id";
			}


			// Every parameter is bound even when its column was not appended; ones the statement
			// does not name are not used.
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@user_id", mu.user_id));
			para.Add(new MySqlParameter("@user_name", mu.user_name));
			para.Add(new MySqlParameter("@passwd", mu.passwd));
			para.Add(new MySqlParameter("@nickname", mu.nickname));
			para.Add(new MySqlParameter("@sex", mu.sex));
			para.Add(new MySqlParameter("@birthday", mu.birthday));
			para.Add(new MySqlParameter("@phone", mu.phone));
			para.Add(new MySqlParameter("@email", mu.email));
			para.Add(new MySqlParameter("@country", mu.country));
			para.Add(new MySqlParameter("@province", mu.province));
			para.Add(new MySqlParameter("@city", mu.city));
			para.Add(new MySqlParameter("@cur_point", mu.cur_point));
			para.Add(new MySqlParameter("@name", mu.name));
			para.Add(new MySqlParameter("@identity_type", mu.identity_type));
			para.Add(new MySqlParameter("@identity_no", mu.identity_no));
			para.Add(new MySqlParameter("@headimgurl", mu.headimgurl));
			para.Add(new MySqlParameter("@unit_name", mu.unit_name));
			para.Add(new MySqlParameter("@create_time", mu.create_time));
			para.Add(new MySqlParameter("@user_level", mu.user_level));
			try
			{
				i = MySqlHelper.ExecuteNonQuery(this.connStr, sql, para.ToArray());

			}
			catch (Exception ex)
			{
				LogHelper.Error(ex.Message);
				return -1;
			}
			// Returns rows affected, 0 when no row matched the key, or -1 on error.
			return i;
		}
		
		/// <summary>
		/// 记录意见反馈表
		/// </summary>
		/// <param name="o">意见反馈模型层对象</param>
		/// <returns></returns>
		public int AddOpinion(Opinion o)
		{
			// opinion_time comes from the database's NOW(), not the application clock; returns 1
			// or -1.
			string sql = "INSERT INTO opinion(user_id,opinion_time,memo,phone_mail) VALUES(@user_id,NOW(),@memo,@phone_mail)";
			try
			{
				List<MySqlParameter> para = new List<MySqlParameter>();
				para.Add(new MySqlParameter("@user_id", o.user_id));
				para.Add(new MySqlParameter("@memo", o.memo));
				para.Add(new MySqlParameter("@phone_mail", o.phone_mail));
				
				MySqlHelper.ExecuteNonQuery(this.connStr, sql, para.ToArray());
			}
			catch (Exception ex) 
			{
				LogHelper.Error("记录意见反馈表错误：" + ex.Message);
				return -1;
			}
			return 1;
		}
		/// <summary>
		/// 根据user_id和active_id 查团队列表
		/// </summary>
		/// <param name="user_id">用户ID</param>
		/// <param name="active_id">活动ID</param>
		/// <param name="page">当前页</param>
		/// <param name="count">每页条数</param>
		/// <returns></returns>
		public string GetTeamByUserID(int user_id, int active_id, int page, int count) 
		{
			// Lists the teams a user created for one activity (team.user_id), newest first,
			// 1-based paged; null when there are none.
			var i = 0;
			Team t=null;
			List<Team> tlist = new List<Team>();
			string sql = "SELECT active_id,team_name,create_time,team_id  FROM team WHERE user_id=@user_id  AND active_id=@active_id  ORDER BY  create_time DESC LIMIT @begin, @count";
			int begin = page * count - count;
			List<MySqlParameter> para = new List<MySqlParameter>();			
			para.Add(new MySqlParameter("@user_id", user_id));
			para.Add(new MySqlParameter("@active_id", active_id));
			para.Add(new MySqlParameter("@begin", begin));
			para.Add(new MySqlParameter("@count", count));
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						i = 1;
						t = new Team();
						t.active_id = dr.GetInt32(0);
						t.team_name = dr.IsDBNull(1) ? null : dr.GetString(1);
						t.create_time = dr.IsDBNull(2) ? null : (DateTime?)dr.GetDateTime(2);
						t.team_id = dr.GetInt32(3);
						tlist.Add(t);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("根据user_id和active_id 查团队列表出错："  + ex.Message);
				return "-1";
			}
			if (i == 0)
			{
				return null;
			}
			return JsonConvert.SerializeObject(tlist);
		}

		/// <summary>
		/// 根据team_ID查询创建团队信息
		/// </summary>
		/// <param name="team_id">团队ID</param>
		/// <returns></returns>
		public string GetTeambyTeam_id(int team_id)
		{
			// Unlike GetTeamByID, this returns the team as a one-element JSON array and null when
			// the id is unknown instead of an empty object.
			var i = 0;
			Team t=null;
			List<Team> list = new List<Team>();
			string sql = "SELECT team_name,create_man,phone from team WHERE team_id=@team_id";
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@team_id", team_id));
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						i = 1;
						t = new Team();
						t.team_name = dr.IsDBNull(0) ? null : dr.GetString(0);
						t.create_man = dr.IsDBNull(1) ? null : dr.GetString(1);
						t.phone = dr.IsDBNull(2) ? null : dr.GetString(2);

						list.Add(t);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("根据team_ID查询创建团队信息出错：" + ex.Message);
				return "-1";
			}
			if (i == 0)
			{
				return null;
			}
			return JsonConvert.SerializeObject(list);
		}

		/// <summary>
		/// 根据手机号获取用户ID
		/// </summary>
		/// <param name="phone">手机号</param>
		/// <returns></returns>
		public int GetUserIDByPhone(string phone)
		{
			
			// Returns 0 when no user has the phone, the id from the last row read when several do,
			// and -1 on error; GetUserInfoByID and GetActivityEnrollInfoByID use the value
			// directly as a user id.
			int user_id = 0;
			string sql = "select user_id from main_users where phone=@phone";
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@phone", phone));
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						user_id = dr.GetInt32(0);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("根据手机号获取用户ID出错：" + ex.Message);
				return -1;
			}
			return user_id;
		}

		/// <summary>
		/// 判断报名是否在允许报名的时间之内
		/// </summary>
		/// <param name="active_id">活动ID</param>
		/// <returns></returns>
		public int CheckEnrollTime(int active_id)
		{
			// Returns 1 when the activity exists, is not deleted and now lies within
			// enroll_begin_time..enroll_end_time inclusive; -5 otherwise, including NULL bounds,
			// whose comparisons evaluate to unknown; -1 when the query fails.
			int Count = 0;
			DateTime dt = DateTime.Now;
			// @time is the application's local clock bound as a parameter, not MySQL's NOW(), so
			// the check follows the web server's time.
			string sql = @"SELECT COUNT(*) as totalCount from activity where enroll_begin_time<=@time and @time<=enroll_end_time and active_id=@active_id and del_flag=0";
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@time", dt));
			para.Add(new MySqlParameter("@active_id", active_id));
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						Count = dr.IsDBNull(0) ? 0 : dr.GetInt32(0);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("判断活动是否在活动期内：" + ex.Message);
				return -1;
			}
			if (Count == 0)
			{
				return -5;
			}
			return 1;
		}
		/// <summary>
		/// 合作添加数据
		/// </summary>
		/// <param name="name">姓名</param>
		/// <param name="mail">邮箱</param>
		/// <param name="phone">手机号</param>
		/// <param name="memo">意见</param>
		/// <returns></returns>
		public int Addteamwork(string name, string mail, string phone, string memo) 
		{	
			//默认添加成功
			int a = 1;
			// b flags an identical earlier submission (same name, mail, phone and memo); then
			// nothing is inserted and a keeps its default 1, so a duplicate reports success.
			// Otherwise a becomes the insert's affected row count.
			int b = 0;
			string sql="select COUNT(*) as userCount from teamwork where uname=@name and mail=@mail and phone=@phone and memo=@memo";

			string sql1 = "INSERT into teamwork(uname,mail,phone,memo)VALUES(@name,@mail,@phone,@memo)";
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@name", name));
			para.Add(new MySqlParameter("@mail", mail));
			para.Add(new MySqlParameter("@phone", phone));
			para.Add(new MySqlParameter("@memo", memo));
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						if (dr.GetInt32(0) > 0)
						{
							b = 1;
						}
					}
				}
				if (b == 0)
				{
					// The same parameter list serves both statements because they use the same
					// four names.
					a=MySqlHelper.ExecuteNonQuery(this.connStr, sql1, para.ToArray());
				}
			}catch (Exception ex) {
				LogHelper.Error("合作表添加数据出错：" + ex.Message);
				return -1;
			}
			return a;
		}
		/// <summary>
		/// 添加报名人信息
		/// </summary>
		/// <param name="active_id">活动ID</param>
		/// <param name="ct">报名人模型层对象</param>
		/// <returns></returns>
		public int AddCarteam(int active_id, Car_team ct) 
		{
			// Return codes: -5 or -1 from the enrollment-window check, -2 when the user has no
			// phone on record or the phone lookup failed, -1 on insert failure, otherwise the new
			// car_team_id.
			int a = CheckEnrollTime(active_id);
			if (a == -5 || a == -1)
			{
				return a;
			}
			int x = -1;
			//在写公共方法时，一定带有此参数，要不然后面MySqlCommand会报错
			MySqlConnection conn = new MySqlConnection(connStr);
			conn.Open();
			
			MySqlCommand comm = conn.CreateCommand();
			// The insert runs on this dedicated connection inside tran and is committed only after
			// it succeeds.
			MySqlTransaction tran = conn.BeginTransaction();
			comm.Transaction = tran;

			string sql = @"INSERT into car_team(active_id,user_id,user_name,team_name,telephone,mail,address,name1,blood_type1,sex1,date_birth1,place_birth1,healthy1,id_card_no1,occupation1,passport_no1,nationality1,driver_license1,racing_license1,mobile1,mail1,address1,image1,name2,blood_type2,sex2,date_birth2,place_birth2,healthy2,id_card_no2,occupation2,passport_no2,nationality2,driver_license2,racing_license2,mobile2,mail2,address2,image2,manufacturer,car_type,color,engine_no,insurance_no,drive_no,exhaust,groups,chassis_no,person_no,name3,relation,telephone3,mobile3) 
                           values(@active_id,@user_id,@user_name,@team_name,@telephone,@mail,@address,@name1,@blood_type1,@sex1,@date_birth1,@place_birth1,@healthy1,@id_card_no1,@occupation1,@passport_no1,@nationality1,@driver_license1,@racing_license1,@mobile1,@mail1,@address1,@image1,@name2,@blood_type2,@sex2,@date_birth2,@place_birth2,@healthy2,@id_card_no2,@occupation2,@passport_no2,@nationality2,@driver_license2,@racing_license2,@mobile2,@mail2,@address2,@image2,@manufacturer,@car_type,@color,@engine_no,@insurance_no,@drive_no,@exhaust,@groups,@chassis_no,@person_no,@name3,@relation,@telephone3,@mobile3)";
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@active_id", ct.active_id));
			para.Add(new MySqlParameter("@user_id", ct.user_id));
			para.Add(new MySqlParameter("@user_name", ct.user_name));
			para.Add(new MySqlParameter("@team_name", ct.team_name));
			para.Add(new MySqlParameter("@telephone", ct.telephone));
			para.Add(new MySqlParameter("@mail", ct.mail));
			para.Add(new MySqlParameter("@address", ct.address));
			para.Add(new MySqlParameter("@name1", ct.name1));
			para.Add(new MySqlParameter("@blood_type1", ct.blood_type1));
			para.Add(new MySqlParameter("@sex1", ct.sex1));
			para.Add(new MySqlParameter("@date_birth1", ct.date_birth1));
			para.Add(new MySqlParameter("@place_birth1", ct.place_birth1));
			para.Add(new MySqlParameter("@healthy1", ct.healthy1));
			para.Add(new MySqlParameter("@id_card_no1", ct.id_card_no1));
			para.Add(new MySqlParameter("@occupation1", ct.occupation1));
			para.Add(new MySqlParameter("@passport_no1", ct.passport_no1));
			para.Add(new MySqlParameter("@nationality1", ct.nationality1));
			para.Add(new MySqlParameter("@driver_license1", ct.driver_license1));
			para.Add(new MySqlParameter("@racing_license1", ct.racing_license1));
			para.Add(new MySqlParameter("@mobile1", ct.mobile1));
			para.Add(new MySqlParameter("@mail1", ct.mail1));
			para.Add(new MySqlParameter("@address1", ct.address1));
			para.Add(new MySqlParameter("@image1", ct.image1));
			para.Add(new MySqlParameter("@name2", ct.name2));
			para.Add(new MySqlParameter("@blood_type2", ct.blood_type2));
			para.Add(new MySqlParameter("@sex2", ct.sex2));
			para.Add(new MySqlParameter("@date_birth2", ct.date_birth2));
			para.Add(new MySqlParameter("@place_birth2", ct.place_birth2));
			para.Add(new MySqlParameter("@healthy2", ct.healthy2));
			para.Add(new MySqlParameter("@id_card_no2", ct.id_card_no2));
			para.Add(new MySqlParameter("@occupation2", ct.occupation2));
			para.Add(new MySqlParameter("@passport_no2", ct.passport_no2));
			para.Add(new MySqlParameter("@nationality2", ct.nationality2));
			para.Add(new MySqlParameter("@driver_license2", ct.driver_license2));
			para.Add(new MySqlParameter("@racing_license2", ct.racing_license2));
			para.Add(new MySqlParameter("@mobile2", ct.mobile2));
			para.Add(new MySqlParameter("@mail2", ct.mail2));
			para.Add(new MySqlParameter("@address2", ct.address2));
			para.Add(new MySqlParameter("@image2", ct.image2));
			para.Add(new MySqlParameter("@manufacturer", ct.manufacturer));
			para.Add(new MySqlParameter("@car_type", ct.car_type));
			para.Add(new MySqlParameter("@color", ct.color));
			para.Add(new MySqlParameter("@engine_no", ct.engine_no));
			para.Add(new MySqlParameter("@insurance_no", ct.insurance_no));
			para.Add(new MySqlParameter("@drive_no", ct.drive_no));
			para.Add(new MySqlParameter("@exhaust", ct.exhaust));
			para.Add(new MySqlParameter("@groups", ct.groups));
			para.Add(new MySqlParameter("@chassis_no", ct.chassis_no));
			para.Add(new MySqlParameter("@person_no", ct.person_no));
			para.Add(new MySqlParameter("@name3", ct.name3));
			para.Add(new MySqlParameter("@relation", ct.relation));
			para.Add(new MySqlParameter("@telephone3", ct.telephone3));
			para.Add(new MySqlParameter("@mobile3", ct.mobile3));
			
			try
			{
				// GetPhoneByUserID answers "" for an unknown user, null for a NULL phone and "-1"
				// on error; all three are refused with -2. Returning here leaves the transaction
				// uncommitted, and finally disposes it and closes the connection.
				string user_phone = GetPhoneByUserID(ct.user_id);
				if (string.IsNullOrEmpty(user_phone) || user_phone == "-1")
				{
					return -2;
				}
				comm.CommandText = sql;
				comm.Parameters.AddRange(para.ToArray());
				comm.ExecuteNonQuery();
				// LastInsertedId is the auto-increment key of the new car_team row, narrowed to
				// int.
				x = (int)comm.LastInsertedId;
				comm.Parameters.Clear();
				
				tran.Commit();

			}
			catch (Exception e)
			{
				LogHelper.Error("增添车手报名信息出错:" + e.Message);
				return -1;
			}
			finally
			{
				tran.Dispose();
				comm.Dispose();
				conn.Close();
			}
			return x;
		}
		/// <summary>
		/// 根据用户ID获取手机号
		/// </summary>
		/// <param name="user_id">用户ID</param>
		/// <returns></returns>
		public string GetPhoneByUserID(int user_id) 
		{
			// Returns "" when no user matches, null when the user's phone is NULL, the phone
			// otherwise, and "-1" on error.
			string sql = "select phone from main_users where user_id=@user_id";
			string phone = "";
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@user_id", user_id));
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						phone = dr.IsDBNull(0) ? null : dr.GetString(0);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("根据用户ID获取手机号出错：" + ex.Message);
				return "-1";
			}
			return phone;
		}
		/// <summary>
		/// 根据用户ID查询车队信息
		/// </summary>
		/// <param name="car_team_id">队伍ID</param>
		/// <param name="user_id">用户ID</param>
		/// <returns></returns>
		public string GetCarTeamByID(int car_team_id,int user_id) 
		{
			// Filters by both car_team_id and user_id so only the owner's entry is returned; no
			// match gives an empty CatTeamList. name1, name2 and name3 are read with GetString
			// directly, so a NULL in any of them throws and the method returns "-1".
			CatTeamList ctl = new CatTeamList();
			string sql = "SELECT name1,mobile1,name2,mobile2,user_name,telephone,name3,mobile3 FROM car_team WHERE  car_team_id=@car_team_id AND user_id=@user_id";
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@car_team_id", car_team_id));
			para.Add(new MySqlParameter("@user_id", user_id));
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						ctl.name1 = dr.GetString(0);
						ctl.mobile1 = dr.IsDBNull(1) ? null : dr.GetString(1);
						ctl.name2 = dr.GetString(2);
						ctl.mobile2 = dr.IsDBNull(3) ? null : dr.GetString(3);
						ctl.user_name = dr.IsDBNull(4) ? null : dr.GetString(4);
						ctl.telephone = dr.IsDBNull(5) ? null : dr.GetString(5);
						ctl.name3 = dr.GetString(6);
						ctl.mobile3 = dr.IsDBNull(7) ? null : dr.GetString(7);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("根据用户ID查询车队信息出错：" + ex.Message);
				return "-1";
			}
			return JsonConvert.SerializeObject(ctl);
		
		}
		/// <summary>
		/// 拉力赛赛道信息
		/// </summary>
		/// <param name="active_id">活动ID</param>
		/// <param name="user_id">用户ID</param>
		/// <param name="car_team_id">车队ID</param>
		/// <returns></returns>
		public string GetCarInfo(int active_id, int user_id, int car_team_id) 
		{
			// Merges activity header fields from GetActiveInfoByID with the contact names and
			// phones from GetCarTeamByID into one CatTeamList; each part is skipped when its
			// reader answered "-1".
			CatTeamList ctl = new CatTeamList();
			try
			{
				string c = GetActiveInfoByID(active_id);
				if (c != "-1")
				{
					MyEnroll mty = JsonConvert.DeserializeObject<MyEnroll>(c);
					ctl.active_name = mty.active_name;
					ctl.active_begin_time = mty.active_begin_time;
					ctl.active_end_time = mty.active_end_time;
					ctl.img_path = mty.img_path;
				}
				string x = GetCarTeamByID(car_team_id,user_id);
				if (x != "-1")
				{
					CatTeamList ct = JsonConvert.DeserializeObject<CatTeamList>(x);
					ctl.name1 = ct.name1;
					ctl.mobile1 = ct.mobile1;
					ctl.name2 = ct.name2;
					ctl.mobile2 = ct.mobile2;
					ctl.user_name = ct.user_name;
					ctl.telephone = ct.telephone;
					ctl.name3 = ct.name3;
					ctl.mobile3 = ct.mobile3;
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error(ex.Message);
				return "-1";	
			}
			
			return JsonConvert.SerializeObject(ctl);
		
		}
		/// <summary>
		/// 查询我的拉力赛报名列表
		/// </summary>
		/// <param name="user_id">用户ID</param>
		/// <returns></returns>
		public List<MyEnroll> GetCarEnroll(int user_id) 
		{
			// Rows come from car_team, so name is the entry's user_name and car_team_id is set
			// while team_id and enroll_status keep their defaults; returns null when the user has
			// no entries.
			var i = 0;
			MyEnroll myEnroll = null;
			List<MyEnroll> list = new List<MyEnroll>();
			string sql = @"SELECT
                        	a.active_name,
                        	a.active_type,
                        	a.active_begin_time,
                        	a.active_end_time,
                        	b.user_name,
                        	b.active_id,
                        	b.user_id,
                        	a.enroll_begin_time,
                        	a.enroll_end_time,
                        	a.img_path,
                        	b.car_team_id,
                        	b.enroll_time,
                        	d.dict_desc
                        FROM
                        	activity a
                        INNER JOIN car_team b ON a.active_id = b.active_id
                        INNER JOIN dicts d ON d.dict_value = a.active_place
                        WHERE
                        	b.user_id = @user_id
                        AND d.dict_key = 'active_place'";

			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@user_id", user_id));
			
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						i = 1;
						myEnroll = new MyEnroll();
						myEnroll.active_name = dr.IsDBNull(0) ? null : dr.GetString(0);
						myEnroll.active_type = dr.GetInt32(1);
						myEnroll.active_begin_time = dr.GetDateTime(2);
						myEnroll.active_end_time = dr.GetDateTime(3);
						myEnroll.name = dr.IsDBNull(4) ? null : dr.GetString(4);
						myEnroll.active_id = dr.GetInt32(5);
                        myEnroll.user_id = dr.GetInt32(6);
                        myEnroll.enroll_begin_time = dr.IsDBNull(7) ? null : (DateTime?)dr.GetDateTime(7);
                        myEnroll.enroll_end_time = dr.IsDBNull(8) ? null : (DateTime?)dr.GetDateTime(8);
						myEnroll.img_path = dr.IsDBNull(9) ? null : dr.GetString(9);
						myEnroll.car_team_id = dr.GetInt32(10);
						myEnroll.enroll_time = dr.IsDBNull(11) ? null : (DateTime?)dr.GetDateTime(11);
						
						String dict_desc = dr.IsDBNull(12) ? null : dr.GetString(12);
						if (dict_desc != "" && dict_desc != null)
						{
							myEnroll.dict_desc =dict_desc;
						}
						else 
						{
							myEnroll.dict_desc = "";
						}
						list.Add(myEnroll);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("查询我的拉力赛报名列表出错：" + ex.Message);
				// Both this method and GetMyEnroll rethrow after logging instead of answering
				// "-1"; GetEnrollList catches the exception and turns it into "-1".
				throw;
			}
			if (i == 0)
			{
				return null;
			}
			return list;
		
		}
		/// <summary>
		/// 查询我的报名列表
		/// </summary>
		/// <param name="user_id">用户ID</param>
		/// <returns></returns>
		public List<MyEnroll> GetMyEnroll(int user_id) 
		{
			// Same query as GetMyEnrollList without LIMIT, returning the full typed list so
			// GetEnrollList can merge it with rally entries before sorting.
			var i = 0;
			MyEnroll myEnroll=null;
			List<MyEnroll> list = new List<MyEnroll>();
			string sql = @"select a.active_name,a.active_type,a.active_begin_time,a.active_end_time,a.active_place,tu.user_name,b.enroll_status,b.active_id,b.user_id,a.enroll_begin_time,a.enroll_end_time,a.img_path,d.dict_desc,b.team_id,b.enroll_time
                            from activity a  INNER JOIN activity_enroll b 
                             on a.active_id=b.active_id 
                            INNER JOIN team_users tu on tu.user_id=b.user_id and tu.team_id=b.team_id
                            INNER JOIN dicts d on d.dict_value=a.active_place
                            where b.user_id=@user_id and d.dict_key='active_place' and a.del_flag=0
                            ORDER BY b.enroll_time DESC";
			
			List<MySqlParameter> para = new List<MySqlParameter>();			
			para.Add(new MySqlParameter("@user_id", user_id));
			
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						i = 1;
						myEnroll = new MyEnroll();
						myEnroll.active_name = dr.IsDBNull(0) ? null : dr.GetString(0);
						myEnroll.active_type = dr.GetInt32(1);
						myEnroll.active_begin_time = dr.GetDateTime(2);
						myEnroll.active_end_time = dr.GetDateTime(3);
						myEnroll.active_place = dr.IsDBNull(4) ? null : dr.GetString(4);
						myEnroll.name = dr.IsDBNull(5) ? null : dr.GetString(5);
                        myEnroll.enroll_status = dr.GetInt32(6);
						myEnroll.active_id = dr.GetInt32(7);
                        myEnroll.user_id = dr.GetInt32(8);
                        myEnroll.enroll_begin_time = dr.IsDBNull(9)?null:(DateTime?)dr.GetDateTime(9);
                        myEnroll.enroll_end_time = dr.IsDBNull(10)?null:(DateTime?)dr.GetDateTime(10);
						myEnroll.img_path = dr.IsDBNull(11) ? null : dr.GetString(11);
						//报名地点描述
						String dict_desc = dr.IsDBNull(12) ? null : dr.GetString(12);					
						if (dict_desc != "" && dict_desc != null)
						{
							myEnroll.dict_desc =dict_desc;
						}
						else 
						{
							myEnroll.dict_desc = "";
						}
						myEnroll.team_id = dr.IsDBNull(13) ? 0 : dr.GetInt32(13);
						myEnroll.enroll_time = dr.IsDBNull(14) ? null : (DateTime?)dr.GetDateTime(14);

						list.Add(myEnroll);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("查询我的报名列表出错：" + ex.Message);
				throw;
			}
			if (i == 0)
			{
				return null;
			}
			return list;
		
		}
		/// <summary>
		/// 查询 报名列表
		/// </summary>
		/// <param name="user_id">用户ID</param>
		/// <param name="page">当前页</param>
		/// <param name="count">每页条数</param>
		/// <returns></returns>
		public string GetEnrollList(int user_id,int page,int count) 
		{
			// Merges team enrollments and rally entries into mac.Mylist sorted by enroll_time,
			// newest first; OrderByDescending puts entries with a null enroll_time last. When both
			// lists are null, Mylist is never assigned.
			MyandMyCarEnroll mac = new MyandMyCarEnroll();
			List<MyandMyCarEnroll> list = new List<MyandMyCarEnroll>();
			string result;
			try
			{

				List<MyEnroll> My = new List<MyEnroll>();
				List<MyEnroll> Car = new List<MyEnroll>();
				My = GetMyEnroll(user_id);
				Car = GetCarEnroll(user_id);
				if (My != null)
				{
					if (Car != null)
					{
						// Car entries are appended to My, so My holds both kinds before the single
						// sort.
						My.AddRange(Car);
					}
					#region **************利用LINQ语法，根据我的报名和车手报名时间进行倒序排序************
					// The sort runs over the merged list, so team and rally entries interleave by
					// their own enrollment times.
					mac.Mylist = My.OrderByDescending(a => a.enroll_time).ToList();
					#endregion
				}
				else if (Car != null)
				{
					#region **************利用LINQ语法，根据车手报名时间进行倒序排序************
					mac.Mylist = Car.OrderByDescending(a=>a.enroll_time).ToList();
					#endregion
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error(ex.Message);
				return "-1";
			}
			result = JsonConvert.SerializeObject(mac);
			// Detects an object whose only content is an unset Mylist and answers "" instead of
			// JSON: for example {"Mylist":null} is 15 characters, and its substring from index 14
			// is "}".
			if (result.Substring(14) == "}")
			{
				   return "";
			}
			return result;
		
		}

		/// <summary>
		///  查询用户抽奖次数
		/// </summary>
		/// <param name="user_id">用户ID</param>
		/// <param name="active_id">活动ID</param>
		/// <returns></returns>
		public int GetLuckUserInfo(int user_id, int active_id) 
		{
			// Sums the user's times entries for the activity, so positive and negative entries net
			// out; LuckDraw writes -1 per draw. SUM over no rows is NULL, which leaves count at 0,
			// and -1 means the query failed.
			int count = 0;
			string sql = "select sum(times) from lottery_record WHERE user_id=@user_id AND active_id=@active_id";
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@user_id", user_id));
			para.Add(new MySqlParameter("@active_id", active_id));
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						// The SUM result is read as a nullable int and copied into count only when
						// not NULL.
						int? user_count =dr.IsDBNull(0)?null:(int?)dr.GetInt32(0);
						if (user_count != null)
						{
							count = Convert.ToInt32(user_count);
						}
					}
					return count;
				}
				
			}
			catch (Exception ex)
			{
				LogHelper.Error(ex.Message);
				return -1;
			}
		}
		/// <summary>
		/// 添加抽奖表
		/// </summary>
		/// <param name="lr">抽奖模型层对象</param>
		/// <returns></returns>
		public int Addlottery_record(lottery_record lr) 
		{
			// operating_time is taken from the database's NOW(); returns 1 or -1.
			string sql = "INSERT into lottery_record(user_id,operating_time,active_id,times,record_type) values(@user_id,NOW(),@active_id,@times,@record_type)";
			try
			{
				List<MySqlParameter> para = new List<MySqlParameter>();
				para.Add(new MySqlParameter("@user_id", lr.user_id));
				para.Add(new MySqlParameter("@active_id", lr.active_id));
				para.Add(new MySqlParameter("@times", lr.times));
				para.Add(new MySqlParameter("@record_type", lr.record_type));
				
				MySqlHelper.ExecuteNonQuery(this.connStr, sql, para.ToArray());
			}
			catch (Exception ex){
				LogHelper.Error("抽奖后更改抽奖次数错误：" + ex.Message);
				return -1;
			}
			return 1;
		}
		/// <summary>
		/// 添加用户活动中奖表
		/// </summary>
		/// <param name="uaw">用户活动中奖模型层对象</param>
		/// <returns></returns>
		public int Adduser_active_win(user_active_win uaw) 
		{
			// Inserts the win record on its own connection inside a transaction and returns the
			// new row's auto-increment id, or -1 when the insert or commit fails; the connection
			// is opened before the try.
			var i = -1;
			MySqlConnection conn = new MySqlConnection(connStr);
			conn.Open();
			
			MySqlCommand comm = conn.CreateCommand();
			MySqlTransaction tran = conn.BeginTransaction();
			comm.Transaction = tran;
			string sql = "INSERT INTO  user_active_win(user_id,active_id,prize_name,win_time,user_name,phone,address,remark) VALUES(@user_id,@active_id,@prize_name,NOW(),@user_name,@phone,@address,@remark)";
			
			try
			{
				List<MySqlParameter> para = new List<MySqlParameter>();
				para.Add(new MySqlParameter("@user_id", uaw.user_id));
				para.Add(new MySqlParameter("@active_id", uaw.active_id));
				para.Add(new MySqlParameter("@prize_name", uaw.prize_name));
				para.Add(new MySqlParameter("@user_name", uaw.user_name));
				para.Add(new MySqlParameter("@phone", uaw.phone));
				para.Add(new MySqlParameter("@address", uaw.address));
				para.Add(new MySqlParameter("@remark", uaw.remark));

				comm.CommandText = sql;
				comm.Parameters.AddRange(para.ToArray());
				comm.ExecuteNonQuery();
				// LastInsertedId is read before the commit from the same command that ran the
				// insert.
				i = (int)comm.LastInsertedId;
				comm.Parameters.Clear();

				tran.Commit();

			}
			catch (Exception ex)
			{
				LogHelper.Error("录入用户活动中奖表错误：" + ex.Message);
				return -1;
			}
			finally
			{
				tran.Dispose();
				comm.Dispose();
				conn.Close();
			}
			return i;
		}
		/// <summary>
		/// 具体抽奖细节方法
		/// </summary>
		/// <param name="user_id">用户ID</param>
		/// <param name="active_id">活动ID</param>
		/// <param name="Number">商品数量</param>
		/// <param name="Chance">中奖概率</param>
		/// <returns></returns>
		public string LuckDraw(int user_id,int active_id,int Number,int Chance) 
		{
			// Draws a prize key, then spends one draw. The reply is "key,remaining": a draw with 3
			// chances left that lands on key "5" returns "5,2". "8" is the no-prize key named in
			// the comments below, and "-1" reports a failure.
			RedisLannetraCache r = RedisLannetraCache.Instance;
			string prize = "8";
			// SecureNext(1, 100) yields 1..99, so a draw goes on to the prize roll only when it is
			// at most Chance: Chance 30 lets 30 of 99 outcomes through, 99 or more always does,
			// and 0 never does.
			if (SecureNext(1, 100) > Chance)
			{
				//未中奖
				prize = "8";
			}
			else
			{
                // The prize roll spans 1..51+Number: values 1-2, 3-12, 13-22, 23-32, 33-42 and
                // 43-52 map to keys "4", "2", "3", "5", "6" and "7", and 53 upward maps to "1".
                // With Number 10 the roll is 1..61, so 9 of 61 values reach "1"; with Number 0 it
                // tops out at 51 and "1" cannot come up.
                int i = 52 + Number;
				int a = SecureNext(1, i);
				//一等奖
				if (a <= 2)
				{
					// A band's key is kept only when r.GetLottery for it returns zero or more; a
					// negative answer downgrades the draw to "8". The same rule applies in every
					// band below.
					if(r.GetLottery("4")>=0)
					{
						prize="4";
					}else
					{
						prize="8";
					}
				}
				//二等奖
				else if (a > 2 && a <= 12)
				{
					if(r.GetLottery("2")>=0)
					{
						prize="2";
					}else
					{
						prize="8";
					}
				}
				//三等奖
				else if (a > 12 && a <= 22)
				{
					if(r.GetLottery("3")>=0)
					{
						prize="3";
					}else
					{
						prize="8";
					}
				}
				//四等奖
				else if (a > 22 && a <= 32)
				{
					if(r.GetLottery("5")>=0)
					{
						prize="5";
					}else
					{
						prize="8";
					}
				}
				//五等奖
				else if (a > 32 && a <= 42)
				{
					if(r.GetLottery("6")>=0)
					{
						prize="6";
					}else
					{
						prize="8";
					}
				}
				//六等奖
				else if (a > 42 && a <= 52)
				{
					if(r.GetLottery("7")>=0)
					{
						prize="7";
					}else
					{
						prize="8";
					}
				}
				//纪念奖
				else 
				{
					// Rolls above 52 fall into this last band, whose width grows with Number.
					if(r.GetLottery("1")>=0)
					{
						prize="1";
					}else
					{
						prize="8";
					}
				}
			}

			try
			{
				//抽奖之前查询以前抽奖次数
				int count = GetLuckUserInfo(user_id, active_id);
				//没有抽奖次数：退回名额，不中奖
				if (count <= 0)
				{
					// With no draws left, or when the count query failed (-1), a won key is handed
					// back through ADDLottery, as the comment above says, and the reply is "8,0"
					// whatever was rolled.
					if (prize != "8")
					{
						r.ADDLottery(prize);
					}
					return "8," + 0;
				}
				// One draw is spent by recording times = -1 with record_type 100, so the next
				// GetLuckUserInfo sum is one lower.
				lottery_record lr = new lottery_record();
				lr.user_id = user_id;
				lr.active_id = active_id;
				lr.times = -1;
				lr.record_type = 100;
				//更改抽奖次数

				int record = Addlottery_record(lr);
				// Only a successful record returns the prize; a failed record answers "-1".
				if (record == 1)
				{
					if (count != -1)
					{
						if (count <= 0)
						{
							return prize + "," + 0;
						}
						// count is the balance before this draw, so the reply carries count - 1: a
						// balance of 1 gives "prize,0".
						return prize + "," + (count - 1);

					}
					return "-1";
				}
				return "-1";
			}
			catch (Exception ex)
			{
				// If anything throws after the roll, a won key is handed back through ADDLottery
				// before "-1" is returned.
				if(prize!="8")
				{
					r.ADDLottery(prize);
				}
				LogHelper.Error("抽奖错误：" + ex.Message);
				return "-1";
				
			}

		}

		/// <summary>
		/// 根据抽到奖品判断当天中奖名额
		/// </summary>
		/// <param name="prize_name">奖品名称</param>
		/// <returns></returns>
		public int GetActive_WinByPrize_name(string prize_name) 
		{
			// Counts today's wins of one prize name between 00:00:00 and 23:59:59 of the
			// application's local date, passed as strings; returns -1 on error.
			var i = 0;
			string start_time = DateTime.Now.ToString("yyyy-MM-dd 00:00:00");
			string end_time = DateTime.Now.ToString("yyyy-MM-dd 23:59:59");
			string sql = "SELECT COUNT(*) FROM user_active_win WHERE  win_time>=@beginTime AND  win_time<=@endTime  AND prize_name=@prize_name";
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@beginTime", start_time));
			para.Add(new MySqlParameter("@endTime", end_time));
			para.Add(new MySqlParameter("@prize_name", prize_name));
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						int? active_count = dr.IsDBNull(0) ? null : (int?)dr.GetInt32(0);
						if (active_count != null)
						{
							i = Convert.ToInt32(active_count);
						}
					}
					return i;
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error(ex.Message);
				return -1;
			}
		}

		/// <summary>
		/// Shared Random instance used only by GetIndexByProbability; SecureNext draws from a
		/// cryptographic generator instead.
		/// </summary>
		private static Random rnd = new Random();
		/// <summary>
		/// The weights need not sum to 1: the sum scaled by 1000 and truncated sets the range, a
		/// value is drawn in thousandths, and the index whose cumulative interval [start, end)
		/// contains it is returned. Weights 0.2, 0.5, 0.3 give total 1000; a value of 0.65 falls in
		/// [0.2, 0.7), so index 1. When no interval matches, 0 is returned.
		/// </summary>
		private static int GetIndexByProbability(List<float> prob)
		{
			int result = 0;
			//概率的总和，然后生成一个这个范围的随机数，以此决定抛出一次骰子
			int total = (int)(prob.Sum() * 1000);
			// rnd.Next excludes its upper bound, so value stays below the scaled sum.
			float value = rnd.Next(0, total) / 1000f;
			for (int i = 0; i < prob.Count(); i++)
			{
				//边界值
				float start = prob.Take(i).Sum();
				float end = prob.Take(i + 1).Sum();
				//如果当前抛出的骰子在这个范围，则选中此骰子
				if (value >= start && value < end)
				{
					result = i;
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// 生成安全随机数，范围为[minValue, maxValue)
		/// </summary>
		/// <param name="minValue">最小值</param>
		/// <param name="maxValue">最大值（不含）</param>
		/// <returns></returns>
		private static int SecureNext(int minValue, int maxValue)
		{
			// An empty or inverted range returns minValue instead of throwing.
			if (maxValue <= minValue)
			{
				return minValue;
			}
			// Four bytes from a fresh RandomNumberGenerator form a uint, reduced modulo the range
			// width and shifted by minValue: SecureNext(1, 100) has width 99 and yields 1..99.
			byte[] bytes = new byte[4];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				rng.GetBytes(bytes);
			}
			uint value = BitConverter.ToUInt32(bytes, 0);
			return minValue + (int)(value % (uint)(maxValue - minValue));
		}
		/// <summary>
		/// 修改用户活动中奖表
		/// </summary>
		/// <param name="uaw">用户活动中奖模型层对象</param>
		/// <returns></returns>
		public int Updtuser_active_win(user_active_win uaw) 
		{
			//先修改前半部sql语句
			string sql = "update user_active_win set  win_id=@win_id ";
			// Setting win_id to itself opens the SET list so each optional field can be appended
			// with a leading comma; only non-empty strings are written, so null or empty fields
			// keep their stored values.
			if (!string.IsNullOrEmpty(uaw.user_name))
			{
				sql += " ,user_name=@user_name";
			}
			if (!string.IsNullOrEmpty(uaw.phone))
			{
				sql += " ,phone=@phone";
			}
			if (!string.IsNullOrEmpty(uaw.address))
			{
				sql += " ,address=@address";
			}
			if (!string.IsNullOrEmpty(uaw.remark))
			{
				sql += " ,remark=@remark";
			}
			//最后修改sql语句
			sql +="   where win_id=@win_id and user_id=@user_id";
			try	
	        {
				List<MySqlParameter> para = new List<MySqlParameter>();
				para.Add(new MySqlParameter("@win_id", uaw.win_id));
				para.Add(new MySqlParameter("@user_id", uaw.user_id));
				para.Add(new MySqlParameter("@user_name", uaw.user_name));
				para.Add(new MySqlParameter("@phone", uaw.phone));
				para.Add(new MySqlParameter("@address", uaw.address));
				para.Add(new MySqlParameter("@remark", uaw.remark));
				
				// The WHERE on both win_id and user_id limits the update to the user's own record;
				// 0 affected rows, such as a win_id owned by another user, is reported as -1, the
				// same as an error.
				if (MySqlHelper.ExecuteNonQuery(this.connStr, sql, para.ToArray()) == 0)
				{
					return -1;
				}
			}
			catch (Exception ex) {
				LogHelper.Error("修改用户活动中奖表错误：" + ex.Message);
				return -1;
			}
			return 1;
		}

		/// <summary>
		/// 公益项目
		/// </summary>
		/// <param name="fund_id">项目ID</param>
		/// <returns></returns>
		public string GetFoundationList(int fund_id) 
		{
			// A positive fund_id returns one project as a JSON object, the last row read; zero or
			// less returns all projects as a JSON array. Either way null comes back when no row
			// was read, and text and date columns are read without NULL checks, so a NULL there
			// gives "-1".
			var i = 0;
            string sql = "";
            string result = "";
			Foundation fn = null;  
			List<Foundation> fnlist = new List<Foundation>();
			if (fund_id > 0)
			{
				sql = @"SELECT fund_id,fund_name,fund_desc,fund_img,begin_time,end_time FROM foundation WHERE fund_id=@fund_id";
			}
			else
			{
               sql = @"SELECT fund_id,fund_name,fund_desc,fund_img,begin_time,end_time FROM foundation";
			}
			List<MySqlParameter> para = new List<MySqlParameter>();
			// @fund_id is bound for both branches, but only the single-project query uses it; the
			// list branch calls ExecuteReader without parameters.
			para.Add(new MySqlParameter("@fund_id", fund_id));
			try
			{
				if (fund_id > 0)
				{
					using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
					{
						while (dr.Read())
						{
							i = 1;
							fn = new Foundation();
							fn.fund_id = dr.GetInt32(0);
							fn.fund_name = dr.GetString(1);
							fn.fund_desc = dr.GetString(2);
							fn.fund_img = dr.GetString(3);
							fn.begin_time = dr.GetDateTime(4);
							fn.end_time = dr.GetDateTime(5);
						}
					}
				}
				else
				{

					using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql))
					{
						while (dr.Read())
						{
							i = 1;
							fn = new Foundation();
							fn.fund_id = dr.GetInt32(0);
							fn.fund_name = dr.GetString(1);
							fn.fund_desc = dr.GetString(2);
							fn.fund_img = dr.GetString(3);
							fn.begin_time = dr.GetDateTime(4);
							fn.end_time = dr.GetDateTime(5);

							fnlist.Add(fn);
						}
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("获取公益项目列表出错：" + ex.Message);
				return "-1";
			}
			if (fund_id > 0)
			{
				// Both results are serialized before the row check, but only returned when at
				// least one row was read.
				result = JsonConvert.SerializeObject(fn);
			}else
			{
				result = JsonConvert.SerializeObject(fnlist);
			}
			if (i == 0)
			{
				return null;
			}
			return result;

		}
		/// <summary>
		/// 查询捐款列表
		/// </summary>
		/// <param name="fund_id">爱心捐款</param>
		/// <param name="page">页码</param>
		/// <param name="count">每页记录条数</param>
		/// <returns></returns>
		public string GetDonationList(int fund_id, int page, int count) 
		{
			// Each row is a paid donation (order status 1) with its donor's avatar and nickname,
			// cross-joined to a one-row subquery b holding the count and sum of all paid donations
			// in scope, so every returned row repeats the same totals in number and sumMoney. A
			// positive fund_id limits both parts to that project; otherwise every project is
			// included.
			var i = 0;
			string sql="";
			donation d = null;
			List<donation> dlist = new List<donation>();
			if (fund_id > 0)
			{
				sql = @"select a.user_id,a.fund_id,a.u_name,a.money,a.donation_time,a.anonymity,b.number,a.headimgurl,b.sumMoney,a.nickname from
                        (select a.user_id,a.fund_id,a.u_name,a.money,a.donation_time,a.anonymity,b.headimgurl,b.nickname from donation a INNER JOIN main_users b
                         ON a.user_id=b.user_id AND a.fund_id=@fund_id INNER JOIN orders o ON o.out_trade_no=a.out_trade_no WHERE o.trade_pay_status=1) a,(select count(*) number,SUM(money) sumMoney from donation  d,orders s WHERE d.out_trade_no=s.out_trade_no AND s.trade_pay_status=1 AND d.fund_id=@fund_id) b  ORDER BY a.donation_time  DESC  LIMIT @begin,@count;";
			}
			else
			{
				 sql = @"select a.user_id,a.fund_id,a.u_name,a.money,a.donation_time,a.anonymity,b.number,a.headimgurl,b.sumMoney,a.nickname from
                        (select a.user_id,a.fund_id,a.u_name,a.money,a.donation_time,a.anonymity,b.headimgurl,b.nickname from donation a INNER JOIN main_users b
                         ON a.user_id=b.user_id  INNER JOIN orders o ON o.out_trade_no=a.out_trade_no WHERE o.trade_pay_status=1) a,(select count(*) number,SUM(money) sumMoney from donation d,orders s WHERE d.out_trade_no=s.out_trade_no AND s.trade_pay_status=1) b  ORDER BY a.donation_time  DESC   LIMIT @begin,@count;";
			}
			// 1-based paging over the donations, newest first.
			int begin = page * count - count;
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@fund_id", fund_id));
			para.Add(new MySqlParameter("@begin", begin));
			para.Add(new MySqlParameter("@count", count));
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						i = 1;
						d = new donation();
						d.user_id = dr.GetInt32(0);
						d.fund_id =dr.GetInt32(1);
						string u_names = dr.IsDBNull(2) ? null : dr.GetString(2);
						d.money = dr.GetDecimal(3);	
						// donation_time becomes relative text through GetTimeSpan, such as "5天前".
						d.donation_time =GetTimeSpan(dr.GetDateTime(4));								
						int anonymity = dr.IsDBNull(5) ? 0 : dr.GetInt32(5);
						d.number = dr.IsDBNull(6) ? 0 : (int?)dr.GetInt32(6);
                        string nickName = dr.IsDBNull(9) ? null : dr.GetString(9);
                        // Display rules: anonymity 1 hides name and avatar behind "匿名捐款";
                        // anonymity 0 shows the entered u_name, falling back to the account
                        // nickname when none was entered, together with the avatar. Any other
                        // anonymity value leaves u_name and headimgurl unset.
                        if (string.IsNullOrEmpty(u_names) && anonymity == 0)
                        {
                            d.u_name = nickName;
                            d.headimgurl = dr.IsDBNull(7) ? null : dr.GetString(7);
                        }
                        else if (string.IsNullOrEmpty(u_names) && anonymity == 1)
                        {
                            d.u_name = "匿名捐款";
                            d.headimgurl = "";
                        }
                        else if (!string.IsNullOrEmpty(u_names) && anonymity == 1)
                        {
                            d.u_name = "匿名捐款";
                            d.headimgurl = "";
                        }
                        else if (!string.IsNullOrEmpty(u_names) && anonymity == 0)
                        {
                            d.u_name = u_names;
                            d.headimgurl = dr.IsDBNull(7) ? null : dr.GetString(7);
                        }
                       
                    
						
						// sumMoney repeats the total of all paid donations in scope on every row.
						d.sumMoney = dr.IsDBNull(8) ? 0 : (int?)dr.GetInt32(8);

						dlist.Add(d);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("查询捐款列表出错：" + ex.Message);
				return "-1";
			}
			if (i == 0)
			{
				return null;
			}
			return JsonConvert.SerializeObject(dlist);
		
		}
		/// <summary>
		/// 添加捐款表
		/// </summary>
		/// <param name="d">捐款模型层对象</param>
		/// <returns></returns>
		public int AddDonation(donation d) 
		{
			// Inserts one donation row; anonymity and u_name come from the caller and decide later
			// how GetDonationList displays the donor. Returns 1 or -1.
			string sql = "INSERT INTO donation(out_trade_no,user_id,fund_id,u_name,money,donation_time,anonymity) VALUES(@out_trade_no,@user_id,@fund_id,@u_name,@money,@donation_time,@anonymity)";
			try
			{
				List<MySqlParameter> para = new List<MySqlParameter>();
				para.Add(new MySqlParameter("@out_trade_no", d.out_trade_no));
				para.Add(new MySqlParameter("@user_id", d.user_id));
				para.Add(new MySqlParameter("@fund_id", d.fund_id));
				para.Add(new MySqlParameter("@u_name", d.u_name));
				para.Add(new MySqlParameter("@money", d.money));
				para.Add(new MySqlParameter("@anonymity", d.anonymity));
				// donation_time is the application clock formatted as text rather than the
				// database's NOW().
				para.Add(new MySqlParameter("@donation_time",DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
				
				MySqlHelper.ExecuteNonQuery(this.connStr, sql, para.ToArray());
			}
			catch (Exception ex)
			{
				LogHelper.Error("记录捐款表错误：" + ex.Message);
				return -1;
			}
			return 1;
		}
		/// <summary>
		/// 添加订单表
		/// </summary>
		/// <param name="order">订单模型层对象</param>
		/// <returns></returns>
		public int Addorders(ordersModel order)
		{
			try
			{
				// New orders are stored with trade_pay_status 0, a fixed order_type of 2 and the
				// database's NOW() as creation time; GetDonationList and GetLoveRanking count a
				// donation only once its order has status 1.
				string sql = @"INSERT INTO 
                                    orders 
                                    (
                                    	out_trade_no,transaction_id,user_id,total_fee,trade_create_time,time_end,trade_pay_status,bill_last_time,order_type,product_name,u_name,product_address,product_tel,product_desc
                                    )
                                    VALUES
                                    (
                                    	@out_trade_no,@transaction_id,@user_id,@total_fee,NOW(),@time_end,0,@bill_last_time,2,@product_name,@u_name,@product_address,@product_tel,@product_desc
                                    )";
				List<MySqlParameter> para = new List<MySqlParameter>();
				para.Add(new MySqlParameter("@out_trade_no", order.out_trade_no));
				para.Add(new MySqlParameter("@transaction_id", order.transaction_id));
				para.Add(new MySqlParameter("@user_id", order.user_id));
				para.Add(new MySqlParameter("@total_fee", order.total_fee));
				para.Add(new MySqlParameter("@time_end", order.time_end));
				para.Add(new MySqlParameter("@bill_last_time", order.bill_last_time));
				para.Add(new MySqlParameter("@product_name", order.product_name));
				para.Add(new MySqlParameter("@u_name", order.u_name));
				para.Add(new MySqlParameter("@product_address", order.product_address));
				para.Add(new MySqlParameter("@product_tel", order.product_tel));
				para.Add(new MySqlParameter("@product_desc", order.product_desc));
				
				MySqlHelper.ExecuteNonQuery(this.connStr, sql, para.ToArray());
			}
			catch (Exception ex)
			{
				LogHelper.Error("增入订单表错误：" + ex.Message);
				return -1;
			}
			return 1;
		}
		public int SubmissionDonations(int active_id, ordersModel order,donation d) 
		{
			try
			{
				// The order and its donation row are written inside one RequiresNew scope; if
				// either insert reports failure, the thrown exception skips Complete, so the
				// enlisted work of both is committed together or not at all. Returns 1 or -1.
				using (TransactionScope scope = new TransactionScope(TransactionScopeOption.RequiresNew))
				{
					if(Addorders(order)<0)
					{
                        throw new Exception("订单表添加数据出错");
					}
					if(AddDonation(d)<0)
					{
                        throw new Exception("捐款表添加数据出错");
					}
					scope.Complete();
				}
			}catch (Exception ex) {
				LogHelper.Error(ex.Message);
				return -1;
			}
			return 1;
		}
		/// <summary>
		/// 判断活动是否在活动期
		/// </summary>
		/// <param name="active_id">活动ID</param>
		/// <returns></returns>
		public int CheckActivityTime(int active_id) 
		{
			// Same shape as CheckEnrollTime but tests the activity's own begin and end times: 1
			// when now lies inside them, -5 when outside or the id is unknown, -1 on error.
			int Count=0;
			DateTime dt=DateTime.Now;
			string sql="SELECT COUNT(*) as totalCount from activity where active_begin_time<=@time and @time<=active_end_time and active_id=@active_id";
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@time", dt));
			para.Add(new MySqlParameter("@active_id", active_id));
			try
			{
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr, sql, para.ToArray()))
				{
					while (dr.Read())
					{
						Count= dr.IsDBNull(0)?0:dr.GetInt32(0);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("判断活动是否在活动期内：" + ex.Message);
				return -1;
			}
			if (Count == 0 )
			{
				return -5;
			}
			return 1;
		
		}
		/// <summary>
		/// 查询爱心总排行榜
		/// </summary>
		/// <param name="page">页码</param>
		/// <param name="count">每页记录条数</param>
		/// <returns></returns>
		public string GetLoveRanking(int page, int count) 
		{
			var i = 0;
			LoveRanking lr=null;
			List<LoveRanking> list = new List<LoveRanking>();
			// Totals paid donations per user, orders them by amount, numbers them with the session
			// variable @rownum and keeps the top 50, then pages over that ranking by rownum.
			// SUM(anonymity) exceeds 0 when any of the user's donations was anonymous.
			string sql = @"SELECT
                            	b.rownum,
                            	b.u_name,
                            	b.headimgurl,
                            	b.sumMoney,
                            	b.anonymity,
                            	b.nickname
                            FROM
                            	(
                            		SELECT
                            			@rownum := @rownum + 1 AS rownum,
                            			a.u_name,
                            			a.sumMoney,
                            			a.headimgurl,
                            			a.anonymity,
                            			a.nickname
                            		FROM
                            			(SELECT @rownum := 0) r,
                            			(
                            				SELECT
                            					d.u_name,
                            					SUM(d.money) sumMoney,
                            					m.headimgurl,
                            					SUM(d.anonymity) anonymity,
                            					m.nickname
                            				FROM
                            					donation d
                            				INNER JOIN main_users m ON d.user_id = m.user_id
                            				INNER JOIN orders o ON o.out_trade_no = d.out_trade_no
                            				WHERE
                            					o.trade_pay_status = 1
                            				GROUP BY
                            					d.user_id
                            				ORDER BY
                            					SUM(money) DESC
                            			) a
                            		LIMIT 50
                            	) b
                            ORDER BY
                            	rownum
                            LIMIT @begin ,@count";
			
			// Paging happens inside the top 50: page 3 with count 20 gives begin 40 and ranks 41
			// to 50, and page 4 returns nothing, so null.
			int begin = page * count - count;
			List<MySqlParameter> para = new List<MySqlParameter>();
			para.Add(new MySqlParameter("@begin", begin));
			para.Add(new MySqlParameter("@count", count));
			try
			{
				// Connector/NET treats @rownum as a command parameter unless Allow User
				// Variables=True is set, so the option is appended to the connection string for
				// this query only.
				using (MySqlDataReader dr = MySqlHelper.ExecuteReader(this.connStr+";Allow User Variables=True", sql, para.ToArray()))
				{
					while (dr.Read())
					{
						i = 1;
						lr = new LoveRanking();
						lr.rownum = dr.GetInt32(0).ToString();
                        string us = dr.IsDBNull(1) ? null : dr.GetString(1);
						lr.sumMoney = dr.GetInt32(3);
                        int anonymity = dr.IsDBNull(4)?0:dr.GetInt32(4);
                        string nickName = dr.IsDBNull(5) ? null : dr.GetString(5);
                        // A single anonymous donation makes the summed anonymity positive and
                        // hides the user's name and avatar in the ranking; otherwise the account
                        // nickname is shown rather than the entered u_name.
                        if (anonymity == 0)
                        {
                            lr.u_name = nickName;
                            lr.headimgurl = dr.IsDBNull(2) ? null : dr.GetString(2);
                        }
                        else if (anonymity > 0)
                        {
                            lr.u_name = "匿名捐款";
                            lr.headimgurl = "";
                        }
						
						list.Add(lr);
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error("查询捐款总排行榜出错：" + ex.Message);
				return "-1";
			}
			if (i == 0)
			{
				return null;
			}
			return JsonConvert.SerializeObject(list);
			
		
		}

		/// <summary>
		/// 捐款结果公示
		/// </summary>
		/// <param name="type">1表示捐款清单列表，2表示爱心总排行榜</param>
		/// <param name="page">当前页</param>
		/// <param name="count">每页记录条数</param>
		/// <returns></returns>
		public string GetDonationPublicity(int type,int page, int count) 
		{
			// type 1 returns the all-project donation list (GetDonationList with fund_id 0), type
			// 2 the ranking; any other type returns "".
			string result="";
			//捐款清单列表
			if (type == 1)
			{
				result = GetDonationList(0, page, count);
			}
			//爱心总排行榜
			else if (type == 2)
			{
				result = GetLoveRanking(page, count);
			}
			return result;
		}
		/// <summary>
		/// 时间格式转换类
		/// </summary>
		/// <param name="dt">时间</param>
		/// <returns></returns>
		public string GetTimeSpan(DateTime dt) 
		{
			string result;
			// Picks the largest unit that applies from whole elapsed days, with years as 365 days
			// and months as 30: 400 days gives "1年前", 45 days "1月前", 5 days "5天前". Under a day, 3
			// h 20 min gives "3小时前" and 10 min "10分钟前", otherwise seconds. A dt in the future
			// yields a negative seconds value.
			TimeSpan ts = DateTime.Now - dt;
			if (Math.Floor(ts.TotalDays) > 365)
			{
				result = (int)Math.Floor(ts.TotalDays) / 365 + "年前";
			}else if(Math.Floor(ts.TotalDays)>30)
			{
				result = (int)Math.Floor(ts.TotalDays) / 30 + "月前";
			}else if(Math.Floor(ts.TotalDays)>0)
			{
				result = (int)Math.Floor(ts.TotalDays) + "天前";
			}else if (ts.Hours >= 1)
			{
				result = (int)Math.Floor(ts.TotalHours) + "小时前";
			}else if (ts.Minutes >= 1)
			{
				result = (int)Math.Floor(ts.TotalMinutes) + "分钟前";
			}else
			{
				result = (int)Math.Floor(ts.TotalSeconds) + "秒前";
			}

			
			return result;
		
		
		}
		/// <summary>
		/// 数字转换为汉字
		/// </summary>
		/// <param name="number">数字</param>
		/// <returns></returns>
		public string NumberToChinese(int number)
		{
			// Converts recursively: the leading digit becomes its numeral, a unit is picked from
			// the digit count, and the rest of the number is converted by a recursive call. 15
			// becomes "一十五", and the three-character cleanup below drops the leading 一 to give
			// "十五". 0 becomes "零".
			string result = string.Empty;
			string strNumber = number.ToString();
			switch (strNumber.Substring(0, 1))
			{
				
				case "1":
					result = "一";
					break;
				case "2":
					result = "二";
					break;
				case "3":
					result = "三";
					break;
				case "4":
					result = "四";
					break;
				case "5":
					result = "五";
					break;
				case "6":
					result = "六";
					break;
				case "7":
					result = "七";
					break;
				case "8":
					result = "八";
					break;
				case "9":
					result = "九";
					break;
				default:
					result = "零";
					break;
			}
            
			// Lengths 2 and 6 get 十, 3 and 7 get 百, 4 gets 千 and 5 gets 万; longer numbers get no
			// unit.
			if (strNumber.Length > 1)
			{
				switch (strNumber.Length)
				{
					case 2://十
					case 6://十万
						result = result + "十";
						break;
					case 3://百
					case 7://百万
						result = result + "百";
						break;
					case 4://千
						result = result + "千";
						break;
					case 5://万
						result = result + "万";
						break;
					default:
						break;
				}
				// int.Parse on the remaining digits drops leading zeros, so each recursion sees a
				// shorter value: "05" becomes 5.
				result = result + NumberToChinese(int.Parse(strNumber.Substring(1, strNumber.Length - 1)));

				// Cleanup runs only on three-character results: a 零 keeps the first two
				// characters, and a leading 一 is then dropped. 20 becomes "二十零", then "二十"; 10
				// becomes "一十零", then "一十", then "十".
				if (result.Length == 3)
				{
					if (result.Contains("零"))
					{
						result = result.Substring(0, 2);
					}
					if (result.Substring(0, 1) == "一")
					{
						result = result.Substring(1);
						if (result.Length == 2 && result.Contains("零"))
						{
							result = result.Substring(0, 1);
						}
					}
				}
			}

			return result;
		}

		#region 首页赛事
		/// <summary>
		/// 获取 首页展示的赛事
		/// The home page shows the first page of the newest events (GetActivities type 1, no
		/// filters). Same replies as GetActivities: JSON list, null when none, "-1" on error.
		/// </summary>
		/// <returns></returns>
		public string GetHomePageActivity()
		{
			// Type 1 means activities running now; page 1 with count 10 returns at most ten of
			// them, latest start first.
			return GetActivities(1, 1, 10, "", "", "");
		}
		#endregion
	}
}
