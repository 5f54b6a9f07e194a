// 权限系统的替身（stand-in for the permission system）：Web 服务所返回的实体类。
namespace MileRix.Security.Entity
{
	/// <summary>部门（机构）信息</summary>
	public class OUInfo
	{
		public string Address;
		public int ID;
		public string Name;
		public string Note;
		public int PID;
	}

	/// <summary>角色信息</summary>
	public class RoleInfo
	{
		public int ID;
		public string Name;
		public string Note;
	}

	/// <summary>功能信息，ControlID 为页面所检查的功能标识</summary>
	public class FunctionInfo
	{
		public string ControlID;
		public int ID;
		public string Name;
		public int PID;
		public string SystemType_ID;
	}

	/// <summary>简要用户信息</summary>
	public class SimpleUserInfo
	{
		public int ID;
		public string Name;
		public string FullName;
	}

	/// <summary>用户信息</summary>
	public class UserInfo : SimpleUserInfo
	{
	}

	/// <summary>系统类型信息</summary>
	public class SystemTypeInfo
	{
		public string OID;
		public string CustomID;
	}
}
