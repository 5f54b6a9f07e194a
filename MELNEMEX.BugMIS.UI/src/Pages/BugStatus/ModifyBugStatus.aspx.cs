/*
 * Edits one bug-status entry through a generic edit control, in add, edit or view mode depending
 * on the type query value. The mode selects the permission ID at init, the entity bound on the
 * first request and the branch taken when the control saves. The save and cancel callbacks are
 * wired on every request and return to the status list.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using MELNEMEX.EditControl;
using MELNEMEX.BugMIS.BLL;
using MELNEMEX.BugMIS.UI;

public partial class Pages_BugStatus_ModifyBugStatus : BasePage
{
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        IsFunctionControl = true;
        ControlType ctlType = GetControlType();
        if (ctlType == ControlType.Add)
        {
            // The required permission follows the mode, so adding and modifying can be granted
            // separately.
            FunctionID = "BugStatus/Add";
        }
        else if (ctlType == ControlType.Edit)
        {
            FunctionID = "BugStatus/Modify";
        }
        else
        {
            FunctionID = "BugStatus/View";
        }
    }


    #region 回调函数

    private void OnCancel()
    {
        Response.Redirect("ListBugStatus.aspx");
    }

    /// <summary>
    /// In view mode neither branch runs and the page simply returns to the list. Errors keep the
    /// user on the page.
    /// </summary>
    private void OnSaveData(object entity)
    {
        try
        {
            // add objectStatus
            if (EditControl1.ControlType == ControlType.Add)
            {
                var dataInfo = entity as MELNEMEX.BugMIS.Entity.BugStatusInfo;
                BLLFactory<BugStatus>.Instance.Insert(dataInfo);
            }
            // modify objectStatus
            else if (EditControl1.ControlType == ControlType.Edit)
            {
                var dataInfo = entity as MELNEMEX.BugMIS.Entity.BugStatusInfo;
                // The entity's own ID is used as the update key, taken from the object the control
                // edited.
                BLLFactory<BugStatus>.Instance.Update(dataInfo, dataInfo.ID.ToString());
            }
        }
        catch (Exception ex)
        {
            Helper.ShowError(this, ex, false);
            return;
        }

        Response.Redirect("ListBugStatus.aspx");
    }

    private object FindByID(int id)
    {
        return BLLFactory<BugStatus>.Instance.FindByID(id.ToString());
    }

    /// <summary>
    /// Only "edit" and "view" are recognised. A missing or any other value, for example "Edit" in a
    /// different case, means add.
    /// </summary>
    private ControlType GetControlType()
    {
        string type = Request.QueryString["type"];
        switch (type)
        {
            case "edit":
                return ControlType.Edit;
            case "view":
                return ControlType.View;
        }

        return ControlType.Add;
    }
    #endregion

    void BindData()
    {
        ControlType ctlType = this.GetControlType();
        EditControl1.ControlType = ctlType;

        //add objectStatus
        if (ctlType == ControlType.Add)
        {
            EditControl1.EntityObject = new MELNEMEX.BugMIS.Entity.BugStatusInfo();
        }
        // modify objectStatus
        else
        {
            // Edit and view both need an ID, and Redirect ends the request before int.Parse is
            // reached.
            if (Request.QueryString["ID"] == null || Request.QueryString["ID"].ToString() == "")
            {
                Response.Redirect("../Error.aspx");
            }
            int id = int.Parse(Request.QueryString["ID"]);
            EditControl1.EntityObject = this.FindByID(id); ;
        }

        // The FieldInfo names "Name" and "Note" are used as property names of the status entity
        // that the control edits.
        FieldInfo txtName = new FieldInfo("Name", "状态名称", FieldType.String);
        txtName.MaxLength = 50;
        txtName.ColumnSpan = 2;


        FieldInfo txtNote = new FieldInfo("Note", "备注", FieldType.String);
        txtNote.MaxLength = 255;
        txtNote.TextBoxMode = TextBoxMode.MultiLine;
        txtNote.TextRows = 4;
        txtNote.TextColumns = 50;
        txtNote.ColumnSpan = 2;

        // SetField
        EditControl1.EidtFields = new FieldInfo[] { txtName, txtNote };

        // The four column widths add up to 100 percent of the form.
        EditControl1.ColumnWidth = new Unit[]{
            Unit.Percentage(20),Unit.Percentage(30),
            Unit.Percentage(20),Unit.Percentage(30)};
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            BindData();
        }

        // set call back
        EditControl1.OnCancel = new CancelHandler(OnCancel);
        // The callbacks are set outside the IsPostBack check because save and cancel arrive on
        // postbacks.
        EditControl1.OnSaveData = new SaveDataHandler(OnSaveData);
    }
}
