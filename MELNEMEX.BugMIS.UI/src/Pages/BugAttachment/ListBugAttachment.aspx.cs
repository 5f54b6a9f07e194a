/*
 * Lists bug attachment records in a searchable, paged grid and lets users with the matching rights
 * add or delete them. OnInit reads the user's BugAttachment rights to decide which buttons the
 * search control shows. Page_Load sets up the search fields on the first request. BindData then
 * hands the search control's connection, pager parameters and generated SQL to Pager1. Later
 * searches re-run BindData through the OutSQLValueChanged event, add jumps to the edit page, and
 * delete removes the ticked rows before reloading the list.
 */
using System;
using MileRix.Security.BillSecurity;
using System.Web.UI;
using System.Web.UI.WebControls;
using MELNEMEX.BugMIS.BLL;
using MELNEMEX.BugMIS.Entity;
using MELNEMEX.SearchControl;

using MELNEMEX.BugMIS.UI;

public partial class Pages_BugAttachment_ListBugAttachment : MELNEMEX.BugMIS.UI.BasePage
{
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        this.IsFunctionControl = true;
        this.FunctionID = "BugAttachment";

        // OnInit runs on every request, postbacks included, so these button flags always reflect
        // the current rights.
        SearchControl1.ShowDelete = this.HasFunction("BugAttachment/Delete");

        SearchControl1.ShowAddNew = this.HasFunction("BugAttachment/Add");
    }

    /// <summary>
    /// 页面初始化时调用的一些方法
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            //缺陷ID
            FieldInfo FBug_id = new FieldInfo("Bug_ID", "缺陷ID", FieldType.String);
            // The bug ID field gets its choices from Helper.GetListItem_Bug rather than being left
            // as free text.
            FBug_id.Items = Helper.GetListItem_Bug();

            //文件路径
            FieldInfo FFilePath = new FieldInfo("FilePath", "文件路径", FieldType.String);

            //文件名称
            FieldInfo FFileName = new FieldInfo("FileName", "文件名称", FieldType.String);

            //搜索框控件
            this.SearchControl1.SearchFields = new FieldInfo[] { FBug_id, FFilePath, FFileName};
            //绑定排序
            SearchControl1.SortFieldNames = "ID";
            //绑定配置环境的数据库连接字符串
            SearchControl1.ConnectionString = MELNEMEX.BugMIS.UI.Helper.GetConnectionString();
            //list控件显示内容
            SearchControl1.ColumnWidth = new Unit[] { Unit.Percentage(10), Unit.Percentage(23), Unit.Percentage(10), Unit.Percentage(23), Unit.Percentage(10), Unit.Percentage(23) };
            SearchControl1.LabelHorizontalAlign = HorizontalAlign.Right;
            SearchControl1.ContentControlWidth = Unit.Pixel(180);

            //绑定数据源
            BindData();
        }
        // The handlers are attached outside the IsPostBack check because event subscriptions are
        // not kept between requests. Without this, search, add and delete postbacks would reach no
        // handler.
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
            // The pager takes the connection and paging state from the search control, so both
            // work on the same query.
            Pager1.ConnectionString = this.SearchControl1.ConnectionString;
            Pager1.PagerParameters = this.SearchControl1.PagerParameters;

            Pager1.SQL = SearchControl1.OutSQL;
        }
        catch (Exception ex)
        {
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
        Response.Redirect("ModifyBugAttachment.aspx?type=add");
    }

    protected void SearchControl1_OnDelete()
    {
        // 先取得选中记录的keys
        string keys = Helper.GetDatagridItems(dg);

        // The redirect sits after the try block because Response.Redirect ends the response by
        // throwing an exception, which the catch here would otherwise report as an error.
        try
        {
            // With nothing ticked, no delete runs, but the list page is still reloaded below.
            if (keys != string.Empty)
            {
                // 删除数据
                string condition = string.Format("ID in ({0})", keys);
                // For keys such as 3,7 the condition becomes ID in (3,7), so every ticked row is
                // removed in a single call.
                MELNEMEX.BugMIS.BLL.BLLFactory<BugAttachment>.Instance.DeleteByCondition(condition);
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
        Response.Redirect("ListBugAttachment.aspx");
    }
}
