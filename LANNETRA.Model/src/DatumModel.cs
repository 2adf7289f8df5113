using System;
using System.Collections.Generic;

namespace LANNETRA.Model
{
    /// <summary>
    /// One material record. datum_type is 1 for a selection set, 2 for a topic and 3 for photos,
    /// and some fields only apply to certain types.
    /// </summary>
    public class DatumModel
    {
        /// <summary>
        /// 资料ID
        /// </summary>
        public int datum_id { get; set; }
        /// <summary>
        /// 资料类型1自选集 2专题 3照片
        /// </summary>
        public int? datum_type { get; set; }
        /// <summary>
        /// 活动ID
        /// </summary>
        public int? active_id { get; set; }
        /// <summary>
        /// 作者
        /// </summary>
        public string author { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? create_time { get; set; }
        /// <summary>
        /// 最后更新时间
        /// </summary>
        public DateTime? last_update_time { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 副标题
        /// </summary>
        public string sub_title { get; set; }
        /// <summary>
        /// 资料关键字
        /// </summary>
        public string datum_keyword { get; set; }
        /// <summary>
        /// 资料说明
        /// </summary>
        public string datum_info { get; set; }
        /// <summary>
        /// 资料数量 只有资料类别为1：自选集时有效
        /// </summary>
        public int? datum_amt { get; set; }
        /// <summary>
        /// 所有图片的路径
        /// </summary>
        public string datum_path { get; set; }
        /// <summary>
        /// 图片压缩包路径
        /// </summary>
        public string datum_path_zip { get; set; }
        /// <summary>
        /// 标题图片 只有自选集类型3:照片集是需要填写
        /// </summary>
        public string title_img_path { get; set; }
        /// <summary>
        /// 照片集数量
        /// </summary>
        public int? imaNum { get; set; }
        /// <summary>
        /// 子编号 专题时排序
        /// </summary>
        public int? datum_sub_no { get; set; }
        /// <summary>
        /// 缩略图
        /// </summary>
        public string small_img_path { get; set; }
        /// <summary>
        /// 个体列表
        /// </summary>
        public List<Datum_detailModel> list { get; set; }
        /// <summary>
        /// datum_amt is only meaningful for type 1, and datum_sub_no orders topics. list starts as
        /// null.
        /// </summary>
        public DatumModel()
        { }
    }

    /// <summary>
    /// A news item trimmed down from DatumModel. create_time is non-null here, whereas DatumModel
    /// keeps it nullable.
    /// </summary>
    public class InfomationNews
    {
        /// <summary>
        /// 资料ID
        /// </summary>
        public int datum_id { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime create_time { get; set; }
        /// <summary>
        /// 最后更新时间
        /// </summary>
        public DateTime? last_update_time { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 标题图片 只有自选集类型3:照片集是需要填写
        /// </summary>
        public string title_img_path { get; set; }
    }

    /// <summary>
    /// 列表model
    /// </summary>
    public class Datum_detailModel
    {
        /// <summary>
        /// 资料ID
        /// </summary>
        public int datum_id { get; set; }
        /// <summary>
        /// 子编号
        /// </summary>
        public int datum_sub_no { get; set; }
        /// <summary>
        /// 原始图片路径
        /// </summary>

        public string origin_path { get; set; }
        /// <summary>
        /// 带LOGO路径
        /// </summary>
        public string watermark_img_path { get; set; }
        /// <summary>
        /// 缩略图路径
        /// </summary>
        public string small_img_path { get; set; }
        /// <summary>
        /// 资料信息
        /// </summary>
        public string img_info { get; set; }
        /// <summary>
        /// 图片数量
        /// </summary>
        public int? imaNum { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// Each detail row belongs to a material through datum_id and datum_sub_no. Its path fields
        /// start as null.
        /// </summary>
        public Datum_detailModel()
        { }
    }
}
