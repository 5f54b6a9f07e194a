namespace MileRix.Security.FunctionControls
{
	/// <summary>
	/// IFunction
	/// </summary>
	public interface IFunction
	{
		/// <summary>
		/// 是否获得授权
		/// </summary>
		bool Authorized
		{
			// Written by the page's check and read by each control when it renders.
			set;
			get;
		}

		/// <summary>
		/// 功能Id
		/// </summary>
		string FunctionID
		{
			set;
			get;
		}

		/// <summary>
		/// 是否是功能控制控件
		/// </summary>
		bool IsFunctionControl
		{
			// Only when this is true does the page call HasFunction for the control.
			set;
			get;
		}
	}
}
