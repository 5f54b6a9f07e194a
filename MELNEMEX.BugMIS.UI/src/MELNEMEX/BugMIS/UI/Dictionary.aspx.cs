/*
 * Holds two page classes: an empty Dictionary page and Helper, a static toolkit the other pages
 * call. Helper's alert, close and redirect methods each register a short JavaScript block on the
 * page, so it runs in the browser after the response loads. GoTo instead redirects on the server.
 * The GetListItem_ methods turn entities from BLLFactory into ListItem arrays of name text and ID
 * value, ready for DropDownList.Items.AddRange or an edit field's Items. The only shared state is
 * the static logger and the lazily cached connection string.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using log4net;
using System.Reflection;
using MELNEMEX.BugMIS.BLL;
using MELNEMEX.BugMIS.Entity;

namespace MELNEMEX.BugMIS.UI
{
    public partial class Dictionary : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }

    public class Helper
    {
        /// <summary>
        /// A single logger for the whole Helper type, shared by every page that calls ShowError.
        /// </summary>
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Null means "not loaded yet"; GetConnectionString fills it on its first call and reuses
        /// it afterwards.
        /// </summary>
        private static string connectionString = null;

        /// <summary>
        /// 显示错误信息
        /// </summary>
        /// <param name="page"></param>
        /// <param name="ex"></param>
        /// <param name="Close"></param>
        public static void ShowError(Page page, Exception ex, bool Close = false)
        {
            // Logs the full exception before anything goes to the browser, tagged with the page's
            // ID. The user only sees ex.Message.
            logger.Error("SaveException:" + page.ID, ex);
            // Close=true also shuts the browser window after the alert, which suits pages opened
            // as pop-ups.
            if (Close)
            {
                AlertAndClose(page, ex.Message);
            }
            else
            {
                Alerts(page, ex.Message);
            }
        }

        /// <summary>
        /// 信息框
        /// </summary>
        /// <param name="control">页面</param>
        /// <param name="message">信息</param>
        public static void Alerts(System.Web.UI.Control control, string message)
        {
            // The message is JavaScript-encoded, so quotes and line breaks in it cannot end the
            // alert string early. Every helper here registers under the same empty key, so only
            // the first startup script registered in a request is emitted.
            control.Page.RegisterStartupScript("", string.Format(@"<script>javascript:alert(""{0}"");</script>", HttpUtility.JavaScriptStringEncode(message)).Replace("\r\n", ""));
        }
        /// <summary>
        /// 提示信息并关闭窗口
        /// </summary>
        /// <param name="control"></param>
        /// <param name="message"></param>
        public static void AlertAndClose(System.Web.UI.Control control, string message)
        {
            // Same as Alerts, except window.close() runs after the user dismisses the alert.
            control.Page.RegisterStartupScript("", string.Format(@"<script>javascript:alert(""{0}"");window.close();</script>", HttpUtility.JavaScriptStringEncode(message)).Replace("\r\n", ""));
        }

        /// <summary>
        /// 页面转向
        /// </summary>
        /// <param name="GoPage">转向页面(URL)</param>
        public static void GoTo(string GoPage)
        {
            // Response.Redirect(string) ends the current response, so no code after this call
            // runs.
            HttpContext.Current.Response.Redirect(GoPage);
        }
        /// <summary>
        /// 全局页面转向
        /// </summary>
        /// <param name="page">转向页面(URL)</param>
        public static void Location(System.Web.UI.Control control, string page)
        {
            string scripts = @"<script language='JavaScript'>";
            // Sets top.location rather than location, so the whole frameset or outer window
            // navigates, not just the frame holding this page.
            scripts += @"top.location='" + HttpUtility.JavaScriptStringEncode(page) + @"'";
            scripts += @"</script>";

            control.Page.RegisterStartupScript("", scripts);
        }

        /// <summary>
        /// 警告框加页面转向
        /// </summary>
        /// <param name="control"></param>
        /// <param name="page"></param>
        /// <param name="message"></param>
        public static void AlertAndLocation(System.Web.UI.Control control, string page, string message)
        {
            string scripts = @"<script language='JavaScript'>";
            // The alert blocks until it is dismissed, so the navigation on the next line happens
            // only after the user has read the message.
            scripts += @"alert('" + HttpUtility.JavaScriptStringEncode(message) + @"');";
            scripts += @"top.location='" + HttpUtility.JavaScriptStringEncode(page) + @"'";
            scripts += @"</script>";

            control.Page.RegisterStartupScript("", scripts);
        }

        /// <summary>
        /// 关闭子窗口并赋值列表页面并刷新列表页
        /// </summary>
        /// <param name="control"></param>
        /// <param name="returnValue">回传值</param>
        public static void CloseWin(System.Web.UI.Control control, string returnValue)
        {
            string script = @"<script language='JavaScript'>";
            // Puts the value on the parent window's returnValue, where the opener can read it
            // after this window closes.
            script += "window.parent.returnValue='" + HttpUtility.JavaScriptStringEncode(returnValue) + "';";
            script += "window.close();";
            script += @"</script>";
            control.Page.RegisterStartupScript("", script);
        }
        /// <summary>
        /// 获取HtmlAnchor对象
        /// </summary>
        /// <param name="innerText">文本</param>
        /// <param name="href">超链接URL</param>
        /// <returns></returns>
        public static HtmlAnchor GetHtmlAnchor(string innerText, string href)
        {
            HtmlAnchor ha = new HtmlAnchor();
            ha.InnerText = innerText;
            ha.HRef = href;
            return ha;
        }

        /// <summary>
        /// 验证输入些是否为数字
        /// </summary>
        /// <param name="strValue">输入值</param>
        /// <returns>True：为数字; False 该值不为数字</returns>
        public static bool IsNumerical(string strValue)
        {
            // The * quantifier lets the empty string match, so "" returns true; "123" is true and
            // "-1" or "1.5" are false. Regex.IsMatch throws on a null input.
            return System.Text.RegularExpressions.Regex.IsMatch(strValue, "^[0-9]*$");
        }

        /// <summary>
        /// 替换掉单引号
        /// </summary>
        /// <param name="strValue">输入值</param>
        /// <returns></returns>
        public static string ConvertString(string strValue)
        {
            // Trims, then doubles each single quote so the text can sit inside a SQL string
            // literal: " O'Neil " becomes "O''Neil". A null input throws.
            return strValue.Trim().Replace("'", "''");
        }

        /// <summary>
        /// 获取选择的记录ID集合(用逗号进行分割的)
        /// </summary>
        /// <param name="dg">数据控件</param>
        /// <returns></returns>
        public static string GetDatagridItems(System.Web.UI.WebControls.DataGrid dg)
        {
            String strId = string.Empty;
            // Each row must contain a CheckBox with ID cbxDelete, and DataKeys must be filled
            // (DataKeyField set), because each row's key is read by its ItemIndex.
            foreach (DataGridItem dgi in dg.Items)
            {
                string id = dg.DataKeys[dgi.ItemIndex].ToString();
                bool isDelete = ((CheckBox)dgi.FindControl("cbxDelete")).Checked;
                if (isDelete)
                {
                    strId = strId + id + ",";
                }
            }
            // Strips the trailing comma. If the rows with keys 3, 5 and 8 have 3 and 8 checked,
            // the result goes from "3,8," to "3,8"; with nothing checked it is "".
            strId = strId.Trim(',');

            return strId;
        }

        #region 初始化页面中DropDownListItem的值

        /// <summary>
        /// 设置DropDownList的选择项
        /// </summary>
        /// <param name="control">DropDownList控件</param>
        /// <param name="strValue">输入的值</param>
        public static void SetDropDownListItem(System.Web.UI.WebControls.DropDownList control, string strValue)
        {
            // A null or empty value leaves the current selection untouched.
            if (!string.IsNullOrEmpty(strValue))
            {
                //清空控件的选择项
                control.ClearSelection();
                //查找控件中的选择项
                ListItem item = control.Items.FindByValue(strValue);

                // If the value is not in the list, the selection has already been cleared, so the
                // list falls back to its first item.
                if (item != null)
                {
                    control.SelectedValue = item.Value;
                }
            }
        }



        #endregion
        #region 获取web.config中ConntectionString值连接方式
        /// <summary>
        /// 注：此方法为预留方法。建议使用DbHelperSQL 对象的ConnectionString属性统一设置。
        /// 如此可两个项目共用同一web.congfig
        /// 
        /// 获取web.config中appSettings配置的ConnectionString值
        /// </summary>
        /// <returns></returns>
        public static string GetConnectionString()
        {
            // Reads the "DataAccess" entry through AppConfig only once per application. If that
            // lookup returns null, it is repeated on the next call.
            if (connectionString == null)
            {
                AppConfig src = new AppConfig();
                connectionString = src.GetConnectionString("DataAccess");
            }
            return connectionString;
        }
        #endregion

        #region  业务相关
        public static ListItem[] GetListItem_BugType()
        {
            List<ListItem> result = new List<ListItem>();

            var items = BLLFactory<BugType>.Instance.GetAll();

            foreach (var item in items)
            {
                // Text is the name and value is the ID as a string; pages later turn the value
                // back into an int with Convert.ToInt32.
                result.Add(new ListItem(item.Name, item.ID + ""));
            }
            return result.ToArray();
        }
        public static ListItem[] GetListItem_Severity()
        {
            List<ListItem> result = new List<ListItem>();

            var items = BLLFactory<SeverityType>.Instance.GetAll();

            foreach (var item in items)
            {
                result.Add(new ListItem(item.Name, item.ID + ""));
            }
            return result.ToArray();
        }

        public static ListItem[] GetListItem_BugStatus()
        {
            List<ListItem> result = new List<ListItem>();

            var items = BLLFactory<BugStatus>.Instance.GetAll();

            foreach (var item in items)
            {
                result.Add(new ListItem(item.Name, item.ID + ""));
            }
            return result.ToArray();
        }

        public static ListItem[] GetListItem_Priority()
        {
            List<ListItem> result = new List<ListItem>();

            var items = BLLFactory<PriorityType>.Instance.GetAll();

            foreach (var item in items)
            {
                result.Add(new ListItem(item.Name, item.ID + ""));
            }
            return result.ToArray();
        }

        public static ListItem[] GetListItem_Project()
        {
            List<ListItem> result = new List<ListItem>();

            var items = BLLFactory<Project>.Instance.GetAll();

            foreach (var item in items)
            {
                result.Add(new ListItem(item.Name, item.ID + ""));
            }
            return result.ToArray();
        }

        public static ListItem[] GetListItem_ReleaseVersion(string project_id)
        {
            List<ListItem> result = new List<ListItem>();

            // Quotes in project_id are doubled before it goes into the filter text, so "12" gives
            // Project_ID='12'. A null project_id formats as an empty string, giving Project_ID=''.
            string where = string.Format("Project_ID='{0}'", project_id == null ? null : project_id.Replace("'", "''"));

            var items = BLLFactory<ReleaseVersion>.Instance.Find(where);

            foreach (var item in items)
            {
                result.Add(new ListItem(item.Name, item.ID + ""));
            }
            return result.ToArray();
        }

        public static ListItem[] GetListItem_Module(string project_id)
        {
            List<ListItem> result = new List<ListItem>();

            // Builds the same project filter as GetListItem_ReleaseVersion, here applied to
            // project modules.
            string where = string.Format("Project_ID='{0}'", project_id == null ? null : project_id.Replace("'", "''"));

            var items = BLLFactory<ProjectModule>.Instance.Find(where);

            foreach (var item in items)
            {
                result.Add(new ListItem(item.Name, item.ID + ""));
            }
            return result.ToArray();
        }

        public static ListItem[] GetListItem_Bug()
        {
            List<ListItem> result = new List<ListItem>();

            var items = BLLFactory<Bug>.Instance.GetAll();

            foreach (var item in items)
            {
                // Bugs use BugName as their text, not Name.
                result.Add(new ListItem(item.BugName, item.ID + ""));
            }
            return result.ToArray();
        }

        public static ListItem[] GetAllUsers()
        {
            List<ListItem> result = new List<ListItem>();

            var users = Permission.GetSimpleUsers();
            foreach (var item in users)
            {
                // The value falls back to the login Name when FullName is empty. AddBug stores
                // this value as the bug's ResolveUser.
                result.Add(new ListItem(item.FullName, string.IsNullOrEmpty( item.FullName)?item.Name:item.FullName));
            }
            return result.ToArray();
        }
        #endregion



    }
}
