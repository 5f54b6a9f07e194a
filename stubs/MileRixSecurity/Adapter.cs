// 权限系统的替身（stand-in for the permission system）：供站点的Web服务调用的接口与实现。
using System.Collections.Generic;
using System.Xml;
using MileRix.Security.Entity;

namespace MileRix.Security.Adapter
{
	/// <summary>
	/// 权限系统Web服务的接口
	/// </summary>
	public interface ISecurity
	{
		string GetManager(string userName);
		OUInfo GetOU(string identity, int ouID);
		OUInfo[] GetOUByUser(string userName);
		OUInfo[] GetOUs();
		OUInfo[] GetOUsByRole(int roleID);
		RoleInfo GetRole(string identity, int roleID);
		RoleInfo[] GetRoles();
		RoleInfo[] GetRolesByOU(int ouID);
		RoleInfo[] GetRolesByUser(string userName);
		SimpleUserInfo[] GetSimpleUsers(string identity);
		SimpleUserInfo[] GetSimpleUsersByIDs(string identity, string userIDs);
		SimpleUserInfo[] GetSimpleUsersByOU(string identity, int ouID);
		SimpleUserInfo[] GetSimpleUsersByRole(string identity, int roleID);
		FunctionInfo[] GetUserFunctions(string identity, string typeID);
		UserInfo GetUserInfo(string identity);
		bool ModifyPassword(string identity, string userPassword);
		string RedirectURL(string identity);
		string VerifyUser(string userName, string userPassword, string serialNumber, string typeID);
		string VerifyUserByID(string sessionID);
		string VerifyUserByIdentity(string identity);
	}

	/// <summary>
	/// 权限系统：用户、机构、角色和功能，数据来自数据文件（见Store）
	/// </summary>
	public class MileRixSecurity
	{
		/// <summary>调用者的会话ID</summary>
		public string SessionID;

		/// <summary>验证用户名和密码，通过则返回身份字符串，否则返回空字符串</summary>
		public string VerifyUser(string userName, string userPassword, string serialNumber, string typeID)
		{
			return Store.Login(userName, userPassword);
		}

		/// <summary>身份有效则原样返回，否则返回空字符串</summary>
		public string VerifyUserByIdentity(string identity)
		{
			return Store.UserOf(Store.Load(), identity) == null ? "" : identity;
		}

		public string GetManager(string userName)
		{
			XmlElement user = Store.User(Store.Load(), userName);
			return user == null ? "" : user.GetAttribute("Manager");
		}

		public OUInfo GetOU(string identity, int ouID)
		{
			return First(Store.To<OUInfo>(Store.Where(Store.Load(), "OU", "ID", ouID.ToString())));
		}

		public OUInfo[] GetOUByUser(string userName)
		{
			XmlDocument doc = Store.Load();
			return Store.To<OUInfo>(Store.Where(doc, "OU", "ID", Store.User(doc, userName)?.GetAttribute("OUs")));
		}

		public OUInfo[] GetOUs()
		{
			return Store.To<OUInfo>(Store.Load().SelectNodes("//OU"));
		}

		public OUInfo[] GetOUsByRole(int roleID)
		{
			XmlDocument doc = Store.Load();
			List<XmlElement> roles = Store.Where(doc, "Role", "ID", roleID.ToString());
			return Store.To<OUInfo>(Store.Where(doc, "OU", "ID", roles.Count == 0 ? null : roles[0].GetAttribute("OUs")));
		}

		public RoleInfo GetRole(string identity, int roleID)
		{
			return First(Store.To<RoleInfo>(Store.Where(Store.Load(), "Role", "ID", roleID.ToString())));
		}

		public RoleInfo[] GetRoles()
		{
			return Store.To<RoleInfo>(Store.Load().SelectNodes("//Role"));
		}

		public RoleInfo[] GetRolesByOU(int ouID)
		{
			return Store.To<RoleInfo>(Store.Where(Store.Load(), "Role", "OUs", ouID.ToString()));
		}

		public RoleInfo[] GetRolesByUser(string userName)
		{
			XmlDocument doc = Store.Load();
			return Store.To<RoleInfo>(Store.Where(doc, "Role", "ID", Store.User(doc, userName)?.GetAttribute("Roles")));
		}

		public SimpleUserInfo[] GetSimpleUsers(string identity)
		{
			return Store.To<SimpleUserInfo>(Store.Load().SelectNodes("//User"));
		}

		/// <summary>userIDs：逗号分隔的用户ID</summary>
		public SimpleUserInfo[] GetSimpleUsersByIDs(string identity, string userIDs)
		{
			return Store.To<SimpleUserInfo>(Store.Where(Store.Load(), "User", "ID", userIDs));
		}

		public SimpleUserInfo[] GetSimpleUsersByOU(string identity, int ouID)
		{
			return Store.To<SimpleUserInfo>(Store.Where(Store.Load(), "User", "OUs", ouID.ToString()));
		}

		public SimpleUserInfo[] GetSimpleUsersByRole(string identity, int roleID)
		{
			return Store.To<SimpleUserInfo>(Store.Where(Store.Load(), "User", "Roles", roleID.ToString()));
		}

		/// <summary>用户各角色在系统类型typeID下的功能</summary>
		public FunctionInfo[] GetUserFunctions(string identity, string typeID)
		{
			XmlDocument doc = Store.Load();
			List<XmlElement> list = Store.Where(doc, "Function", "Roles", Store.UserOf(doc, identity)?.GetAttribute("Roles"));
			list.RemoveAll(e => ((XmlElement)e.ParentNode).GetAttribute("OID") != typeID);
			FunctionInfo[] functions = Store.To<FunctionInfo>(list);
			foreach (FunctionInfo f in functions)
				f.SystemType_ID = typeID;
			return functions;
		}

		/// <summary>身份对应的用户，无效的身份返回null</summary>
		public UserInfo GetUserInfo(string identity)
		{
			XmlElement user = Store.UserOf(Store.Load(), identity);
			return user == null ? null : Store.To<UserInfo>(new XmlElement[] { user })[0];
		}

		/// <summary>把身份对应用户的密码改为userPassword并写回数据文件，无效的身份返回false</summary>
		public bool ModifyPassword(string identity, string userPassword)
		{
			lock (Store.FileLock)
			{
				XmlDocument doc = Store.Load();
				XmlElement user = Store.UserOf(doc, identity);
				if (user == null)
					return false;
				user.SetAttribute("Password", userPassword);
				Store.Save(doc);
				return true;
			}
		}

		private static T First<T>(T[] items)
		{
			return items.Length == 0 ? default(T) : items[0];
		}
	}
}
