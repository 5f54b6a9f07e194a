/*
 * Add, edit and view form for one priority type record. The query string's `type` value picks the
 * mode. `OnInit` uses that mode to set the function id that must be granted, and `BindData` loads
 * either a new entity or the one named by the `ID` parameter into `EditControl1` along with the
 * field layout. `EditControl1` calls back into `OnSaveData` or `OnCancel`, and both return to the
 * list page.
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

public class Pages_PriorityType_ModifyPriorityType : BasePage
{
    protected MELNEMEX.EditControl.EditControl EditControl1;

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        IsFunctionControl = true;
        // The required function depends on the mode: Add needs PriorityType/Add, Edit needs
        // PriorityType/Modify, and anything else needs PriorityType/View.
        ControlType type = GetControlType();
        if (type == ControlType.Add)
        {
            this.FunctionID = "PriorityType/Add";
        }
        else if (type == ControlType.Edit)
        {
            this.FunctionID = "PriorityType/Modify";
        }
        else
        {
            this.FunctionID = "PriorityType/View";
        }
    }
    private void OnCancel()
    {
        Response.Redirect("ListPriorityType.aspx");
    }

    private void OnSaveData(Object entity)
    {
        try
        {
            // In View mode neither branch runs, so saving just returns to the list.
            if (EditControl1.ControlType == ControlType.Add)//如果是增加
            {
                PriorityTypeInfo info = entity as PriorityTypeInfo;
                BLLFactory<PriorityType>.Instance.Insert(info);
            }
            else if (EditControl1.ControlType == ControlType.Edit)//如果是修改
            {
                PriorityTypeInfo info = entity as PriorityTypeInfo;
                // The update is keyed by the entity's own ID, converted to a string.
                BLLFactory<PriorityType>.Instance.Update(info, info.ID.ToString());
            }
        }
        catch (Exception ex)
        {
            Helper.ShowError(this,ex,false);
            return;
        }
        Response.Redirect("ListPriorityType.aspx");
    }
    private object FindByID(int id)
    {
        return BLLFactory<PriorityType>.Instance.FindByID(id.ToString());
    }
    private ControlType GetControlType()
    {
        // Matching is case-sensitive; a missing value or anything other than "view" or "edit"
        // gives Add.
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
            EditControl1.EntityObject = new PriorityTypeInfo();
        }
        else
        {
            if (Request.QueryString["ID"] == null || Request.QueryString["ID"].ToString() == "")
            {
                // The default Redirect ends the response, so int.Parse is not reached without an
                // ID; an ID that is not a number makes int.Parse throw.
                Response.Redirect("../Error.aspx");
            }
            int id = int.Parse(Request.QueryString["ID"]);
            EditControl1.EntityObject = FindByID(id);
        }

        // Name allows 50 characters and spans both column pairs; Note is a 4-row, 50-column
        // multi-line box of up to 255 characters.
        FieldInfo name = new FieldInfo("Name", "名称", FieldType.String);
        name.MaxLength = 50;
        name.ColumnSpan = 2;

        FieldInfo note = new FieldInfo("Note", "备注", FieldType.String);
        note.MaxLength = 255;
        note.TextBoxMode = TextBoxMode.MultiLine;
        note.TextRows = 4;
        note.TextColumns = 50;
        note.ColumnSpan = 2;

        EditControl1.EidtFields = new FieldInfo[] { name,note };
        // Four widths for one label/input pair on each side: 20% + 30% twice, 100% in total.
        EditControl1.ColumnWidth = new Unit[] { Unit.Percentage(20), Unit.Percentage(30), Unit.Percentage(20), Unit.Percentage(30) };
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.IsPostBack)
        {
            // The entity and fields are set only on the first request; callbacks are assigned on
            // every request because delegates are not kept across postbacks.
            BindData();
        }
        EditControl1.OnCancel = this.OnCancel;
        EditControl1.OnSaveData = this.OnSaveData;
    }
}
