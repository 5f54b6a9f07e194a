/*
 * Static helpers that write to the current HTTP response. Alert emits a deferred script that shows
 * a browser alert, and GoTo redirects.
 */
using System.Web;

namespace MileRix.Security.SecurityLoginControl
{
	public class LoginHelper
	{
		public static void Alert(string Message)
		{
			HttpContext.Current.Response.Write("<script language='JavaScript' defer>alert(\"" + Message + "\");</script>");
		}

		public static void GoTo(string GoPage)
		{
			// The one-argument Redirect ends the current response.
			HttpContext.Current.Response.Redirect(GoPage);
		}
	}
}
