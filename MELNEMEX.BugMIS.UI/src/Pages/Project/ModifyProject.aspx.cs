/*
 * Add, edit and view form for one project record, laid out like the other Modify pages. The query
 * string's `type` picks the mode and the function id (`Project/Add`, `Project/Modify` or
 * `Project/View`). `BindData` loads a new or existing `ProjectInfo` into `EditControl1`. When
 * adding, it prefills the read-only creator field with the current user's full name and the
 * creation time with the server clock. `OnSaveData` inserts or updates through the business layer,
 * then returns to ListProject.aspx.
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
using MELNEMEX.EditControl;
/// <summary>
/// Pages_Project_ModifyProject 的摘要说明
/// </summary>
public class Pages_Project_ModifyProject : BasePage
{
    protected MELNEMEX.EditControl.EditControl EditControl1;

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        // Set after base.OnInit, which has already redirected users who are not logged in.
        IsFunctionControl = true;
        ControlType type = GetControlType();
        if (type == ControlType.Add)
        {
            this.FunctionID = "Project/Add";
        }
        else if (type == ControlType.Edit)
        {
            this.FunctionID = "Project/Modify";
        }
        else
        {
            this.FunctionID = "Project/View";
        }
    }
    private void OnCancel()
    {
        Response.Redirect("ListProject.aspx");
    }

    private void OnSaveData(Object entity)
    {
        try
        {
            // In View mode neither branch runs, so nothing is written before the redirect.
            if (EditControl1.ControlType == ControlType.Add)//如果是增加
            {
                ProjectInfo info = entity as ProjectInfo;
                BLLFactory<Project>.Instance.Insert(info);
            }
            else if (EditControl1.ControlType == ControlType.Edit)//如果是修改
            {
                ProjectInfo info = entity as ProjectInfo;
                // Update takes the entity and its ID as a string key.
                BLLFactory<Project>.Instance.Update(info, info.ID.ToString());
            }
        }
        catch (Exception ex)
        {
            Helper.ShowError(this, ex, false);
            return;
        }
        Response.Redirect("ListProject.aspx");
    }
    private object FindByID(int id)
    {
        return BLLFactory<Project>.Instance.FindByID(id.ToString());
    }
    private ControlType GetControlType()
    {
        // Anything other than exactly "view" or "edit", including a missing parameter, is treated
        // as Add.
        string type = Request.QueryString["type"];
        ControlType controlType = ControlType.Add;
        switch (type)
        {
            case "view":
                controlType = ControlType.View;
                break;
            case "edit":
                controlType = ControlType.Edit;
                break;
            default:
                controlType = ControlType.Add;
                break;
        }
        return controlType;
    }
    private void BindData()
    {
        ControlType type = GetControlType();
        EditControl1.ControlType = type;
        if (type == ControlType.Add)
        {
            EditControl1.EntityObject = new ProjectInfo();
        }
        else
        {
            if (Request.QueryString["ID"] == null || Request.QueryString["ID"].ToString() == "")
            {
                // Edit and View need an ID; Redirect ends the response, so int.Parse below only
                // sees a present value, and a value that is not a number still makes it throw.
                Response.Redirect("../Error.aspx");
            }
            int id = int.Parse(Request.QueryString["ID"]);
            EditControl1.EntityObject = FindByID(id);
        }

        FieldInfo name = new FieldInfo("Name", "名称", FieldType.String);
        name.MaxLength = 50;

        FieldInfo creator = new FieldInfo("Creator", "创建人", FieldType.String);
        creator.MaxLength = 50;
        // Disabled so the user cannot type a creator; on Add it shows the logged-in user's full
        // name.
        creator.Enabled = false;
        if (GetControlType() == ControlType.Add)
        {
            creator.DefaultValue = Permission.CurrentUser.FullName;
        }

        FieldInfo createTime = new FieldInfo("CreateTime", "创建时间", FieldType.DateTime);
        createTime.ColumnSpan = 2;
        if (GetControlType() == ControlType.Add)
        {
            // The creation time default uses the server's local clock and current culture format,
            // set only when adding.
            createTime.DefaultValue = DateTime.Now.ToString();
        }

        FieldInfo note = new FieldInfo("Note", "项目描述", FieldType.String);
        note.MaxLength = 255;
        note.TextBoxMode = TextBoxMode.MultiLine;
        note.TextRows = 4;
        note.TextColumns = 50;
        note.ColumnSpan = 2;

        // The order of this array is the order of fields on the form; Note and CreateTime span
        // both column pairs.
        EditControl1.EidtFields = new FieldInfo[] { name, creator, createTime, note };
        EditControl1.ColumnWidth = new Unit[] { Unit.Percentage(20), Unit.Percentage(30), Unit.Percentage(20), Unit.Percentage(30) };
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.IsPostBack)
        {
            BindData();
        }
        // Assigned on every request, because these delegates are not restored on postback.
        EditControl1.OnCancel = this.OnCancel;
        EditControl1.OnSaveData = this.OnSaveData;
    }
}
