/*
 * Lists the projects that belong to the signed-in user's organisational units. A row command
 * stores the chosen project ID in session and opens the bug list.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using MileRix.Security.LoginControl;
using MELNEMEX.BugMIS.BLL;
using MELNEMEX.BugMIS.Entity;

namespace MELNEMEX.BugMIS.UI
{
    public class _default : BasePage
    {
        protected Repeater Repeater1;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        #region Event handlers

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                BindData();
            }
        }

        private void BindData()
        {
            OUInfo[] infos = SecurityHelper.SecurityInst.GetOUByUser(Permission.CurrentUser.Name);

            List<string> ousString = new List<string>();

            foreach (OUInfo info in infos)
            {
                // IDs are turned into strings because GetProjectByOus takes a list of strings.
                ousString.Add(info.ID + "");
            }
       


            List<ProjectInfo> list = BLLFactory<Project>.Instance.GetProjectByOus(ousString);

            Repeater1.DataSource = list;
            Repeater1.DataBind();
        }


        protected void Repeater1_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
            // Stored as a string; the header casts it back to string to look up the project name
            // and to decide whether project-only menu entries appear.
            this.Session["project_id"] = e.CommandArgument.ToString();
            Response.Redirect("Pages/Bug/ListBug.aspx");
        }

        #endregion Event handlers
    }
}
