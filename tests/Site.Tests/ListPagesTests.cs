/*
 * Drives the site's list and edit pages through a signed-in Browser and checks what they render.
 * The tests lean on shared helpers: List opens a list page by its folder name f, Add presses the
 * add button, fills the edit form through Form and reads the new row's ID from the last page
 * through Ids, and Crud chains Add with view, rename and delete checks. Choose adds a project,
 * opens it to organisation 1 and picks it on the home page, which the module, version and
 * attachment tests do before adding records. All classes share the one site started by the Site
 * collection fixture, so records from other tests may already be listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
	/// <summary>List and edit pages: projects, modules, versions, dictionaries, attachments, project access; pager, search, edit form</summary>
	[Collection("Site")]
	public class ListPagesTests
	{
		[Fact]
		public void DictionariesFromDictionaryPageAddViewEditDelete()
		{
			Browser b = Browser.SignIn("admin", "admin");
			b.Get("Dictionary.aspx");
			string dictionary = b.Html;
			// Each dictionary must be linked from Dictionary.aspx under the same
			// Pages/{f}/List{f}.aspx pattern that List builds, and then goes through Crud with 第二条
			// as the value for its second text field.
			foreach (string f in new[] { "BugType", "BugStatus", "SeverityType", "PriorityType" })
			{
				Assert.Contains("Pages/" + f + "/List" + f + ".aspx", dictionary);
				Crud(b, f, "新" + f, "第二条");
			}
			// Viewing or editing without an ID goes to the error page
			b.Get("Pages/BugType/ModifyBugType.aspx?type=edit");
			Assert.EndsWith("/Pages/Error.aspx", b.Url.AbsolutePath);
		}

		[Fact]
		public void ProjectsAddViewEditDelete()
		{
			Crud(Browser.SignIn("admin", "admin"), "Project", "乙项目");
		}

		[Fact]
		public void SearchByTextDateAndNumberRangesRememberedAndBadDateAlerted()
		{
			Browser b = Browser.SignIn("admin", "admin");
			// The 编号 range checks below rely on first having a lower ID than second.
			string first = Add(b, "Project", "搜索甲");
			string second = Add(b, "Project", "搜索乙");
			b.Post("btnNormalSearch", "SCL_Name", "搜索甲");
			Assert.Contains("搜索甲", b.Html);
			Assert.DoesNotContain("搜索乙", b.Html);
			// Reopening the list without posting must show the last search filled in again and
			// still filtered, so the search is kept between requests.
			List(b, "Project");
			Assert.Equal("搜索甲", b.Text("SCL_Name"));
			Assert.DoesNotContain("搜索乙", b.Html);
			// A from-date of tomorrow leaves out both projects created today; the next search,
			// from 2000-01-01 to tomorrow, brings them back.
			b.Post("btnNormalSearch", "SCL_Name", "搜索", "SCL_CreateTime1", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"));
			Assert.DoesNotContain("搜索甲", b.Html);
			b.Post("btnNormalSearch", "SCL_Name", "搜索", "SCL_CreateTime1", "2000-01-01", "SCL_CreateTime2", DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"));
			Assert.Contains("搜索乙", b.Html);
			// 编号 from only, to only, and both
			b.Post("btnNormalSearch", "SCL_ID1", second);
			Assert.DoesNotContain("搜索甲", b.Html);
			Assert.Contains("搜索乙", b.Html);
			List(b, "Project");
			Assert.Equal(second, b.Text("SCL_ID1"));
			b.Post("btnNormalSearch", "SCL_ID1", "", "SCL_ID2", first);
			Assert.Contains("搜索甲", b.Html);
			Assert.DoesNotContain("搜索乙", b.Html);
			b.Post("btnNormalSearch", "SCL_ID1", second, "SCL_ID2", second);
			Assert.DoesNotContain("搜索甲", b.Html);
			Assert.Contains("搜索乙", b.Html);
			// An unparseable date must raise a browser alert.
			b.Post("btnNormalSearch", "SCL_CreateTime1", "不是日期");
			Assert.NotEmpty(b.Alerts);
			// Remembered on a list address with a query string too
			b.Get("Pages/Project/ListProject.aspx?from=home");
			b.Post("btnNormalSearch", "SCL_Name", "搜索乙");
			b.Get("Pages/Project/ListProject.aspx?from=home");
			Assert.Equal("搜索乙", b.Text("SCL_Name"));
		}

		[Fact]
		public void ProjectAccessChosenOnHomeThenItsModules()
		{
			Browser b = Browser.SignIn("admin", "admin");
			Choose(b, "丙项目");
			List(b, "ProjectSecurity");
			// Rows from other tests can fill the earlier pages, so the newest row is looked for on
			// the last page; (?:(?!</tr>).)* keeps the match inside one table row, so the project
			// and 开发部 must share a row.
			b.Post("Last");
			Assert.Matches("(?s)丙项目(?:(?!</tr>).)*开发部<", b.Html);
			Crud(b, "ProjectModule", "登录模块");
			Add(b, "ProjectModule", "报表模块");
			Assert.Matches("(?s)丙项目(?:(?!</tr>).)*报表模块", b.Html);
		}

		[Fact]
		public void ReleaseVersionsAndWrongDatesReportedPerField()
		{
			Browser b = Browser.SignIn("admin", "admin");
			Choose(b, "庚项目");
			Crud(b, "ReleaseVersion", "V1.0");
			List(b, "ReleaseVersion");
			b.Post("btnAddNew");
			// Form puts V2.0 in the first text box and the two bad dates in the next two, one not
			// a date at all and one with month 13 and day 45.
			b.Post("btnSave", Form(b, "V2.0", "不是日期", "2024-13-45"));
			Assert.EndsWith("/ModifyReleaseVersion.aspx", b.Url.AbsolutePath);
			// The save must stay on the edit page and raise a single alert naming both date
			// fields, the 预发布时间 error before the 真实发布时间 one.
			Assert.Matches("(?s)预发布时间：.+真实发布时间：", b.Alerts.Single());
		}

		[Fact]
		public void AttachmentsListSearchByBugAddViewEditDelete()
		{
			Browser b = Browser.SignIn("admin", "admin");
			Choose(b, "丁项目");
			Add(b, "ProjectModule", "附件模块");
			Add(b, "ReleaseVersion", "V9");
			b.Get("Pages/Bug/AddBug.aspx");
			// The file input's name is taken from the rendered form and handed to Upload as the
			// field that carries the file.
			string file = Regex.Match(b.Html, "type=\"file\"[^>]*name=\"([^\"]+)\"").Groups[1].Value;
			b.Upload("btnSave", file, "附件一.txt", Encoding.UTF8.GetBytes("x"), "txtBugName", "有附件", "ddlBugStatus", "1");
			b.Get("Pages/Bug/AddBug.aspx");
			// A second bug without a file gives a bug ID with no attachments for the search below.
			b.Post("btnSave", "txtBugName", "无附件", "ddlBugStatus", "1");
			List(b, "BugAttachment");
			b.Post("Last");
			Assert.Contains("附件一.txt", b.Html);
			// The bug's ID is read from the option labelled 无附件; searching by it must hide
			// 附件一.txt, and clearing the field brings the full list back.
			b.Post("btnNormalSearch", "SCL_Bug_ID", Regex.Match(b.Html, "value=\"(\\d+)\">无附件<").Groups[1].Value);
			Assert.DoesNotContain("附件一.txt", b.Html);
			b.Post("btnNormalSearch", "SCL_Bug_ID", "");
			b.Post("Last");
			Assert.Contains("附件一.txt", b.Html);
			Crud(b, "BugAttachment", "附件二.txt");
		}

		[Fact]
		public void PagerPagesSizesGoesToPageAndExports()
		{
			Browser b = Browser.SignIn("admin", "admin");
			// The pager checks below expect 11 statuses in all after these seven: 10 rows on page
			// 1 and 1 on page 2.
			for (int i = 1; i <= 7; i++)
				Add(b, "BugStatus", "分页" + i);
			List(b, "BugStatus");
			Assert.Equal(Tuple.Create(1, 10), Page(b, 2, 11));
			b.Post("btnDelete"); // nothing chosen: nothing deleted
			Assert.Equal(Tuple.Create(1, 10), Page(b, 2, 11));
			b.Post("Next");
			Assert.Equal(Tuple.Create(2, 1), Page(b, 2, 11));
			b.Post("Previous");
			Assert.Equal(Tuple.Create(1, 10), Page(b, 2, 11));
			b.Post("Last");
			Assert.Equal(Tuple.Create(2, 1), Page(b, 2, 11));
			b.Post("First");
			Assert.Equal(Tuple.Create(1, 10), Page(b, 2, 11));
			b.Post("Goto", "AbsolutePage", "9"); // past the last page: the last page
			Assert.Equal(Tuple.Create(2, 1), Page(b, 2, 11));
			// The page size is changed by a postback from ddlPageSize; at 20 rows all 11 statuses
			// fit on one page.
			b.PostBack("ddlPageSize", "", "ddlPageSize", "20");
			Assert.Equal(Tuple.Create(1, 11), Page(b, 1, 11));
			// The export must hold an HTML table with the 状态名称 header and the last status added.
			b.Post("Export");
			Assert.Contains("<th>状态名称</th>", b.Html);
			Assert.Contains("<td>分页7</td>", b.Html);
		}

		/// <summary>Current page and its rows, checking the page count and record count shown</summary>
		static Tuple<int, int> Page(Browser b, int pages, int records)
		{
			// The pager text 第2页 | 共2页/11条记录 gives current page 2, 2 pages and 11 records; the row
			// count returned is the number of checkboxes on the page.
			Match m = Regex.Match(b.Html, "第(\\d+)页 \\| 共(\\d+)页/(\\d+)条记录");
			// Pages and records are compared as one string, so a failure shows both.
			Assert.Equal(pages + "/" + records, m.Groups[2].Value + "/" + m.Groups[3].Value);
			return Tuple.Create(int.Parse(m.Groups[1].Value), b.Inputs("checkbox").Count);
		}

		static void List(Browser b, string f)
		{
			b.Get("Pages/" + f + "/List" + f + ".aspx");
		}

		/// <summary>IDs of the grid's rows, from their edit links</summary>
		static List<string> Ids(Browser b)
		{
			// IDs come from the edit links' ID parameter, matched with &amp; as the ampersand
			// appears in the HTML; a page without edit links gives an empty list.
			return Regex.Matches(b.Html, "type=edit&amp;ID=(\\d+)").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
		}

		/// <summary>The edit form's fields: values for the text boxes then the text areas in order (null keeps one),
		/// and the drop-downs with their shown choice</summary>
		static string[] Form(Browser b, params string[] values)
		{
			// Text inputs come first and textareas after them, in page order, so values[i] fills
			// the i-th name of this combined list; more values than fields throws.
			List<string> names = b.Inputs("text").Concat(Regex.Matches(b.Html, "<textarea[^>]*name=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value)).ToList();
			List<string> form = new List<string>();
			for (int i = 0; i < values.Length; i++)
				if (values[i] != null)
					form.AddRange(new[] { names[i], values[i] });
			// The project and bug drop-downs, when the page has them, are posted with the value
			// they show.
			foreach (string select in new[] { "ECL_Project_ID", "ECL_Bug_ID" })
				if (b.Text(select) != null)
					form.AddRange(new[] { select, b.Text(select) });
			return form.ToArray();
		}

		/// <summary>Adds a record on the list's add button; the list's last page is shown after. Returns its ID.</summary>
		static string Add(Browser b, string f, params string[] values)
		{
			List(b, f);
			b.Post("btnAddNew");
			b.Post("btnSave", Form(b, values));
			// After saving, the site must return to the list page; Ids(b).Last() then takes the
			// new record to be the last row of the last page.
			Assert.EndsWith("/List" + f + ".aspx", b.Url.AbsolutePath);
			b.Post("Last");
			return Ids(b).Last();
		}

		/// <summary>Adds a record named name (then the other values), views it, renames it, leaving its
		/// multi-line fields as they were, and deletes it</summary>
		static void Crud(Browser b, string f, string name, params string[] others)
		{
			// name fills the first text field and others the fields after it.
			string id = Add(b, f, new[] { name }.Concat(others).ToArray());
			Assert.Contains(">" + name + "<", b.Html);
			string edit = "Pages/" + f + "/Modify" + f + ".aspx?ID=" + id + "&type=";
			b.Get(edit + "view");
			Assert.Contains("value=\"" + name + "\"", b.Html);
			// The view page must offer no save button.
			Assert.DoesNotContain("btnSave", b.Html);
			// multiLine joins the contents of all textareas with | and reads whatever page b holds
			// at the moment it is called.
			Func<string> multiLine = () => string.Join("|", Regex.Matches(b.Html, "<textarea[^>]*>(.*?)</textarea>", RegexOptions.Singleline).Cast<Match>().Select(m => m.Groups[1].Value));
			b.Get(edit + "edit");
			string kept = multiLine();
			// Only the first text field is posted, so the textareas are left out of the save and
			// must read the same afterwards as before it.
			b.Post("btnSave", Form(b, name + "改"));
			b.Get(edit + "edit");
			Assert.Equal(kept, multiLine());
			List(b, f);
			b.Post("Last");
			Assert.Contains(">" + name + "改<", b.Html);
			// The row's checkbox is picked at the position its ID has among the edit links, so the
			// checkboxes and edit links must run one per row in the same order.
			b.Post("btnDelete", b.Inputs("checkbox")[Ids(b).IndexOf(id)], "on");
			b.Post("Last");
			Assert.DoesNotContain(">" + name + "改<", b.Html);
		}

		/// <summary>Adds a project, lets organisation 开发部 see it (ModifyProjectSecurity) and chooses it on the home page</summary>
		static void Choose(Browser b, string project)
		{
			string id = Add(b, "Project", project);
			b.Get("Pages/ProjectSecurity/ModifyProjectSecurity.aspx?type=edit&ID=" + id);
			// ECL_OU_ID$0 set to 1 ticks the first organisation choice for the project.
			b.Post("btnSave", "ECL_Project_ID", id, "ECL_OU_ID$0", "1");
			b.Get("default.aspx");
			b.ChooseProject(project);
		}
	}
}
