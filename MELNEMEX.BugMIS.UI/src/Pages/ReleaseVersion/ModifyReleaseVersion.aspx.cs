/*
 * Serves one page for adding, editing and viewing a release version, chosen by the "type" query
 * value. GetControlType maps that value. OnInit turns the mode into the FunctionID that BasePage
 * checks, and BindData sets the same mode on EditControl1 with a new or loaded ReleaseVersionInfo
 * and the field layout. Page_Load binds only on the first request but attaches the save and cancel
 * callbacks on every request. EditControl1 calls OnSaveData with the edited entity, which is
 * inserted or updated before returning to ListReleaseVersion.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using MELNEMEX.EditControl;
using MELNEMEX.BugMIS.UI;
using MELNEMEX.BugMIS.BLL;
using MELNEMEX.BugMIS.Entity;

public partial class Pages_ReleaseVersion_ModifyReleaseVersion : MELNEMEX.BugMIS.UI.BasePage
{
    /// <summary>
    /// 重载父类初始化
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        IsFunctionControl = true;
        MELNEMEX.EditControl.ControlType dataPageType = GetControlType();
        // View mode falls to the default branch, so "type=view" needs "ReleaseVersion/View".
        switch (dataPageType)
        {
            case MELNEMEX.EditControl.ControlType.Add://Add
                this.FunctionID = "ReleaseVersion/Add";
                break;
            case MELNEMEX.EditControl.ControlType.Edit://Modify
                this.FunctionID = "ReleaseVersion/Modify";
                break;
            default://Details
                this.FunctionID = "ReleaseVersion/View";
                break;
        }

    }

    /// <summary>
    /// 取消操作
    /// </summary>
    private void OnCancel()
    {
        this.Response.Redirect("ListReleaseVersion.aspx");
    }
    /// <summary>
    /// 保存数据
    /// </summary>
    /// <param name="entity"></param>
    private void OnSaveData(object entity)
    {
        try
        {
            // In View mode neither branch runs, yet the page still redirects to the list.
            if (EditControl1.ControlType == MELNEMEX.EditControl.ControlType.Add)
            {
                // The entity arrives as an object from EditControl1 and is cast with as, so any
                // other type becomes null.
                ReleaseVersionInfo result = entity as ReleaseVersionInfo;
                MELNEMEX.BugMIS.BLL.BLLFactory<MELNEMEX.BugMIS.BLL.ReleaseVersion>.Instance.Insert(result);
            }
            else if (EditControl1.ControlType == MELNEMEX.EditControl.ControlType.Edit)
            {
                ReleaseVersionInfo result = entity as ReleaseVersionInfo;
                // The record's own ID is passed as the key for the update.
                MELNEMEX.BugMIS.BLL.BLLFactory<MELNEMEX.BugMIS.BLL.ReleaseVersion>.Instance.Update(result, result.ID.ToString());
            }
        }
        catch (Exception ex)
        {
            Helper.ShowError(this, ex);
            return;
        }
        this.Response.Redirect("ListReleaseVersion.aspx");
    }
    /// <summary>
    /// 数据库查找执行方法
    /// </summary>
    private object FindByID(int id)
    {
        return MELNEMEX.BugMIS.BLL.BLLFactory<MELNEMEX.BugMIS.BLL.ReleaseVersion>.Instance.FindByID(id.ToString());
    }

    /// <summary> 
    /// 根据URL的Type参数返回数据显示页面类型
    /// </summary>
    private MELNEMEX.EditControl.ControlType GetControlType()
    {
        MELNEMEX.EditControl.ControlType dataPageType;
        string _dataPageType = Request.QueryString["type"];
        // Matching is exact and case-sensitive: only "view" and "edit" are recognised. A missing
        // value or any other text, for example "Edit", means Add.
        switch (_dataPageType)
        {
            case "view":
                dataPageType = MELNEMEX.EditControl.ControlType.View;
                break;
            case "edit":
                dataPageType = MELNEMEX.EditControl.ControlType.Edit;
                break;
            default:
                dataPageType = MELNEMEX.EditControl.ControlType.Add;
                break;
        }
        return dataPageType;
    }

    #region 初始化页面数据
    /// <summary>
    /// 初始化页面数据
    /// </summary>
    private void BindData()
    {
        #region 获取Url中传过来的参数
        MELNEMEX.EditControl.ControlType dataPageType = GetControlType();


        EditControl1.ControlType = dataPageType;
        if (dataPageType == MELNEMEX.EditControl.ControlType.Add)
        {
            EditControl1.EntityObject = new ReleaseVersionInfo();
        }
        else
        {
            // Edit and View need a non-empty ID. Without one, Response.Redirect ends the response,
            // so int.Parse below is never reached.
            if (Request.QueryString["ID"] == null || Request.QueryString["ID"].ToString() == "")
            {
                Response.Redirect("../Error.aspx");
            }
            // A non-numeric ID throws a FormatException here, and this method does not catch it.
            int id = int.Parse(Request.QueryString["ID"]);
            EditControl1.EntityObject = FindByID(id);
        }
        #endregion

        #region 得到字段的描述信息
        var field_Project_ID = new MELNEMEX.EditControl.FieldInfo("Project_ID", "所属项目", MELNEMEX.EditControl.FieldType.String);
        field_Project_ID.Items = Helper.GetListItem_Project();
        // The project comes from the session and cannot be edited, so versions are always tied to
        // the current project.
        field_Project_ID.DefaultValue = (string)Session["project_id"];
        field_Project_ID.Enabled = false;

        var field_Name = new MELNEMEX.EditControl.FieldInfo("Name", "版本名称", MELNEMEX.EditControl.FieldType.String);
        field_Name.MaxLength = 50;
        var field_PreReleaseTime = new MELNEMEX.EditControl.FieldInfo("PreReleaseTime", "预发布时间", MELNEMEX.EditControl.FieldType.DateTime);
        var field_ReleaseTime = new MELNEMEX.EditControl.FieldInfo("ReleaseTime", "真实发布时间", MELNEMEX.EditControl.FieldType.DateTime);
        var field_Creator = new MELNEMEX.EditControl.FieldInfo("Creator", "创建人", MELNEMEX.EditControl.FieldType.String);
        field_Creator.MaxLength = 50;
        field_Creator.Enabled = false;
        // The creator and creation time are given defaults only when adding; in Edit and View the
        // values come from the loaded entity.
        if (GetControlType() == MELNEMEX.EditControl.ControlType.Add)
        {
            field_Creator.DefaultValue = Permission.CurrentUser.FullName;
        }
        var field_CreateTime = new MELNEMEX.EditControl.FieldInfo("CreateTime", "创建时间", MELNEMEX.EditControl.FieldType.DateTime);
        field_CreateTime.ColumnSpan = 2;
        if (GetControlType() == MELNEMEX.EditControl.ControlType.Add)
        {
            field_CreateTime.DefaultValue = DateTime.Now.ToString();
        }
        var field_Note = new MELNEMEX.EditControl.FieldInfo("Note", "备注", MELNEMEX.EditControl.FieldType.String);
        field_Note.MaxLength = 255;
        field_Note.TextBoxMode = TextBoxMode.MultiLine;
        field_Note.TextColumns = 50;
        field_Note.ColumnSpan = 2;
        field_Note.TextRows = 4;
        #endregion

        EditControl1.EidtFields = new FieldInfo[] { field_Project_ID, field_Name, field_PreReleaseTime, field_ReleaseTime, field_Creator, field_CreateTime, field_Note };//配置新的字段信息
        // Four column widths that add up to 100%.
        EditControl1.ColumnWidth = new Unit[] { Unit.Percentage(20), Unit.Percentage(30), Unit.Percentage(20), Unit.Percentage(30) };


    }
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.IsPostBack)
        {
            // Binding runs only on the first request; on postbacks EditControl1 keeps its own
            // state.
            BindData();
        }

        // The callbacks are attached on every request, including postbacks, because Page_Load runs
        // before the control's save or cancel events fire.
        EditControl1.OnCancel = OnCancel;
        EditControl1.OnSaveData = OnSaveData;
    }
}
