using System;

namespace MireRel.Common.WebPager
{
	/// <summary>
	/// 分页SQL语句的参数：名称（不带前缀）与值。保存在 ViewState 中，故可序列化。
	/// </summary>
	[Serializable]
	public class PagerParameter
	{
		private string m_Name;
		private object m_Value;

		/// <summary>
		/// PagerParameter构造函数。
		/// </summary>
		/// <param name="name">参数名称，不带前缀。</param>
		/// <param name="value">参数值。</param>
		public PagerParameter(string name, object value)
		{
			this.m_Name = name;
			this.m_Value = value;
		}

		/// <summary>
		/// 参数名称。
		/// </summary>
		public string Name
		{
			get { return m_Name; }
		}

		/// <summary>
		/// 参数值。
		/// </summary>
		public object Value
		{
			get { return m_Value; }
		}
	}
}
