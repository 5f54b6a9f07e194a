/*
 * Shows one defect record, chosen by the ID query value, in an editable form and saves changes
 * made to it. The first request fills the drop-down lists, then selects the stored values and
 * copies the text fields. On save, the record is loaded again, only the editable fields are
 * overwritten, and attachment changes are posted once the update succeeds. Any error keeps the
 * user on the page, and success returns to the defect list.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using MELNEMEX.BugMIS.BLL;
using MELNEMEX.BugMIS.UI;
public partial class Pages_Bug_ModifyBug : MELNEMEX.BugMIS.UI.BasePage
{
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        base.IsFunctionControl = true;
        this.FunctionID = "Bug/Modify";
        // The save button is hidden unless the current user holds the modify function, so the save
        // handler cannot be reached from the rendered page without it.
        btnSave.Visible = HasFunction("Bug/Modify");
    }

    void BindData()
    {
        if (Request.QueryString["ID"] == null || Request.QueryString["ID"].ToString() == "")
        {
            // Redirect ends the request by default, so the int.Parse below only runs for a
            // non-empty ID.
            Response.Redirect("../Error.aspx");
        }
        int id = int.Parse(Request.QueryString["ID"]);

        var project = BLLFactory<Project>.Instance.FindByID(Session["project_id"] as string);
        txtProject_ID.Text = project.Name;
        // The lists must be filled before the bug is read, because SetDropDownListItem can only
        // select items that already exist.
        ddlBugType.Items.AddRange(Helper.GetListItem_BugType());
        ddlBugStatus.Items.AddRange(Helper.GetListItem_BugStatus());
        ddlPriorityType.Items.AddRange(Helper.GetListItem_Priority());
        // Modules and release versions are scoped to the project held in session, the same one
        // whose name is shown above.
        ddlProjectModule.Items.AddRange(Helper.GetListItem_Module((string)Session["project_id"]));
        ddlReleaseVersion.Items.AddRange(Helper.GetListItem_ReleaseVersion((string)Session["project_id"]));
        ddlSeverityType.Items.AddRange(Helper.GetListItem_Severity());
        ddlResolveUser.Items.AddRange(Helper.GetAllUsers());

        MELNEMEX.BugMIS.Entity.BugInfo bug = BLLFactory<Bug>.Instance.FindByID(id.ToString());
        if (bug != null)
        {
            Helper.SetDropDownListItem(ddlBugStatus, bug.BugStatus_ID.ToString());
            Helper.SetDropDownListItem(ddlBugType, bug.BugType_ID.ToString());
            Helper.SetDropDownListItem(ddlPriorityType, bug.PriorityType_ID.ToString());
            Helper.SetDropDownListItem(ddlProjectModule, bug.ProjectModule_ID.ToString());
            Helper.SetDropDownListItem(ddlReleaseVersion, bug.ReleaseVersion_ID.ToString());
            Helper.SetDropDownListItem(ddlResolveUser, bug.ResolveUser);
            Helper.SetDropDownListItem(ddlSeverityType, bug.SeverityType_ID.ToString());
            txtBugName.Text = bug.BugName;
            txtCreator.Text = bug.Creator;
            txtCreateTime.Text = bug.CreateTime.ToString();
            txtDescription.Text = bug.Description;
            txtLastUpdated.Text = bug.LastUpdate.ToString();
            txtNote.Text = bug.Note;
            txtReason.Text = bug.Reason;
            txtResolveNote.Text = bug.ResolvedNote;
            // Creator, creation time and last-update time are display-only here, because
            // btnSave_Click never reads them back.
            txtResolveTime.Text = bug.ResolveTime.ToString();
        }
    }

    void BindFileView()
    {
        //edit mode
        string idStr = Request.QueryString["ID"];
        if (string.IsNullOrEmpty(idStr))
        {
            MultiUploader1.ShowFiles = null;
        }
        else
        {
            // A non-numeric ID makes int.Parse throw here rather than showing an empty file list.
            MultiUploader1.ShowFiles = BLLFactory<BugAttachment>.Instance.GetFilesByBugId(int.Parse(idStr));
        }

        MultiUploader1.DataTextField = "FileName";
        MultiUploader1.DataValueField = "ID";
        MultiUploader1.NavigationUrlField = "FilePath";
        MultiUploader1.DataBind();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // On postbacks, view state keeps the list items and the user's edits, so binding again
        // would overwrite them.
        if (!IsPostBack)
        {
            BindData();
            BindFileView();
        }
    }
    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            int id = int.Parse(Request.QueryString["ID"]);

            // The record is fetched again on save, so columns not on the form keep their stored
            // values and only the fields assigned below change.
            var bug = BLLFactory<Bug>.Instance.FindByID(id.ToString());
            if (bug != null)
            {

                bug.BugName = txtBugName.Text;
                // Convert.ToInt32 throws FormatException for an empty or non-numeric selected
                // value, and the catch below reports it.
                bug.BugStatus_ID = Convert.ToInt32(ddlBugStatus.SelectedValue);
                bug.BugType_ID = Convert.ToInt32(ddlBugType.SelectedValue);
                bug.Description = txtDescription.Text;
                // The update time and modifier come from the server and the signed-in user, not
                // from the form.
                bug.LastUpdate = DateTime.Now;
                bug.LastModifyMan = Permission.CurrentUser.FullName;
                bug.Note = txtNote.Text;
                bug.PriorityType_ID = Convert.ToInt32(ddlPriorityType.SelectedValue);
                bug.ProjectModule_ID = Convert.ToInt32(ddlProjectModule.SelectedValue);
                bug.Reason = txtReason.Text;
                bug.ReleaseVersion_ID = Convert.ToInt32(ddlReleaseVersion.SelectedValue);
                bug.ResolvedNote = txtResolveNote.Text;
                // An empty box keeps the stored resolve time, and text that cannot be parsed as a
                // date throws into the catch.
                if (txtResolveTime.Text.Length > 0)
                {
                    bug.ResolveTime = Convert.ToDateTime(txtResolveTime.Text);
                }
                bug.ResolveUser = ddlResolveUser.SelectedValue;
                bug.SeverityType_ID = Convert.ToInt32(ddlSeverityType.SelectedValue);
                
                //Update Data
                bool ret = BLLFactory<Bug>.Instance.Update(bug, bug.ID.ToString());
                // Attachments are posted and deletions applied only after the defect row updates
                // successfully; otherwise the failure is shown below and the user stays on the page.
                if (ret)
                {
                    //Update File Data
                    BLLFactory<BugAttachment>.Instance.PostFile(bug.ID, this,
                        MultiUploader1.UploadFiles, MultiUploader1.GetDeletedFiles);
                }
                else
                {
                    throw new Exception("缺陷保存失败！");
                }
            }

        }
        catch (Exception ex)
        {
            // The message is stored in the application cache keyed by session ID, so other code
            // can read it per user.
            HttpContext.Current.Cache[this.Session.SessionID] = ex.Message;
            Helper.ShowError(this, ex, false);
            return;
        }
        // The redirect sits outside the try, so the thread abort it raises to end the request is
        // not caught as a save error. A missing record also ends up here.
        Response.Redirect("ListBug.aspx");
    }

    protected void btnCancle_Click(object sender, EventArgs e)
    {
        Response.Redirect("ListBug.aspx");
    }
}
