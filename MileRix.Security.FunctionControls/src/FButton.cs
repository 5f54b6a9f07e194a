using System;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;

namespace  MileRix.Security.FunctionControls 
{
	/// <summary>
	/// Summary description for FButton.
	/// </summary>
	public class FButton:System.Web.UI.WebControls.Button , IFunction
	{
		#region 页面事件

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.Load"/> event .
		/// </summary>
		/// <param name="e">The <see cref="T:System.EventArgs"/> object that contains the event data. </param>
		protected override void OnLoad(EventArgs e)
		{
			// Only passes through to the base class.
			base.OnLoad (e);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event .
		/// </summary>
		/// <param name="e">The <see cref="T:System.EventArgs"/> object that contains the event data. </param>
		protected override void OnPreRender(EventArgs e)
		{
			// Runs after the page's own PreRender, so Authorized already reflects this request's
			// check.
			base.OnPreRender (e);
			// Hides the button rather than disabling it. It can only hide, so a button hidden
			// elsewhere stays hidden.
			Visible &= Authorized;
		}

		#endregion

		#region IFunction 成员

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="T:System.Web.UI.WebControls.Button"></see> control is authorized.
		/// </summary>
		/// <returns>true if the <see cref="T:System.Web.UI.WebControls.Button"></see> control is authorized; otherwise, false. The default is true.</returns>
		[System.ComponentModel.Description("授权状态")]
		[System.ComponentModel.Category("权限")]
		public bool Authorized
		{
			get
			{
				// With nothing stored, the button counts as authorized and is shown.
				bool authorized = true;
				if (this.ViewState["Authorized"] != null)
				{
					authorized = (bool)this.ViewState["Authorized"];
				}
				return authorized;
			}
			set
			{
				// Kept in view state, so the value persists across postbacks until the page writes
				// it again.
				this.ViewState["Authorized"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the function ID.
		/// </summary>
		/// <value>The function ID.</value>
		[System.ComponentModel.Category("权限")]
		[System.ComponentModel.Description("功能标识")]
		public string FunctionID
		{
			get
			{
				// Placeholder used when no ID is set, so HasFunction always receives a non-null
				// string.
				string functionID = "未设置";
				if (this.ViewState["FunctionID"] != null)
				{
					functionID = this.ViewState["FunctionID"].ToString();
				}
				return functionID;
			}
			set
			{
				this.ViewState["FunctionID"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is function control.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is function control; otherwise, <c>false</c>.
		/// </value>
		[System.ComponentModel.Description("是否为功能控件")]
		[System.ComponentModel.Category("权限")]
		public virtual bool IsFunctionControl
		{
			get
			{
				// Off by default. When true, the page also refuses this button's click event if
				// HasFunction fails.
				bool isFuncControl = false;
				if (this.ViewState["IsFunctionControl"] != null)
				{
					isFuncControl = (bool)this.ViewState["IsFunctionControl"];
				}
				return isFuncControl;
			}
			set
			{
				this.ViewState["IsFunctionControl"] = value;
			}
		}

		#endregion
	}
}
