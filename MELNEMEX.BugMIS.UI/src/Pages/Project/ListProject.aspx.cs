/*
 * Project list page: OnInit sets the function ID and shows the add and delete buttons by
 * permission, the first load configures SearchControl1's five search fields and binds Pager1 to
 * its SQL, and the handlers are reattached on every request. Delete removes the checked projects
 * one parameterised statement at a time and reloads the page.
 */
using System;
using System.Web.UI.WebControls;
using MireRel.Common.DataAccess;
using MireRel.Common.WebPager;
using MELNEMEX.BugMIS.BLL;
using MELNEMEX.BugMIS.UI;
using MELNEMEX.SearchControl;

/// <summary>
/// 项目列表
/// </summary>
public class Pages_Project_ListProject : BasePage
{
    /// <summary>
    /// ASP.NET fills these from the markup controls with the same IDs.
    /// </summary>
    protected MELNEMEX.SearchControl.SearchControl SearchControl1;
    protected DataGrid dg;
    protected Pager Pager1;

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        this.IsFunctionControl = true;
        this.FunctionID = "Project";
        // Buttons are shown only for users holding "Project/Delete" and "Project/Add".
        SearchControl1.ShowDelete = HasFunction("Project/Delete");
        SearchControl1.ShowAddNew = HasFunction("Project/Add");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            SearchControl1.SearchFields = new FieldInfo[]
                {
                    new FieldInfo("ID", "编号", FieldType.Numeric),
                    new FieldInfo("Name", "项目名称", FieldType.String),
                    new FieldInfo("Creator", "创建人", FieldType.String),
                    new FieldInfo("CreateTime", "创建时间", FieldType.DateTime),
                    new FieldInfo("Note", "项目描述", FieldType.String)
                };
            SearchControl1.SortFieldNames = "ID";
            SearchControl1.ConnectionString = Helper.GetConnectionString();
            SearchControl1.ColumnWidth = new Unit[] { Unit.Percentage(10), Unit.Percentage(23), Unit.Percentage(10), Unit.Percentage(23), Unit.Percentage(10), Unit.Percentage(23) };
            SearchControl1.LabelHorizontalAlign = HorizontalAlign.Right;
            SearchControl1.ContentControlWidth = Unit.Pixel(180);
            // Later searches rebind through OutSQLValueChanged.
            BindData();
        }
        // Attached on every load, including postbacks, before the control's events fire.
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
            Pager1.ConnectionString = SearchControl1.ConnectionString;
            Pager1.PagerParameters = SearchControl1.PagerParameters;
            Pager1.SQL = SearchControl1.OutSQL;
            // Columns 6 and 7 are chosen by index and hidden without "Project/View" or
            // "Project/Modify".
            dg.Columns[6].Visible = HasFunction("Project/View");
            dg.Columns[7].Visible = HasFunction("Project/Modify");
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
        // type=add tells ModifyProject.aspx to open in add mode.
        Response.Redirect("ModifyProject.aspx?type=add");
    }

    protected void SearchControl1_OnDelete()
    {
        //得到所有选定的记录编号
        string ids = Helper.GetDatagridItems(dg);
        try
        {
            //逐条按参数删除
            foreach (string id in ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Non-numeric text throws FormatException, caught below; projects deleted before
                // the failure stay deleted.
                BLLFactory<Project>.Instance.DeleteByCondition("ID=@ID", DBHelper.CreateParameter("ID", Convert.ToInt32(id)));
            }
        }
        catch (Exception ex)
        {
            Helper.ShowError(this, ex, false);
            return;
        }
        // Reloads the list only after every delete succeeded.
        Response.Redirect("ListProject.aspx");
    }
}
