using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using Xunit;

namespace Security.Tests
{
	public class SecurityServiceTests
	{
		private readonly StringWriter m_Output = new StringWriter();
		private readonly MELNEMEX.BugMIS.UI.Security m_Service;

		static SecurityServiceTests()
		{
			// Mono's System.Web reads its configuration as a web application rooted at "/" here; the stand-in
			// reads its own setting from this dll's .config before that.
			AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
			AppDomain.CurrentDomain.SetData(".appVPath", "/");
			CopyData();
			new MileRix.Security.Adapter.MileRixSecurity().GetOUs();
		}

		private static void CopyData()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			File.Copy(Path.Combine(dir, "SecurityData.xml"), Path.Combine(dir, "SecurityTest.xml"), true);
		}

		public SecurityServiceTests()
		{
			CopyData();
			HttpContext context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(m_Output));
			SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s" + Guid.NewGuid().ToString("N"),
				new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
			HttpContext.Current = context;
			m_Service = new MELNEMEX.BugMIS.UI.Security();
		}

		[Fact]
		public void VerifyUserGivesIdentityOnlyForRightPassword()
		{
			string identity = m_Service.VerifyUser("admin", "admin", "", "BugMIS");
			Assert.True(identity.Length >= 50);
			Assert.Equal("系统管理员", m_Service.GetUserInfo(identity).FullName);
			Assert.Equal(identity, m_Service.VerifyUserByIdentity(identity));
			Assert.Equal("", m_Service.VerifyUser("admin", "wrong", "", "BugMIS"));
			Assert.Equal("", m_Service.VerifyUser("nobody", "admin", "", "BugMIS"));
			Assert.Null(m_Service.GetUserInfo("no such identity"));
		}

		[Fact]
		public void HandOverBySessionIDWorksOnce()
		{
			string identity = m_Service.VerifyUser("guest", "guest", "", "BugMIS");
			string sessionID = m_Service.RedirectURL(identity);
			Assert.Equal(identity, m_Service.VerifyUserByID(sessionID));
			Assert.Null(m_Service.VerifyUserByID(sessionID));
		}

		[Fact]
		public void ViewingUserHasOnlyViewFunctionsAndOwnOrganisation()
		{
			string admin = m_Service.VerifyUser("admin", "admin", "", "BugMIS");
			string guest = m_Service.VerifyUser("guest", "guest", "", "BugMIS");
			string[] adminFunctions = m_Service.GetUserFunctions(admin, "BugMIS").Select(f => f.ControlID).ToArray();
			string[] guestFunctions = m_Service.GetUserFunctions(guest, "BugMIS").Select(f => f.ControlID).ToArray();
			Assert.Contains("Bug/Delete", adminFunctions);
			Assert.Contains("Bug/View", guestFunctions);
			Assert.Contains("Bug", guestFunctions);
			Assert.DoesNotContain("Bug/Add", guestFunctions);
			Assert.Equal(new[] { 50, 20 }, new[] { adminFunctions.Length, guestFunctions.Length });
			Assert.Empty(m_Service.GetUserFunctions(admin, "OtherSystem"));
			Assert.Empty(m_Service.GetUserFunctions("no such identity", "BugMIS"));
			Assert.Equal(new[] { 2 }, m_Service.GetOUByUser("guest").Select(o => o.ID));
			Assert.Equal(2, m_Service.GetOUByUser("admin").Length);
			Assert.Equal("admin", m_Service.GetManager("guest"));
			Assert.Null(m_Service.GetOU(admin, 99));
		}

		[Fact]
		public void ModifyPasswordNeedsValidIdentityAndRewritesFile()
		{
			Assert.False(m_Service.ModifyPassword("no such identity", "x"));
			string identity = m_Service.VerifyUser("guest", "guest", "", "BugMIS");
			Assert.True(m_Service.ModifyPassword(identity, "new pass"));
			Assert.Equal("", m_Service.VerifyUser("guest", "guest", "", "BugMIS"));
			Assert.True(m_Service.VerifyUser("guest", "new pass", "", "BugMIS").Length >= 50);
			Assert.Contains("new pass", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SecurityTest.xml")));
		}

		[Fact]
		public void AdministratorLoginNeedsRoleAndGetShowsMachine()
		{
			Assert.False(ClickLogin("guest", "guest", out _));
			Assert.Contains("该用户没有管理员权限！", m_Output.ToString());
			Assert.Null(HttpContext.Current.Session["Identity"]);
			Assert.True(ClickLogin("admin", "admin", out _));
			Assert.True(((string)HttpContext.Current.Session["Identity"]).Length >= 50);
			Assert.False(ClickLogin("admin", "wrong", out _));
			Assert.Contains("用户名或密码错误！", m_Output.ToString());
			Assert.False(ClickLogin("get", "x", out string shown));
			Assert.Equal("CPUID=" + Environment.MachineName + "；BugMIS=1", shown);
		}

		/// <summary>Runs 006 Login's button click with the given name and password.</summary>
		private static bool ClickLogin(string userName, string password, out string shown)
		{
			MileRix.Security.SecurityLoginControl.Login login = new MileRix.Security.SecurityLoginControl.Login();
			new Page().Controls.Add(login);
			login.GetType().GetMethod("CreateChildControls", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(login, null);
			TextBox[] boxes = login.Controls.OfType<TextBox>().ToArray();
			boxes[0].Text = userName;
			boxes[1].Text = password;
			bool result = (bool)login.GetType().GetMethod("Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(login, null);
			shown = boxes[0].Text;
			return result;
		}
	}
}
