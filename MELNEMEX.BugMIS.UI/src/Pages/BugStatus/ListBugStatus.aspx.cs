/*
 * List page for bug status records, built from a `SearchControl` that produces the filter SQL and
 * a `Pager` that runs that SQL. `OnInit` sets the page-level function id and shows the Delete and
 * Add buttons only to users holding those functions. On the first request, `Page_Load` configures
 * the search fields and binds; every request re-attaches the control's events. Delete checks the
 * selected IDs before turning them into an `ID in (...)` condition for the business layer.
 */
using MELNEMEX.BugMIS.UI;
using MELNEMEX.BugMIS.Entity;
using MELNEMEX.BugMIS.BLL;
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using MireRel.Common.WebPager;
using MELNEMEX.SearchControl;

public class Pages_BugStatus_ListBugStatus : BasePage
{
    protected MELNEMEX.SearchControl.SearchControl SearchControl1;
    protected DataGrid dg;
    protected Pager Pager1;

    protected override void OnInit(EventArgs e)
    {
        // Runs the base login check first; HasFunction below relies on an authenticated user.
        base.OnInit(e);
        //初始化权限
        this.IsFunctionControl = true;
        this.FunctionID = "BugStatus";

        //设置按钮是否显示
        SearchControl1.ShowDelete = HasFunction("BugStatus/Delete");
        SearchControl1.ShowAddNew = HasFunction("BugStatus/Add");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
          

            // Each FieldInfo pairs a column name with its display label and type; the search
            // control builds its filter from them.
            FieldInfo name = new FieldInfo("Name", "状态名称", FieldType.String);
            FieldInfo note = new FieldInfo("Note", "备注", FieldType.String);
            SearchControl1.SearchFields = new FieldInfo[] { name, note };
            SearchControl1.SortFieldNames = "ID";
            SearchControl1.ConnectionString = Helper.GetConnectionString();
            // Six widths cover three label/input pairs per row, 10% + 23% each, 99% in total.
            SearchControl1.ColumnWidth = new Unit[] { Unit.Percentage(10), Unit.Percentage(23), Unit.Percentage(10), Unit.Percentage(23), Unit.Percentage(10), Unit.Percentage(23) };
            SearchControl1.LabelHorizontalAlign = HorizontalAlign.Right;
            SearchControl1.ContentControlWidth = Unit.Pixel(180);
            
            BindData();
        }

        //注册事件句柄
        SearchControl1.OutSQLValueChanged += new OutSQLChangedHandle(SearchControl1_OutSQLValueChanged);
        SearchControl1.OnAddNew += new AddNewHandler(SearchControl1_OnAddNew);
        SearchControl1.OnDelete += new DeleteHandler(SearchControl1_OnDelete);
    }

    private void BindData()
    {
        try
        {
            // The pager takes its connection, paging parameters and SQL from the search control,
            // so the grid always shows the current search result.
            Pager1.ConnectionString = SearchControl1.ConnectionString;
            Pager1.PagerParameters = SearchControl1.PagerParameters;
            Pager1.SQL = SearchControl1.OutSQL;

            // Columns 4 and 5 are located by index in the grid markup; reordering the columns
            // there changes which ones these permissions hide.
            dg.Columns[4].Visible = HasFunction("BugStatus/View");
            dg.Columns[5].Visible = HasFunction("BugStatus/Modify");
        }
        catch(Exception ex)
        {
            Helper.ShowError(this,ex,false);
        }
    }

    protected void SearchControl1_OutSQLValueChanged(object sender, MELNEMEX.SearchControl.OutSQLChangedEventArgs e)
    {
        BindData();
    }

    protected void SearchControl1_OnAddNew()
    {
        Response.Redirect("ModifyBugStatus.aspx?type=add");
    }

    protected void SearchControl1_OnDelete()
    {
        // The selected IDs come back as one comma-separated string; an empty string means nothing
        // was selected, and then nothing is deleted.
        string ids = Helper.GetDatagridItems(dg);
        try
        {
            if (ids != string.Empty)
            {
                // Only integer IDs, optionally in single quotes, reach the condition string below.
                if (!IsIdList(ids))
                {
                    throw new FormatException("ID列表格式不正确");
                }
                string condition = string.Format("ID in ({0})", ids);
                BLLFactory<BugStatus>.Instance.DeleteByCondition(condition);
            }
        }
        catch (Exception ex)
        {
            Helper.ShowError(this, ex, false);
            return;
        }
        // Kept outside the try because Redirect ends the request by throwing, which the catch
        // would otherwise intercept; it reloads the list after a delete.
        Response.Redirect("ListBugStatus.aspx");
    }

    /// <summary>
    /// Checks every comma-separated part: it trims the part, strips one pair of surrounding single
    /// quotes, then requires an int. Example: "3,'7', 12" passes, while "3,x" and "3,," fail
    /// because "x" and "" do not parse.
    /// </summary>
    private static bool IsIdList(string ids)
    {
        foreach (string part in ids.Split(','))
        {
            string value = part.Trim();
            if (value.Length >= 2 && value[0] == '\'' && value[value.Length - 1] == '\'')
            {
                value = value.Substring(1, value.Length - 2);
            }
            int id;
            if (!int.TryParse(value, out id))
            {
                return false;
            }
        }
        return true;
    }
}
