/*
 * Page-bottom user control whose load handler does nothing, so it runs no server-side code of its
 * own when it loads.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace MELNEMEX.BugMIS.UI
{
    /// <summary>
    ///页面底部用户控件
    /// </summary>
    public class footer : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

    }
}
