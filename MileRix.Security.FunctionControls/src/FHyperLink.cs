using System;
using System.Web.UI;
using System.Web;

namespace  MileRix.Security.FunctionControls 
{
	/// <summary>
	/// Summary description for FHyperLink.
	/// </summary>
	public class FHyperLink:System.Web.UI.WebControls.HyperLink , IFunction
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
		// Runs after the page's own PreRender, so Authorized has already been set by the page's
		// control check.
		base.OnPreRender (e);
		// Hides the link; it can only hide, never show.
		Visible &= Authorized;
	}

	#region IFunction 成员

		/// <summary>
		/// Gets or sets a value indicating whether this instance is authorized.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is authorized; otherwise, <c>false</c>.
		/// </value>
		[System.ComponentModel.Description("授权状态")]
		[System.ComponentModel.Category("权限")]
		public bool Authorized
	{
		get
		{
			// With nothing stored, the link counts as authorized and is shown.
			bool authorized = true;
			if (this.ViewState["Authorized"] != null)
			{
				authorized = (bool)this.ViewState["Authorized"];
			}
			return authorized;
		}
		set
		{
			// Kept in view state, so the value persists across postbacks.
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
			// Defaults to an empty string, not the placeholder text the other controls use, so
			// HasFunction sees "" for an unset ID.
			string functionID = "";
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
		[System.ComponentModel.Category("权限")]
		[System.ComponentModel.Description("是否为功能控件")]
		public virtual bool IsFunctionControl
	{
		get
		{
			// Off by default: the page checks this link only when it is set to true.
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
