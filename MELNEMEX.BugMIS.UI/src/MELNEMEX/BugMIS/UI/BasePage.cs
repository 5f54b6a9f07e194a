/*
 * Base class for the signed-in pages, putting the shared login check and permission checks in
 * front of the page base class `FPage`. `OnInit` sends anonymous visitors to Login.aspx before the
 * base initialisation runs. `HasFunction` asks `SecurityHelper` about one function id and treats
 * any failure as a denial. When access is refused, `UnAuthorizedPage` builds the target URL from
 * the `UnAuthorizedPage` app setting and leaves a message for the error page, stored in the cache
 * under the session ID.
 */
namespace MELNEMEX.BugMIS.UI
{
    using System;
    using System.Configuration;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using MileRix.Security.FunctionControls;
    using MileRix.Security.LoginControl;

    /// <summary>
    /// Summary description for BasePage
    /// </summary>
    public class BasePage:FPage
    {
        public BasePage(){}
        protected override bool HasFunction(string functionId)
        {
            bool hasFunction=false;
            try
            {
                // If the permission lookup throws, the user sees an alert and the method returns
                // false, so a failing security service hides features rather than exposing them.
                hasFunction=SecurityHelper.HasFunction(functionId);
            }
            catch(Exception e)
            {
                Helper.Alerts(this,"BasePage调用权限系统的HasFunction函数出错");
            }
            return hasFunction;
        }
        override protected void OnInit(EventArgs e)
        {
            if(!SecurityHelper.Logined)
            {
                // Redirect(string) ends the response, so the base OnInit and its permission
                // handling run only for logged-in users.
                Response.Redirect(this.Request.ApplicationPath + "/Login.aspx");
            }
            else
                base.OnInit(e);
        }
        protected override string UnAuthorizedPage
        {
            get
            {
                string currentPath= System.Web.HttpContext.Current.Request.ApplicationPath;
	            string unAuthorizedPage=currentPath+"/"+System.Configuration.ConfigurationManager.AppSettings["UnAuthorizedPage"];
                // Error.aspx reads this entry using the same session ID as the key and then
                // removes it.
                Cache[Session.SessionID]="您没有权限访问该页面或执行该操作！";
                return unAuthorizedPage;
            }
        }
    }
}
