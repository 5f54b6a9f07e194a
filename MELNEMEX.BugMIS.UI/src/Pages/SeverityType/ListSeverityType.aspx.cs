/*
 * List page for severity types, using the same search, pager and permission pattern as the other
 * list pages. `OnInit` requires the `SeverityType` function and shows the Delete and Add buttons
 * per permission. On the first request, `Page_Load` sets the search fields and binds, and it
 * re-attaches the control's events on every request. `BindData` sends the search control's SQL to
 * the pager. Delete checks the selected IDs, builds an `ID in (...)` condition and reloads the
 * list.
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

/// <summary>
/// Pages_SeverityType_ListSeverityType 的摘要说明
/// </summary>
public class Pages_SeverityType_ListSeverityType : BasePage
{
    protected MELNEMEX.SearchControl.SearchControl SearchControl1;
    protected DataGrid dg;
    protected Pager Pager1;

    protected override void OnInit(EventArgs e)
    {
        // The base call must come first: it redirects users who are not logged in before any
        // permission is checked.
        base.OnInit(e);
        //初始化权限
        this.IsFunctionControl = true;
        this.FunctionID = "SeverityType";

        //设置按钮是否显示
        SearchControl1.ShowDelete = HasFunction("SeverityType/Delete");
        SearchControl1.ShowAddNew = HasFunction("SeverityType/Add");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {


            FieldInfo name = new FieldInfo("Name", "名称", FieldType.String);
            FieldInfo note = new FieldInfo("Note", "备注", FieldType.String);
            SearchControl1.SearchFields = new FieldInfo[] { name, note };
            SearchControl1.SortFieldNames = "ID";
            SearchControl1.ConnectionString = Helper.GetConnectionString();
            // Three label/input pairs per row: 10% label plus 23% input, three times.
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
            // The grid shows whatever SQL the search control last produced, with its paging
            // parameters and connection.
            Pager1.ConnectionString = SearchControl1.ConnectionString;
            Pager1.PagerParameters = SearchControl1.PagerParameters;
            Pager1.SQL = SearchControl1.OutSQL;
            // Columns 4 and 5 are found by position in the grid markup and hidden when the user
            // lacks the View or Modify function.
            dg.Columns[4].Visible = HasFunction("SeverityType/View");
            dg.Columns[5].Visible = HasFunction("SeverityType/Modify");
        }
        catch (Exception ex)
        {
            Helper.ShowError(this, ex, false);
        }
    }

    protected void SearchControl1_OutSQLValueChanged(object sender, MELNEMEX.SearchControl.OutSQLChangedEventArgs e)
    {
        BindData();
    }

    protected void SearchControl1_OnAddNew()
    {
        Response.Redirect("ModifySeverityType.aspx?type=add");
    }

    protected void SearchControl1_OnDelete()
    {
        // A comma-separated list of the checked rows' IDs; an empty string skips the delete.
        string ids = Helper.GetDatagridItems(dg);
        try
        {
            if (ids != string.Empty)
            {
                // Only lists where every part is an integer, optionally single-quoted, are put
                // into the IN condition.
                if (!IsIdList(ids))
                {
                    throw new FormatException("ID列表格式不正确");
                }
                string condition = string.Format("ID in ({0})", ids);
                BLLFactory<SeverityType>.Instance.DeleteByCondition(condition);
            }
        }
        catch (Exception ex)
        {
            Helper.ShowError(this, ex, false);
            return;
        }
        // Outside the try, since the redirect ends the request by throwing and the catch would
        // otherwise report it as an error.
        Response.Redirect("ListSeverityType.aspx");
    }

    /// <summary>
    /// Splits on commas, trims each part, removes one pair of enclosing single quotes, then
    /// requires int.TryParse to succeed. Example: "'5','9'" is accepted; "5,,9" is rejected because
    /// the empty middle part does not parse.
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
