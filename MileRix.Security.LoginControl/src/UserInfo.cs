using System.Xml.Serialization;

namespace MileRix.Security.LoginControl
{
	/// <summary>
	/// 简要用户信息类
	/// </summary>
	[XmlType(Namespace = "http://tempuri.org/")]
	public class SimpleUserInfo
	{
		/// <summary>用户ID</summary>
		public int ID;

		/// <summary>用户名</summary>
		public string Name;

		/// <summary>用户全名</summary>
		public string FullName;
	}

	/// <summary>
	/// 用户信息类
	/// </summary>
	[XmlType(Namespace = "http://tempuri.org/")]
	public class UserInfo : SimpleUserInfo
	{
	}
}
