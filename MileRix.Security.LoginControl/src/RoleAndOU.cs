using System.Xml.Serialization;

namespace MileRix.Security.LoginControl
{
	/// <summary>
	/// 角色信息类
	/// </summary>
	[XmlType( Namespace = "http://tempuri.org/")]
	public class RoleInfo			//角色信息
	{
		//角色标识
		public int ID;

		//角色名称
		public string Name;

		//角色备注
		public string Note;
	}


	/// <summary>
	/// 部门描述类
	/// </summary>
	/// <remarks>描述一个部门的ID、部门名称、备注信息等</remarks>
	[XmlType( Namespace = "http://tempuri.org/")]
	public class OUInfo
	{
		/// <summary>部门地址</summary>
		public string Address;

		/// <summary>部门ID</summary>
		public int ID;
		
		/// <summary>部门名称</summary>
		public string Name;

		/// <summary>备注信息</summary>
		public string Note;

		/// <summary>上级部门ID</summary>
		public int PID;

	}
}
