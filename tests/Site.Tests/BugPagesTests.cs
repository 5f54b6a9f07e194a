/*
 * Drives the running BugMIS site end to end through Browser. Most tests create a fresh project
 * directly in the database through SiteFixture.Sql, sign in, and choose that project on
 * default.aspx. They then add, list, search, modify, view and delete bugs, and check the pages by
 * matching their HTML. Other tests cover refused requests, the SecurityLogin example and the
 * function-controlled example controls. The "Site" collection shares one fixture, and xUnit runs
 * the tests of a collection one after another.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
	/// <summary>Bug pages (ListBug, AddBug, ViewBug, ModifyBug) and the example pages of 006 and 003</summary>
	[Collection("Site")]
	public class BugPagesTests
	{
		[Fact]
		public void ListSearchAndDeleteBugsOfChosenProject()
		{
			// A bug in another project is added first, showing that the list holds only the chosen
			// project's bugs.
			AddBug(Open(), "别的项目的缺陷", null);
			Browser b = Open();
			AddBug(b, "甲缺陷", null);
			AddBug(b, "乙缺陷", null);
			Assert.EndsWith("/Pages/Bug/ListBug.aspx", b.Url.AbsolutePath);
			Assert.Equal(new[] { "甲缺陷", "乙缺陷" }, Rows(b));
			// The add form did not send a module, so the first option (模块A) was posted with the
			// form.
			Assert.Equal("模块A", b.Text("lblProjectModule_ID_0"));
			b.Post("btnNormalSearch", "SCL_BugName", "乙");
			Assert.Equal(new[] { "乙缺陷" }, Rows(b));
			// Clearing the search lists both bugs again. The regex then picks the first delete
			// checkbox (甲缺陷) and ticks it.
			b.Post("btnNormalSearch", "SCL_BugName", "");
			b.Post("btnDelete", Regex.Match(b.Html, "name=\"([^\"]*cbxDelete)\"").Groups[1].Value, "on");
			Assert.Equal(new[] { "乙缺陷" }, Rows(b));
		}

		[Fact]
		public void AddBugWithFileAndViewItWithItsFiles()
		{
			Browser b = Open();
			AddBug(b, "带附件", "a.txt");
			b.Get("Pages/Bug/ViewBug.aspx?ID=" + LastID(b));
			Assert.Equal("带附件", b.Text("txtBugName"));
			Assert.Equal("a.txt", Files(b).Single().Item1);
			// The attachment link is relative to the page URL, and its content must match what was
			// uploaded.
			Assert.Equal("content of a.txt", new WebClient().DownloadString(new Uri(b.Url, Files(b)[0].Item2)));
		}

		[Fact]
		public void ModifyBugAddsAndRemovesFilesAndViewShowsHistory()
		{
			Browser b = Open();
			AddBug(b, "待修改", "a.txt");
			string id = LastID(b);
			b.Get("Pages/Bug/ModifyBug.aspx?ID=" + id);
			var old = Files(b).Single();
			// RemoveUpload (005's script) adds this field to the form for the removed file
			string field = FileField(b) + "xmldata", xml = "<Files><File><FileName>a.txt</FileName><ID>" + old.Item3 + "</ID></File></Files>";
			// Putting the field at the front of Html makes Browser's form collection include it in
			// the upload.
			b.Html = "<input type=\"hidden\" name=\"" + field + "\" value=\"" + Uri.EscapeDataString(xml) + "\" />" + b.Html;
			b.Upload("btnSave", FileField(b), "b.txt", Encoding.UTF8.GetBytes("content of b.txt"), "txtBugName", "已修改", "ddlBugStatus", "3");
			Assert.EndsWith("/Pages/Bug/ListBug.aspx", b.Url.AbsolutePath);
			b.Get("Pages/Bug/ViewBug.aspx?ID=" + id);
			Assert.Equal("b.txt", Files(b).Single().Item1);
			Assert.Equal("3", b.Text("ddlBugStatus"));
			// The view page shows changes as "Field: old -> new".
			Assert.Contains("BugName: 待修改 -> 已修改", b.Html);
			Assert.Contains("BugStatus_ID: 1 -> 3", b.Html);
			// Links begin with "/BugMIS", which maps to MELNEMEX.BugMIS.UI/src under the site
			// directory; the removed file must be gone from disk.
			Assert.False(File.Exists(Path.Combine(SiteFixture.Dir, "MELNEMEX.BugMIS.UI/src" + old.Item2.Substring("/BugMIS".Length))));
		}

		[Fact]
		public void BugPagesRefuseMissingIdNoProjectAndMissingRights()
		{
			Browser b = Browser.SignIn("admin", "admin");
			b.Get("Pages/Bug/ListBug.aspx");
			// Without a chosen project, ListBug sends the user back to default.aspx.
			Assert.EndsWith("/BugMIS/default.aspx", b.Url.AbsolutePath);
			b = Open();
			b.Get("Pages/Bug/AddBug.aspx");
			// AddBug renders a client-side empty check on the bug name.
			Assert.Contains("onclick=\"return ( isEmpty(txtBugName));", b.Html);
			Assert.Contains("id=\"txtBugName\" title=\"缺陷名称\"", b.Html);
			b.Get("Pages/Bug/ViewBug.aspx");
			Assert.EndsWith("/BugMIS/Pages/Error.aspx", b.Url.AbsolutePath);
			b.Get("Pages/Bug/ModifyBug.aspx?ID=");
			Assert.EndsWith("/BugMIS/Pages/Error.aspx", b.Url.AbsolutePath);
			// Guest sees neither the add nor the delete button, and ModifyBug shows the rights
			// message.
			b = Open("guest");
			Assert.DoesNotContain("$btnAddNew\"", b.Html);
			Assert.DoesNotContain("$btnDelete\"", b.Html);
			b.Get("Pages/Bug/ModifyBug.aspx?ID=1");
			Assert.Equal("您没有权限访问该页面或执行该操作！", b.Text("LbErrMsg"));
		}

		[Fact]
		public void SecurityLoginSignsInAdministratorAndGetShowsIdentity()
		{
			Browser b = SecurityLogin("admin", "admin");
			Assert.EndsWith("SecurityLogin.aspx?ok=1", b.Url.PathAndQuery);
			Assert.Contains("管理员登录成功", b.Html);
			b = SecurityLogin("get", "x");
			// Signing in as "get" shows a field value in the format this pattern checks.
			Assert.Matches("value=\"CPUID=[^；\"]+；BugMIS=1\"", b.Html);
		}

		[Fact]
		public void SecurityLoginRefusesNonAdministratorWrongPasswordAndEmptyFields()
		{
			// Each entry is user, password and the expected alert.
			string[][] tries = { new[] { "guest", "guest", "该用户没有管理员权限！" }, new[] { "admin", "x", "用户名或密码错误！" },
				new[] { "", "x", "用户名称不能为空！" }, new[] { "admin", "", "用户密码不能为空！" } };
			foreach (string[] t in tries)
			{
				Browser b = SecurityLogin(t[0], t[1]);
				Assert.Contains(t[2], b.Alerts);
				Assert.DoesNotContain("管理员登录成功", b.Html);
			}
		}

		[Fact]
		public void FunctionControlsHideOrDisableWithoutFunction()
		{
			Browser b = Browser.SignIn("admin", "admin");
			b.Get("Examples/FunctionControls.aspx");
			Assert.Contains("value=\"删除按钮\"", b.Html);
			Assert.Contains(">删除超链接<", b.Html);
			Assert.Contains(">删除标签<", b.Html);
			Assert.Contains("__doPostBack(&#39;ctl00$ContentPlaceHolder1$lbtDelete", b.Html);
			b = Browser.SignIn("guest", "guest");
			b.Get("Examples/FunctionControls.aspx");
			Assert.Contains("value=\"查看按钮\"", b.Html);
			Assert.DoesNotContain("value=\"删除按钮\"", b.Html);
			Assert.DoesNotContain(">删除超链接<", b.Html);
			Assert.DoesNotContain(">删除标签<", b.Html);
			Assert.Matches("<a id=\"[^\"]*lbtDelete\" class=\"aspNetDisabled\">删除链接</a>", b.Html);
		}

		/// <summary>Signs in and chooses a new project (modules 模块A, 模块B, version V1) on default.aspx; ends on ListBug</summary>
		private static Browser Open(string user = "admin")
		{
			// A random suffix keeps project names distinct in the shared database.
			string project = "缺陷页" + Guid.NewGuid().ToString("N").Substring(0, 8);
			// SELECT @@IDENTITY returns the new project's ID for the rows inserted below.
			int id = Convert.ToInt32(SiteFixture.Sql("INSERT INTO Project (Name) VALUES (@name); SELECT @@IDENTITY", "@name", project));
			// A single batch adds the project's security row, its two modules and one version.
			SiteFixture.Sql("INSERT INTO ProjectSecurity (Project_ID, OU_ID) VALUES (@p, '1,2'); INSERT INTO ProjectModule (Project_ID, Name) VALUES (@p, N'模块A');"
				+ "INSERT INTO ProjectModule (Project_ID, Name) VALUES (@p, N'模块B'); INSERT INTO ReleaseVersion (Project_ID, Name) VALUES (@p, N'V1')", "@p", id);
			// Each test user's password is its user name.
			Browser b = Browser.SignIn(user, user);
			b.ChooseProject(project);
			return b;
		}

		/// <summary>Saves a new bug on AddBug, with a file (content "content of " + name) when file is given</summary>
		private static void AddBug(Browser b, string name, string file)
		{
			b.Get("Pages/Bug/AddBug.aspx");
			if (file == null)
				b.Post("btnSave", "txtBugName", name, "ddlBugStatus", "1");
			else
				b.Upload("btnSave", FileField(b), file, Encoding.UTF8.GetBytes("content of " + file), "txtBugName", name, "ddlBugStatus", "1");
		}

		/// <summary>
		/// The name of the first file input on the page.
		/// </summary>
		private static string FileField(Browser b) => Regex.Match(b.Html, "type=\"file\"[^>]*name=\"([^\"]+)\"").Groups[1].Value;

		/// <summary>
		/// The bug name in the cell after each delete checkbox, in page order.
		/// </summary>
		private static string[] Rows(Browser b) =>
			Regex.Matches(b.Html, "cbxDelete[^>]*></td><td>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();

		/// <summary>
		/// The newest bug is taken as the last ViewBug link on the page.
		/// </summary>
		private static string LastID(Browser b) => Regex.Matches(b.Html, "ViewBug.aspx\\?ID=(\\d+)").Cast<Match>().Last().Groups[1].Value;

		/// <summary>Files shown by the uploader: name, link, attachment ID</summary>
		private static Tuple<string, string, string>[] Files(Browser b) =>
			Regex.Matches(b.Html, "<font><a target=\"1\" href=\"([^\"]*)\">([^<]*)</a></font>.*?id=\"(\\d+)\" href=\"javascript:;\">删除").Cast<Match>()
				.Select(m => Tuple.Create(m.Groups[2].Value, m.Groups[1].Value, m.Groups[3].Value)).ToArray();

		private static Browser SecurityLogin(string user, string password)
		{
			Browser b = new Browser();
			b.Get("Examples/SecurityLogin.aspx");
			// Fills the first text and password inputs and clicks the first submit button.
			b.Post(b.Inputs("submit")[0], b.Inputs("text")[0], user, b.Inputs("password")[0], password);
			return b;
		}
	}
}
