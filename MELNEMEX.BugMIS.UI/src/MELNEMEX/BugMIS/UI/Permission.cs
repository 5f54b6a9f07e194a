/*
 * Caches the signed-in user's identity, user record and function list in the session, fetching the
 * last two from SecurityHelper.SecurityInst on first use. Later reads within the same session
 * return the stored objects. Session["Identity"] must already hold the identity, since every fetch
 * passes it on.
 */
using System.Collections.Generic;
using System.Web;
using MileRix.Security.LoginControl;

namespace MELNEMEX.BugMIS.UI
{
    /// <summary>
    /// 当前登录用户的权限信息（取自权限系统Web服务，保存在会话中）
    /// </summary>
    public class Permission
    {
        /// <summary>
        /// 登录时保存在会话中的身份字符串
        /// </summary>
        public static string Identity
        {
            get
            {
                // null when nothing was stored at sign-in.
                return HttpContext.Current.Session["Identity"] as string;
            }
        }

        /// <summary>
        /// 当前用户，首次取自权限系统后保存在会话的CurrentUser中
        /// </summary>
        public static UserInfo CurrentUser
        {
            get
            {
                UserInfo user = HttpContext.Current.Session["CurrentUser"] as UserInfo;
                if (user == null)
                {
                    // If the service returns null, nothing useful is cached and the next read asks
                    // again.
                    user = SecurityHelper.SecurityInst.GetUserInfo(Identity);
                    HttpContext.Current.Session["CurrentUser"] = user;
                }
                return user;
            }
        }

        /// <summary>
        /// 当前用户在本系统下的功能，以功能的ControlID为键
        /// </summary>
        public static Dictionary<string, FunctionInfo> Functions
        {
            get
            {
                Dictionary<string, FunctionInfo> functions = HttpContext.Current.Session["Functions"] as Dictionary<string, FunctionInfo>;
                if (functions == null)
                {
                    functions = new Dictionary<string, FunctionInfo>();
                    foreach (FunctionInfo function in SecurityHelper.SecurityInst.GetUserFunctions(Identity, SecurityHelper.SystemTypeID))
                    {
                        // Indexer assignment keeps the last function for a repeated ControlID
                        // instead of throwing.
                        functions[function.ControlID] = function;
                    }
                    HttpContext.Current.Session["Functions"] = functions;
                }
                return functions;
            }
        }

        /// <summary>
        /// 权限系统中的全部用户
        /// </summary>
        public static SimpleUserInfo[] GetSimpleUsers()
        {
            // Not cached; each call queries the service.
            return SecurityHelper.SecurityInst.GetSimpleUsers(Identity);
        }
    }
}
