/*
 * Lists projects with the organisational units attached to each, searchable by project name and
 * paged through Pager1. The add and delete buttons are hidden in OnInit, and only the SQL-changed
 * event is subscribed, which rebinds. BindData feeds Pager1 the search control's connection,
 * paging parameters and SQL. It shows the modify column only to users holding that function. For
 * every data row, dg_ItemDataBound resolves the project's unit IDs into a comma-separated list of
 * unit names.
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

public partial class Pages_ProjectSecurity_ListProjectSecurity : BasePage
{
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        this.IsFunctionControl = true;
        this.FunctionID = "ProjectSecurity";
        SearchControl1.ShowAddNew = false;
        SearchControl1.ShowDelete = false;
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            SearchControl1.SearchFields = new FieldInfo[]
			    {
					new FieldInfo("Name", "项目名称", FieldType.String)
					
			    };
            SearchControl1.SortFieldNames = "ID";
            SearchControl1.ConnectionString = Helper.GetConnectionString();
            SearchControl1.ColumnWidth = new Unit[]
				{
					Unit.Percentage(10),
					Unit.Percentage(23)
				
				};
            SearchControl1.LabelHorizontalAlign = HorizontalAlign.Right;
            BindData();
        }
        SearchControl1.OutSQLValueChanged += new OutSQLChangedHandle(SearchControl1_OutSQLValueChanged);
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
            // Column 4 is shown only to holders of ProjectSecurity/Modify; the index must match
            // the grid's column order.
            dg.Columns[4].Visible = HasFunction("ProjectSecurity/Modify");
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
         Response.Redirect("ModifyProjectSecurity.aspx?type=add");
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
                string sqlWhere = string.Format("ID in ({0})", idCollection);
            }
         }
         catch (Exception exp)
         {
             Helper.ShowError(this, exp, false);
             return;
         }
         //返回列表页面
         Response.Redirect("ListProjectSecurity.aspx");
    }

    protected void dg_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || 
            e.Item.ItemType == ListItemType.AlternatingItem ||
            e.Item.ItemType == ListItemType.EditItem)
         {

           Label lblID= e.Item.FindControl("lblID") as Label;
         
             try 
             { 
           // The row's project ID is read back from the lblID label, so that label must hold a
           // number; otherwise Convert throws and the catch below reports it.
           int currentid=Convert.ToInt32(lblID.Text);
           string strOUArr = BLLFactory<ProjectSecurity>.Instance.GetOUsByProjectID(currentid);
           string strOU = string.Empty;
           // The stored value is a comma-separated ID list; empty entries are skipped, and IDs
           // whose unit is not found are dropped. For "2,,5", with unit 2 named Sales and unit 5
           // missing, the text becomes "Sales".
           foreach (var org in strOUArr.Split(',')) 
           {
               if (!string.IsNullOrEmpty(org))
               {
                   var ou = SecurityHelper.SecurityInst.GetOU(Permission.Identity, Convert.ToInt32(org));
                   if (ou != null) {
                       strOU += string.Format("{0},", ou.Name);
                   }
               }
           }
           // Each name is appended with a trailing comma, which this trim removes; for two units
           // it turns "A,B," into "A,B".
           strOU = strOU.Trim(',');
           Label lblOU_ID = e.Item.FindControl("lblOU_ID") as Label;
          
           lblOU_ID.Text = strOU;

             
                   }
             catch (Exception ex)
             {
                 // An error in one row is shown but does not stop binding, and the hover styling
                 // below is still applied to that row.
                 Helper.ShowError(this, ex, false);
             }
       
         }

        // Data and edit rows highlight on hover; only plain and alternating rows get a mouse-out
        // class back.
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.EditItem)
        {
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
