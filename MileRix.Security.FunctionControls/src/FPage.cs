using System;
using System.Web;
using System.Web.UI;

namespace MileRix.Security.FunctionControls
{
	/// <summary>
	/// FPage 页面基类。
	/// 继承自该类的界面将根据功能及权限情况对页面进行控制，
	/// 包括在页面加载时验证权限，并对页面内各控件进行授权控制。
	/// </summary>
	public abstract class FPage:System.Web.UI.Page,IFunction
	{
		#region 虚拟属性
		/// <summary>
		/// 未授权页
		/// </summary>
		protected virtual string UnAuthorizedPage
		{
			get
			{
				// A missing key throws on first use. An empty value is returned as it is.
				string unAuthedPage = System.Configuration.ConfigurationSettings.AppSettings["UnAuthorizedPage"];
				if(unAuthedPage == null)
				{
					throw new Exception("请配置未授权页");
				}
				return unAuthedPage;
			}
		}
		#endregion

		#region 抽象方法
		/// <summary>
		/// 用户是否拥有指定功能
		/// </summary>
		/// <param name="functionId">功能Id</param>
		/// <returns>是否拥有功能</returns>
		protected abstract bool HasFunction(string functionId);
		#endregion

		#region 业务方法
		/// <summary>
		/// 检查页内控件权限
		/// </summary>
		private void CheckControlFunction()
		{
			//检查控件权限
			for(int i=0;i<Controls.Count;i++)
			{
				// Starts the recursive walk at each top-level control, so the whole control tree
				// is visited.
				CheckFunction(Controls[i]);
			}
		}

		/// <summary>
		/// 对每个控件迭代进行权限检查
		/// </summary>
		/// <param name="ctr"></param>
		private void CheckFunction(System.Web.UI.Control ctr)
		{
			//如果控件是功能控件
			if(ctr is IFunction)
			{
				// Controls not marked as function controls keep whatever Authorized value they
				// already have.
				IFunction iFunc = (IFunction)ctr;
				//并且是一个需要控制的功能控件
				if(iFunc.IsFunctionControl)
				{
					//进行权限控制
					iFunc.Authorized = HasFunction(iFunc.FunctionID);
				}
			}

			//对指定控件控制子控件
			for(int i = 0;i<ctr.Controls.Count;i++)
			{
				// Recursion continues into children whether or not the parent is a function
				// control, so nested controls are reached too.
				CheckFunction(ctr.Controls[i]);
			}
		}

		/// <summary>
		/// 检查其自身的权限
		/// </summary>
		private void CheckPageFunction()
		{
			//如果需要进行功能控制 并且 没有指定功能
			if( IsFunctionControl  && ! HasFunction(FunctionID)) 
			{
				// Passing true ends the response, so nothing after this runs for an unauthorized
				// request, including the page's own Load handlers.
				Response.Redirect(UnAuthorizedPage,true);
			}
		}
		#endregion

		#region 页事件
		/// <summary>
		/// 处理页面的 Load 事件。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLoad(EventArgs e)
		{
			// Runs before the base Load, so Page_Load code never runs for a user without the
			// page's function.
			CheckPageFunction();

			base.OnLoad (e);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.PreRender"></see> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"></see> that contains event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			// Runs after the base PreRender. Child controls raise their PreRender after the
			// page's, so each one reads the Authorized value set here.
			CheckControlFunction();
		}
		protected override void RaisePostBackEvent(IPostBackEventHandler sourceControl, string eventArgument)
		{
			//未获授权的功能控件不引发回发事件
			IFunction iFunc = sourceControl as IFunction;
			// Checked again on the server because a hidden or disabled control can still be posted
			// back. An unauthorized control's event is dropped silently.
			if(iFunc != null && iFunc.IsFunctionControl && ! HasFunction(iFunc.FunctionID))
			{
				return;
			}
			base.RaisePostBackEvent (sourceControl, eventArgument);
		}
		#endregion

		#region IFunction 成员
		/// <summary>
		/// Gets or sets a value indicating whether this instance is authorized.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is authorized; otherwise, <c>false</c>.
		/// </value>
		[System.ComponentModel.Category("权限")]
		[System.ComponentModel.Description("授权状态")]
		public virtual bool Authorized
		{
			get
			{
				bool authorized = true;
				if (this.ViewState["Authorized"] != null)
				{
					authorized = (bool)this.ViewState["Authorized"];
				}
				return authorized;
			}
			set
			{
				this.ViewState["Authorized"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the function ID.
		/// </summary>
		/// <value>The function ID.</value>
		[System.ComponentModel.Description("功能标识")]
		[System.ComponentModel.Category("权限")]
		public virtual string FunctionID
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
		[System.ComponentModel.Category("权限")]
		[System.ComponentModel.Description("是否为功能控件")]
		public virtual bool IsFunctionControl
		{
			get
			{
				// Off by default: the page check and redirect apply only when a derived page sets
				// this to true.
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
