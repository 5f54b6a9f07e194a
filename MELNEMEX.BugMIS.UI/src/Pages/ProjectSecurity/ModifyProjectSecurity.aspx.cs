/*
 * Edits which organisational units may access a project, through EditControl1. The ID query value
 * is a project ID. FindByProjectID looks up the access record for that project, or makes a new one
 * tied to the project when none exists. BindData builds a locked project field and a checkbox list
 * filled with every unit from SecurityHelper.SecurityInst.GetOUs. In Edit mode, OnSaveData inserts
 * the record when its ID is zero or less and updates it otherwise. Saving and cancelling both
 * return to ListProjectSecurity.aspx.
 */
using System;
using System.Collections.Generic;
using MileRix.Security.LoginControl;
using System.Web.UI.WebControls;
using MELNEMEX.BugMIS.BLL;
using MELNEMEX.BugMIS.Entity;
using MELNEMEX.EditControl;

using MELNEMEX.BugMIS.UI;

public partial class Pages_ProjectSecurity_ModifyProjectSecurity : MELNEMEX.BugMIS.UI.BasePage
{
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        this.IsFunctionControl = true;
        // The mode decides which ProjectSecurity right the page checks.
        ControlType type = GetControlType();
        if (type == ControlType.Add)
        {
            this.FunctionID = "ProjectSecurity/Add";
        }
        else if (type == ControlType.Edit)
        {
            this.FunctionID = "ProjectSecurity/Modify";
        }
        else
        {
            this.FunctionID = "ProjectSecurity/View";
        }
    }

    /// <summary>
    /// 执行取消操作
    /// </summary>
    private void OnCancel()
    {
        Response.Redirect("ListProjectSecurity.aspx");
    }

    /// <summary>
    /// 执行保存操作
    /// </summary>
    private void OnSaveData(object entity)
    {
        try
        {
            if (EditControl1.ControlType == ControlType.Add)
            {
            }
            else if (EditControl1.ControlType == ControlType.Edit)
            {
                // 取得记录记录
                ProjectSecurityInfo o = entity as ProjectSecurityInfo;
                // A record built by FindByProjectID that has not yet been stored is expected to
                // have an ID of zero or less, so it is inserted. A stored record is updated by its
                // own ID.
                if (o.ID <= 0)  // 那么是insert
                {
                    BLLFactory<ProjectSecurity>.Instance.Insert(o);
                }
                else            // 是update
                {
                    BLLFactory<ProjectSecurity>.Instance.Update(o, o.ID.ToString());
                }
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
        Response.Redirect("ListProjectSecurity.aspx");
    }

    /// <summary>
    /// 按ID查找对象记录
    /// </summary>
    private object FindByProjectID(int id)
    {
        // The lookup matches on Project_ID, not on the record's own ID, so each project is
        // expected to map to one record.
        ProjectSecurityInfo entity = BLLFactory<ProjectSecurity>.Instance.FindSingle(string.Format("Project_ID={0}", id));
        if (entity == null)
        {
            entity = new ProjectSecurityInfo();
            // Filling Project_ID ties a new record to the requested project before it is first
            // saved.
            entity.Project_ID = id;
        }
        return entity;
    }

    /// <summary>
    /// 获取编辑类型
    /// </summary>
    private ControlType GetControlType()
    {
        // Any value other than exactly edit or view, including none, gives Add.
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
            this.EditControl1.EntityObject = new ProjectInfo();
        }
        else
        {
            // 通过参数"ID"取得对象，然后绑定默认表格的数据内容
            if (Request.QueryString["ID"] == null || Request.QueryString["ID"].ToString() == "")
            {
                // The redirect ends the response, so a missing ID stops here before int.Parse.
                Response.Redirect("../Error.aspx");
            }
            int keyValue = int.Parse(Request.QueryString["ID"]);
            this.EditControl1.EntityObject = FindByProjectID(keyValue);
        }

        //EditFields字段数组
        MELNEMEX.EditControl.FieldInfo project_ID = new MELNEMEX.EditControl.FieldInfo("Project_ID", "项目", MELNEMEX.EditControl.FieldType.String);
        project_ID.Items = MELNEMEX.BugMIS.UI.Helper.GetListItem_Project();
        // The locked project field shows the project named by the query string.
        project_ID.DefaultValue = Request.QueryString["ID"];
        // Eabled不能再编辑
        project_ID.Enabled = false;

        List<MELNEMEX.EditControl.FieldInfo> listFields = new List<MELNEMEX.EditControl.FieldInfo>();
        listFields.Add(project_ID);

        MELNEMEX.EditControl.FieldInfo oUs = new MELNEMEX.EditControl.FieldInfo("OU_ID", "可访问的机构", MELNEMEX.EditControl.FieldType.String);
        oUs.ItemsType = MELNEMEX.EditControl.ListControlType.CheckBoxList;
        // Every unit the security service returns becomes one checkbox, with the unit's name as
        // text and its ID as value.
        OUInfo[] ouList = SecurityHelper.SecurityInst.GetOUs();
        List<ListItem> listItem = new List<ListItem>();
        foreach (OUInfo ou in ouList)
        {
            ListItem item = new ListItem(ou.Name, ou.ID.ToString ());
            listItem.Add(item);
        }

        oUs.Items = listItem.ToArray();
        listFields.Add(oUs);

        this.EditControl1.EidtFields = listFields.ToArray ();
    }

    private string GetOuListString()
    {
        int id = Convert.ToInt32(Request.QueryString["ID"]);
        // Convert.ToInt32 gives 0 for a missing ID instead of throwing.
        return BLLFactory<ProjectSecurity>.Instance.GetOUsByProjectID(id);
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
        this.EditControl1.OnCancel = new CancelHandler(OnCancel);
        // Set on every request, since these handlers are not kept between postbacks.
        this.EditControl1.OnSaveData = new SaveDataHandler(OnSaveData);
    }

}
