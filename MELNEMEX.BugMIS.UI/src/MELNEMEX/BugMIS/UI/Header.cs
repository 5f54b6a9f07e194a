/*
 * Builds the shared page header: it shows the signed-in user's full name, fills the image path
 * fields from the application root, and on first load fills the navigation menu from the menu
 * tree. Menu nodes tied to a function the user does not hold are left out. Page_Load sets the url
 * field before anything else, and both the image fields and AddMenu prefix it. The project ID kept
 * in session, which the project list page stores, decides whether project-only menu entries appear
 * and supplies the name SelectProjectName returns.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.Web.Security;
using MileRix.Security.LoginControl;
using MELNEMEX.BugMIS.BLL;
using MELNEMEX.BugMIS.Entity;

namespace MELNEMEX.BugMIS.UI
{
    public class Header : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.Menu Menu1;
        protected Label lblUserName;
        protected LinkButton Logout;

        /// <summary>
        /// Page_Load sets nine of these eleven fields to the application root plus a file under
        /// Images/GreenStyle; title and topbgimg1 are not set here and stay null.
        /// </summary>
        public string bg_20;
        public string title;
        public string title1;
        public string bg_1;
        public string bg_2;
        public string user_ui;
        public string line;
        public string titie2_bg;
        public string bg_12;
        public string img1;
        public string topbgimg1;

        ///  <summary>   
        ///  将指定的十六进制字符串转换为Color   
        ///  </summary>   
        ///  <param name="c">16进制字符串</param>   
        ///  <returns>转换后的Color</returns>   
        private Color ConvertToColor(string c)
        {
            UInt32 color;
            color = System.Convert.ToUInt32(c, 16);
            // Forces the alpha byte to 0xFF so the color is opaque; e.g. "00FF00" parses to
            // 0x0000FF00 and becomes 0xFF00FF00.
            color = color | 0xFF000000;
            // The int cast wraps any value with alpha 0xFF to a negative number, and FromArgb
            // reads it back as the same ARGB bits.
            return Color.FromArgb((int) color);
        }

       /// <summary>
        /// 获取导航条样式图片的路径
       /// </summary>
        public string StyleImage(string relPath)
        {
               // Joined with no separator, so relPath should not start with a slash; e.g. root
               // "/BugMIS" and "a.gif" give "/BugMIS/images/GreenStyle/a.gif".
               return ImageStylePath + relPath;
        }


        #region 编辑样式用到的变量和属性

        private string stylepath;

        private string ImageStylePath
        {
            get
            {
                url = Request.ApplicationPath;
                return String.Format("{0}/images/GreenStyle/" ,url);
            }
        }

        public string StylePath
        {
            get
            {
               

                string StrApp = Request.ApplicationPath;
                // A path from the style cookie or the setter wins; otherwise the default is
                // "/css/style.css" under the application root.
                if (!(this.stylepath == null || this.stylepath == ""))
                    return this.stylepath;
                else
                    return StrApp + "/css/style.css";
            }
            set
            {
                // An empty string is ignored and keeps the earlier path, while null is stored and
                // makes the getter fall back to the default.
                if (value != "")
                    this.stylepath = value;
            }
        }

        #endregion
        protected void Page_Load(object sender, EventArgs e)
        {
            // Attached on every request because event subscriptions are not kept across postbacks;
            // without this the logout click would do nothing.
            Logout.Click += new EventHandler(Logout_Click);

            url = Request.ApplicationPath;

            try
            {
                // Any exception while reading the user's name is shown, and then Helper.GoTo is
                // called with the login page.
                lblUserName.Text = Permission.CurrentUser.FullName;
            }
            catch(Exception ex)
            {
                Helper.ShowError(this.Page,ex,false);

                Helper.GoTo(Request.ApplicationPath + "/Login.aspx");
            }

            #region "编辑样式代码"
            // The cookie name is per user, e.g. login "user1" reads the cookie
            // "user1_EDNMS_Style".
            string StrCookieName = HttpContext.Current.User.Identity.Name + "_EDNMS_Style";
            HttpCookie MyCookie = Request.Cookies[StrCookieName];
            if (MyCookie != null)
            {
                this.stylepath = MyCookie["style"];
            }

            bg_20 = this.url + "/Images/GreenStyle/bg_20.jpg";
            title1 = this.url + "/Images/GreenStyle/title1.jpg";
            bg_1 = this.url + "/Images/GreenStyle/bg_1.jpg";
            bg_2 = this.url + "/Images/GreenStyle/bg_2.jpg";
            user_ui = this.url + "/Images/GreenStyle/user_ui.gif";
            line = this.url + "/Images/GreenStyle/line.jpg";
            titie2_bg = this.url + "/Images/GreenStyle/titie2_bg.jpg";
            img1 = this.url + "/Images/GreenStyle/img1.jpg";
            bg_12 = this.url + "/Images/GreenStyle/bg_12.jpg";

          

            #endregion

            // The menu is filled only on first load; on postbacks the items already on the control
            // are left as they are.
            if (!this.Page.IsPostBack)
            {
                // 清空现有菜单  
                Menu1.Items.Clear();

               System.Collections.ArrayList nodeList = BLLFactory<MELNEMEX.BugMIS.BLL.Menu>.Instance.GetTree();
               foreach (MenuNodeInfo info in nodeList)
                {
                    // Nodes with no FunctionID are kept for every user.
                    if (!String.IsNullOrEmpty(info.FunctionID) && Permission.Functions.ContainsKey(info.FunctionID) == false)
                    {
                        continue;
                    }

                    //过滤掉项目功能（项目下才显示）

                   if (Session["project_id"] == null)
                   {
                           // Matched by display name, so renaming these entries in the menu data
                           // would make them show even without a project.
                           if (info.Name == "缺陷列表" || info.Name == "模块列表" || info.Name == "版本列表")
                           {
                               continue;
                           }


                           // No parent is passed here; AddMenu puts PID -1 nodes at the menu root
                           // and recurses into their children.
                           AddMenu(null, info);
                    }
                   else
                    {
                      AddMenu(null, info);
                    }
                }
            }
        }

        /// <summary>  
        /// 添加树菜单  
        /// </summary>  
        /// <param name="pMenuNode">父菜单项</param>  
        /// <param name="info">菜单节点信息</param>  
        
        private void AddMenu(MenuItem pMenuNode, MenuNodeInfo info)
        {
            string bg1 = url+"/Images/GreenStyle/arrowhead1.gif";

            string bg2 = url+"/Images/GreenStyle/spacer.gif";

            try
            {
                if (info != null)
                {
                    if (!String.IsNullOrEmpty(info.FunctionID) && Permission.Functions.ContainsKey(info.FunctionID) == false)
                    {
                        return;
                    }

                    MenuItem item;
                    if (info.PID == -1)
                    {

                        item = new MenuItem(info.Name, info.ID.ToString(), bg1, url + "/" + info.URL);
                        if (info.Name == "权限管理系统")
                        {
                            // For the permission system entry, the link is derived from the
                            // HWSecurity setting and replaces the item built above; without that
                            // setting the link stays "#".
                            string securityWebServiceURL = ConfigurationManager.AppSettings["HWSecurity"];
                           string url_="#";
                            if (!String.IsNullOrEmpty(securityWebServiceURL))
                            {
                                securityWebServiceURL = securityWebServiceURL.ToLower().Replace("localhost", Request.ServerVariables["SERVER_NAME"]);
                                securityWebServiceURL = securityWebServiceURL.Replace("security.asmx", string.Empty);
                                url_ = securityWebServiceURL.Replace("/webservices", string.Empty);
                            }
                            item = new MenuItem(info.Name, info.ID.ToString(), bg2, url_);
                        }
                        Menu1.Items.Add(item);
                        
                    }
                    else
                    {
                        item = new MenuItem(info.Name, info.ID.ToString(), bg2,  url + "/" + info.URL);
                        pMenuNode.ChildItems.Add(item);
                    }

                    foreach (MenuNodeInfo child in info.Children)
                    {
                        // This tests the parent's FunctionID, which already passed at the top of
                        // this call; each child's own function is checked when its recursive call
                        // starts.
                        if (!String.IsNullOrEmpty(info.FunctionID) && Permission.Functions.ContainsKey(info.FunctionID) == false)
                        {
                            continue;
                        }
                        AddMenu(item, child);
                    }
                }
            }
            catch (Exception e)
            {
                // A failure stops only this node and its remaining children; the caller carries on
                // with the next sibling.
                Helper.ShowError(this.Page, e,false);
            }
        }

        protected void Logout_Click(object sender, EventArgs e)
        {
            // Sign-out and session clearing must come before the redirect, because
            // Response.Redirect ends the response.
            SecurityHelper.UnLogin("/Login.aspx");

            Session.Abandon();

            Response.Redirect(Request.ApplicationPath + "/Login.aspx");
        }

        protected string SelectProjectName
        {
            get
            {
                // Returns an empty string when no project is chosen or the ID matches no project;
                // the session value must be a string, as the project list page stores it.
                string name = "";
                if (Session["project_id"] != null)
                {
                    ProjectInfo info =
                        BLLFactory<Project>.Instance.FindByID((string) Session["project_id"]);
                    if (info != null)
                    {
                        name = info.Name;
                    }
                }
                return name;
            }
        }

        private string login = string.Empty;
        private string psw = string.Empty;
        private string userName = string.Empty;
        /// <summary>
        /// Application root such as "/BugMIS"; Page_Load and ImageStylePath set it, and every image
        /// and menu path built in this class starts with it.
        /// </summary>
        private string url = "";

    }
}
