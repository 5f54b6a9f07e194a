/*
 * Renders a password-change form as an HTML table and carries out the change on postback. The
 * username row is a text box when `SecurityHelper.CurrentUserName` is empty, or a read-only label
 * otherwise; after it come current-password, new-password and repeat rows, then a row of OK and
 * cancel buttons in the style chosen by `ButtonType`. `OnLoad` makes sure the children exist, so
 * the buttons and their handlers are in place when postback events fire. OK runs `Click`, which
 * checks the input, verifies the old password through `SecurityHelper.SecurityInst`, saves the new
 * password, and on success alerts and redirects to `OkPage`; cancel redirects to `CancelPage`. The
 * public properties are read only while the children are being built.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace MileRix.Security.LoginControl
{
	/// <summary>
	/// 修改用户密码类
	/// </summary>
	/// <remarks>输入用户名、原密码和新密码并修改密码的控件</remarks>
	[
	ToolboxData("<{0}:ModifyPWD runat=server width=300 height=30></{0}:ModifyPWD>"),
	DefaultProperty("Text")
	]
	public class ModifyPWD : System.Web.UI.WebControls.WebControl
	{
		/// <summary>按钮样式</summary>
		private LoginButtonType m_ButtonType = LoginButtonType.ImageButton;

		/// <summary>取消图标路径</summary>
		private string m_Cancelimg = "Images/Cancel.gif";

		/// <summary>取消页面</summary>
		private string m_CancelPage = "ModifyCancel.aspx";

		/// <summary>要展示在取消按钮上的字符</summary>
		private string m_Canceltxt = "取消";

		/// <summary>
		/// Set to true only by `CreateDynamicControls(true)`; `OnLoad` passes false, so in the
		/// shown code it stays false and `OnLoad` calls `EnsureChildControls` on every load.
		/// </summary>
		private bool m_DynamicControlsCreated = false;

		/// <summary>新密码描述字符</summary>
		private string m_NewPWDDescrible = "新密码：";

		/// <summary>新密码重复描述字符</summary>
		private string m_NewPWDRepeatDescrible = "重复新密码：";

		/// <summary>确认图标路径</summary>
		private string m_OKimg = "Images/OK.gif";

		/// <summary>修改成功页面</summary>
		private string m_OkPage = "ModifyOK.aspx";

		/// <summary>要展示在确认按钮上的字符</summary>
		private string m_OKtxt = "确认";

		/// <summary>旧密码描述字符</summary>
		private string m_OldPWDDescrible = "当前密码：";

		/// <summary>
		/// Width applied to all three password text boxes.
		/// </summary>
		private int m_PWDTextWidth = 110;

		/// <summary>序列号</summary>
		private string m_SerialNumber = "";

		/// <summary>要验证的状态</summary>
		private string m_StateName = "Identity";

		/// <summary>要验证的系统类型ID</summary>
		private string m_SystemTypeID = "";

		/// <summary>表格边框宽度</summary>
		private int m_TableBorder = 0;

		/// <summary>用户名描述字符</summary>
		private string m_UIDDescrible = "用户名：";
		/// <summary>
		/// Used only when the username text box is built, i.e. when no user is logged in.
		/// </summary>
		private int m_UIDTextWidth = 110;
		/// <summary>
		/// Of each OK/cancel pair, only the fields for the current `ButtonType` are assigned; the
		/// other button fields stay null.
		/// </summary>
		private Button m_btnClear;
		private Button m_btnOK;
		private ImageButton m_ibtnClear;
		private ImageButton m_ibtnOK;
		private LinkButton m_lbtClear;
		private LinkButton m_lbtOK;
		/// <summary>
		/// Exactly one of `m_lbUID` and `m_txtUID` is assigned per build, and `Click` uses
		/// whichever is non-null to find the username.
		/// </summary>
		private Label m_lbUID;
		private TextBox m_txtNewPWD;
		private TextBox m_txtNewPWDRepeat;
		private TextBox m_txtOldPWD;
		private TextBox m_txtUID;
		/// <summary>
		/// 确认按钮：修改密码，成功后提示并转到成功页面
		/// </summary>
		private void Button_Click(object sender, System.EventArgs e)
		{
			// `Click` returns true only after `ModifyPassword` has been called, so the success
			// alert and redirect never follow a failed check.
			if (Click()) 
				LoginHelper.AlertAndGoto("密码修改成功！",OkPage);		
		}
		private void ClearButton_Click(object sender, EventArgs e)
		{
			LoginHelper.GoTo(CancelPage);
		}
		private void ClearImgButton_Click(object sender, ImageClickEventArgs e)
		{
			LoginHelper.GoTo(CancelPage);
		}
		/// <summary>
		/// Checks run in order and stop at the first new-password problem. An empty or failed
		/// username still lets the method reach the end, but it skips verification and returns
		/// false.
		/// </summary>
		private bool Click()//修改密码::检查输入和原密码，然后修改
		{	
			#region 检查成功性
			//检查成功性
			bool bRet = true;
			if(m_txtNewPWD.Text == string.Empty) 
			{
				LoginHelper.Alert("用户密码不能为空！");
				LoginHelper.Focus(m_txtNewPWD.UniqueID);
				return false;
			}
			// The comparison is exact and case-sensitive; "abc" against "abc " counts as a
			// mismatch.
			if(m_txtNewPWD.Text != m_txtNewPWDRepeat.Text) 
			{
				LoginHelper.Alert("两次输入的密码不一致！");
				LoginHelper.Focus(m_txtNewPWD.UniqueID);
				return false;
			}
			#endregion

			#region 检查用户名是否键入
			//检查用户名是否键入
			string t_strUID = "";
			if(m_txtUID!=null) //未登录的时候显示输入框
			{
				// Whitespace is trimmed from a typed username, so a name of only spaces counts as
				// empty.
				t_strUID = m_txtUID.Text.Trim();
				
			}
			else//已经登录的时候，显示只读文本
			{
				if(m_lbUID!=null)
					t_strUID = m_lbUID.Text;
			}
			if(t_strUID== string.Empty) 
			{
				LoginHelper.Alert("请输入正确的用户名和密码！");
				if(m_txtUID!=null)
					LoginHelper.Focus(m_txtUID.UniqueID);
				bRet = false;
			}
			#endregion;

			#region 检查密码是否正确并执行修改动作
			//检查密码
			//检查——修改ID
			HWSecurity securityI = SecurityHelper.SecurityInst;
			string ID="";
			
			// `VerifyUser` runs only when the username check passed; otherwise `ID` stays empty
			// and both branches below are skipped because they test `bRet` first.
			if(bRet) ID = securityI.VerifyUser(t_strUID, m_txtOldPWD.Text, SerialNumber, SystemTypeID);
			// The return value of `VerifyUser` is read three ways. Empty means the old password
			// was wrong. A string shorter than 50 characters is shown to the user as an error
			// message. Anything of 50 or more characters is taken as the ID passed to
			// `ModifyPassword`.
			if(bRet && ID==string.Empty) 
			{
				LoginHelper.Alert("原密码不正确！");
				LoginHelper.Focus(m_txtOldPWD.UniqueID);
				bRet = false;
			}
			else if(bRet && ID.Length<50)
			{
				LoginHelper.Alert(ID);
				LoginHelper.Focus(m_txtOldPWD.UniqueID);
				bRet = false;
			}

			//修改密码
			if(bRet)
			{
				securityI.ModifyPassword(ID,m_txtNewPWD.Text);
			}
			#endregion;

			return bRet;
		}
		protected override void CreateChildControls()
		{
			// Clearing first keeps a second build from duplicating the table when
			// `CreateChildControls` runs again.
			Controls.Clear();
			// `TableBorder` is concatenated straight into the border attribute; for example, 0
			// yields `<table border="0">`.
			Controls.Add(new LiteralControl("<table border=\"" + TableBorder + "\">"));//1
			#region UID
			Controls.Add(new LiteralControl("<tr>"));//1
			Controls.Add(new LiteralControl("<td>"));					//控制空格
			Controls.Add(new LiteralControl(UIDDescrible));	//“用户名：”
			Controls.Add(new LiteralControl("</td>"));					//控制空格
			Controls.Add(new LiteralControl("<td>"));					//控制空格

			// Logged-in state is read here at build time, which decides whether `Click` later
			// reads a text box or a label.
			string t_UID = SecurityHelper.CurrentUserName;
			if(t_UID== string.Empty)//未登录，显示输入框
			{
				m_txtUID = new TextBox();
				m_txtUID.Width = UIDTextWidth;
				Controls.Add(m_txtUID);
			}
			else//已登录，显示Lable
			{
				m_lbUID = new Label();
				m_lbUID.Text = t_UID;
				Controls.Add(m_lbUID);
			}
			Controls.Add(new LiteralControl("</td>"));					//控制空格
			Controls.Add(new LiteralControl("</tr>"));//1
			#endregion
			#region OldPWD
			Controls.Add(new LiteralControl("<tr>"));//1
			Controls.Add(new LiteralControl("<td>"));					//控制空格
			Controls.Add(new LiteralControl(OldPWDDescrible));	//“当前密码：”
			Controls.Add(new LiteralControl("</td>"));					//控制空格
			Controls.Add(new LiteralControl("<td>"));	
			m_txtOldPWD = new TextBox();
			// The password-mode boxes are filled in by the user on every submit before OK is
			// pressed.
			m_txtOldPWD.TextMode = TextBoxMode.Password;
			m_txtOldPWD.Width = PWDTextWidth;
			Controls.Add(m_txtOldPWD);
			Controls.Add(new LiteralControl("</td>"));					//控制空格
			Controls.Add(new LiteralControl("</tr>"));//2
			#endregion
			#region NewPWD
			Controls.Add(new LiteralControl("<tr>"));//1
			Controls.Add(new LiteralControl("<td>"));					//控制空格
			Controls.Add(new LiteralControl(NewPWDDescrible));	//“新密码：”
			Controls.Add(new LiteralControl("</td>"));					//控制空格
			Controls.Add(new LiteralControl("<td>"));	
			m_txtNewPWD = new TextBox();
			m_txtNewPWD.TextMode = TextBoxMode.Password;
			m_txtNewPWD.Width = PWDTextWidth;
			Controls.Add(m_txtNewPWD);
			Controls.Add(new LiteralControl("</td>"));					//控制空格
			Controls.Add(new LiteralControl("</tr>"));//1
			#endregion
			#region NewPWDRepeat
			Controls.Add(new LiteralControl("<tr>"));//1
			Controls.Add(new LiteralControl("<td>"));					//控制空格
			Controls.Add(new LiteralControl(NewPWDRepeatDescrible));	//“重复新密码：”
			Controls.Add(new LiteralControl("</td>"));					//控制空格
			Controls.Add(new LiteralControl("<td>"));	
			m_txtNewPWDRepeat = new TextBox();
			m_txtNewPWDRepeat.TextMode = TextBoxMode.Password;
			m_txtNewPWDRepeat.Width = PWDTextWidth;
			Controls.Add(m_txtNewPWDRepeat);
			Controls.Add(new LiteralControl("</td>"));					//控制空格
			Controls.Add(new LiteralControl("</tr>"));//1
			#endregion
			#region SetButton
			// The button row has to be added before the closing table tag so that it renders
			// inside the table.
			SetButton();
			#endregion
			Controls.Add(new LiteralControl("</table>"));//2
			base.CreateChildControls();	
		}
		/// <summary>
		/// Builds the children if they are not built yet. Passing true also marks them as created,
		/// which stops `OnLoad` from calling here again.
		/// </summary>
		private void CreateDynamicControls(bool Update)
		{
			EnsureChildControls();
			if(Update)
			{
				m_DynamicControlsCreated = true;
			}
		}
		private void ImgButton_Click(object sender, ImageClickEventArgs e)
		{
			if (Click()) 
				LoginHelper.AlertAndGoto("密码修改成功！",OkPage);		
		}
		/// <summary>
		/// Building the children during Load means the buttons exist, with their Click handlers
		/// attached, before ASP.NET raises postback events after Load.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			if(!m_DynamicControlsCreated)
			{
				CreateDynamicControls(false); 
			}
			base.OnLoad(e);
		}

		private void SetButton()
		{
			Controls.Add(new LiteralControl("<tr>"));//1
			Controls.Add(new LiteralControl("<td>"));					//控制空格
			Controls.Add(new LiteralControl("&nbsp;"));					//控制空格
			Controls.Add(new LiteralControl("</td>"));					//控制空格
			Controls.Add(new LiteralControl("<td>"));					//控制空格
			
			// The OK and cancel switches use the same `ButtonType`, so both buttons always share
			// one style. A value matching none of the three cases adds no buttons.
			switch(ButtonType)
			{
				case LoginButtonType.Button: 
					m_btnOK = new Button();
					m_btnOK.Text = OKtxt;
					m_btnOK.Width = 54;
					m_btnOK.Click += new System.EventHandler(this.Button_Click);
					Controls.Add(m_btnOK);
					break;	
				case LoginButtonType.LinkButton://
					m_lbtOK = new LinkButton();
					m_lbtOK.Text = OKtxt;
					m_lbtOK.Width = 54;
					m_lbtOK.Click +=new System.EventHandler(Button_Click);
					Controls.Add(m_lbtOK);
					break;
				case LoginButtonType.ImageButton://
					m_ibtnOK = new ImageButton();
					m_ibtnOK.ImageUrl = OKimg;
					m_ibtnOK.Click +=new System.Web.UI.ImageClickEventHandler(ImgButton_Click); 
					Controls.Add(m_ibtnOK);
					break;
			}
			Controls.Add(new LiteralControl("&nbsp;"));
			Controls.Add(new LiteralControl("&nbsp;"));

			// Image buttons get no width; their size comes from the image at `OKimg` or
			// `Cancelimg`.
			switch(ButtonType)
			{
				case LoginButtonType.Button: 
					m_btnClear = new Button();
					m_btnClear.Text = Canceltxt;
					m_btnClear.Width = 54;
					m_btnClear.Click+=new EventHandler(ClearButton_Click);
					// `CausesValidation = false` lets cancel post back even when validators on the
					// page would fail.
					m_btnClear.CausesValidation = false;
					Controls.Add(m_btnClear);
					break;	
				case LoginButtonType.LinkButton://
					m_lbtClear = new LinkButton();
					m_lbtClear.Text = Canceltxt;
					m_lbtClear.Width = 54;
					m_lbtClear.CausesValidation = false;
					m_lbtClear.Click +=new EventHandler(ClearButton_Click);
					Controls.Add(m_lbtClear);
					break;
				case LoginButtonType.ImageButton://
					m_ibtnClear = new ImageButton();
					m_ibtnClear.ImageUrl = Cancelimg;
					m_ibtnClear.Click +=new ImageClickEventHandler(ClearImgButton_Click); 
					m_ibtnClear.CausesValidation = false;
					Controls.Add(m_ibtnClear);
					break;
			}
			Controls.Add(new LiteralControl("</td>"));					//控制空格
			Controls.Add(new LiteralControl("</tr>"));//2
		}


		/// <summary>
		/// 取按钮样式
		/// </summary>
		/// <value>按钮样式</value>
		public LoginButtonType ButtonType
		{
			get
			{
				return m_ButtonType;	
			}
			set
			{
				m_ButtonType = value;
			}		
		}
		/// <summary>
		/// Image URL for cancel, used only when `ButtonType` is `ImageButton`.
		/// </summary>
		public string Cancelimg
		{
			get
			{
				return m_Cancelimg;
			}
			set
			{
				m_Cancelimg = value;
			}
		}		
		public string CancelPage
		{
			get
			{
				return m_CancelPage;
			}
			set
			{
				m_CancelPage = value;
			}
		}
		/// <summary>
		/// Caption for cancel in the `Button` and `LinkButton` styles.
		/// </summary>
		public string Canceltxt
		{
			get
			{
				return m_Canceltxt;
			}
			set
			{
				m_Canceltxt = value;
			}
		}
		public string NewPWDDescrible
		{
			get
			{
				return m_NewPWDDescrible;	
			}
			set
			{
				m_NewPWDDescrible = value;
			}		
		}
		public string NewPWDRepeatDescrible
		{
			get
			{
				return m_NewPWDRepeatDescrible;	
			}
			set
			{
				m_NewPWDRepeatDescrible = value;
			}		
		}
		/// <summary>
		/// Image URL for OK, used only in the `ImageButton` style.
		/// </summary>
		public string OKimg
		{
			get
			{
				return m_OKimg;
			}
			set
			{
				m_OKimg = value;
			}
		}		
		/// <summary>
		/// Target of the redirect after a successful change; `Canceltxt` and the others are read
		/// the same way, only while children are built.
		/// </summary>
		public string OkPage
		{
			get
			{
				return m_OkPage;
			}
			set
			{
				m_OkPage = value;
			}
		}
		public string OKtxt
		{
			get
			{
				return m_OKtxt;
			}
			set
			{
				m_OKtxt = value;
			}
		}
		public string OldPWDDescrible
		{
			get
			{
				return m_OldPWDDescrible;	
			}
			set
			{
				m_OldPWDDescrible = value;
			}		
		}
		public int PWDTextWidth
		{
			get
			{
				return m_PWDTextWidth;	
			}
			set
			{
				m_PWDTextWidth = value;
			}		
		}
		/// <summary>
		/// Passed to `VerifyUser` along with `SystemTypeID` when the old password is checked.
		/// </summary>
		public string SerialNumber
		{
			get
			{
				return m_SerialNumber;	
			}
			set
			{
				m_SerialNumber = value;
			}		
		}
		public string StateName
		{
			get
			{
				return m_StateName;	
			}
			set
			{
				m_StateName = value;
			}		
		}
		public string SystemTypeID
		{
			get
			{
				return m_SystemTypeID;	
			}
			set
			{
				m_SystemTypeID = value;
			}		
		}
		/// <summary>
		/// Changing this after the children exist has no effect until they are rebuilt.
		/// </summary>
		public int TableBorder
		{
			get
			{
				return m_TableBorder;
			}
			set
			{
				m_TableBorder = value;
			}
		}
		public string UIDDescrible
		{
			get
			{
				return m_UIDDescrible;	
			}
			set
			{
				m_UIDDescrible = value;
			}		
		}
		/// <summary>
		/// Ignored when a user is logged in, because a label is shown instead of the text box.
		/// </summary>
		public int UIDTextWidth
		{
			get
			{
				return m_UIDTextWidth;	
			}
			set
			{
				m_UIDTextWidth = value;
			}		
		}
	}
	
}
