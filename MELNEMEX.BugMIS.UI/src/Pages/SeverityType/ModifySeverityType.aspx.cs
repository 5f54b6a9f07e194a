/*
 * Add, edit or view form for one severity type, with the mode taken from the type query value and
 * the record from ID. GetControlType is used in OnInit to choose the function code and again in
 * BindData to set up EditControl1, so the two agree for a request. The first request gives the
 * control its entity and the Name and Note fields. Every request registers the cancel and save
 * callbacks, and both return to the severity type list.
 */
using System;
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

public partial class Pages_SeverityType_ModifySeverityType : BasePage
{
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        //设置本页面所对应的功能编号
        IsFunctionControl = true;
        // Function codes follow the mode: no type or an unknown value gives SeverityType/Add,
        // type=edit gives Modify, and type=view gives View.
        ControlType type = GetControlType();
        if (type == ControlType.Add)
        {
            this.FunctionID = "SeverityType/Add";
        }
        else if (type == ControlType.Edit)
        {
            this.FunctionID = "SeverityType/Modify";
        }
        else
        {
            this.FunctionID = "SeverityType/View";
        }
    }
    /// <summary>
    /// 单击“取消”按钮时执行
    /// </summary>
    private void OnCancel()
    {
         //使用Response跳转回列表页面
         Response.Redirect("ListSeverityType.aspx");
     }
    /// <summary>
    /// 单击“保存”按钮时执行
    /// </summary>
     /// <param name="entity">修改后实体对象</param>
     private void OnSaveData(object entity)
     {
         try
         {
             // The action comes from the mode EditControl1 holds; an update is keyed by the
             // entity's own ID converted to a string, and view mode inserts and updates nothing
             // before redirecting.
             if (EditControl1.ControlType == ControlType.Add)
             {
                 //新增对象
                 SeverityTypeInfo obj = entity as SeverityTypeInfo;
                 //实例化BLL对象
                 SeverityType iSeverityType = BLLFactory<SeverityType>.Instance;
                 //执行插入操作
                 iSeverityType.Insert(obj);
             }

             else if (EditControl1.ControlType == ControlType.Edit)
             {
                 //更改对象
                 SeverityTypeInfo obj = entity as SeverityTypeInfo;
                 //实例化BLL对象
                 SeverityType iSeverityType  = BLLFactory<SeverityType>.Instance;
                 //执行修改操作
                 iSeverityType.Update(obj, obj.ID.ToString());
             }
         }
         catch (Exception exp)
         {
             // Errors are shown on this page and the redirect is skipped, so the user stays on the
             // form.
             Helper.ShowError(this, exp, false);
             return;
         }
         //转向到列表页面
         Response.Redirect("ListSeverityType.aspx");
     }
    /// <summary>
    /// 返回指定编号的记录
    /// </summary>
     /// <param name="id">实体编号</param>
    /// <returns>满足条件的记录</returns>
     private object FindByID(int id)
     {
         //实例化BLL对象
         SeverityType iSeverityType = BLLFactory<SeverityType>.Instance;
         //根据编号返回特定记录
         return iSeverityType.FindByID(id.ToString());
     }
    /// <summary>
    /// 获取操作类型
    /// </summary>
    /// <returns>操作类型</returns>
    private ControlType GetControlType()
    {
        ControlType result = new ControlType();
        string type = Request.QueryString["type"];
         // Only the exact lower-case strings view and edit are recognised; anything else,
         // including a missing value, means Add.
         switch (type)
         {
             case "view":
                 result = ControlType.View;
                 break;
             case "edit":
                 result = ControlType.Edit;
                break;
            default:
                 result = ControlType.Add;
                 break;
         }
         return result;
    }
    /// <summary>
     /// 绑定页面数据
     /// </summary>
     private void BindData()
     {
         //取出页面所使用的什么编辑类型
         ControlType type = GetControlType();
         EditControl1.ControlType = type;
         if (type == ControlType.Add)
         {
             EditControl1.EntityObject = new SeverityTypeInfo();
         }
         else
         {
             // Edit and view need an ID; a missing or empty one redirects to the error page, which
             // ends the request before int.Parse.
             if (Request.QueryString["ID"] == null || Request.QueryString["ID"].ToString() == "")
             {
                 Response.Redirect("../Error.aspx");
             }
             int id = int.Parse(Request.QueryString["ID"]);
             EditControl1.EntityObject = FindByID(id);
         }
        // Both fields span two columns; Note is a four-row, fifty-column box capped at 255
        // characters, and Name is capped at 50.
        FieldInfo Name = new FieldInfo("Name", "名称", FieldType.String);
 		Name.MaxLength = 50;
		Name.ColumnSpan=2; 
		FieldInfo Note = new FieldInfo("Note", "备注", FieldType.String);
 		Note.MaxLength = 255;
		Note.TextBoxMode = TextBoxMode.MultiLine;
		Note.TextRows = 4;
		Note.TextColumns = 50;
		Note.ColumnSpan=2; 

         EditControl1.EidtFields = new FieldInfo[] { Name,Note };
         EditControl1.ColumnWidth = new Unit[] { 
			Unit.Percentage(20), 
			Unit.Percentage(30), 
			Unit.Percentage(20), 
			Unit.Percentage(30) };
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
             BindData();
        }
	     //设置编辑控件的取消按钮处理器
        EditControl1.OnCancel = new CancelHandler(this.OnCancel);
		//设置编辑控件的保存数据处理器
        EditControl1.OnSaveData = new SaveDataHandler(this.OnSaveData);
    }
}
