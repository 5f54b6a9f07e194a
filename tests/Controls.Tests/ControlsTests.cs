/*
 * Tests the search, edit and pager web controls without a web server. Each test hosts a control in
 * a Page from NewPage, whose hand-made HttpContext carries a request and an in-process session,
 * and calls NewPage before configuring the control. It then reads back what the control produced:
 * SQL and pager parameters, label text and entity values. Walk gathers the label text and text
 * boxes of a control tree so the edit test can type into boxes and read the messages. The probe
 * subclasses expose protected members (OnLoad, ViewState) that the tests need to reach.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using MireRel.Common.DataAccess;
using MireRel.Common.WebPager;
using Xunit;
using Edit = MELNEMEX.EditControl;
using Search = MELNEMEX.SearchControl;

namespace Controls.Tests
{
	public class ControlsTests
	{
		/// <summary>
		/// Its property names match the field names given to EditControl, so saved values can be
		/// checked by reading the properties back.
		/// </summary>
		public class Bug
		{
			public string Name { get; set; }
			public string Pwd { get; set; }
			public int Count { get; set; }
			public DateTime Day { get; set; }
			public bool Closed { get; set; }
		}

		/// <summary>A page with a request and a session, as the controls need, without a web server.</summary>
		static Page NewPage(Control control)
		{
			Assert.Equal("@", DBHelper.ParameterPrefix); // reads app settings before a context exists
			// The request has an empty query string, and the response writes to a StringWriter, so
			// output stays in memory.
			HttpContext ctx = new HttpContext(new HttpRequest("List.aspx", "http://localhost/List.aspx", ""), new HttpResponse(new StringWriter()));
			// Container arguments in order: id "s", items, static objects, a 10-minute timeout, a
			// new session, cookie mode, in-process mode, and not read-only.
			SessionStateUtility.AddHttpSessionStateToContext(ctx, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
				new HttpStaticObjectsCollection(), 10, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
			HttpContext.Current = null;    // Page's constructor reads web.config only without a context
			Page page = new Page();
			// Postback events raised directly in the tests are then not checked against registered
			// event values.
			page.EnableEventValidation = false;
			page.ClientIDMode = ClientIDMode.AutoID;
			// The context is set again after the Page exists, so the controls find the request and
			// session through HttpContext.Current.
			HttpContext.Current = ctx;
			page.Controls.Add(control);
			return page;
		}

		/// <summary>
		/// Visits depth-first with the parent before its children, so label text is joined and
		/// boxes are listed in tree order; the edit test relies on that box order.
		/// </summary>
		static void Walk(Control c, StringBuilder labels, List<TextBox> boxes)
		{
			if (c is Label) labels.Append(((Label)c).Text);
			if (c is TextBox) boxes.Add((TextBox)c);
			foreach (Control child in c.Controls) Walk(child, labels, boxes);
		}

		[Fact]
		public void SearchBuildsTextRangeAndDropDownConditionsAndRejectsBadNumber()
		{
			Search.SearchControl sc = new Search.SearchControl();
			sc.RememberValue = false;
			Page page = NewPage(sc);
			// A default value acts as typed text, so "ab" becomes the LIKE parameter "%ab%".
			Search.FieldInfo name = new Search.FieldInfo("Name", "名称", Search.FieldType.String);
			name.DefaultValue = "ab";
			Search.FieldInfo status = new Search.FieldInfo("Status", "状态", Search.FieldType.String);
			// The second value holds a quote, which the expected SQL shows doubled ('2'''). A
			// drop-down with nothing chosen gives an IN list of all its item values.
			status.Items = new ListItem[] { new ListItem("a", "1"), new ListItem("b", "2'") };
			sc.SearchFields = new Search.FieldInfo[] { name, new Search.FieldInfo("Price", "价格", Search.FieldType.Numeric),
				new Search.FieldInfo("Day", "日期", Search.FieldType.DateTime), status };
			// The expected SQL wraps InSQL as a subquery with alias A.
			sc.InSQL = "SELECT * FROM T";
			((TextBox)sc.FindControl("SCL_Price1")).Text = "5";
			((TextBox)sc.FindControl("SCL_Day2")).Text = "2024-02-03";
			string sql = sc.OutSQL;
			PagerParameter[] ps = sc.PagerParameters;
			// Only the name, Price1 (lower bound, >=) and Day2 (upper bound, <=) give parameters;
			// the empty boxes add none.
			Assert.Equal(3, ps.Length);
			Assert.Equal("%ab%", ps[0].Value);
			Assert.Equal(5m, ps[1].Value);
			Assert.Equal(new DateTime(2024, 2, 3), ps[2].Value);
			// With no SortFieldNames set, the expected SQL orders by the first search field
			// ascending.
			Assert.Equal("SELECT * FROM (SELECT * FROM T)A WHERE  A.Name LIKE @" + ps[0].Name + " AND A.Price >= @" + ps[1].Name
				+ " AND A.Day <= @" + ps[2].Name + " AND  Status In ('1','2''')   ORDER BY Name ASC ", sql);

			// A chosen drop-down value is an equality; a number that does not parse drops all conditions and alerts.
			sc = new Search.SearchControl();
			sc.RememberValue = false;
			page = NewPage(sc);
			// The same status field is reused; a default of "1" chooses an item, so it becomes an
			// equality with a parameter named after the field.
			status.DefaultValue = "1";
			sc.SearchFields = new Search.FieldInfo[] { status, new Search.FieldInfo("Price", "价格", Search.FieldType.Numeric) };
			sc.InSQL = "SELECT * FROM T";
			sc.SortFieldNames = "ID";
			sc.SortFieldAscend = false;
			Assert.StartsWith("SELECT * FROM (SELECT * FROM T)A WHERE  A.Status = @Status", sc.OutSQL);
			Assert.EndsWith(" ORDER BY ID DESC ", sc.OutSQL);
			Assert.Equal("1", sc.PagerParameters[0].Value);

			sc = new Search.SearchControl();
			sc.RememberValue = false;
			page = NewPage(sc);
			sc.SearchFields = new Search.FieldInfo[] { new Search.FieldInfo("Price", "价格", Search.FieldType.Numeric) };
			sc.InSQL = "SELECT * FROM T";
			((TextBox)sc.FindControl("SCL_Price2")).Text = "abc";
			// When parsing fails, OutSQL is InSQL itself with only the ORDER BY appended, and an
			// "alert" startup script is registered on the page.
			Assert.Equal("SELECT * FROM T ORDER BY Price ASC ", sc.OutSQL);
			Assert.True(page.IsStartupScriptRegistered("alert"));
		}

		[Fact]
		public void EditSaveReportsEachBadFieldThenWritesConvertedValues()
		{
			Edit.EditControl ec = new Edit.EditControl();
			Page page = NewPage(ec);
			Bug bug = new Bug();
			object saved = null;
			Edit.FieldInfo name = new Edit.FieldInfo("Name", "名称", Edit.FieldType.String);
			name.IsRequired = true;
			Edit.FieldInfo pwd = new Edit.FieldInfo("Pwd", "密码", Edit.FieldType.String);
			pwd.TextBoxMode = TextBoxMode.Password;
			// Closed is Boolean and renders as a drop-down. The five text boxes are therefore
			// Name, Pwd, its re-input box, Count and Day.
			ec.EidtFields = new Edit.FieldInfo[] { name, pwd, new Edit.FieldInfo("Count", "数量", Edit.FieldType.Numeric),
				new Edit.FieldInfo("Day", "日期", Edit.FieldType.DateTime), new Edit.FieldInfo("Closed", "关闭", Edit.FieldType.Boolean) };
			ec.EntityObject = bug;
			// Errors appear as label text after each caption; the regex below counts these.
			ec.ShowErrorAfter = true;
			// Runs only when every field passes, so saved stays null after a failed save.
			ec.OnSaveData = delegate(object entity) { saved = entity; };
			// The save button is clicked by raising its postback event directly.
			IPostBackEventHandler save = (IPostBackEventHandler)ec.FindControl("btnSave");
			StringBuilder labels = new StringBuilder();
			List<TextBox> boxes = new List<TextBox>();
			Walk(ec, labels, boxes);
			Assert.Equal(5, boxes.Count); // Name, Pwd, Pwd_ReInput, Count, Day
			// Each box is bad in its own way: blank required name, passwords "a" and "b" that
			// differ, non-numeric count, and a date of 30 February.
			boxes[0].Text = " ";
			boxes[1].Text = "a";
			boxes[2].Text = "b";
			boxes[3].Text = "x";
			boxes[4].Text = "2024-02-30";
			save.RaisePostBackEvent("");
			// Error labels appear only after saving, so the tree is walked again with the text
			// cleared.
			labels.Length = 0;
			Walk(ec, labels, new List<TextBox>());
			Assert.Contains("内容不能为空!", labels.ToString());
			Assert.Contains("两次输入不一致!", labels.ToString());
			// Caption "X：&nbsp;" then the error "&nbsp;message": Name, Pwd, Count and Day fail, Closed passes.
			Assert.Equal(4, Regex.Matches(labels.ToString(), "：&nbsp;&nbsp;.").Count);
			Assert.Null(saved);

			// The boxes list still holds the same TextBox objects from the first walk, so the
			// fixes go into the live form.
			boxes[0].Text = "bug";
			boxes[2].Text = "a";
			boxes[3].Text = "12";
			boxes[4].Text = "2024-02-03";
			((DropDownList)page.FindControl("ECL_Closed")).SelectedValue = "False";
			save.RaisePostBackEvent("");
			// The entity passed to OnSaveData is the bound object itself, with each value
			// converted to its property's type.
			Assert.Same(bug, saved);
			Assert.Equal("bug", bug.Name);
			Assert.Equal("a", bug.Pwd);
			Assert.Equal(12, bug.Count);
			Assert.Equal(new DateTime(2024, 2, 3), bug.Day);
			Assert.False(bug.Closed);

			// A field spanning two of a row's four slots leaves the fields after it in order, each once
			ec = new Edit.EditControl();
			NewPage(ec);
			ec.RowControls = 4;
			ec.EidtFields = new Edit.FieldInfo[] { new Edit.FieldInfo("Name", "名称", Edit.FieldType.String) { ColumnSpan = 2 },
				new Edit.FieldInfo("Pwd", "密码", Edit.FieldType.String), new Edit.FieldInfo("Count", "数量", Edit.FieldType.Numeric),
				new Edit.FieldInfo("Day", "日期", Edit.FieldType.DateTime), new Edit.FieldInfo("Closed", "关闭", Edit.FieldType.String) };
			ec.FindControl("btnSave"); // builds the form
			labels.Length = 0;
			Walk(ec, labels, boxes);
			// Only captions appear because no save has run. Each field appears once, in order,
			// after the two-slot Name.
			Assert.Equal("名称：&nbsp;密码：&nbsp;数量：&nbsp;日期：&nbsp;关闭：&nbsp;", labels.ToString());

			// Editing fills a dependent drop-down from the record's choice, then selects the record's value in it
			EditProbe edit = new EditProbe();
			NewPage(edit);
			Edit.FieldInfo parent = new Edit.FieldInfo("Name", "名称", Edit.FieldType.String);
			parent.Items = new ListItem[] { new ListItem("a"), new ListItem("b") };
			parent.TargetFieldName = "Pwd";
			// For the record's Name "b" this fills the dependent list with "b1" and "b2", so "b2"
			// can then be selected.
			parent.OnFillItem = delegate(DropDownList child, string value) { child.Items.Clear(); child.Items.Add(value + "1"); child.Items.Add(value + "2"); };
			Edit.FieldInfo dependent = new Edit.FieldInfo("Pwd", "密码", Edit.FieldType.String);
			dependent.Items = new ListItem[0];
			edit.EidtFields = new Edit.FieldInfo[] { parent, dependent };
			edit.ControlType = Edit.ControlType.Edit;
			edit.EntityObject = new Bug { Name = "b", Pwd = "b2" };
			// In Edit mode the load fills the controls from EntityObject: first the parent value,
			// then the dependent list, then its selection.
			edit.FirstLoad();
			Assert.Equal("b2", ((DropDownList)edit.FindControl("ECL_Pwd")).SelectedValue);
		}

		class EditProbe : Edit.EditControl
		{
			public void FirstLoad() { OnLoad(EventArgs.Empty); }
		}

		/// <summary>
		/// Exposes ViewState so the test can read the ORDER BY strings that the SQL setter stores.
		/// </summary>
		class PagerProbe : Pager
		{
			public object State(string key) { return ViewState[key]; }
		}

		[Fact]
		public void PagerReversesEachOrderByColumnAndNeedsOne()
		{
			PagerProbe pager = new PagerProbe();
			pager.ConnectionString = "";   // the count query then fails at once, after the ORDER BY is parsed
			// Setting SQL stores the ORDER BY in upper case and also a reversed copy. A column
			// with no direction counts as ascending, so NAME becomes NAME DESC, ID desc becomes ID
			// ASC, and Day asc becomes DAY DESC.
			Assert.ThrowsAny<Exception>(() => pager.SQL = "select * from T order by Name, ID desc, Day asc");
			Assert.Equal(" ORDER BY NAME, ID DESC, DAY ASC", pager.State("OrderString"));
			Assert.Equal(" ORDER BY NAME DESC, ID ASC, DAY DESC", pager.State("DescOrderString"));
			// A column name that contains "DESC" is still read as a name with no direction, so it
			// is reversed to DESC.
			Assert.ThrowsAny<Exception>(() => pager.SQL = "select * from T order by Description");
			Assert.Equal(" ORDER BY DESCRIPTION DESC", pager.State("DescOrderString"));
			// With no ORDER BY, the setter throws this exact message instead of the connection
			// error.
			Exception e = Assert.ThrowsAny<Exception>(() => pager.SQL = "select * from T");
			Assert.Equal("SQL 语句没有排序字段！", e.Message);
		}
	}
}
