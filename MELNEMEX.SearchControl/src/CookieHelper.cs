using System;
using System.Text;
using System.Web.UI;
using System.Web;

namespace MELNEMEX.SearchControl
{
    /// <summary>
    /// 类说明:搜索控件的COOKIE辅助类。
    /// </summary>
    class CookieHelper
    {
        /// <summary>
        /// 保存控件值到Cookie。
        /// </summary>
        /// <param name="page">页</param>
        /// <param name="control">控件</param>
        public static void SaveControlValue(Page page, Control control)
        {

            // Controls that do not implement IControl are skipped, so nothing is written for plain
            // controls.
            IControl icontrol = control as IControl;
            if (icontrol != null)
            {
                // The cookie name joins the full request URL and the control's UniqueID, so the
                // same control keeps a separate value per page URL, query string included. It is
                // URL-encoded, since a browser ends a cookie's name at the query string's "=".
                string key = System.Web.HttpUtility.UrlEncode(page.Request.Url.ToString() + control.UniqueID);
                HttpCookie cookie = new HttpCookie(key);
                //编码，防止有些特殊字符串保存到cookie出现错误。
                cookie.Value = System.Web.HttpUtility.UrlEncode(icontrol.Value);
                // DateTime.MaxValue makes the cookie persistent rather than ending with the
                // browser session.
                cookie.Expires = DateTime.MaxValue;
                page.Response.Cookies.Add(cookie);
            }
        }
        /// <summary>
        /// 将控件保存的Cookie值加载到控件的Value属性。
        /// </summary>
        /// <param name="page">页</param>
        /// <param name="control">控件</param>
        /// <returns>是否成功加载。</returns>
        public static bool LoadControlValue(Page page, Control control)
        {
            //从Cookie里加载值。
            string s = string.Empty;
            IControl icontrol = control as IControl;
            if (icontrol != null)
            {
                // This key must be built exactly as in SaveControlValue or the saved value is
                // never found.
                string key = System.Web.HttpUtility.UrlEncode(page.Request.Url.ToString() + control.UniqueID);
                HttpCookie cookie = page.Request.Cookies.Get(key);
                if (cookie != null)
                {
                    // The value was URL-encoded on save; decoding as UTF-8 restores the entered
                    // text.
                    s = System.Web.HttpUtility.UrlDecode(cookie.Value, System.Text.Encoding.UTF8);
                    // An empty saved value counts as not loaded, so the control keeps its current
                    // value and false is returned.
                    if (!Helper.IsNullOrEmpty(s))
                    {
                        icontrol.Value = s;
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
