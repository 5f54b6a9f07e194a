/*
 * Shows one bug read-only, chosen by the ID query value, together with its change history and
 * attached files. On the first request Page_Load runs BindData and then BindFileView. BindData
 * fills every drop-down from Helper lists, some scoped to the session's project, then selects
 * items and fills text boxes from the bug record. BindFileView binds the attachment list.
 * Postbacks skip both, so the lists are not filled twice, and the cancel button returns to the bug
 * list.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using MELNEMEX.BugMIS.BLL;
using MELNEMEX.BugMIS.Entity;
using MELNEMEX.BugMIS.UI;
using MELNEMEX.EditControl;
public partial class Pages_Bug_ViewBug : BasePage
{
    /// <summary>
    /// Marks the page as permission-controlled under the view function code before the rest of the
    /// lifecycle runs.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        IsFunctionControl = true;
        this.FunctionID = "Bug/View";
    }
    /// <summary>
     /// 根据给定的ID绑定数据信息
     /// </summary>
     private void BindData()
     {  
        // A missing or empty ID sends the user to the error page; Response.Redirect ends the
        // request here, so int.Parse below is not reached without a value.
        if (Request.QueryString["ID"] == null || Request.QueryString["ID"].ToString() == "")
        {
            Response.Redirect("../Error.aspx");
        }
        int id = int.Parse(Request.QueryString["ID"]);
        // The project comes from the session key project_id, not from the bug, and only its name
        // is shown.
        ProjectInfo project = BLLFactory<Project>.Instance.FindByID((string)Session["project_id"]);
         this.txtProject_ID.Text = project.Name;
         // The lists are filled before the bug is loaded, because the SetDropDownListItem calls
         // below can only choose among items already present.
         this.ddlBugType.Items.AddRange(Helper.GetListItem_BugType());
         this.ddlBugStatus.Items.AddRange(Helper.GetListItem_BugStatus());
         this.ddlPriorityType.Items.AddRange(Helper.GetListItem_Priority());
         this.ddlProjectModule.Items.AddRange(Helper.GetListItem_Module((string)Session["project_id"]));
         this.ddlReleaseVersion.Items.AddRange(Helper.GetListItem_ReleaseVersion((string)Session["project_id"]));
         this.ddlSeverityType.Items.AddRange(Helper.GetListItem_Severity());
         this.ddlResolveUser.Items.AddRange(Helper.GetAllUsers());

            BugInfo model = BLLFactory<Bug>.Instance.FindByID(id.ToString());
            // If no bug has that ID the controls stay at their defaults, but the history grid
            // below is still bound for that ID.
            if (model != null)
            {
                Helper.SetDropDownListItem(this.ddlBugStatus, model.BugStatus_ID.ToString());
                Helper.SetDropDownListItem(this.ddlBugType, model.BugType_ID.ToString());
                Helper.SetDropDownListItem(this.ddlPriorityType, model.PriorityType_ID.ToString());
                Helper.SetDropDownListItem(this.ddlProjectModule, model.ProjectModule_ID.ToString());
                Helper.SetDropDownListItem(this.ddlReleaseVersion, model.ReleaseVersion_ID.ToString());
                Helper.SetDropDownListItem(this.ddlResolveUser, model.ResolveUser);
                Helper.SetDropDownListItem(this.ddlSeverityType, model.SeverityType_ID.ToString());

                this.txtBugName.Text = model.BugName;
                this.txtCreator.Text = model.Creator;
                this.txtCreateTime.Text = model.CreateTime.ToString();
                this.txtDescription.Text = model.Description;
                this.txtLastUpdated.Text = model.LastUpdate.ToString();
                this.txtNote.Text = model.Note;
                this.txtReason.Text = model.Reason;
                this.txtResolveNote.Text = model.ResolvedNote;
                this.txtResolveTime.Text = model.ResolveTime.ToString();
            }

            this.dg.DataSource = BLLFactory<BugModifyHistory>.Instance.GetAllByBugID(id);
            this.dg.DataBind();
     }

     private void BindFileView()
     {
         // With no ID, ShowFiles is set to null; otherwise it gets the bug's attachments. In both
         // cases the text, value and link fields map to FileName, ID and FilePath before binding.
         string caseId = Request.QueryString["ID"];
         if (string.IsNullOrEmpty(caseId))
         {
             this.MultiUploader1.ShowFiles = null; ;
         }
         else
         {
             this.MultiUploader1.ShowFiles = BLLFactory<BugAttachment>.Instance.GetFilesByBugId(int.Parse(caseId));
         }
         this.MultiUploader1.DataTextField = "FileName";
         this.MultiUploader1.DataValueField = "ID";
         this.MultiUploader1.NavigationUrlField = "FilePath";
         this.MultiUploader1.DataBind();
     }


    /// <summary>
     /// 页面初始化
     /// </summary>
     /// <param name="sender"></param>
    /// <param name="e"></param>
 	protected void Page_Load(object sender, EventArgs e)
    {
         if (!Page.IsPostBack)
         {
             this.BindData();
             this.BindFileView();
         }
	     
    }
    protected void btnCancle_Click(object sender, EventArgs e)
    {
        Response.Redirect("ListBug.aspx");
    }
}
