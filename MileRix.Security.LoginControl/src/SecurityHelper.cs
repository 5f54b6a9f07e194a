/*
 * Reads the login state of the current ASP.NET session and answers permission questions through
 * the web service. A user counts as logged in when the session entry "Identity" holds a non-empty
 * string. CurrentUserName and HasFunction pass that string to the service, each through a fresh
 * HWSecurity, since SecurityInst builds one per access. HasFunction needs SystemTypeID set first.
 */
using System.Web;

namespace MileRix.Security.LoginControl
{
	/// <summary>
	/// 权限系统帮助类：Web服务实例、当前会话的登录状态和功能检查
	/// </summary>
	public class SecurityHelper
	{
		/// <summary>会话中保存身份字符串的键（Login控件StateName的默认值）</summary>
		private const string StateName = "Identity";

		/// <summary>本系统的系统类型ID，由Login控件的SystemTypeID设置</summary>
		public static string SystemTypeID = "";

		/// <summary>权限系统Web服务</summary>
		public static HWSecurity SecurityInst
		{
			get
			{
				return new HWSecurity();
			}
		}

		private static string Identity
		{
			get
			{
				return HttpContext.Current.Session[StateName] as string;
			}
		}

		/// <summary>会话中是否有身份字符串</summary>
		public static bool Logined
		{
			get
			{
				return !string.IsNullOrEmpty(Identity);
			}
		}

		/// <summary>当前登录用户的用户名，未登录时为空字符串</summary>
		public static string CurrentUserName
		{
			get
			{
				UserInfo user = Logined ? SecurityInst.GetUserInfo(Identity) : null;
				return user == null ? string.Empty : user.Name;
			}
		}

		/// <summary>当前用户在本系统类型下是否拥有功能functionId（功能的ControlID）</summary>
		public static bool HasFunction(string functionId)
		{
			// ControlID must match exactly and case-sensitively: "Edit" does not match "edit".
			foreach (FunctionInfo function in SecurityInst.GetUserFunctions(Identity, SystemTypeID))
			{
				if (function.ControlID == functionId)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>退出登录：从会话中去掉身份。page是退出后的页面，由调用者转向</summary>
		public static void UnLogin(string page)
		{
			HttpContext.Current.Session.Remove(StateName);
		}
	}
}
