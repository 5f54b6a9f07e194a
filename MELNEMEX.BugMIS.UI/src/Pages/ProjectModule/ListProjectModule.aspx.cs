/*
 * Lists project modules with search, paging, add and delete. OnInit shows the add and delete
 * buttons only when the user holds those functions. The first request builds the search fields and
 * binds, and every request subscribes to the search control's events. BindData copies the search
 * control's connection, paging parameters and generated SQL into Pager1, so a changed search
 * rebinds through OutSQLValueChanged. dg_ItemDataBound turns each row's project ID into a project
 * name and adds hover styling.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using MireRel.Common.WebPager;
using MELNEMEX.BugMIS.BLL;
using MELNEMEX.BugMIS.Entity;
using MELNEMEX.BugMIS.UI;
using MELNEMEX.SearchControl;
using MileRix.Security.LoginControl;
public partial class Pages_ProjectModule_ListProjectModule : BasePage
{
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        this.IsFunctionControl = true;
        this.FunctionID = "ProjectModule";
        SearchControl1.ShowDelete = HasFunction("ProjectModule/Delete");
        SearchControl1.ShowAddNew = HasFunction("ProjectModule/Add");
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            // The project field is prefilled with the session's project_id and disabled, so the
            // search form cannot switch to another project.
            FieldInfo field = new FieldInfo("Project_ID", "所属项目", FieldType.String);

            field.Items = Helper.GetListItem_Project();
            field.DefaultValue = (string)Session["project_id"];
            field.Enabled = false;
            SearchControl1.SearchFields = new FieldInfo[]
                {
                    field, 
					new FieldInfo("Name", "模块名称", FieldType.String),
					new FieldInfo("Creator", "创建人员", FieldType.String),
					new FieldInfo("CreateTime", "创建时间", FieldType.DateTime),
					new FieldInfo("Note", "备注", FieldType.String)
			    };
            SearchControl1.SortFieldNames = "ID";
            SearchControl1.ConnectionString = Helper.GetConnectionString();
            SearchControl1.ColumnWidth = new Unit[]
				{
					Unit.Percentage(10),
					Unit.Percentage(23),
					Unit.Percentage(10),
					Unit.Percentage(23),
					Unit.Percentage(10),
					Unit.Percentage(23)
				};
            SearchControl1.LabelHorizontalAlign = HorizontalAlign.Right;
            SearchControl1.ContentControlWidth = Unit.Pixel(180);
            BindData();
        }
        // The handlers are attached on every request, postbacks included, because the page and its
        // controls are rebuilt each time and events raised on a postback need them.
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
            // Columns 7 and 8 are shown only to users with the view and modify functions; these
            // indexes must follow the grid's column order.
            dg.Columns[7].Visible = HasFunction("ProjectModule/View");
            dg.Columns[8].Visible = HasFunction("ProjectModule/Modify");
        }
         catch (Exception exp)
        {
            Helper.ShowError(this, exp, false);
            return;
        }
    }

     protected void SearchControl1_OutSQLValueChanged(object sender, OutSQLChangedEventArgs e)
    {
        BindData();
    }

    protected void SearchControl1_OnAddNew()
    {
         Response.Redirect("ModifyProjectModule.aspx?type=add");
    }

    protected void SearchControl1_OnDelete()
    {
        //得到所有选定的记录编号
         string idCollection = Helper.GetDatagridItems(dg);
        try
         {
             //根据所有选定的记录编号拼接成查询条件
             if (idCollection != string.Empty)
             {
                 // Selected IDs are joined into an IN condition: if the grid returns 3,7, the
                 // delete runs with "ID in (3,7)". An empty selection deletes nothing, but the
                 // list still reloads.
                 string sqlWhere = string.Format("ID in ({0})", idCollection);
                 //执行删除操作
                 BLLFactory<ProjectModule>.Instance.DeleteByCondition(sqlWhere);
             }
         }
         catch (Exception exp)
         {
             Helper.ShowError(this, exp, false);
             return;
         }
         //返回列表页面
         Response.Redirect("ListProjectModule.aspx");
    }

    protected void dg_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.EditItem)
        {
            Label lblProject_ID = e.Item.FindControl("lblProject_ID") as Label;
            // The label arrives holding the project ID and is overwritten with that project's
            // name, with one lookup per row.
            lblProject_ID.Text = BLLFactory<Project>.Instance.FindByID(lblProject_ID.Text).Name;
        }

        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.EditItem)
        {
            e.Item.Attributes.Add("onmouseover", "this.className='HighLightItem'");
        }

        // Plain and alternating rows get their own class back on mouse-out, undoing the highlight
        // set above; edit rows keep the highlight.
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
