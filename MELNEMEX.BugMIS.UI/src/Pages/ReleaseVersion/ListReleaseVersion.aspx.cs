/*
 * Lists the release versions of the project chosen in session in a paged grid, filtered by a
 * search control whose project field is fixed to that project. BindData moves the search control's
 * SQL and paging settings into the pager. Row binding swaps each project ID for the project's name
 * and adds hover styling. Add, delete, view and modify appear only for users holding the matching
 * ReleaseVersion functions.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using MireRel.Common.WebPager;
using MELNEMEX.BugMIS.BLL;
using MELNEMEX.BugMIS.Entity;
using MELNEMEX.BugMIS.UI;
using MELNEMEX.SearchControl;

public class Pages_ReleaseVersion_ListReleaseVersion : BasePage
{
    protected MELNEMEX.SearchControl.SearchControl SearchControl1;
    protected DataGrid dg;
    protected Pager Pager1;

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);

        IsFunctionControl = true;
        FunctionID = "ReleaseVersion";

        SearchControl1.ShowDelete = this.HasFunction("ReleaseVersion/Delete");
        SearchControl1.ShowAddNew = this.HasFunction("ReleaseVersion/Add");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            FieldInfo field_Project_ID = new FieldInfo("Project_ID", "所属项目", FieldType.String);
            field_Project_ID.Items = Helper.GetListItem_Project();
            // Defaults the project filter to the session project and disables it, so the user
            // cannot search other projects; with no project chosen the default is null.
            field_Project_ID.DefaultValue = (string)Session["project_id"];
            field_Project_ID.Enabled = false;

       
            FieldInfo field_Name = new FieldInfo("Name", "版本名称", FieldType.String);

            FieldInfo field_PreReleaseTime = new FieldInfo("PreReleaseTime", "预发布时间", FieldType.DateTime);

            FieldInfo field_ReleaseTime = new FieldInfo("ReleaseTime", "真实发布时间", FieldType.DateTime);

            FieldInfo field_Creator = new FieldInfo("Creator", "创建人", FieldType.String);

            FieldInfo field_CreateTime = new FieldInfo("CreateTime", "创建时间", FieldType.DateTime);

            FieldInfo field_Note = new FieldInfo("Note", "备注", FieldType.String);

            SearchControl1.SearchFields = new FieldInfo[] { field_Project_ID,field_Name, field_PreReleaseTime, field_ReleaseTime,field_Creator,field_CreateTime,field_Note};
            SearchControl1.SortFieldNames = "ID";
            SearchControl1.ConnectionString = Helper.GetConnectionString();
            SearchControl1.ColumnWidth = new Unit[] { Unit.Percentage(10), Unit.Percentage(23), Unit.Percentage(10), Unit.Percentage(23), Unit.Percentage(10), Unit.Percentage(23)};
            SearchControl1.LabelHorizontalAlign = HorizontalAlign.Right;
            BindData();
        }
        // Attached on every request because event subscriptions are not kept across postbacks.
        SearchControl1.OutSQLValueChanged += new OutSQLChangedHandle(SearchControl1_OutSQLValueChanged);
        SearchControl1.OnAddNew += new AddNewHandler(SearchControl1_OnAddNew);
        SearchControl1.OnDelete += new DeleteHandler(SearchControl1_OnDelete);
    }

    private void BindData()
    {
        try
        {
            Pager1.ConnectionString = SearchControl1.ConnectionString;
            Pager1.PagerParameters = SearchControl1.PagerParameters;
            Pager1.SQL = SearchControl1.OutSQL;

            // Columns 9 and 10 must match the grid's column order; adding or moving a column
            // shifts them.
            dg.Columns[9].Visible = this.HasFunction("ReleaseVersion/View");
            dg.Columns[10].Visible = this.HasFunction("ReleaseVersion/Modify");
        }
        catch (Exception e)
        {
            Helper.ShowError(this, e, false);
        }
    }

    protected void SearchControl1_OutSQLValueChanged(object sender, OutSQLChangedEventArgs e)
    {
        BindData();
    }

    protected void SearchControl1_OnAddNew()
    {
        Response.Redirect("ModifyReleaseVersion.aspx?type=add");
    }


    protected void SearchControl1_OnDelete()
    {
        string deleteItems = Helper.GetDatagridItems(dg);
        try
        {
            if (deleteItems != string.Empty)
            {
                // E.g. checked IDs "4,9" give "ID in (4,9)"; with no rows checked nothing is
                // deleted, but the list still reloads.
                string condition = string.Format("ID in ({0})", deleteItems);
                BLLFactory<ReleaseVersion>.Instance.DeleteByCondition( condition);
            }
        }
        catch (Exception e)
        {
            Helper.ShowError(this,e,false);
            // Skips the redirect so the error message stays on the page.
            return;
        }
        Response.Redirect("ListReleaseVersion.aspx");
    }

    protected void dg_ItemDataBound(object sender, DataGridItemEventArgs e)
    {

        if (e.Item.ItemType == ListItemType.Item ||
        e.Item.ItemType == ListItemType.AlternatingItem ||
        e.Item.ItemType == ListItemType.EditItem)
        {
            // Each data or edit row needs a label named lblProject_ID that holds the raw project
            // ID.
            Label lblProject_ID = e.Item.FindControl("lblProject_ID") as Label;

            // One project lookup per row; afterwards the label shows the project name instead of
            // the ID.
            lblProject_ID.Text = BLLFactory<Project>.Instance.FindByID(lblProject_ID.Text).Name;
           
        }

        if (e.Item.ItemType == ListItemType.Item ||
        e.Item.ItemType == ListItemType.AlternatingItem ||
        e.Item.ItemType == ListItemType.EditItem)
        {
            // Data and edit rows highlight on hover; mouse-out restores the row's own class, Item
            // or AlternatingItem, while edit rows get only the mouse-over handler.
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
