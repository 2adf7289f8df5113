using System.Net;

namespace LANNETRA.Service
{
	/// <summary>
	/// HTTP请求结果实体
	/// </summary>
	public class HttpResult
	{
		/// <summary>
		/// 获取或设置一个值,指示请求是否成功
		/// </summary>
		public bool IsSuccess { get; set; }

		/// <summary>
		/// 获取或设置一个值,指示请求返回状态码
		/// </summary>
		public HttpStatusCode Code { get; set; }

		/// <summary>
		/// 获取或设置响应的结果数据消息
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// 获取或设置错误消息
		/// </summary>
		public string ErrorMessage { get; set; }

		/// <summary>
		/// 获取或设置一个值,指示每个API服务定义的错误号
		/// </summary>
		public int ErrorNo { get; set; }
	}
}
