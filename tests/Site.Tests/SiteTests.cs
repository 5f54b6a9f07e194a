/*
 * Checks sign-in, sign-out, the home page, header and breadcrumb, password changes, rights and the
 * Security.asmx web service. Page tests go through Browser; service tests go through Soap, which
 * posts a hand-built SOAP envelope and pulls out the method's result. AddProject writes straight
 * to the site's database through SiteFixture.Sql, so the home page has projects tied to given
 * organisations. One test changes the guest password and sets it back before it ends, which the
 * other guest sign-ins depend on.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
	/// <summary>Sign-in, sign-out, home, header/breadcrumb, password change, rights and the security web service</summary>
	[Collection("Site")]
	public class SiteTests
	{
		/// <summary>
		/// The message the error page shows when a page is refused for lack of rights.
		/// </summary>
		private const string NoRight = "您没有权限访问该页面或执行该操作！";

		[Fact]
		public void SignInRefusesEmptyNameEmptyPasswordAndWrongPassword()
		{
			Browser b = new Browser();
			b.Get("Login.aspx");
			// tries holds name and password pairs: empty name, empty password, wrong password;
			// pair i sits at tries[2i] and tries[2i+1] and must raise messages[i] while staying on
			// Login.aspx.
			string[] tries = { "", "admin", "admin", "", "admin", "x" };
			string[] messages = { "用户名称不能为空！", "用户密码不能为空！", "请输入正确的用户名和密码！" };
			for (int i = 0; i < 3; i++)
			{
				// The first text input and the first password input are taken as the name and
				// password fields.
				b.Post("确定", b.Inputs("text")[0], tries[i * 2], b.Inputs("password")[0], tries[i * 2 + 1]);
				Assert.Contains(messages[i], b.Alerts);
				Assert.EndsWith("/Login.aspx", b.Url.AbsolutePath);
			}
			b = Browser.SignIn("admin", "admin");
			Assert.EndsWith("/default.aspx", b.Url.AbsolutePath);
			Assert.Equal("系统管理员", b.Text("lblUserName"));
		}

		[Fact]
		public void TrialUserSeesOnlyMenusWithoutFunction()
		{
			Browser b = new Browser();
			b.Get("Login.aspx");
			// btnTest signs in as the trial user with no name or password.
			b.Post("btnTest");
			Assert.EndsWith("/default.aspx", b.Url.AbsolutePath);
			Assert.Equal("试用用户", b.Text("lblUserName"));
			Assert.Contains(">修改密码<", b.Html);
			Assert.DoesNotContain(">项目列表<", b.Html);
		}

		[Fact]
		public void SignInHandedOverBySessionIDOnce()
		{
			// VerifyUser returns an identity, and RedirectURL trades it for a key that Login.aspx
			// takes as SessionID.
			string identity = Soap("VerifyUser", "userName", "admin", "userPassword", "admin", "serialNumber", "", "typeID", "BugMIS");
			string key = Soap("RedirectURL", "identity", identity);
			Browser b = new Browser();
			b.Get("Login.aspx?SessionID=" + key);
			Assert.EndsWith("/default.aspx", b.Url.AbsolutePath);
			Assert.Equal("系统管理员", b.Text("lblUserName"));
			// A fresh browser reusing the same key must be sent back to login, so a key signs in
			// once only.
			b = new Browser();
			b.Get("Login.aspx?SessionID=" + key);
			Assert.EndsWith("/Login.aspx", b.Url.AbsolutePath);
			// A page handed over on another host is not followed
			b.Get("Login.aspx?SessionID=" + Soap("RedirectURL", "identity", identity) + ";http://localhost:1/");
			Assert.EndsWith("/default.aspx", b.Url.AbsolutePath);
		}

		[Fact]
		public void SignOutAndUnLoginSendToLogin()
		{
			Browser b = new Browser();
			b.Get("default.aspx");
			Assert.EndsWith("/Login.aspx", b.Url.AbsolutePath);
			b = Browser.SignIn("admin", "admin");
			b.PostBack("Logout", "");
			Assert.EndsWith("/Login.aspx", b.Url.AbsolutePath);
			b.Get("ModifyPassword.aspx");
			Assert.EndsWith("/Login.aspx", b.Url.AbsolutePath);
			b = Browser.SignIn("admin", "admin");
			// UnLogin.aspx must end the session as the Logout postback does.
			b.Get("UnLogin.aspx");
			b.Get("default.aspx");
			Assert.EndsWith("/Login.aspx", b.Url.AbsolutePath);
		}

		[Fact]
		public void HomeListsProjectsOfUsersOrganisationsAndOpensBugs()
		{
			// 开发项目 is opened to organisation 1 and 测试项目 to organisation 2; the checks expect admin
			// to see both and guest only the second.
			AddProject("开发项目", "1");
			AddProject("测试项目", "2");
			Browser admin = Browser.SignIn("admin", "admin"), guest = Browser.SignIn("guest", "guest");
			Assert.Contains("开发项目", admin.Html);
			Assert.Contains("测试项目", admin.Html);
			Assert.Contains("测试项目", guest.Html);
			Assert.DoesNotContain("开发项目", guest.Html);
			// The bug list menu shows only after a project is chosen.
			Assert.DoesNotContain(">缺陷列表<", guest.Html);
			guest.ChooseProject("测试项目");
			Assert.EndsWith("/Pages/Bug/ListBug.aspx", guest.Url.AbsolutePath);
			guest.Get("default.aspx");
			Assert.Contains(">缺陷列表<", guest.Html);
			Assert.Contains("<span class=\"project\">测试项目</span>", guest.Html);
		}

		[Fact]
		public void HeaderMenuAndBreadcrumb()
		{
			Browser b = Browser.SignIn("admin", "admin");
			Assert.Contains(">项目列表<", b.Html);
			Assert.Contains(">缺陷类型<", b.Html);
			b.Get("Pages/BugType/ListBugType.aspx");
			// The breadcrumb's parts 首页, 数据字典 and 缺陷类型 are compared run together, and 数据字典 must
			// link to Dictionary.aspx.
			Assert.Equal("首页数据字典缺陷类型", b.Text("lblNavigation"));
			Assert.Contains("href=\"/BugMIS/Dictionary.aspx\">数据字典</a>", b.Html);
		}

		[Fact]
		public void ChangePasswordRefusesEmptyMismatchedAndWrongOld()
		{
			Browser b = Browser.SignIn("guest", "guest");
			b.Get("ModifyPassword.aspx");
			// tries holds old, new and repeat passwords three at a time: empty new, mismatched
			// pair, wrong old, then a valid change to new1.
			string[] tries = { "guest", "", "", "guest", "a", "b", "wrong", "new1", "new1", "guest", "new1", "new1" };
			string[] messages = { "用户密码不能为空！", "两次输入的密码不一致！", "原密码不正确！", "密码修改成功！" };
			for (int i = 0; i < 4; i++)
			{
				var p = b.Inputs("password");
				b.Post("确认", p[0], tries[i * 3], p[1], tries[i * 3 + 1], p[2], tries[i * 3 + 2]);
				Assert.Contains(messages[i], b.Alerts);
			}
			// A separate sign-in proves new1 works; the same page then sets the password back to
			// guest.
			Assert.Equal("浏览用户", Browser.SignIn("guest", "new1").Text("lblUserName"));
			var q = b.Inputs("password");
			b.Post("确认", q[0], "new1", q[1], "guest", q[2], "guest");
			Assert.Equal("浏览用户", Browser.SignIn("guest", "guest").Text("lblUserName"));
		}

		[Fact]
		public void RightsHideButtonsAndColumnsAndPageWithoutFunctionGoesToErrorPageOnce()
		{
			Browser b = Browser.SignIn("admin", "admin");
			b.Get("Pages/BugType/ListBugType.aspx");
			Assert.Contains("type=edit", b.Html);
			// $btnAddNew" matches the end of the button's rendered name, so only a shown add
			// button counts.
			Assert.Contains("$btnAddNew\"", b.Html);
			b = Browser.SignIn("guest", "guest");
			b.Get("Pages/BugType/ListBugType.aspx");
			Assert.Contains("type=view", b.Html);
			Assert.DoesNotContain("type=edit", b.Html);
			Assert.DoesNotContain("$btnAddNew\"", b.Html);
			Assert.DoesNotContain("$btnDelete\"", b.Html);
			b.Get("Pages/Project/ModifyProject.aspx");
			Assert.EndsWith("/BugMIS/Pages/Error.aspx", b.Url.AbsolutePath);
			// The refusal message shows once: opening Error.aspx right after shows it empty.
			Assert.Equal(NoRight, b.Text("LbErrMsg"));
			b.Get("Pages/Error.aspx");
			Assert.Equal("", b.Text("LbErrMsg"));
			// The trial user holds no function, so a list page is refused too
			b = new Browser();
			b.Get("Login.aspx");
			b.Post("btnTest");
			b.Get("Pages/BugStatus/ListBugStatus.aspx");
			Assert.EndsWith("/BugMIS/Pages/Error.aspx", b.Url.AbsolutePath);
		}

		/// <summary>The web methods that no page calls (the pages' tests take the others through 004's HWSecurity)</summary>
		[Fact]
		public void SecurityServiceAnswersEveryWebMethod()
		{
			string id = Soap("VerifyUser", "userName", "guest", "userPassword", "guest", "serialNumber", "", "typeID", "BugMIS");
			// VerifyUserByIdentity must return the same identity VerifyUser gave.
			Assert.Equal(id, Soap("VerifyUserByIdentity", "identity", id));
			// Each row is the text expected in the result, the method name, then name and value
			// pairs for its parameters.
			string[][] calls =
			{
				new[] { "admin", "GetManager", "userName", "guest" }, new[] { "测试部", "GetOUsByRole", "roleID", "2" },
				new[] { "管理员", "GetRole", "identity", id, "roleID", "1" }, new[] { "浏览者", "GetRoles" },
				new[] { "管理员", "GetRolesByOU", "ouID", "1" }, new[] { "浏览者", "GetRolesByUser", "userName", "guest" },
				new[] { "浏览用户", "GetSimpleUsersByIDs", "identity", id, "userIDs", "2" },
				new[] { "系统管理员", "GetSimpleUsersByOU", "identity", id, "ouID", "1" },
				new[] { "浏览用户", "GetSimpleUsersByRole", "identity", id, "roleID", "2" },
			};
			foreach (string[] c in calls)
				Assert.Contains(c[0], Soap(c[1], c.Skip(2).ToArray()));
		}

		/// <summary>Calls a web method of WebServices/Security.asmx over SOAP; returns the result element's inner XML</summary>
		private static string Soap(string method, params string[] args)
		{
			StringBuilder body = new StringBuilder();
			// Arguments come in name and value pairs, and an unpaired trailing name is dropped;
			// values are XML-escaped, names are not.
			for (int i = 0; i + 1 < args.Length; i += 2)
				body.Append("<" + args[i] + ">" + SecurityElement.Escape(args[i + 1]) + "</" + args[i] + ">");
			WebClient wc = new WebClient { Encoding = Encoding.UTF8 };
			wc.Headers["Content-Type"] = "text/xml; charset=utf-8";
			// The SOAPAction is the quoted method name under the same tempuri.org namespace the
			// body element uses.
			wc.Headers["SOAPAction"] = "\"http://tempuri.org/" + method + "\"";
			string xml = wc.UploadString(SiteFixture.Root + "WebServices/Security.asmx", "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
				+ "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><" + method + " xmlns=\"http://tempuri.org/\">"
				+ body + "</" + method + "></soap:Body></soap:Envelope>");
			// The first alternative captures everything inside MethodResult, across lines up to
			// the last closing tag; the second matches a self-closing empty result, which leaves
			// group 1 empty.
			Match m = Regex.Match(xml, "<" + method + "Result(?: [^>]*)?>(.*)</" + method + "Result>|<" + method + "Result[^>]*/>", RegexOptions.Singleline);
			// On failure the whole response is shown as the message.
			Assert.True(m.Success, xml);
			return m.Groups[1].Value;
		}

		/// <summary>Adds a project open to the organisations ous in the site's database (the stand-in named by web.config's DataAccess)</summary>
		private static void AddProject(string name, string ous)
		{
			// @@IDENTITY gives the new Project row's ID to its ProjectSecurity row; ous is passed
			// as a single organisation ID.
			SiteFixture.Sql("INSERT INTO Project (Name) VALUES (@name); INSERT INTO ProjectSecurity (Project_ID, OU_ID) VALUES (@@IDENTITY, @ous)", "@name", name, "@ous", ous);
		}
	}
}
