/*
 * Bug list page for the project chosen in the session. OnInit sets the page's function ID and
 * shows the add and delete buttons only for users holding those functions. The first load
 * configures SearchControl1 with the project field fixed to the session project, then BindData
 * hands the resulting SQL to Pager1. Handlers are attached on every request, and dg_ItemDataBound
 * replaces the ID labels with names.
 */
using System;
using System.Web.UI.WebControls;
using MireRel.Common.WebPager;
using MELNEMEX.BugMIS.BLL;
using MELNEMEX.BugMIS.Entity;
using MELNEMEX.BugMIS.UI;
using MELNEMEX.SearchControl;

public partial class Pages_Bug_ListBug : BasePage
{
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        this.IsFunctionControl = true;
        this.FunctionID = "Bug";
        // Buttons are shown only for users holding "Bug/Delete" and "Bug/Add".
        SearchControl1.ShowDelete = HasFunction("Bug/Delete");
        SearchControl1.ShowAddNew = HasFunction("Bug/Add");
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        //未选择项目时回到首页选择
        string projectId = (string)Session["project_id"];
        // Response.Redirect ends the response here, so nothing below runs without a project.
        if (projectId == null)
        {
            Response.Redirect("../../default.aspx");
        }
        if (!Page.IsPostBack)
        {
            //只列出所选项目的缺陷
            FieldInfo field = new FieldInfo("Project_ID", "所属项目", FieldType.String);
            field.Items = Helper.GetListItem_Project();
            // Fixed to the session project and disabled, so every search stays within that
            // project.
            field.DefaultValue = projectId;
            field.Enabled = false;
            FieldInfo module = new FieldInfo("ProjectModule_ID", "所属模块", FieldType.String);
            // Module and version choices list only the chosen project's entries.
            module.Items = Helper.GetListItem_Module(projectId);
            FieldInfo version = new FieldInfo("ReleaseVersion_ID", "发布版本", FieldType.String);
            version.Items = Helper.GetListItem_ReleaseVersion(projectId);
            FieldInfo status = new FieldInfo("BugStatus_ID", "缺陷状态", FieldType.String);
            status.Items = Helper.GetListItem_BugStatus();
            FieldInfo severity = new FieldInfo("SeverityType_ID", "严重程度", FieldType.String);
            severity.Items = Helper.GetListItem_Severity();
            // The field order sets the order of the search inputs.
            SearchControl1.SearchFields = new FieldInfo[]
                {
                    field, new FieldInfo("BugName", "缺陷名称", FieldType.String), module, version, status, severity,
                    new FieldInfo("Creator", "创建人员", FieldType.String),
                    new FieldInfo("CreateTime", "创建时间", FieldType.DateTime)
                };
            SearchControl1.SortFieldNames = "ID";
            SearchControl1.ConnectionString = Helper.GetConnectionString();
            // Six widths alternating 10% and 23%, 99% in total.
            SearchControl1.ColumnWidth = new Unit[] { Unit.Percentage(10), Unit.Percentage(23), Unit.Percentage(10), Unit.Percentage(23), Unit.Percentage(10), Unit.Percentage(23) };
            SearchControl1.LabelHorizontalAlign = HorizontalAlign.Right;
            SearchControl1.ContentControlWidth = Unit.Pixel(180);
            // Only the first load binds here; later searches bind through OutSQLValueChanged.
            BindData();
        }
        // Handlers are not kept between requests, so they are attached on every load, before
        // postback events fire.
        SearchControl1.OutSQLValueChanged += new OutSQLChangedHandle(SearchControl1_OutSQLValueChanged);
        SearchControl1.OnAddNew += new AddNewHandler(SearchControl1_OnAddNew);
        SearchControl1.OnDelete += new DeleteHandler(SearchControl1_OnDelete);
    }
    /// <summary>
    /// 绑定列表数据
    /// </summary>
    private void BindData()
    {
        try
        {
            // Pager1 runs SearchControl1's current SQL with its parameters on the same connection.
            Pager1.ConnectionString = SearchControl1.ConnectionString;
            Pager1.PagerParameters = SearchControl1.PagerParameters;
            Pager1.SQL = SearchControl1.OutSQL;
            // Columns 7 and 8 of dg are chosen by index, so reordering the markup columns changes
            // which ones these checks hide.
            dg.Columns[7].Visible = HasFunction("Bug/View");
            dg.Columns[8].Visible = HasFunction("Bug/Modify");
        }
        catch (Exception exp)
        {
            // Errors are shown on the page instead of being thrown.
            Helper.ShowError(this, exp, false);
        }
    }

    protected void SearchControl1_OutSQLValueChanged(object sender, OutSQLChangedEventArgs e)
    {
        BindData();
    }

    protected void SearchControl1_OnAddNew()
    {
        Response.Redirect("AddBug.aspx");
    }

    protected void SearchControl1_OnDelete()
    {
        //得到所有选定的记录编号
        string idCollection = Helper.GetDatagridItems(dg);
        try
        {
            // With nothing selected, no delete runs and the page just reloads.
            if (idCollection != string.Empty)
            {
                // The selected IDs go straight into the condition, e.g. "3,5" gives "ID in (3,5)".
                BLLFactory<Bug>.Instance.DeleteByCondition(string.Format("ID in ({0})", idCollection));
            }
        }
        catch (Exception exp)
        {
            Helper.ShowError(this, exp, false);
            // Returning skips the redirect so the error stays visible.
            return;
        }
        Response.Redirect("ListBug.aspx");
    }

    /// <summary>
    /// 把模块、状态、严重程度的编号显示为名称
    /// </summary>
    protected void dg_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        // Only data rows are touched; header and footer rows are skipped.
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.EditItem)
        {
            Label label = (Label)e.Item.FindControl("lblProjectModule_ID");
            // The label arrives holding an ID; FindByID throws FormatException on empty or
            // non-numeric text, and an unknown ID shows blank. Each row costs three queries.
            ProjectModuleInfo module = BLLFactory<ProjectModule>.Instance.FindByID(label.Text);
            label.Text = module == null ? "" : module.Name;
            label = (Label)e.Item.FindControl("lblBugStatus_ID");
            BugStatusInfo status = BLLFactory<BugStatus>.Instance.FindByID(label.Text);
            label.Text = status == null ? "" : status.Name;
            label = (Label)e.Item.FindControl("lblSeverityType_ID");
            SeverityTypeInfo severity = BLLFactory<SeverityType>.Instance.FindByID(label.Text);
            label.Text = severity == null ? "" : severity.Name;
            // Edit rows get the hover class but no mouseout handler, so they keep it.
            e.Item.Attributes.Add("onmouseover", "this.className='HighLightItem'");
        }
        if (e.Item.ItemType == ListItemType.Item)
        {
            e.Item.Attributes.Add("onmouseout", "this.className='Item'");
        }
        else if (e.Item.ItemType == ListItemType.AlternatingItem)
        {
            e.Item.Attributes.Add("onmouseout", "this.className ='AlternatingItem'");
        }
    }
}
