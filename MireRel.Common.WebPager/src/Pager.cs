/*
 * Renders a paging bar for a data control on the same page and binds one page of rows from a SQL
 * query at a time. All settings and paging state live in ViewState, and SQLParser keeps its split
 * query there too through GetKeyValue and SetKeyValue. OnLoad rebuilds the bar's controls on each
 * request. Clicks and the page-size list route to CurrentPage, whose setter clamps the page,
 * fetches its rows through SQLParser, binds them by reflection, updates the bar, writes the
 * Session key and raises PageChanged. ConnectionString must be set before SQL, since the SQL
 * setter counts the rows at once.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Drawing;
using System.Reflection;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Web.UI.WebControls;
using MireRel.Common.DataAccess;
namespace MireRel.Common.WebPager
{
	/// <summary>
	/// 在DataGrid对象中实现分页。
	/// </summary>
	[DefaultProperty("Text"), ToolboxData("<{0}:Pager runat=server ></{0}:Pager>")]
	public class Pager :WebControl,INamingContainer
	{

		public delegate void PageChangedEventHandler(object sender, PageChangedEventArgs e);

		/// <summary>
		/// Raised after each assignment to CurrentPage, after SQL is set, and by Refresh when
		/// clamping moved the page; NewPage is the page actually bound.
		/// </summary>
		public event PageChangedEventHandler PageChanged;
		/// <summary>
		/// 页面变化事件的参数类。
		/// </summary>
		public class PageChangedEventArgs: EventArgs
		{
			private int m_NewPage;
			public PageChangedEventArgs(int p_NewPage)
			{
				this.m_NewPage = p_NewPage;
			}

			public int NewPage
			{
				get
				{
					return m_NewPage;
				}
			}
		}
		#region Class Fields
		/// <summary>
		/// Paging controls keyed by ID (Goto, First, Previous, Next, Last, Export and ddlPageSize);
		/// setPageBarState looks them up here. Each ID may be added only once per rebuild, because
		/// Hashtable.Add throws on a duplicate key.
		/// </summary>
		private Hashtable m_Buttons = new Hashtable();
		/// <summary>
		/// Page-number links keyed "1" up to PageBarPages; setPageBarState relabels them only when
		/// this table is not empty.
		/// </summary>
		private Hashtable m_LinkButtons = new Hashtable();
		private Hashtable m_LiteralControls = new Hashtable();
		/// <summary>
		/// Cached result of looking up BindControlID; cleared when that ID changes.
		/// </summary>
		private Control m_BoundControl;
		/// <summary>
		/// Text box read by the Goto button; setPageBarState writes the current page into it.
		/// </summary>
		private TextBox m_PageNum;
		/// <summary>
		/// Created lazily by Parser; its query state lives in ViewState, not in the object.
		/// </summary>
		private SQLParser m_Parser;
		private Label m_DetailMessage;
		/// <summary>
		/// These constants serve both as control IDs and as the cases Button_Click switches on.
		/// </summary>
		private const string conFirst = "First";
		private const string conPrevious = "Previous";
		private const string conNext = "Next";
		private const string conLast = "Last";
		private const string conPreGroup="<<";
		private const string conNextGroup=">>";
		private const string conGoto = "Goto";
		private const string conExport="Export";
		#endregion  //Class Fields

		#region Class Functions
		/// <summary>
		/// 绑定第p_CurrentPage页的数据到显示控件上。
		/// </summary>
		/// <param name="p_CurrentPage">需绑定数据的页号。</param>
		private void BoundPageData(int p_CurrentPage)
		{
			// Fetches only the rows of this page, using the split query stored by the last
			// ParseSQL call.
			DataTable dt = Parser.GetPageData(p_CurrentPage);
			
			// Setting DataSource by reflection lets any bound control with a public settable
			// DataSource property work; a control without one makes this chain throw before
			// DataBind.
			BoundControl.GetType().GetProperty("DataSource").GetSetMethod().Invoke(BoundControl, 
				new object[] {dt});
			BoundControl.DataBind();
		}
		/// <summary>
		/// 页面按钮点击事件。
		/// </summary>
		/// <param name="sender">事件发送者。</param>
		/// <param name="e">事件参数。</param>
		private void Button_Click(object sender, EventArgs e)
		{
			// The sender's ID picks the target. Every branch assigns CurrentPage, whose setter
			// clamps to 1..total pages, so values past either end land on the nearest page.
			switch (((WebControl)sender).ID)
			{
				case conFirst:
					this.CurrentPage = 1;
					break;
				case conPrevious:
					this.CurrentPage -= 1;
					break;
				case conNext:
					this.CurrentPage += 1;
					break;
				case conLast:
					// int.MaxValue is clamped by the setter to the last page.
					this.CurrentPage = int.MaxValue;
					break;
				case conPreGroup:
					// Last page of the previous group: at page 15 with 10 per group, GetPageBarNo
					// is 2 and this gives 10. On the first group it gives 0, which the setter
					// raises to 1.
					this.CurrentPage=(GetPageBarNo()-1)*this.PageBarPages;
					break;
				case conNextGroup:
					// First page of the next group: page 15 with 10 per group gives 21, which is
					// then clamped to the page count.
					this.CurrentPage=GetPageBarNo()*this.PageBarPages+1;
					break;
				// If the text doesn't parse as an int, the exception is swallowed before the
				// setter runs, so the page stays as it is. Errors of the setter reach the caller.
				case conGoto:
					int page;
					try
					{
						page = int.Parse(m_PageNum.Text);
					}
					catch
					{
						break;
					}
					this.CurrentPage = page;
					break;
				case conExport:
					// Exports using the full query and filter parameters, not only the page shown.
					ExcelHelper.ExportExcel(this.BindDataGrid(),this.ConnectionString,this.SQL,this.FilterParameters);
					// Reassigning the same page rebinds the grid and refreshes the bar after the
					// export.
					this.CurrentPage = this.CurrentPage;
					break;
				default:
					// Any other sender is taken to be a page-number link whose text is the page.
					this.CurrentPage = int.Parse(((LinkButton)sender).Text);
					break;
			}
		}
		/// <summary>
		/// 创建一个Button对象。
		/// </summary>
		/// <param name="buttonID">按钮的ID。</param>
		/// <param name="buttonText">按钮上显示的文本。</param>
		/// <returns>按钮控件的对象。</returns>
		private Button CreateButton(string buttonID, string buttonText)
		{
			Button b = new Button();
			b.ID = buttonID;
			b.Text = buttonText;
			b.Style.Add("MARGIN-LEFT: 4px;TEXT-DECORATION", "none");
			b.Click += new EventHandler(Button_Click);
			// Registered so setPageBarState can enable or disable it by ID.
			m_Buttons.Add(buttonID, b);
			return b;
		}
		/// <summary>
		/// 创建一个ImageButton控件。
		/// </summary>
		/// <param name="buttonID">按钮的ID。</param>
		/// <param name="buttonText">鼠标悬停在按钮上时显示的信息。</param>
		/// <param name="buttonImage">ImageButton控件显示的图片的URL。</param>
		/// <returns>ImageButton控件对象。</returns>
		private WebControl CreateImageButton(string buttonID,string buttonText,string buttonImage)
		{
			// With images off, a plain Button with the same ID is built instead, with the tooltip
			// text as its caption, so callers treat both as WebControl.
			if(this.ImageButtonEnabled)
			{
				ImageButton b = new ImageButton();
				b.ID = buttonID;
				b.ToolTip = buttonText;
				b.ImageUrl = buttonImage;
				// A CSS class, if given, replaces the inline padding and margin.
				if(!string.IsNullOrEmpty(this.PageImageCss))
				{
					b.CssClass=this.PageImageCss;
				}
				else
				{
					b.Style.Add("padding-top:2px;margin-bottom","-4px");
				}
				// Both kinds of button share Button_Click, which reads only the sender's ID.
				b.Click += new ImageClickEventHandler(Button_Click);
				m_Buttons.Add(buttonID, b);
				return b;
			}
			else
			{
				return CreateButton(buttonID,buttonText);
			}
		}
		/// <summary>
		/// 创建一个LinkButton对象。
		/// </summary>
		/// <param name="buttonID">按钮的ID。</param>
		/// <param name="buttonText">按钮上显示的文本。</param>
		/// <returns>按钮控件对象。</returns>
		private LinkButton CreateLinkButton(string buttonID, string buttonText)
		{
			LinkButton b = new LinkButton();
			b.ID = buttonID;
			b.Text = buttonText;
			b.Style.Add("MARGIN-LEFT: 4px;TEXT-DECORATION", "none");
			b.Click += new EventHandler(Button_Click);
			// Kept for setPageBarState, which looks link buttons up by the keys "1" to
			// PageBarPages.
			m_LinkButtons.Add(buttonID, b);
			return b;
		}
		/// <summary>
		/// 创建数据绑定控件。
		/// </summary>
		/// <returns>数据绑定控件对象。</returns>
		private DataGrid BindDataGrid()
		{
			// Searches only the direct children of the parent and stops at the first ID match,
			// even when that control is not a DataGrid. In that case, or when nothing matches, a
			// new grid with bold headers is returned for the export.
			DataGrid grid = null;
			foreach (Control control in this.Parent.Controls)
			{
				if (control.ID == this.BindControlID)
				{
					if (control is DataGrid)
					{
						grid = (DataGrid)(control);
					}
					break;
				}
			}
			if (grid == null)
			{
				grid = new DataGrid();
				grid.HeaderStyle.Font.Bold = true;
			}  
			
			return grid;
		}
			
		
		
		/// <summary>
		/// Gives SQLParser access to this control's ViewState, so the split query outlives the
		/// parser object.
		/// </summary>
		internal object GetKeyValue(string KeyName)
		{
			return this.ViewState[KeyName];
		}
		/// <summary>
		/// 得到当前页码所属的分页栏序号。
		/// </summary>
		/// <returns>分页栏序号。</returns>
		private int GetPageBarNo()
		{
			// Group of CurrentPage, rounded up: page 15 with 10 per group gives ceil(1.5) = 2,
			// page 20 gives 2, and page 0 gives 0.
			return Convert.ToInt32(Math.Ceiling(CurrentPage/(PageBarPages * 1.0)));
		}
		/// <summary>
		/// 得到一共多少页。
		/// </summary>
		/// <returns>页数。</returns>
		private int GetTotalPages()
		{
			// Rounded up: 95 records at 10 per page give 10 pages. 0 records give 0 pages, so the
			// clamps in CurrentPage and Refresh then yield 0. With the 全部 size of int.MaxValue,
			// any nonempty result is one page.
			return Convert.ToInt32(Math.Ceiling(TotalRecords/(PageRecords * 1.0)));
		}

		private DropDownList CreatePageSizeControl()
		{
			//每页显示   条记录 
			DropDownList ddlPageRecord=new DropDownList();
			// Posts the change at once, so the handler below runs on that postback.
			ddlPageRecord.AutoPostBack=true;
			ddlPageRecord.ID="ddlPageSize";
			ddlPageRecord.Items.Add("10");
			ddlPageRecord.Items.Add("20");
			ddlPageRecord.Items.Add("50");
			// The 全部 option carries int.MaxValue as its value, which PageRecords receives
			// unchanged.
			ddlPageRecord.Items.Add(new ListItem("全部",int.MaxValue.ToString()));
			// Shows the page size in use, also when OnLoad builds the list again.
			ddlPageRecord.SelectedIndex=ddlPageRecord.Items.IndexOf(ddlPageRecord.Items.FindByValue(this.PageRecords.ToString()));
			ddlPageRecord.SelectedIndexChanged+=new EventHandler(control_SelectedIndexChanged);
			// Also kept in m_Buttons, so OnLoad's clearing of that table covers this ID too.
			this.m_Buttons.Add("ddlPageSize",ddlPageRecord);
			return ddlPageRecord;
		}

		private void control_SelectedIndexChanged(object sender,EventArgs e)
		{
			DropDownList list = (DropDownList)sender;
			string str = list.SelectedValue;
			if (!string.IsNullOrEmpty(str))
			{
				// The page size changes before CurrentPage is set, so the clamp uses the page
				// count for the new size and page 1 is bound again.
				int pageSize = Convert.ToInt32(str);
				this.PageRecords = pageSize;
				this.CurrentPage = 1;
			}
		

		}
		#endregion  //Class Functions

		#region Event Functions

		protected override  void OnLoad(EventArgs e)
		{
			//两个页面上相同分页控件，必需在OnLoad里面初始化控件集，否则ViewState里只保存第一个控件集的内容，
			this.Controls.Clear();
			// The tables are emptied because OnLoad also runs again from Refresh and the SQL
			// setter. Hashtable.Add would otherwise throw on the repeated IDs.
			this.m_Buttons.Clear();
			this.m_LinkButtons.Clear();
			this.m_LiteralControls.Clear();
			// One full-width table with a single row of two cells: page info on the left, controls
			// on the right.
			Table t = new Table();
			t.CssClass = this.TableCss;
				t.BorderWidth = Unit.Pixel(0);
				t.CellSpacing = 0;
				t.CellPadding = 0;
				t.Width = Unit.Percentage(100.0);
			this.Controls.Add(t);
			TableRow tr = new TableRow();
			t.Rows.Add(tr);
			TableCell td = new TableCell();

			// Inline styles apply only when no CSS class is given.
			if (!string.IsNullOrEmpty(this.PageInfoCss))
			{
				td.CssClass = this.PageInfoCss;
			}
			else
			{
				td.Style.Add("padding-top", "6px");
				td.Style.Add("color", "#1C568A");
				td.HorizontalAlign = HorizontalAlign.Left;
			}
			int totalPages = GetTotalPages();
			this.m_DetailMessage = new Label();
			// Shows the current page, page count and record count; setPageBarState rewrites this
			// text whenever the page changes.
			string strDetailMessage = string.Format("&nbsp;第{0}页 | 共{1}页/{2}条记录",this.CurrentPage,totalPages,this.TotalRecords);
			this.m_DetailMessage.Text = strDetailMessage;
			td.Controls.Add(this.m_DetailMessage);
			tr.Cells.Add(td);
			td = new TableCell();
			if (!string.IsNullOrEmpty(this.PageButtonCss))
			{
				td.CssClass = this.PageButtonCss;
			}
			else
			{
				td.Style.Add("text-align", "right");
				td.Style.Add("padding-right", "15px");
				td.Style.Add("color", "#1C568A");
				
				td.HorizontalAlign = HorizontalAlign.Right;
			}
			Label lblTemp=new Label();
			lblTemp.Text="每页&nbsp;";
			td.Controls.Add(lblTemp);
			td.Controls.Add(CreatePageSizeControl());
			lblTemp=new Label();
			lblTemp.Text="&nbsp;条记录&nbsp;|&nbsp;第&nbsp;";
			td.Controls.Add(lblTemp);

			this.m_PageNum = new TextBox();
			// The Goto branch of Button_Click reads this box on postback.
			this.m_PageNum.ID = "AbsolutePage"; 
			this.m_PageNum.MaxLength = 10;
			this.m_PageNum.Style.Add("width", "30px");
			td.Controls.Add(this.m_PageNum);
			lblTemp=new Label();
			lblTemp.Text="&nbsp;页";
			td.Controls.Add(lblTemp);

			// Each image URL joins ImageBasePath with the file name, and backslashes from
			// Path.Combine become URL slashes; with both parts empty the URL is empty.
			td.Controls.Add(CreateImageButton(conGoto, "GO", Path.Combine(this.ImageBasePath, this.GoImagePath).Replace('\\', '/')));
			td.Controls.Add(new LiteralControl("&nbsp;&nbsp;"));

			td.Controls.Add(CreateImageButton(conFirst, "首页", Path.Combine(this.ImageBasePath, this.FirstImagePath).Replace('\\', '/')));
			td.Controls.Add(new LiteralControl("&nbsp;&nbsp;"));


			td.Controls.Add(CreateImageButton(conPrevious, "上一页", Path.Combine(this.ImageBasePath, this.PreviousImagePath).Replace('\\', '/')));
			td.Controls.Add(new LiteralControl("&nbsp;&nbsp;"));

			td.Controls.Add(CreateImageButton(conNext, "下一页", Path.Combine(this.ImageBasePath, this.NextImagePath).Replace('\\', '/')));
			td.Controls.Add(new LiteralControl("&nbsp;&nbsp;"));

			td.Controls.Add(CreateImageButton(conLast, "尾页", Path.Combine(this.ImageBasePath, this.LastImagePath).Replace('\\', '/')));
			td.Controls.Add(new LiteralControl("&nbsp;&nbsp;"));
			// The export button is created only when enabled; setPageBarState never changes its
			// state.
			if (this.ExportEnabled)
			{
				td.Controls.Add(CreateImageButton(conExport, "导出EXCEL", Path.Combine(this.ImageBasePath, this.ExportImagePath).Replace('\\', '/')));
			}
			tr.Cells.Add(td);
			// Only on the first request does the bar start: at the page the SQL setter chose from
			// StartPage and the page count, or at StartPage, which may come from the session, before
			// SQL is set.
			if (!Page.IsPostBack)
			{
				// 第一次显示
				setPageBarState(this.ViewState["CurrentPage"] == null ? this.StartPage : this.CurrentPage);
			}

			// The base call raises the Load event, also when OnLoad is called again from Refresh
			// or the SQL setter.
			base.OnLoad(e);
		}

		/// <summary>
		/// Raises PageChanged only when a handler is attached.
		/// </summary>
		private void OnPageChanged(object sender,PageChangedEventArgs e)
		{
			if ( PageChanged != null)
			{
				this.PageChanged(sender,e);
			}
		}




		/// <summary>
		/// 刷新分页选择栏和数据显示控件。
		/// </summary>
		public void Refresh()
		{
			// Kept to tell whether the row count changed, which decides whether the bar is
			// rebuilt.
			int oldTotal=this.TotalRecords;

			// Runs ParseSQL again on the stored SQL, refreshing both the count and the split
			// query.
			this.TotalRecords = this.Parser.ParseSQL(this.SQL);

			int totalPages = this.GetTotalPages();
			int currentPage = this.CurrentPage;
			// Same clamp as the CurrentPage setter: page 8 with only 5 pages left becomes 5, and
			// an unset page 0 becomes 1.
			int newPage = Math.Min(Math.Max(currentPage, 1), totalPages);
			// Writing ViewState directly bypasses the setter, so Session and PageChanged are
			// handled below and only when the page moved.
			this.ViewState["CurrentPage"] = newPage;
			this.BoundPageData(newPage);
			
			//检查记录总数有无变化
			if(oldTotal!=this.TotalRecords)
			{
				// A changed count rebuilds the bar's controls before their state is set.
				OnLoad(new EventArgs());
			}
		    this.setPageBarState(newPage);			
			if (currentPage != newPage)
			{
				this.SessionCurrentPage = newPage;
				this.OnPageChanged(this, new PageChangedEventArgs(newPage));
			}
		}
		
		


		/// <summary>
		/// 将值存放在控件状态ViewState中。
		/// </summary>
		/// <param name="KeyName">存放值的键名。</param>
		/// <param name="Value">需要存放的值。</param>
		internal void SetKeyValue(string KeyName, object Value)
		{
			this.ViewState[KeyName] = Value;
		}
		/// <summary>
		/// 设置分页控件上按钮和页码框、页数文本框的状态和显示情况。
		/// </summary>
		/// <param name="pageNumber">当前显示数据的页号。</param>
		private void setPageBarState(int pageNumber)
		{
			// Nothing is updated until OnLoad has built the controls.
			if (this.m_Buttons.Count < 1)
			{
				return;
			}

			//Previous
			bool buttonRuleValue = pageNumber > 1;
			((WebControl)this.m_Buttons[conFirst]).Enabled = buttonRuleValue;
			((WebControl)this.m_Buttons[conPrevious]).Enabled = buttonRuleValue;
			// First and Previous are enabled above only past page 1, and Next and Last below only
			// before the last page, so a single page disables all four.
			int totalPages = this.GetTotalPages();
			//Next
			buttonRuleValue = pageNumber < totalPages;
			((WebControl)this.m_Buttons[conNext]).Enabled = buttonRuleValue;
			((WebControl)this.m_Buttons[conLast]).Enabled = buttonRuleValue;

			string strCurPageValue = pageNumber.ToString();
			// Puts the page in the Goto box, so the next Goto uses it unless the user edits it.
			this.m_PageNum.Text = strCurPageValue;

			// The message reads CurrentPage from ViewState, not pageNumber, so callers store the
			// page before calling.
			string strDetailMessage = string.Format("&nbsp;第{0}页 | 共{1}页/{2}条记录",this.CurrentPage,totalPages,this.TotalRecords);
			this.m_DetailMessage.Text = strDetailMessage;

			if (this.m_LinkButtons.Count > 0)
			{
				int intPageBarPages = this.PageBarPages;
				// Example: 10 per group, page 12 and 12 pages give group 2, start 11 and end 12.
				// The ten links read 11 to 20, only 11 and 12 are visible, and 12 is bold.
				int intSelectedPageBar = Convert.ToInt32(Math.Ceiling(pageNumber/(intPageBarPages * 1.0)));
				int intStartPage = (intSelectedPageBar - 1) * intPageBarPages + 1;
				int intEndPage = Math.Min(intSelectedPageBar * intPageBarPages, totalPages);
				for (int i = 1; i <= intPageBarPages; i++)
				{
					LinkButton lbut = (LinkButton)this.m_LinkButtons[i.ToString()];
					lbut.Text = intStartPage.ToString();
					if (intStartPage <= intEndPage)
					{
						lbut.Visible = true;
					}
					else
					{
						lbut.Visible = false;
					}
					if (lbut.Text == strCurPageValue)
					{
						lbut.Font.Bold = true;
					}
					else
					{
						lbut.Font.Bold = false;
					}
					intStartPage++;
				}
			}
		}

		#endregion  //Event Functions

		#region Class Properties
		/// <summary>
		/// 　要绑定的数据显示控件的ID。
		/// </summary>
		[Category("分页"), Description("要绑定的数据显示控件的ID。")]
		public string BindControlID
		{
			get
			{
				return (string) this.ViewState["BindControlID"];
			}
			set
			{
				this.ViewState["BindControlID"] = value;
				// Clearing the cache makes BoundControl look up the new ID on its next use.
				this.m_BoundControl = null;
			}
		}
		private Control BoundControl
		{
			get
			{
				if (this.m_BoundControl == null)
				{
					// Searched in the parent's naming container; a missing control throws with a
					// message asking for a bound control.
					this.m_BoundControl = this.Parent.FindControl(this.BindControlID);
					if (this.m_BoundControl == null)
					{
						throw new NullReferenceException("您必须绑定一个显示数据的控件！");
					}
				}
				return this.m_BoundControl;
			}
		}
		/// <summary>
		///　数据库连接字符串。
		/// </summary>
		[Browsable(false)]
		public string ConnectionString
		{
			get
			{
				return (string) this.ViewState["ConnectionString"];
			}
			set
			{
				this.ViewState["ConnectionString"] = value;
			}
		}
		/// <summary>
		/// 直接设置当前页。
		/// </summary>
		[Browsable(false)]
		public int CurrentPage
		{
			get
			{
				if (this.ViewState["CurrentPage"] != null)
				{
					return (int) this.ViewState["CurrentPage"];
				}
				// 0 means no page is stored yet, which OnLoad uses to fall back to StartPage.
				return 0;
			}
			set
			{
				int totalPages = this.GetTotalPages();
				// Clamped to 1..total pages: 0 becomes 1, and int.MaxValue with 12 pages becomes
				// 12. With no records the total is 0, and so is the result.
				int newPage= Math.Min(Math.Max(value, 1), totalPages);
				this.ViewState["CurrentPage"] = newPage;
				// Rows bind first, then the bar reads the stored page, then Session and
				// PageChanged follow. Every assignment runs all of this, even when the page is
				// unchanged.
				BoundPageData(newPage);

				setPageBarState(newPage); 

				this.SessionCurrentPage = newPage;
				this.OnPageChanged(this, new PageChangedEventArgs(newPage));
			}
		}
		/// <summary>
		/// 按钮图片所在位置的基础路径。
		/// </summary>
		[Category("样式"), Description("按钮图片的基础路径"), DefaultValue(null)]
		public string ImageBasePath
		{
			get
			{
				// An unset path reads as an empty string, so Path.Combine in OnLoad never receives
				// null.
				string path = "";
				if (this.ViewState["ImageBasePath"] != null)
				{
					path = (string) this.ViewState["ImageBasePath"];
				}
				return path;
			}
			set
			{
				this.ViewState["ImageBasePath"] = value;
			}
		}
		/// <summary>
		/// 首页按钮的图片的URL的后半部分（ImageBasePath之此）。
		/// </summary>
		[Category("样式"), Description("[首页]按钮图片的文件名"), DefaultValue(null)]
		public string FirstImagePath
		{
			get
			{
				string path = "";
				if (this.ViewState["FirstImagePath"] != null)
				{
					path = (string) this.ViewState["FirstImagePath"];
				}
				return path;
			}
			set
			{
				this.ViewState["FirstImagePath"] = value;
			}
		}
		/// <summary>
		/// 下一页按钮的图片的URL的后半部分（ImageBasePath之此）。
		/// </summary>
		[Category("样式"), Description("[下一页]按钮图片的文件名"), DefaultValue(null)]
		public string NextImagePath
		{
			get
			{
				string path = "";
				if (this.ViewState["NextImagePath"] != null)
				{
					path = (string) this.ViewState["NextImagePath"];
				}
				return path;
			}
			set
			{
				this.ViewState["NextImagePath"] = value;
			}
		}
		/// <summary>
		/// 上一页按钮的图片的URL的后半部分（ImageBasePath之此）。
		/// </summary>
		[Category("样式"), Description("[上一页]按钮图片的文件名"), DefaultValue(null)]
		public string PreviousImagePath
		{
			get
			{
				string path = "";
				if (this.ViewState["PreviousImagePath"] != null)
				{
					path = (string) this.ViewState["PreviousImagePath"];
				}
				return path;
			}
			set
			{
				this.ViewState["PreviousImagePath"] = value;
			}
		}
		/// <summary>
		/// 尾页按钮的图片的URL的后半部分（ImageBasePath之此）。
		/// </summary>
		[Category("样式"), Description("[尾页]按钮图片的文件名"), DefaultValue(null)]
		public string LastImagePath
		{
			get
			{
				string path = "";
				if (this.ViewState["LastImagePath"] != null)
				{
					path = (string) this.ViewState["LastImagePath"];
				}
				return path;
			}
			set
			{
				this.ViewState["LastImagePath"] = value;
			}
		}

		/// <summary>
		/// 跳转按钮的图片的URL的后半部分（ImageBasePath之此）。
		/// </summary>
		[Category("样式"), Description("[GO]按钮图片的文件名"), DefaultValue(null)]
		public string GoImagePath
		{
			get
			{
				string path = "";
				if (this.ViewState["GoImagePath"] != null)
				{
					path = (string) this.ViewState["GoImagePath"];
				}
				return path;
			}
			set
			{
				this.ViewState["GoImagePath"] = value;
			}
		}
		/// <summary>
		/// 导出图片地址。
		/// </summary>
		[Category("样式"), Description("[导出]按钮图片的文件名"), DefaultValue(null)]
		public string ExportImagePath
		{
			get
			{
				string path = "";
				if (this.ViewState["ExportImagePath"] != null)
				{
					path = (string) this.ViewState["ExportImagePath"];
				}
				return path;
			}
			set
			{
				this.ViewState["ExportImagePath"] = value;
			}
		}
		internal IDataParameter[] FilterParameters
		{
			get
			{
				// Returns null when no PagerParameters are set. Otherwise each call builds a new
				// array from each Name and Value through DBHelper.CreateParameter.
				IDataParameter[] parameters = null;
				PagerParameter[] myParameters = this.PagerParameters;
				if (myParameters != null)
				{
					int Len = myParameters.Length;
					parameters = new IDataParameter[Len];
					for (int i = 0; i < Len; i ++)
					{
						parameters[i] = DBHelper.CreateParameter(myParameters[i].Name, myParameters[i].Value);
					}
				}
				return parameters;
			}
		}
		/// <summary>
		/// 是否显示导出按钮。
		/// </summary>
		[Category("分页"), Description("是否显示 [导出到Excel] 按钮"), DefaultValue(true)]
		public bool ExportEnabled
		{
			get
			{
				bool enabled =true;
				if(this.ViewState["ExportEnabled"]!=null)
				{
					enabled=(bool)this.ViewState["ExportEnabled"];
				}
				return enabled;
			}
			set
			{
				this.ViewState["ExportEnabled"]=value;
			}
		}
		/// <summary>
		/// 显示页码的栏位中，一次最多显示几个页码。
		/// </summary>
		[Category("分页"), Description("在页码列表中显示的页码总数。"), DefaultValue(10)]
		public int PageBarPages
		{
			get
			{
				int intValue = 10;
				if (this.ViewState["PageBarPages"] != null)
				{
					intValue = (int) this.ViewState["PageBarPages"];
				}
				return intValue;
			}
			set
			{
				this.ViewState["PageBarPages"] = value;
			}
		}

		/// <summary>
		/// 每页显示记录数。
		/// </summary>
		[Category("分页"), Description("一页中的记录总数。"), DefaultValue(10)]
		public int PageRecords
		{
			get
			{
				// Defaults to 10 rows, the first item of the page-size list.
				int intValue = 10;
				if (this.ViewState["PageRecords"] != null)
				{
					intValue = (int) this.ViewState["PageRecords"];
				}
				return intValue;
			}
			set
			{
				this.ViewState["PageRecords"] = value;
			}
		}
		/// <summary>
		/// 指定按钮是属于Button,还是ImageButton。
		/// </summary>

		[Category("样式"), Description("是否使用图片作为分页按钮"), DefaultValue(true)]
		public bool ImageButtonEnabled
		{
			get
			{
				bool enabled=true;
				if(this.ViewState["ImageButtonEnabled"]!=null)
				{
					enabled=(bool)this.ViewState["ImageButtonEnabled"];
				}
				return enabled;
			}
			set
			{
				this.ViewState["ImageButtonEnabled"]=value;
			}
		}
		/// <summary>
		/// 分页控件的CSS样式表类。
		/// </summary>

		[Category("样式"), Description("分页控件所在的Table CSS样式"), DefaultValue(null)]
		public string TableCss
		{
			get
			{
				string str = "";
				if (this.ViewState["TableCss"] != null)
				{
					str = (string) this.ViewState["TableCss"];
				}
				return str;
			}
			set
			{
				this.ViewState["TableCss"] = value;
			}
		}
		/// <summary>
		/// 信息栏CSS样式。
		/// </summary>
		[Category("样式"), Description("分页控件页面信息部分的 CSS样式"), DefaultValue(null)]
		public string PageInfoCss
		{
			get
			{
				string str = "";
				if (this.ViewState["PageInfoCss"] != null)
				{
					str = (string) this.ViewState["PageInfoCss"];
				}
				return str;
			}
			set
			{
				this.ViewState["PageInfoCss"] = value;
			}
		}
		/// <summary>
		/// 分页按钮栏CSS样式。
		/// </summary>
		[Category("样式"), Description("分页控件按钮部分的 CSS样式"), DefaultValue(null)]
		public string PageButtonCss
		{
			get
			{
				string str = "";
				if (this.ViewState["PageButtonCss"] != null)
				{
					str = (string) this.ViewState["PageButtonCss"];
				}
				return str;
			}
			set
			{
				this.ViewState["PageButtonCss"] = value;
			}
		}
		/// <summary>
		/// 图片CSS样式。
		/// </summary>
		[Category("样式"), Description("分页控件图片部分的 CSS样式"), DefaultValue(null)]
		public string PageImageCss
		{
			get
			{
				string str = "";
				if (this.ViewState["PageImageCss"] != null)
				{
					str = (string) this.ViewState["PageImageCss"];
				}
				return str;
			}
			set
			{
				this.ViewState["PageImageCss"] = value;
			}
		}
		/// <summary>
		/// 为SQL语句页码参数设置参数值。
		/// </summary>
		[Browsable(false)]
		public PagerParameter[] PagerParameters
		{
			get
			{
				// Stored under the key PageParameters, which differs from the property name.
				return (PagerParameter[]) this.ViewState["PageParameters"];
			}
			set
			{
				this.ViewState["PageParameters"] = value;
			}
		}
		/// <summary>
		/// SQL 语句的参数的前缀。
		/// </summary>
		[Browsable(false)]
		public string ParameterPrefix
		{
			get
			{
				return DBHelper.ParameterPrefix;
			}
		}
		/// <summary>
		/// SQL解析器对象。
		/// </summary>
		private SQLParser Parser
		{
			get
			{
				// Created once per Pager instance; the data it needs across postbacks stays in
				// ViewState.
				if (this.m_Parser == null)
				{
					this.m_Parser = new SQLParser(this);
				}
				return this.m_Parser;
			}
		}
		/// <summary>
		/// 当前页号在Session中的存取。
		/// </summary>
		private int SessionCurrentPage
		{
			get
			{
				// Read only when StartPageID is not empty. A stored 0 and a missing value both
				// read as 0, which StartPage treats as unset.
				int currentPage = 0;
				string startedPageID = this.StartPageID;
				if (startedPageID.Length > 0)
				{
					object pageSession = this.Page.Session[startedPageID];
					if (pageSession != null)
					{
						currentPage = (int) pageSession;
					}
				}
				return currentPage;
			}
			set
			{
				string startedPageID = this.StartPageID;
				// Without a key name, the page is not remembered.
				if (startedPageID.Length > 0)
				{
					this.Page.Session[startedPageID] = value;
				}
			}
		}
		/// <summary>
		/// SQL 语句。
		/// </summary>
		[Browsable(false)]
		public string SQL
		{
			get
			{
				// Convert.ToString turns a missing value into an empty string, so unset SQL throws
				// here.
				string strSQL = Convert.ToString(this.ViewState["SQL"]);
				if (strSQL.Length == 0)
				{
					throw new Exception("SQL 语句为空！");
				}
				return strSQL;
			}
			set
			{
				// ConnectionString must already be set, because the row count is queried right
				// away.
				if (this.ConnectionString == null)
				{
					throw new Exception("必须提供连接字符串！");	
				}
				if (value.Length == 0)
				{
					throw new Exception("SQL 语句为空！");
				}
				this.ViewState["SQL"] = value;
				// Parses and counts at once; a statement without ORDER BY throws in ParseSQL.
				this.TotalRecords = this.Parser.ParseSQL(value);
				int pageNumber = 1;
				// On a postback, a new query always starts at page 1, and the bar is rebuilt for
				// the new count through OnLoad before its state is set.
				if (this.Page.IsPostBack)
				{
					SessionCurrentPage = pageNumber;
					this.ViewState["CurrentPage"] = pageNumber;
					BoundPageData(pageNumber);
					OnLoad(new System.EventArgs());
					setPageBarState(pageNumber);

				}
				else
				{
					// On the first request, StartPage is clamped; StartPage prefers the Session
					// value. For example, StartPage 7 with 5 pages gives 5, and that corrected
					// value is written back to Session. OnLoad's first-request branch then sets
					// the bar.
					int startPage = this.StartPage;
					pageNumber = Math.Min(Math.Max(startPage, 1), this.GetTotalPages());
					if (pageNumber != startPage)
					{
						SessionCurrentPage = pageNumber;
					}
					this.ViewState["CurrentPage"] = pageNumber;
					BoundPageData(pageNumber);

				}

				// Raised in both branches with the page that was bound.
				this.OnPageChanged(this,new PageChangedEventArgs(pageNumber));
			}
		}
		/// <summary>
		/// 初始显示第几页的数据，默认显示第一页。
		/// </summary>
		[Category("分页"), Description("初始显示第几页的数据，默认显示第一页。")]
		public int StartPage
		{
			get
			{
				// A remembered Session page takes priority over the configured value; the default
				// is 1.
				int currentPage = this.SessionCurrentPage;
				if (currentPage != 0)
				{
					return currentPage;
				}
				if (this.ViewState["StartPage"] != null)
				{
					return (int) this.ViewState["StartPage"];
				}
				return 1;
			}
			set
			{
				this.ViewState["StartPage"] = value;
			}
		}
		/// <summary>
		/// 指定页面跳到其它页面返回时记录当前页的Session的键名，该键中保存当前页码。空表示不用记录当前页。
		/// </summary>

		[Category("分页"), Description("记录当前选择的页号Session键名，用于当跳转到其它页后再返回此页时，自动选择上次选择的页，该属性为空表示不记录当前选择页。")]
		public string StartPageID
		{
			get
			{
				// An unset key reads as empty, which turns Session storage off.
				return Convert.ToString(this.ViewState["StartPageID"]);
			}
			set
			{
				this.ViewState["StartPageID"] = value;
			}
		}
		/// <summary>
		/// 记录总数。
		/// </summary>
		internal int TotalRecords
		{
			get
			{
				// Zero until a query has been parsed.
				int intValue = 0;
				if (this.ViewState["TotalRecords"] != null)
				{
					intValue =  (int) this.ViewState["TotalRecords"];
				}
				return intValue;
			}
			set
			{
				this.ViewState["TotalRecords"] = value;
			}
		}
		#endregion  //Class Properties
	}

}
