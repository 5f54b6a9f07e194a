/*
 * Adds, edits or shows one bug type through EditControl1, with the mode taken from the type query
 * value. OnInit and BindData both call GetControlType, so the right the page checks (BugType/Add,
 * Modify or View) matches the mode the form is built in. On the first request BindData loads or
 * creates the entity and defines the name and note fields. EditControl1 then calls back OnSaveData
 * or OnCancel, which are registered on every request. Either path ends with a redirect to
 * ListBugType.aspx.
 */
using System;
using MileRix.Security.BillSecurity;
using System.Web.UI;
using System.Web.UI.WebControls;
using MELNEMEX.BugMIS.BLL;
using MELNEMEX.BugMIS.Entity;
using MELNEMEX.EditControl;

using MELNEMEX.BugMIS.UI;

public partial class Pages_BugType_ModifyBugType : MELNEMEX.BugMIS.UI.BasePage
{
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        this.IsFunctionControl = true;
        // The mode is read from the query string here as well as in BindData, so the right
        // required always matches the form the user sees.
        ControlType type = GetControlType();
        if (type == ControlType.Add)
        {
            this.FunctionID = "BugType/Add";
        }
        else if (type == ControlType.Edit)
        {
            this.FunctionID = "BugType/Modify";
        }
        else
        {
            this.FunctionID = "BugType/View";
        }
    }

    /// <summary>
    /// 执行取消操作
    /// </summary>
    private void OnCancel()
    {
        Response.Redirect("ListBugType.aspx");
    }

    /// <summary>
    /// 执行保存操作
    /// </summary>
    private void OnSaveData(object entity)
    {
        try
        {
            // In View mode neither branch runs, yet the page still redirects to the list.
            if (EditControl1.ControlType == ControlType.Add)
            {
                BugTypeInfo o = entity as BugTypeInfo;
                BLLFactory<BugType>.Instance.Insert(o);
            }
            else if (EditControl1.ControlType == ControlType.Edit)
            {
                BugTypeInfo o = entity as BugTypeInfo;
                // The entity's own ID, turned into a string, picks the row to update.
                BLLFactory<BugType>.Instance.Update(o, o.ID.ToString());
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
        Response.Redirect("ListBugType.aspx");
    }

    /// <summary>
    /// 按ID查找对象记录
    /// </summary>
    private object FindByID(int id)
    {
        return BLLFactory<BugType>.Instance.FindByID(id.ToString());
    }

    /// <summary>
    /// 获取编辑类型
    /// </summary>
    private ControlType GetControlType()
    {
        // Matching is exact and case-sensitive: a missing type, or one such as Edit, falls to Add.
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
            // Add mode starts from a blank entity, so the form opens empty.
            EditControl1.EntityObject = new BugTypeInfo();
        }
        else
        {
            // 通过参数"ID"取得对象，然后绑定默认表格的数据内容
            if (Request.QueryString["ID"] == null || Request.QueryString["ID"].ToString() == "")
            {
                // Response.Redirect ends the current response, so the parse below is never reached
                // without an ID.
                Response.Redirect("../Error.aspx");
            }
            // int.Parse throws FormatException for a non-numeric ID.
            int keyValue = int.Parse(Request.QueryString["ID"]);
            EditControl1.EntityObject = FindByID(keyValue);
        }
        //EditFields字段数组
        MELNEMEX.EditControl.FieldInfo name = new MELNEMEX.EditControl.FieldInfo("Name", "名称", MELNEMEX.EditControl.FieldType.String);
        name.MaxLength = 50;
        // With four width columns, a span of 2 lets each field fill one full label-and-input pair.
        name.ColumnSpan = 2;
        MELNEMEX.EditControl.FieldInfo note = new MELNEMEX.EditControl.FieldInfo("Note", "备注", MELNEMEX.EditControl.FieldType.String);
        note.MaxLength = 255;
        note.TextBoxMode = TextBoxMode.MultiLine;
        note.TextRows = 4;
        note.TextColumns = 50;
        note.ColumnSpan = 2;

        EditControl1.EidtFields =
            new MELNEMEX.EditControl.FieldInfo[] { name,note};

        // The widths 20, 30, 20 and 30 percent add up to 100, giving two label-and-input pairs per
        // row.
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
            // The entity and fields are bound only on the first request.
            BindData();
        }

        // 注册事件
        EditControl1.OnCancel = new CancelHandler(OnCancel);
        // The handlers are assigned rather than added with +=, so setting them on every load
        // replaces them instead of stacking copies.
        EditControl1.OnSaveData = new SaveDataHandler(OnSaveData);
    }

}
