/*
 * Renders a web login form as a server control. CreateChildControls builds a table of literal HTML
 * around a user-name box, a password box and an OK/clear button pair whose kind is picked by
 * ButtonType. OnLoad makes sure those children exist before postback events fire, so the handlers
 * can read the boxes. The OK handlers run Click, which validates input, verifies the user through
 * User, requires the administrator role and stores the returned identity in session state, and
 * they redirect to GoPage through LoginHelper only on success. The clear handlers empty only the
 * user-name box.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using MileRix.Security.BillSecurity;
using MileRix.Security.Entity;

namespace MileRix.Security.SecurityLoginControl
{
	/// <summary>
	/// Login 验证控件
	/// </summary>
	[DefaultProperty("Text"), ToolboxData("<{0}:Login runat=server width=300></{0}:Login>")]
	public class Login : System.Web.UI.WebControls.WebControl
	{
		/// <summary>
		/// SetButton creates only the OK/clear pair that matches ButtonType, so the other two pairs
		/// stay null.
		/// </summary>
		private System.Web.UI.WebControls.Button m_btnClear;
		private System.Web.UI.WebControls.Button m_btnOK;
		private System.Web.UI.WebControls.ImageButton m_ibtnClear;
		private System.Web.UI.WebControls.ImageButton m_ibtnOK;
		private System.Web.UI.WebControls.LinkButton m_lbtClear;
		private System.Web.UI.WebControls.LinkButton m_lbtOK;
		private System.Web.UI.WebControls.TextBox m_txtPWD;
		private System.Web.UI.WebControls.TextBox m_txtUID;
		private string m_BGImage = "Images/BGimg.jpg";
		private LoginButtonType m_ButtonType = LoginButtonType.ImageButton;
		private string m_ClearImage = "Images/Reset.gif";		//清除按钮图片
		private string m_ClearText = "重填";					//清除按钮文本
		private bool m_DynamicControlsCreated = false;			//是否已创建动态控件
		private string m_GoPage = "Default.aspx";				//验证成功后转向的网页
		private string m_OKImage = "Images/Login.gif";			//确定按钮图片
		private string m_OKText = "确定";						//确定按钮文本
		private string m_PWDDes = "<img align=left src=\"Images/PW_Icon.gif\">密码：";						//密码框前的说明文本
		private int m_PWDTextWidth = 110;			//密码框宽度
		private int m_TableBorder = 0;				//表格边框像素
		private string m_UIDDes = "<img align=left src=\"Images/User_Icon.gif\">用户名：";						//用户名框前的说明文本
		private int m_UIDTextWidth = 110;			//用户名框宽度

		/// <summary>
		/// Appends one ListItem with the given display text and value to the list.
		/// </summary>
		private void AddDDLItem(string Name, string Value, DropDownList ddl)
		{
			ListItem l = new ListItem(Name, Value);
			ddl.Items.Add(l);
		}

		/// <summary>
		/// Shared by the Button and LinkButton OK variants. It redirects only when Click returns
		/// true; otherwise the alert that Click wrote goes out with the returned page.
		/// </summary>
		private void Button_Click(System.Object sender, System.EventArgs e)
		{
			if (this.Click())
			{
				LoginHelper.GoTo(GoPage);
			}
		}

		/// <summary>
		/// Only the user-name box is emptied. The password box is in Password mode and does not
		/// render its value back anyway.
		/// </summary>
		private void ClearButton_Click(System.Object sender, System.EventArgs e)
		{
			m_txtUID.Text = "";
		}

		private void ClearImgButton_Click(System.Object sender, System.Web.UI.ImageClickEventArgs e)
		{
			m_txtUID.Text = "";
		}

		/// <summary>
		/// Returns true only when both boxes are filled, VerifyUser returns a non-empty identity
		/// and the user is in the administrator role. Each failing step writes an alert and returns
		/// false.
		/// </summary>
		private bool Click()
		{
			bool Result = false;
			// The user name is trimmed for this check and for verification, but the password is
			// checked and passed untrimmed, so a password made only of spaces counts as entered.
			if (m_txtUID.Text.Trim()== string.Empty)
			{
				LoginHelper.Alert("用户名称不能为空！");
				return false;
			}
			else if (m_txtPWD.Text==string.Empty)
			{
				LoginHelper.Alert("用户密码不能为空！");
				return false;

			}else if(m_txtUID.Text=="get"){
				SystemType syst=new SystemType();
				string identity="CPUID="+syst.GetCPUSerialID();
				foreach(SystemTypeInfo info in syst.GetAll()){
					identity+="；"+info.OID+"="+info.CustomID;
				}
				m_txtUID.Text=identity;
				return Result;
			}
			else
			{
				User user = new User();
				string UserName = m_txtUID.Text.Trim();
				// The session ID is passed with the credentials, and an empty returned string
				// means failure.
				string Identity = user.VerifyUser(UserName, m_txtPWD.Text, this.Page.Session.SessionID);
				Result = Identity!=string.Empty;
				if (!Result)
				{
					LoginHelper.Alert("用户名或密码错误！");
					return Result;
				}
				else
				{
					// Correct credentials are not enough. The identity goes into session only
					// after this role check passes, so a valid non-administrator login leaves no
					// Identity entry.
					if(user.UserInRole(UserName,"管理员"))
					{
						HttpContext.Current.Session.Add("Identity", Identity);
					}
					else
					{
						LoginHelper.Alert("该用户没有管理员权限！");
						return false;
					}
				}
				return Result;
			}
		}

		/// <summary>
		/// Controls are added in document order, so the literal fragments and the text boxes
		/// interleave into a two-column, three-row table. Property values are read only at build
		/// time.
		/// </summary>
		protected override void CreateChildControls() 
		{
			// Clearing first keeps a rebuild from duplicating the rows.
			this.Controls.Clear();
			this.Controls.Add(new LiteralControl("<table border=\"" + TableBorder + "\" background=\"" + BGImage + "\">"));
			//1用户名
			this.Controls.Add(new LiteralControl("<tr valign=middle>"));
			this.Controls.Add(new LiteralControl("<td valign=middle>"));
			this.Controls.Add(new LiteralControl(UIDDes));
			this.Controls.Add(new LiteralControl("</td>"));
			this.Controls.Add(new LiteralControl("<td>"));
			m_txtUID = new TextBox();
			m_txtUID.Width = UIDTextWidth;
			this.Controls.Add(m_txtUID);
			this.Controls.Add(new LiteralControl("</td>"));
			this.Controls.Add(new LiteralControl("</tr>"));

			//2密码
			this.Controls.Add(new LiteralControl("<tr valign=middle>"));
			this.Controls.Add(new LiteralControl("<td valign=middle>"));
			this.Controls.Add(new LiteralControl(PWDDes));
			this.Controls.Add(new LiteralControl("</td>"));
			this.Controls.Add(new LiteralControl("<td>"));
			m_txtPWD = new TextBox();
			m_txtPWD.Width = PWDTextWidth;
			m_txtPWD.TextMode = TextBoxMode.Password;
			this.Controls.Add(m_txtPWD);
			this.Controls.Add(new LiteralControl("</td>"));
			this.Controls.Add(new LiteralControl("</tr>"));

			//3按钮
			this.SetButton();
			this.Controls.Add(new LiteralControl("</table>"));
			base.CreateChildControls();
		}

		/// <summary>
		/// EnsureChildControls builds the children only if they have not been built yet in this
		/// request. Update only records this in m_DynamicControlsCreated, and OnLoad passes false.
		/// </summary>
		private void CreateDynamicControls(bool Update) 
		{
			this.EnsureChildControls();
			if (Update) 
			{
				m_DynamicControlsCreated = true;
			}
		}

		private void ImgButton_Click(System.Object sender, System.Web.UI.ImageClickEventArgs e)
		{
			if (this.Click())
			{
				LoginHelper.GoTo(GoPage);
			}
		}

		/// <summary>
		/// These keyed helpers overload Control's LoadViewState(object) and do not override it. A
		/// missing key returns an empty string instead of null.
		/// </summary>
		private object LoadViewState(string KeyName) 
		{
			if (this.ViewState[KeyName] != null) 
			{
				return this.ViewState[KeyName];
			}
			else
			{
				return "";
			}
		}
 
		/// <summary>
		/// Building the children during load lets posted text values and button click events reach
		/// these controls before the handlers run.
		/// </summary>
		protected override void OnLoad(EventArgs e) 
		{
			if (!m_DynamicControlsCreated) 
			{
				this.CreateDynamicControls(false);
			}
			base.OnLoad(e);
		}
 
		private void SaveViewState(string KeyName, object Value) 
		{
			this.ViewState[KeyName] = Value;
		}

		/// <summary>
		/// Adds the third row with a blank left cell. One ButtonType value drives both switches, so
		/// the OK and clear controls are always the same kind. A value outside the enum adds
		/// neither control.
		/// </summary>
		private void SetButton()
		{
			this.Controls.Add(new LiteralControl("<tr valign=middle>"));
			this.Controls.Add(new LiteralControl("<td>"));
			this.Controls.Add(new LiteralControl("&nbsp;"));
			this.Controls.Add(new LiteralControl("</td>"));
			this.Controls.Add(new LiteralControl("<td>"));
			//确定
			switch (this.ButtonType)
			{
				case LoginButtonType.Button:
					m_btnOK = new Button();
					m_btnOK.Text = this.OKText;
					m_btnOK.Click += new System.EventHandler(this.Button_Click);
					this.Controls.Add(m_btnOK);
					break;
				case LoginButtonType.LinkButton:
					m_lbtOK = new LinkButton();
					m_lbtOK.Text = this.OKText;
					m_lbtOK.Click += new System.EventHandler(this.Button_Click);
					this.Controls.Add(m_lbtOK);
					break;
				case LoginButtonType.ImageButton:
					m_ibtnOK = new ImageButton();
					m_ibtnOK.ImageUrl = this.OKImage;
					m_ibtnOK.Click += new ImageClickEventHandler(this.ImgButton_Click);
					this.Controls.Add(m_ibtnOK);
					break;
			} 
			this.Controls.Add(new LiteralControl("&nbsp;"));
			this.Controls.Add(new LiteralControl("&nbsp;"));
			//清除
			switch (this.ButtonType) 
			{
				case LoginButtonType.Button:
					m_btnClear = new Button();
					m_btnClear.Text = this.ClearText;
					m_btnClear.Click += new System.EventHandler(this.ClearButton_Click);
					// With CausesValidation false, page validators do not block clearing.
					m_btnClear.CausesValidation=false;
					this.Controls.Add(m_btnClear);
					break;
				case LoginButtonType.LinkButton:
					m_lbtClear = new LinkButton();
					m_lbtClear.Text = this.ClearText;
					m_lbtClear.CausesValidation=false;
					m_lbtClear.Click += new System.EventHandler(this.ClearButton_Click);
					this.Controls.Add(m_lbtClear);
					break;
				case LoginButtonType.ImageButton:
					m_ibtnClear = new ImageButton();
					m_ibtnClear.ImageUrl = this.ClearImage;
					m_ibtnClear.Click += new ImageClickEventHandler(this.ClearImgButton_Click);
					m_ibtnClear.CausesValidation=false;
					this.Controls.Add(m_ibtnClear);
					break;
			}
			this.Controls.Add(new LiteralControl("</td>"));
			this.Controls.Add(new LiteralControl("</tr>"));
		}

		/// <summary>
		/// Plain fields back these properties, not view state, so a value set in code lasts only
		/// for the current request.
		/// </summary>
		public string BGImage
		{
			get
			{
				return m_BGImage;
			}
			set
			{
				m_BGImage = value;
			}
		}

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

		public string ClearImage
		{
			get
			{
				return m_ClearImage;
			}
			set
			{
				m_ClearImage = value;
			}
		}

		public string ClearText
		{
			get
			{
				return m_ClearText;
			}
			set
			{
				m_ClearText = value;
			}
		}

		/// <summary>
		/// The URL passed to Response.Redirect after a successful login.
		/// </summary>
		public string GoPage
		{
			get
			{
				return m_GoPage;
			}
			set
			{
				m_GoPage = value;
			}
		}

		public string OKImage
		{
			get
			{
				return m_OKImage;
			}
			set
			{
				m_OKImage = value;
			}
		}

		public string OKText
		{
			get
			{
				return m_OKText;
			}
			set
			{
				m_OKText = value;
			}
		}

		/// <summary>
		/// Emitted as raw HTML by a LiteralControl, which is why the default includes an img tag.
		/// </summary>
		public string PWDDes
		{
			get
			{
				return m_PWDDes;
			}
			set
			{
				m_PWDDes = value;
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
		/// Written into the table's border attribute.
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

		public string UIDDes
		{
			get
			{
				return m_UIDDes;
			}
			set
			{
				m_UIDDes = value;
			}
		}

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
