/*
 * Lists priority types in a paged grid whose query comes from a search control over name and note.
 * The search control is set up on first load. BindData copies its SQL and paging settings into the
 * pager on that load and again each time the search changes. Add and delete buttons and the view
 * and modify columns appear only for users holding the matching PriorityType functions.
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

public class Pages_PriorityType_ListPriorityType : BasePage
{
    protected MELNEMEX.SearchControl.SearchControl SearchControl1;
    protected DataGrid dg;
    protected Pager Pager1;

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);

        IsFunctionControl = true;
        FunctionID = "PriorityType";

        // Function keys take the form "PriorityType/<action>"; these flags are set in OnInit,
        // before the control loads.
        SearchControl1.ShowDelete = this.HasFunction("PriorityType/Delete");
        SearchControl1.ShowAddNew = this.HasFunction("PriorityType/Add");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            FieldInfo field_Name = new FieldInfo("Name", "名称", FieldType.String);

            FieldInfo field_Note = new FieldInfo("Note", "备注", FieldType.String);

            SearchControl1.SearchFields = new FieldInfo[] { field_Name, field_Note};
            SearchControl1.SortFieldNames = "ID";
            SearchControl1.ConnectionString = Helper.GetConnectionString();
            // Six widths alternating 10% and 23%, adding up to 99%.
            SearchControl1.ColumnWidth = new Unit[] { Unit.Percentage(10), Unit.Percentage(23), Unit.Percentage(10), Unit.Percentage(23), Unit.Percentage(10), Unit.Percentage(23)};
            SearchControl1.LabelHorizontalAlign = HorizontalAlign.Right;
            SearchControl1.ContentControlWidth = Unit.Pixel(180);
            BindData();
        }
        // Subscribed on every request, outside the first-load branch, because handlers are not
        // kept across postbacks.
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

            // Indexes 4 and 5 follow the grid's column order, so adding or moving a column means
            // changing them.
            dg.Columns[4].Visible = this.HasFunction("PriorityType/View");
            dg.Columns[5].Visible = this.HasFunction("PriorityType/Modify");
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
        Response.Redirect("ModifyPriorityType.aspx?type=add");
    }


    protected void SearchControl1_OnDelete()
    {
        string deleteItems = Helper.GetDatagridItems(dg);
        try
        {
            // Checked IDs become an IN list, e.g. "3,7" gives "ID in (3,7)"; with nothing checked
            // nothing is deleted, and the page still reloads.
            if (deleteItems != string.Empty)
            {
                string condition = string.Format("ID in ({0})", deleteItems);
                BLLFactory<PriorityType>.Instance.DeleteByCondition( condition);
            }
        }
        catch (Exception e)
        {
            Helper.ShowError(this,e,false);
            // Returning here skips the redirect, so the error stays on screen.
            return;
        }
        Response.Redirect("ListPriorityType.aspx");
    }

   
}
