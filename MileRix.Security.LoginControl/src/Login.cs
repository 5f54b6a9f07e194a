/*
 * Renders a login form as a three-row table: user name, password, then OK and clear buttons of the
 * kind chosen by ButtonType. The credentials are verified through SecurityHelper.SecurityInst, and
 * a long enough result is stored in the session under StateName. The control then raises Logined
 * and redirects to GoPage. OnLoad also accepts a "SessionID" request value in the form
 * "userid;target;Embed", which logs the user in by id and redirects without using the form.
 * LoginHelper writes the alert, focus and redirect output to the current HTTP response.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Serialization;

namespace MileRix.Security.LoginControl
{
	/// <summary>
	/// Raised only from OnLoad, always with true, when the third segment of the SessionID value is
	/// "Embed".
	/// </summary>
	public delegate void EmbedSettingHandler(bool isEmbed);

	/// <summary>
	/// Raised from Click after the session has been refilled with the verified state and before the
	/// redirect to GoPage.
	/// </summary>
	public delegate void LoginedHandler();

    [DefaultProperty("Text")]
    [ToolboxData("<{0}:Login runat=server width=300 height=30></{0}:Login>")]
    public class Login : WebControl
    {
        #region 属性
        /// <summary>
        /// Label placed before the password box; it has no property, so it keeps this value.
        /// </summary>
        private string m_PWText = "密码：";

        public string CookieDes
        {
            get
            {
                return m_CookieDes;
            }
            set
            {
                m_CookieDes = value;
            }
        }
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

        /// <summary>
        /// Read-only; OnLoad sets it to true only when the SessionID value carries "Embed" as its
        /// third segment, otherwise it stays false for this instance.
        /// </summary>
        public bool IsEmbed
        {
            get
            {
                return m_IsEmbed;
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
        /// Passed as the third argument to VerifyUser on every form login.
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
        /// <summary>
        /// Session key under which the verification result is stored; Click falls back to
        /// "Identity" when it is empty, but OnLoad uses it as it stands.
        /// </summary>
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
        /// <summary>
        /// The setter also copies the value to SecurityHelper.SystemTypeID, which is reached
        /// through the type rather than through this control.
        /// </summary>
        public string SystemTypeID
        {
            get
            {
                return m_SystemTypeID;
            }
            set
            {
                m_SystemTypeID = value;
                SecurityHelper.SystemTypeID = value;
            }
        }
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

        /// <summary>
        /// Read by SetButton while child controls are built, so a change made after
        /// CreateChildControls has run does not alter the rendered buttons.
        /// </summary>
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
        /// Used only when ButtonType is ImageButton; the other button kinds show m_ClearText
        /// instead.
        /// </summary>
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
        public string PWDImage
        {
            get
            {
                return m_PWDImage;
            }
            set
            {
                m_PWDImage = value;
            }
        }
        public string UIDImage
        {
            get
            {
                return m_UIDImage;
            }
            set
            {
                m_UIDImage = value;
            }
        }
        #endregion

        #region 方法
        /// <summary>
        /// Only the OK and clear pair that matches ButtonType is created; the other four fields
        /// stay null.
        /// </summary>
        private Button m_btnClear=null;
        private Button m_btnOK=null;
        private ImageButton m_ibtnClear=null;
        private ImageButton m_ibtnOK=null;
        private LinkButton m_lbtClear=null;
        private LinkButton m_lbtOK=null;
        /// <summary>
        /// Created in CreateChildControls; Click reads both boxes, so the child controls must exist
        /// before any button event fires, which OnLoad ensures.
        /// </summary>
        private TextBox m_txtPWD=null;
        private TextBox m_txtUID=null;

        #region 方法
        private void AddDDLItem(string Name,string Value,DropDownList ddl)
        {
            ListItem li=new ListItem(Name,Value);
            ddl.Items.Add(li);
        }

        /// <summary>
        /// Shared OK handler for Button and LinkButton; it redirects only when Click reports
        /// success.
        /// </summary>
        private void Button_Click(object sender, EventArgs e)
        {
            if(Click())
            {
                LoginHelper.GoTo(GoPage);
            }
        }

        /// <summary>
        /// Checks run in order: the trimmed user name must not be empty, then the untrimmed
        /// password must not be empty, so a password of only spaces passes. A VerifyUser exception
        /// is caught and its message appended to an alert. An empty Reason means rejection. A
        /// Reason shorter than 50 characters is shown to the user as a message, for example a
        /// 20-character text gives an alert and false. A Reason of 50 characters or more, for
        /// example 60, is stored as the login state and the method returns true.
        /// </summary>
        private bool Click()
        {
            if(m_txtUID.Text.Trim()==string.Empty)
            {
                LoginHelper.Alert("用户名称不能为空！");
                return false;
            }
            
            if(m_txtPWD.Text==string.Empty)
            {
                LoginHelper.Alert("用户密码不能为空！");
                return false;
            }

            // Never changes, so both failure branches below return false.
            bool Reruned=false;
            string Reason="";
            
            try
            {
                Reason=SecurityHelper.SecurityInst.VerifyUser(m_txtUID.Text.Trim(),m_txtPWD.Text,SerialNumber,SystemTypeID);
            }
            catch(Exception ex)
            {
                LoginHelper.Alert("权限系统出错，不能登录权限系统，请检查您的权限系统服务是否运行正常！"+ex.Message);
                return false;
            }
            
            if(Reason==string.Empty)
            {
                LoginHelper.Alert("请输入正确的用户名和密码！");
                LoginHelper.Focus(m_txtUID.UniqueID);
                return Reruned;
            }

            if(Reason.Length<50)
            {
                LoginHelper.Alert(Reason);
                LoginHelper.Focus(m_txtUID.UniqueID);
                return Reruned;
            }
            else
            {
                if(StateName==string.Empty)
                {
                    StateName="Identity";
                }                
                // Drops every earlier entry in this session before the new state is added.
                HttpContext.Current.Session.Clear();
                HttpContext.Current.Session.Add(StateName,Reason);

                // Runs before Button_Click or ImgButton_Click redirects, so handlers can still act
                // on this request.
                if(loginHandler!=null)
                {
                    loginHandler();
                }
                return true;
            }
        }

        /// <summary>
        /// Empties only the user-name box; the password box is left as it is.
        /// </summary>
        private void ClearButton_Click(object sender, EventArgs e)
        {
            m_txtUID.Text="";
        }

        /// <summary>
        /// Image-button counterpart of ClearButton_Click, needed for the ImageClickEventHandler
        /// signature.
        /// </summary>
        private void ClearImgButton_Click(object sender, ImageClickEventArgs e)
        {
            m_txtUID.Text="";
        }

        /// <summary>
        /// Builds the table as a flat sequence of literal markup and controls, where the order of
        /// Add calls is the render order. Controls.Clear at the start keeps a repeated call from
        /// duplicating the rows.
        /// </summary>
        protected override void CreateChildControls()
        {
            Controls.Clear();

            Controls.Add(new LiteralControl("<table border=\"" + TableBorder + "\">"));

            Controls.Add(new LiteralControl("<tr valign=middle>"));
            Controls.Add(new LiteralControl("<td valign=middle>"));
            Controls.Add(new LiteralControl("<img src=\"" + UIDImage + "\">")); 
            Controls.Add(new LiteralControl("</td>"));
            Controls.Add(new LiteralControl("<td valign=middle>"));
            Controls.Add(new LiteralControl(m_UserNameText));
            Controls.Add(new LiteralControl("</td>"));
            Controls.Add(new LiteralControl("<td>"));
            m_txtUID=new TextBox();
            m_txtUID.Width=UIDTextWidth;
            Controls.Add(m_txtUID);
            Controls.Add(new LiteralControl("</td>"));
            Controls.Add(new LiteralControl("</tr>"));

            Controls.Add(new LiteralControl("<tr valign=middle>"));
            Controls.Add(new LiteralControl("<td valign=middle>"));
            Controls.Add(new LiteralControl("<img src=\""+PWDImage+"\">")); 
            Controls.Add(new LiteralControl("</td>"));
            Controls.Add(new LiteralControl("<td valign=middle>"));
            Controls.Add(new LiteralControl(m_PWText));
            Controls.Add(new LiteralControl("</td>"));
            Controls.Add(new LiteralControl("<td>"));
            m_txtPWD=new TextBox();
            m_txtPWD.Width=PWDTextWidth;
            // Password mode makes the box render as a masked input.
            m_txtPWD.TextMode=TextBoxMode.Password;
            Controls.Add(m_txtPWD);
            Controls.Add(new LiteralControl("</td>"));
            Controls.Add(new LiteralControl("</tr>"));

            SetButton();

            Controls.Add(new LiteralControl("</table>"));

            base.CreateChildControls();
        }

        /// <summary>
        /// Adds the third row: two cells holding a non-breaking space each, then one cell with the
        /// OK control and the clear control, separated by two non-breaking spaces. A ButtonType
        /// value outside the three enum members matches no case, so the cell is left without
        /// buttons.
        /// </summary>
        private void SetButton()
        {
            Controls.Add(new LiteralControl("<tr valign=middle>"));
            Controls.Add(new LiteralControl("<td>"));
            Controls.Add(new LiteralControl("&nbsp;"));
            Controls.Add(new LiteralControl("</td>"));
            Controls.Add(new LiteralControl("<td>"));
            Controls.Add(new LiteralControl("&nbsp;"));
            Controls.Add(new LiteralControl("</td>"));
            Controls.Add(new LiteralControl("<td>"));

            switch(ButtonType)
            {
                case LoginButtonType.Button:
                    m_btnOK=new Button();
                    m_btnOK.Text=m_OKText;
                    m_btnOK.Click+=new EventHandler(Button_Click);
                    Controls.Add(m_btnOK);
                    break;
                case LoginButtonType.LinkButton:
                    m_lbtOK=new LinkButton();
                    m_lbtOK.Text=m_OKText;
                    m_lbtOK.Click+=new EventHandler(Button_Click);
                    Controls.Add(m_lbtOK);
                    break;
                case LoginButtonType.ImageButton:
                    m_ibtnOK=new ImageButton();
                    m_ibtnOK.ImageUrl=OKImage;
                    m_ibtnOK.Click+=new ImageClickEventHandler(ImgButton_Click);
                    Controls.Add(m_ibtnOK);
                    break;
            }

            Controls.Add(new LiteralControl("&nbsp;"));
            Controls.Add(new LiteralControl("&nbsp;"));

            switch(ButtonType)
            {
                case LoginButtonType.Button:
                    m_btnClear=new Button();
                    m_btnClear.Text=m_ClearText;
                    m_btnClear.Click+=new EventHandler(ClearButton_Click);
                    // CausesValidation is false so that a clear postback is not blocked by page
                    // validators.
                    m_btnClear.CausesValidation=false;
                    Controls.Add(m_btnClear);
                    break;
                case LoginButtonType.LinkButton:
                    m_lbtClear=new LinkButton();
                    m_lbtClear.Text=m_ClearText;
                    m_lbtClear.CausesValidation=false;
                    m_lbtClear.Click+=new EventHandler(ClearButton_Click);
                    Controls.Add(m_lbtClear);
                    break;
                case LoginButtonType.ImageButton:
                    m_ibtnClear=new ImageButton();
                    m_ibtnClear.ImageUrl=ClearImage;
                    m_ibtnClear.Click+=new ImageClickEventHandler(ClearImgButton_Click);
                    m_ibtnClear.CausesValidation=false;
                    Controls.Add(m_ibtnClear);
                    break;
            }

            Controls.Add(new LiteralControl("</td>"));
            Controls.Add(new LiteralControl("</tr>"));
        }

        /// <summary>
        /// Same flow as Button_Click, with the signature ImageButton.Click requires.
        /// </summary>
        private void ImgButton_Click(object sender, ImageClickEventArgs e)
        {
           if(Click())
           {
                LoginHelper.GoTo(GoPage);
           }                
        }

        /// <summary>
        /// Child controls are built once per instance, before postback events run, so Click finds
        /// the text boxes. A non-empty "SessionID" value is split on ';' into a user id, an
        /// optional target and an optional "Embed" flag. For example, "42;Main.aspx;Embed" verifies
        /// user 42 by id, stores the result under StateName, sets IsEmbed, raises
        /// EmbedSetting(true) and redirects to Main.aspx on this site. A plain "42" redirects to
        /// GoPage.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad (e);
        
            if(m_DynamicControlsCreated==false)
            {
                EnsureChildControls();
                m_DynamicControlsCreated=true;
            }

            string sessionid = HttpContext.Current.Request["SessionID"];
            // A missing or empty value leaves the page as a normal login form.
            switch(sessionid)
            {
                case null:
                    return;
                case "":
                    return;
            }

            string[] args=sessionid.Split(';');

            string userid=args[0];

            string state=SecurityHelper.SecurityInst.VerifyUserByID(userid) ;
            
            // Unlike Click, the session is not cleared first and the returned state is stored
            // without a length check.
            HttpContext.Current.Session.Add(StateName,state);
            
            if(args.Length>1)
            {
                // The Embed flag is examined only when a third segment exists; a two-segment value
                // only redirects.
                if(args.Length>2)
                {
                    if(args[2]=="Embed")
                    {
                        m_IsEmbed=true;

                        if(embedSettingHandler!=null)
                        {
                            embedSettingHandler(true);
                        }
                    }
                }

                // Only an address on this site is followed, and as it was checked here; any other
                // goes to GoPage.
                Uri page;
                // A relative target such as "Main.aspx" resolves against the request URL and keeps
                // its authority. A value such as "//other.host/x" yields another host, so GoPage
                // is used.
                if (Uri.TryCreate(HttpContext.Current.Request.Url, args[1], out page) && page.Authority == HttpContext.Current.Request.Url.Authority)
                    LoginHelper.GoTo(page.AbsoluteUri);
                else
                    LoginHelper.GoTo(GoPage);
            }
            else
                LoginHelper.GoTo(GoPage);
        }


        #endregion
        #endregion

        /// <summary>
        /// Guards EnsureChildControls in OnLoad; a new control instance starts false on each
        /// request.
        /// </summary>
        private bool m_DynamicControlsCreated=false;

        private bool m_IsEmbed=false;

        private EmbedSettingHandler embedSettingHandler;

        private LoginedHandler loginHandler;
	    
        private string m_PWDImage="Images/PW_Icon.gif";

        private string m_UIDImage="Images/User_Icon.gif";

        private string m_OKImage="Images/Login.gif";
        private string m_OKText="确定";

        private string m_ClearImage="Images/Reset.gif";
        private string m_ClearText="重填";

        private string m_UserNameText="用户名：";

        private int m_TableBorder=0;

        private int m_UIDTextWidth=110;

        private int m_PWDTextWidth=110;

        private string m_StateName="Identity";

        private string m_CookieDes="保存登录：";

        /// <summary>
        /// Relative page redirected to after a successful form login, or when the SessionID target
        /// is absent or rejected.
        /// </summary>
        private string m_GoPage="Default.aspx";

        private string m_SerialNumber="";

        private string m_SystemTypeID="";

        private LoginButtonType m_ButtonType=LoginButtonType.ImageButton;

        /// <summary>
        /// The Synchronized attribute locks the add and remove accessors on the instance while the
        /// delegate list is combined or reduced.
        /// </summary>
        public event EmbedSettingHandler EmbedSetting
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.embedSettingHandler=(EmbedSettingHandler)System.Delegate.Combine(this.embedSettingHandler,value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.embedSettingHandler=(EmbedSettingHandler)System.Delegate.Remove(this.embedSettingHandler,value);
            }
        }
        public event LoginedHandler Logined
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.loginHandler=(LoginedHandler)System.Delegate.Combine(this.loginHandler,value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.loginHandler=(LoginedHandler)System.Delegate.Remove(this.loginHandler,value);
            }
        }
    }
	
	/// <summary>
	/// The XmlType attribute gives the class this namespace when it is serialized with
	/// XmlSerializer.
	/// </summary>
	[XmlType(Namespace = "http://tempuri.org/")]
	public class FunctionInfo
	{
		public string ControlID;
		public int ID;
		public string Name;
		public int PID;
		public string SystemType_ID;
	}
	
	/// <summary>
	/// Static helpers that write straight to HttpContext.Current.Response. The script blocks carry
	/// defer, so the alert or focus runs after the page has been parsed. Messages are placed as
	/// they are inside a double-quoted JavaScript string.
	/// </summary>
	public class LoginHelper
	{
		public static void Alert(string Message)
		{
			HttpContext.Current.Response.Write("<script language='JavaScript' defer>alert(\""+Message+"\");</script>");
		}
		
		public static void AlertAndGoto(string Message,string GoPage)
		{
			HttpContext.Current.Response.Write("<script language='JavaScript' defer>alert(\""+Message+"\");location.href='"+GoPage+"'</script>");
		}
		
		/// <summary>
		/// Focuses the element named Name on the form Form1, and only when such an element exists
		/// in the page.
		/// </summary>
		public static void Focus(string Name)
		{
			HttpContext.Current.Response.Write("<script language='JavaScript' defer>if(document.Form1."+Name+"!=null)document.Form1."+Name+".focus();</script>");
		}
		
		/// <summary>
		/// Response.Redirect with one argument ends the current request, so code after a GoTo call
		/// does not run.
		/// </summary>
		public static void GoTo(string GoPage)
		{
			HttpContext.Current.Response.Redirect(GoPage);
		}
		
		public static void Write(string Message)
		{
			HttpContext.Current.Response.Write(Message);
		}
	}
	
	/// <summary>
	/// The values select the three branches in SetButton; ImageButton is the control's default.
	/// </summary>
	public enum LoginButtonType
	{
		Button=0,
		LinkButton=1,
		ImageButton=2
	}
}
