/*
 * Lists bug types in a searchable, paged grid filtered by name and note. OnInit shows the add and
 * delete buttons only when the user holds BugType/Add or BugType/Delete. BindData feeds the search
 * control's SQL to Pager1 and also sets whether the grid's view and modify columns are visible.
 * Search changes rebind through OutSQLValueChanged, add redirects to ModifyBugType.aspx, and
 * delete removes the ticked rows and then reloads this page.
 */
using System;
using MileRix.Security.BillSecurity;
using System.Web.UI;
using System.Web.UI.WebControls;
using MELNEMEX.BugMIS.BLL;
using MELNEMEX.BugMIS.Entity;
using MELNEMEX.SearchControl;

using MELNEMEX.BugMIS.UI;

public partial class Pages_BugType_ListBugType : MELNEMEX.BugMIS.UI.BasePage
{
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        this.IsFunctionControl = true;
        this.FunctionID = "BugType";

        // These flags are set on each request, so a change in the user's rights shows up on the
        // next postback.
        SearchControl1.ShowDelete = this.HasFunction("BugType/Delete");

        SearchControl1.ShowAddNew = this.HasFunction("BugType/Add");
    }

    /// <summary>
    /// 页面初始化时调用的一些方法
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            FieldInfo Fname = new FieldInfo("Name", "名称", FieldType.String);


            FieldInfo FNote = new FieldInfo("Note", "备注", FieldType.String);




            //搜索框控件
            this.SearchControl1.SearchFields = new FieldInfo[] {Fname, FNote};
            //绑定排序
            SearchControl1.SortFieldNames = "ID";
            //绑定配置环境的数据库连接字符串
            SearchControl1.ConnectionString = MELNEMEX.BugMIS.UI.Helper.GetConnectionString();
            //list控件显示内容
            SearchControl1.ColumnWidth = new Unit[] {Unit.Percentage(10), Unit.Percentage(23), Unit.Percentage(10), Unit.Percentage(23), Unit.Percentage(10), Unit.Percentage(23)};
            SearchControl1.LabelHorizontalAlign = HorizontalAlign.Right;
            SearchControl1.ContentControlWidth = Unit.Pixel(180);

            //绑定数据源
            BindData();
        }
        // These subscriptions are not kept across requests, so they are made on every load and not
        // just the first.
        SearchControl1.OutSQLValueChanged += new OutSQLChangedHandle(SearchControl1_OutSQLValueChanged);
        SearchControl1.OnAddNew += new AddNewHandler(SearchControl1_OnAddNew);
        SearchControl1.OnDelete += new DeleteHandler(SearchControl1_OnDelete);
    }

    /// <summary>
    /// 绑定数据源
    /// </summary>
    private void BindData()
    {
        try
        {
            Pager1.ConnectionString = this.SearchControl1.ConnectionString;
            Pager1.PagerParameters = this.SearchControl1.PagerParameters;

            // Column visibility is reset on every bind, not only on the first request, so columns
            // 4 and 5 follow the user's View and Modify rights after each search.
            Pager1.SQL = SearchControl1.OutSQL;

            // 设置按钮的可见性.但由于默认是不可见,所以如果权限判断是可见才显示
            dg.Columns[4].Visible = this.HasFunction("BugType/View");
            dg.Columns[5].Visible = this.HasFunction("BugType/Modify");
        }
        catch (Exception ex)
        {
            // A failure anywhere in the block above is shown on the page. Any pager settings made
            // before the failing line stay as set.
            Helper.ShowError(this, ex, false);
        }
    }

    protected void SearchControl1_OutSQLValueChanged(object sender, OutSQLChangedEventArgs e)
    {
        BindData();
    }

    protected void SearchControl1_OnAddNew()
    {
        // 跳转到添加界面
        Response.Redirect("ModifyBugType.aspx?type=add");
    }

    protected void SearchControl1_OnDelete()
    {
        // 先取得选中记录的keys
        string keys = Helper.GetDatagridItems(dg);

        try
        {
            // An empty key list skips the delete, but the user is still sent back to the list.
            if (keys != string.Empty)
            {
                // 删除数据
                string condition = string.Format("ID in ({0})", keys);
                // For keys such as 2,5 the condition reads ID in (2,5), and all ticked bug types
                // are deleted in a single call.
                MELNEMEX.BugMIS.BLL.BLLFactory<BugType>.Instance.DeleteByCondition(condition);
            }
        }
        catch (Exception ex)
        {
            // 显示操作异常
            Helper.ShowError(this, ex, false);
            // 发生异常后不往下执行
            return;
        }

        // 操作成功后转向LIST页面
        Response.Redirect("ListBugType.aspx");
    }
}
