// 权限系统的替身（stand-in for the permission system）：权限系统自身管理页面所用的业务类。
using System;
using MileRix.Security.Adapter;
using MileRix.Security.Entity;

namespace MileRix.Security.BillSecurity
{
	/// <summary>
	/// 用户
	/// </summary>
	public class User
	{
		/// <summary>验证用户名和密码，通过则返回身份字符串，否则返回空字符串</summary>
		public string VerifyUser(string userName, string userPassword, string sessionID)
		{
			return Store.Login(userName, userPassword);
		}

		/// <summary>用户是否属于名为roleName的角色</summary>
		public bool UserInRole(string userName, string roleName)
		{
			foreach (RoleInfo role in new MileRixSecurity().GetRolesByUser(userName))
				if (role.Name == roleName)
					return true;
			return false;
		}
	}

	/// <summary>
	/// 系统类型
	/// </summary>
	public class SystemType
	{
		/// <summary>本机的标识（机器名）</summary>
		public string GetCPUSerialID()
		{
			return Environment.MachineName;
		}

		public SystemTypeInfo[] GetAll()
		{
			return Store.To<SystemTypeInfo>(Store.Load().SelectNodes("//SystemType"));
		}
	}
}
