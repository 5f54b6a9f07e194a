/*
 * Provides a login page whose test button skips credentials entirely. The button clears the
 * session, stores a fixed Identity string and a trial UserInfo with ID 0 under "CurrentUser", then
 * redirects to default.aspx. OnInit wires Page_Load through InitializeComponent.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using MELNEMEX.BugMIS.UI;

namespace MELNEMEX.BugMIS.UI
{
    public partial class Login : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {

        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            // InitializeComponent runs before base.OnInit, so the Load handler is attached before
            // the page goes any further in its lifecycle.
            base.OnInit(e);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            Load += new EventHandler(Page_Load);
        }
        #endregion

        protected void btnTest_Click(object sender, EventArgs e)
        {
            // The session is cleared first, so nothing from an earlier user survives alongside the
            // test identity.
            HttpContext.Current.Session.Clear();
            HttpContext.Current.Session.Add("Identity", "aaaaaaaaaaaaafdasssssssssfddasfassssssssssss");

            MileRix.Security.LoginControl.UserInfo user = new MileRix.Security.LoginControl.UserInfo();
            user.ID = 0;
            user.FullName = "试用用户";
            user.Name = "Test";
            // The "CurrentUser" session key is where the test user is stored.
            HttpContext.Current.Session.Add("CurrentUser", user);
            Response.Redirect("default.aspx");
        }
    }
}
