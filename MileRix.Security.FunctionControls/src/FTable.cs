using System;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;

namespace  MileRix.Security.FunctionControls
{
	/// <summary>
	/// Summary description for FTable.
	/// </summary>
	public class FTable:System.Web.UI.WebControls.Table ,IFunction
	{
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
			// Runs after the page's own PreRender, so Authorized has already been set by the
			// page's control check for this request.
			base.OnPreRender (e);
			// Can only hide, never show: a table hidden by other code stays hidden whatever
			// Authorized says.
			Visible &= Authorized;
		}

		#region IFunction 成员

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="T:System.Web.UI.WebControls.Table"></see> object is authorized.
		/// </summary>
		/// <returns>true if the <see cref="T:System.Web.UI.WebControls.Table"></see> object is authorized; otherwise, false. The default is true.</returns>
		[System.ComponentModel.Category("权限")]
		[System.ComponentModel.Description("授权状态")]
		public bool Authorized
		{
			get
			{
				// With nothing stored, the table counts as authorized, so it is shown unless a
				// check has set this false.
				bool authorized = true;
				if (this.ViewState["Authorized"] != null)
				{
					authorized = (bool)this.ViewState["Authorized"];
				}
				return authorized;
			}
			set
			{
				// Kept in view state, so the value survives postbacks until the page's check
				// writes it again.
				this.ViewState["Authorized"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the function ID.
		/// </summary>
		/// <value>The function ID.</value>
		[System.ComponentModel.Description("功能标识")]
		[System.ComponentModel.Category("权限")]
		public string FunctionID
		{
			get
			{
				// Used when no ID is set, so an unconfigured table still passes a non-null ID to
				// the page's HasFunction.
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
				// Off by default: the page checks this table only when it is set to true.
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
