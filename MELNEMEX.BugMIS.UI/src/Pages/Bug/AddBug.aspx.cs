/*
 * Creates a bug for the project whose ID is held in Session["project_id"]. OnInit declares the
 * "Bug/Add" function and shows Save only to users who have it. The first load fills every
 * drop-down from Helper and preselects default entries by their display text. Save builds a
 * BugInfo from the form, inserts it, reloads it by BugGUID to get its database ID, attaches any
 * uploaded files, then returns to ListBug.aspx. On failure it shows an alert and stays on the
 * page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using MELNEMEX.BugMIS.UI;
using MELNEMEX.BugMIS.BLL;
using MELNEMEX.BugMIS.Entity;

public partial class Pages_Bug_AddBug : MELNEMEX.BugMIS.UI.BasePage
{
    /// <summary>
    /// 重载父类初始化
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        // The base class is initialized before the function settings are set and HasFunction is
        // checked.
        base.OnInit(e);
        IsFunctionControl = true;
        this.FunctionID = "Bug/Add";

        btnSave.Visible = HasFunction("Bug/Add");
    }

    private void BindData()
    {
        // Requires Session["project_id"] to hold the ID of an existing project, because
        // project.Name is read straight away.
        var project = BLLFactory<Project>.Instance.FindByID((string)Session["project_id"]);
      
        txtProject_ID.Text = project.Name;
        ddlBugType.Items.AddRange(Helper.GetListItem_BugType());
        ddlBugStatus.Items.AddRange(Helper.GetListItem_BugStatus());
        ddlPriorityType.Items.AddRange(Helper.GetListItem_Priority());
        ddlProjectModule.Items.AddRange(Helper.GetListItem_Module((string)Session["project_id"]));
        ddlReleaseVersion.Items.AddRange(Helper.GetListItem_ReleaseVersion((string)Session["project_id"]));
        ddlSeverityType.Items.AddRange(Helper.GetListItem_Severity());
        ddlResolveUser.Items.AddRange(Helper.GetAllUsers());

        txtCreator.Text = Permission.CurrentUser.FullName;
        txtCreateTime.Text = DateTime.Now.ToString();

        // Defaults are matched by display text, so they depend on the names stored in the
        // database. If a text is missing, the list keeps its first item selected.
        ListItem item = ddlBugStatus.Items.FindByText("未解决");
        if (item != null)
        {
            item.Selected = true;
        }

        item = ddlBugType.Items.FindByText("模块功能缺陷");
        if (item != null)
        {
            item.Selected = true;
        }
        item = ddlPriorityType.Items.FindByText("一般");
        if (item != null)
        {
            item.Selected = true;
        }
        item = ddlSeverityType.Items.FindByText("一般");
        if (item != null)
        {
            item.Selected = true;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            System.Text.StringBuilder sbScript = new System.Text.StringBuilder();
            // Produces the onclick "return ( isEmpty(txtBugName)); ". When isEmpty returns false,
            // the browser cancels the Save postback.
            sbScript.Append("return (");
            sbScript.Append(" isEmpty(txtBugName)); ");
            btnSave.Attributes.Add("onclick", sbScript.ToString());

            BindData();
        }

    }
  
    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            BugInfo item = new BugInfo();
            item.BugName = txtBugName.Text;
            // Convert.ToInt32 throws a FormatException when a drop-down is empty (SelectedValue
            // ""), for example when the project has no modules or versions; the catch below turns
            // this into an alert.
            item.BugStatus_ID = Convert.ToInt32(ddlBugStatus.SelectedValue);
            item.BugType_ID = Convert.ToInt32(ddlBugType.SelectedValue);
            item.CreateTime = DateTime.Now;
            item.Creator = Permission.CurrentUser.FullName;
            item.Description = txtDescription.Text;
            item.LastUpdate = DateTime.Now;
            item.LastModifyMan = Permission.CurrentUser.FullName;
            item.Note = txtNote.Text;
            item.PriorityType_ID = Convert.ToInt32(ddlPriorityType.SelectedValue);
            item.Project_ID = Convert.ToInt32(Session["project_id"]);
            item.ProjectModule_ID = Convert.ToInt32(ddlProjectModule.SelectedValue);
            item.Reason = txtReason.Text;
            item.ReleaseVersion_ID = Convert.ToInt32(ddlReleaseVersion.SelectedValue);
            item.ResolvedNote = txtResolveNote.Text;
            // ResolveTime is optional; it is only parsed when text was entered, and malformed text
            // throws and is reported by the catch.
            if (txtResolveTime.Text.Length > 0)
            {
                item.ResolveTime = Convert.ToDateTime(txtResolveTime.Text);
            }
            item.ResolveUser = ddlResolveUser.SelectedValue ;
            item.SeverityType_ID = Convert.ToInt32(ddlSeverityType.SelectedValue);
            BLLFactory<Bug>.Instance.Insert(item);
            // Loads the row back by its BugGUID so that the ID from the database can be used as
            // the attachment key. If no row is found, the uploads are skipped.
            string where = string.Format("BugGUID = '{0}'", item.BugGUID);
            BugInfo bug = BLLFactory<Bug>.Instance.FindSingle(where);
            if (bug != null)
            {
                BLLFactory<BugAttachment>.Instance.PostFile(bug.ID, this, MultiUploader1.UploadFiles, null);
            } 
        }
        catch (Exception ex)
        {
            Helper.ShowError(this, ex);
            return;
        }
        // The redirect sits outside the try, so the end-of-response exception from
        // Response.Redirect is not caught and reported as an error.
        Response.Redirect("ListBug.aspx");
    }
    protected void btnCancle_Click(object sender, EventArgs e)
    {
        Response.Redirect("ListBug.aspx");
    }
}
