/*
 * Adds, edits or shows one project module through EditControl1, with the mode taken from the type
 * query value. OnInit picks the ProjectModule/Add, Modify or View right to check from that same
 * mode. On the first request BindData loads the module by ID, or creates a new one. It then builds
 * the project, name, creator, creation time and note fields, filling the project from the session
 * and, in Add mode only, the creator and time. OnSaveData inserts or updates according to the
 * mode, and both saving and cancelling return to ListProjectModule.aspx.
 */
using System;
using MileRix.Security.BillSecurity;
using System.Web.UI;
using System.Web.UI.WebControls;
using MELNEMEX.BugMIS.BLL;
using MELNEMEX.BugMIS.Entity;
using MELNEMEX.EditControl;

using MELNEMEX.BugMIS.UI;

public partial class Pages_ProjectModule_ModifyProjectModule : MELNEMEX.BugMIS.UI.BasePage
{
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        this.IsFunctionControl = true;
        // The required right follows the mode, so an edit link needs ProjectModule/Modify while a
        // missing or unknown type needs ProjectModule/Add.
        ControlType type = GetControlType();
        if (type == ControlType.Add)
        {
            this.FunctionID = "ProjectModule/Add";
        }
        else if (type == ControlType.Edit)
        {
            this.FunctionID = "ProjectModule/Modify";
        }
        else
        {
            this.FunctionID = "ProjectModule/View";
        }
    }

    /// <summary>
    /// 执行取消操作
    /// </summary>
    private void OnCancel()
    {
        Response.Redirect("ListProjectModule.aspx");
    }

    /// <summary>
    /// 执行保存操作
    /// </summary>
    private void OnSaveData(object entity)
    {
        try
        {
            // View mode matches neither branch, so nothing is written, but the redirect below
            // still runs.
            if (EditControl1.ControlType == ControlType.Add)
            {
                ProjectModuleInfo o = entity as ProjectModuleInfo;
                BLLFactory<ProjectModule>.Instance.Insert(o);
            }
            else if (EditControl1.ControlType == ControlType.Edit)
            {
                ProjectModuleInfo o = entity as ProjectModuleInfo;
                // The update uses the entity's own ID as the key, in string form.
                BLLFactory<ProjectModule>.Instance.Update(o, o.ID.ToString());
            }
        }
        catch (Exception ex)
        {
            // 显示失败信息
            Helper.ShowError(this, ex, false);
            // 发生异常后不继续执行
            return;
        }

        // 保存成功后转向LIST页面
        Response.Redirect("ListProjectModule.aspx");
    }

    /// <summary>
    /// 按ID查找对象记录
    /// </summary>
    private object FindByID(int id)
    {
        return BLLFactory<ProjectModule>.Instance.FindByID(id.ToString());
    }

    /// <summary>
    /// 获取编辑类型
    /// </summary>
    private ControlType GetControlType()
    {
        // Only the exact strings edit and view are recognised; anything else, including no value,
        // means Add.
        switch (Request.QueryString["type"])
        {
            case "edit":
                return ControlType.Edit;
            case "view":
                return ControlType.View;
            default:
                return ControlType.Add;
        }
    }

    /// <summary>
    /// 绑定数据
    /// （包括表头上的字段标题和内容）
    /// </summary>
    private void BindData()
    {
        // 绑定数据的逻辑：
        // 如果是修改操作に
        // (1)取得对象然后绑定默认表头,再重新定制编辑表格
        // (2)执行自己动态添加控件绑定数据的操作
        // 如果添加操作に
        // (1)执行默认表头绑定
        // (2)执行自己的控件绑定数据操作

        //■获取编辑类型
        ControlType type = GetControlType();
        EditControl1.ControlType = type;

        // （1）按编辑类型的不同,进行默认表头的绑定
        if (type == ControlType.Add)
        {
            EditControl1.EntityObject = new ProjectModuleInfo();
        }
        else
        {
            // 通过参数"ID"取得对象，然后绑定默认表格的数据内容
            if (Request.QueryString["ID"] == null || Request.QueryString["ID"].ToString() == "")
            {
                // The redirect ends the response, so a missing ID never reaches int.Parse.
                Response.Redirect("../Error.aspx");
            }
            int keyValue = int.Parse(Request.QueryString["ID"]);
            // In Edit and View modes the form shows the stored record rather than a blank one.
            EditControl1.EntityObject = FindByID(keyValue);
        }
        //项目
        //EditFields字段数组
        MELNEMEX.EditControl.FieldInfo project_ID = new MELNEMEX.EditControl.FieldInfo("Project_ID", "所属项目", MELNEMEX.EditControl.FieldType.String);

        // The project is a choice from Helper.GetListItem_Project.
        project_ID.Items = MELNEMEX.BugMIS.UI.Helper.GetListItem_Project();
        // DefaultValue初始值的实现
        project_ID.DefaultValue = (string)this.Session["project_id"];
        // Eabled不能再编辑
        project_ID.Enabled = false;


        MELNEMEX.EditControl.FieldInfo name = new MELNEMEX.EditControl.FieldInfo("Name", "模块名称", MELNEMEX.EditControl.FieldType.String);
        name.MaxLength = 50;

        MELNEMEX.EditControl.FieldInfo creator = new MELNEMEX.EditControl.FieldInfo("Creator", "创建人员", MELNEMEX.EditControl.FieldType.String);
        creator.MaxLength = 50;
        // The creator field is locked in every mode, and only Add mode fills it in below.
        creator.Enabled = false;

        // GetControlType reads the query string again and returns the same mode held in type.
        if (GetControlType() == ControlType.Add)
        {
            // A new module records the signed-in user's full name as its creator.
            creator.DefaultValue = Permission.CurrentUser.FullName;
        }

        MELNEMEX.EditControl.FieldInfo createTime = new MELNEMEX.EditControl.FieldInfo("CreateTime", "创建时间", MELNEMEX.EditControl.FieldType.DateTime);
        if (GetControlType() == ControlType.Add)
        {
            // The time is formatted by DateTime.ToString, using the server's current culture.
            createTime.DefaultValue = DateTime.Now.ToString();
        }

        MELNEMEX.EditControl.FieldInfo note = new MELNEMEX.EditControl.FieldInfo("Note", "备注", MELNEMEX.EditControl.FieldType.String);
        note.MaxLength = 255;
        note.TextBoxMode = TextBoxMode.MultiLine;
        note.TextRows = 4;
        note.TextColumns = 50;
        // A span of 2 gives the note a full label-and-input pair in the four-column layout set
        // below.
        note.ColumnSpan = 2;

        EditControl1.EidtFields =
            new MELNEMEX.EditControl.FieldInfo[] { project_ID,name,creator,createTime,note};

        // The widths 20, 30, 20 and 30 percent add up to 100.
        EditControl1.ColumnWidth =
            new Unit[] { Unit.Percentage(20), Unit.Percentage(30), Unit.Percentage(20), Unit.Percentage(30) };

     
    }

    /// <summary>
    /// 页面初始化时调用的一些方法
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            BindData();
        }

        // 注册事件
        EditControl1.OnCancel = new CancelHandler(OnCancel);
        // Assigning, rather than using +=, means the reassignment on every load never stacks
        // handlers.
        EditControl1.OnSaveData = new SaveDataHandler(OnSaveData);
    }

}
