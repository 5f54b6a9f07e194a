/*
 * Exposes the permission system as a web service and passes each call on to one MileRixSecurity
 * object. VerifyUser checks a login, and when the returned identity string has 50 or more
 * characters it caches that string for eight hours, mapped to the caller's session ID. Calls that
 * take an identity run it through DecodeIdentity, which first sets that cached session ID on the
 * security object. RedirectURL and VerifyUserByID hand an identity to another system: RedirectURL
 * stores it under the session ID for 60 seconds, and VerifyUserByID reads it once and removes it.
 */
using MileRix.Security.Adapter;
using MileRix.Security.Entity;
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Caching;
using System.Web.Services;

// Namespace for Security-access-related code

namespace MELNEMEX.BugMIS.UI
{
    /// <summary>
    /// 权限系统的Web服务接口
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class Security : System.Web.Services.WebService,ISecurity
    {
        private IContainer components = null;

        /// <summary>
        /// Shared by the web methods of this instance; VerifyUser or DecodeIdentity sets its
        /// SessionID before the call that needs it.
        /// </summary>
        MileRixSecurity m_Security = new MileRixSecurity();

        public Security()
        {
            InitializeComponent();
        }

        private string DecodeIdentity(string identity)
        {
            // Gives null when the identity was never cached or has expired, and that null is still
            // set as the session ID; the identity itself is returned unchanged.
            string sessionID = (string)Context.Cache[identity];
           
            m_Security.SessionID = sessionID;
            return identity;
        }
                
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        [WebMethod(Description = "系统根据指定用户名称把该用户所对应的管理者用户名")]
        public String GetManager(String userName)
        {
            return m_Security.GetManager(userName);
        }

        [WebMethod(Description = "系统根据机构编号把该编号的机构信息从数据库获取后生成机构角色信息类。用于扩充机构功能使用。")]
        public OUInfo GetOU(string identity, int ouID)
        {
            return m_Security.GetOU(DecodeIdentity(identity), ouID);
        }

        [WebMethod(Description = "系统根据用户名称把该用户拥有的机构列表信息从数据库获取后生成机构列表数组类")]
        public OUInfo[] GetOUByUser(string userName)
        {
            return m_Security.GetOUByUser(userName);
        }

        [WebMethod(Description = "系统把所有的机构列表信息从数据库获取后生成机构列表类数组。用于扩充机构功能使用，如变电设备台帐系统机构对应变电站功能。")]
        public OUInfo[] GetOUs()
        {
            return m_Security.GetOUs();
        }

        [WebMethod(Description = "系统根据角色名称把该角色拥有的机构列表信息从数据库获取后生成机构列表类数组")]
        public OUInfo[] GetOUsByRole(int roleID)
        {
            return m_Security.GetOUsByRole(roleID);
        }

        [WebMethod(Description = "系统根据角色编号把该编号的角色信息从数据库获取后生成角色信息类。用于扩充角色管理功能使用。")]
        public RoleInfo GetRole(string identity, int roleID)
        {
            return m_Security.GetRole(DecodeIdentity(identity), roleID);
        }

        [WebMethod(Description = "系统把所有的角色列表信息从数据库获取后生成角色列表类数组")]
        public RoleInfo[] GetRoles()
        {
            return m_Security.GetRoles();
        }

        [WebMethod(Description = "系统根据机构名称把该机构拥有的角色列表信息从数据库获取后生成角色列表类数组")]
        public RoleInfo[] GetRolesByOU(int ouID)
        {
            return m_Security.GetRolesByOU(ouID);
        }

        [WebMethod(Description = "系统根据用户名称把该用户拥有的角色列表信息从数据库获取后生成角色列表类数组")]
        public RoleInfo[] GetRolesByUser(string userName)
        {
            return m_Security.GetRolesByUser(userName);
        }

        [WebMethod(Description = "系统把所有的用户名信息从数据库获取后生成用户名信息数组")]
        public SimpleUserInfo[] GetSimpleUsers(string identity)
        {
            // The identity goes through without DecodeIdentity, so no session ID is looked up for
            // this call.
            return m_Security.GetSimpleUsers(identity);
        }

        [WebMethod(Description = "系统根据指定角色名称把该角色所包含的用户名信息从数据库获取后生成用户名信息数组")]
        public SimpleUserInfo[] GetSimpleUsersByIDs(string identity, string userIDs)
        {
            return m_Security.GetSimpleUsersByIDs(DecodeIdentity(identity), userIDs);
        }

        [WebMethod(Description = "系统根据指定机构编号把该角色所包含的用户名信息从数据库获取后生成用户名信息数组")]
        public SimpleUserInfo[] GetSimpleUsersByOU(string identity, int ouID)
        {
            return m_Security.GetSimpleUsersByOU(DecodeIdentity(identity), ouID);
        }

        [WebMethod(Description = "系统根据指定身份和角色编号把该角色所包含的简要用户名信息从数据库获取后生成简要用户名信息类数组")]
        public SimpleUserInfo[] GetSimpleUsersByRole(string identity, int roleID)
        {
            return m_Security.GetSimpleUsersByRole(DecodeIdentity(identity), roleID);
        }

        [WebMethod(Description = "系统根据传入的用户身份字符串把指定用户功能列表信息从数据库获取后生成用户功能列表类集合")]
        public FunctionInfo[] GetUserFunctions(string identity, string typeID)
        {
            return m_Security.GetUserFunctions(DecodeIdentity(identity), typeID);
        }


        [WebMethod(Description = "系统根据传入的用户身份字符串把指定用户的详细信息从数据库获取后获取后生成用户信息类")]
        public UserInfo GetUserInfo(string identity)
        {
            return m_Security.GetUserInfo(DecodeIdentity(identity));
        }

        private void InitializeComponent()
        {
        }

        [WebMethod(Description = "系统根据传入的用户身份字符串和新的密码把指定用户密码修改成新密码")]
        public bool ModifyPassword(string identity, string userPassword)
        {
            return m_Security.ModifyPassword(DecodeIdentity(identity), userPassword);
        }
        
        [WebMethod(EnableSession=true, Description = "把身份传入另外一个系统的url（另一个系统的URL中通过传入的SessionID再调用VerifyUserByID获取身份字符串）")]
        public string RedirectURL(string identity)
        {
            string sessionID = Session.SessionID;

            // Keyed by the caller's session ID, with a 60-second absolute expiry and no sliding
            // window; Cache.Add keeps an existing entry, so a repeat call within that time leaves
            // the first identity in place.
            Context.Cache.Add(sessionID, identity, null, DateTime.Now.AddSeconds(60), System.TimeSpan.Zero, CacheItemPriority.High, null);

            // The caller gives this ID to the other system, which trades it for the identity
            // through VerifyUserByID.
            return sessionID;
        }

        [WebMethod(EnableSession=true, Description = "系统根据传入的用户名和密码验证用户是否合法，验证通过后返回加密用户身份字符串，失败返回空字符串。加密字符串与调用者的SessionID相关。")]
        public string VerifyUser(string userName, string userPassword, string serialNumber, string typeID)
        {
            string sessionID = Session.SessionID;
            // Set before verifying so the identity that comes back is tied to this session.
            m_Security.SessionID = sessionID;

            string result = m_Security.VerifyUser(userName, userPassword, serialNumber, typeID);
            // Results shorter than 50 characters, such as an empty failure result, are not cached;
            // an identity already in the cache keeps its first session ID and expiry.
            if (result.Length >= 50 && Context.Cache[result] == null)
            {
                // Eight-hour absolute expiry; after that DecodeIdentity finds no session ID for
                // this identity.
                Context.Cache.Add(result, sessionID, null, DateTime.Now.AddHours(8), System.TimeSpan.Zero, CacheItemPriority.High, null);
            }

            return result;
        }

        [WebMethod(Description = "根据SessionID验证用户是否已登录")]
        public string VerifyUserByID(string sessionID)
        {
            string identity = (string)Context.Cache[sessionID];
            // Removed on read, so each hand-off ID works once; a second call, or one made after 60
            // seconds, gets null.
            Context.Cache.Remove(sessionID);
            return identity;
        }

        [WebMethod(Description = "根据用户身份验证用户是否合法")]
        public string VerifyUserByIdentity(string identity)
        {
            return m_Security.VerifyUserByIdentity(DecodeIdentity(identity));
        }
        
    }
}
