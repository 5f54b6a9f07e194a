/*
 * Shows, once, the message that another page left in the application cache under the current
 * session ID, then deletes that entry; with no entry the label is set to null.
 */
namespace MELNEMEX.BugMIS.UI
{
    using System;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

	/// <summary>
	/// 错误处理
	/// </summary>
	public class Error : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label LbErrMsg;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			string msg=(string)Cache[Session.SessionID];
			LbErrMsg.Text=msg;

			// Removing the entry makes a reload of this page show no message.
			Cache.Remove(Session.SessionID);
		}
	}
}
