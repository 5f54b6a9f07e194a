/*
 * A text box that carries a field name, a field type and its own error label, with Value mapped to
 * Text and rendering done without indentation.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MELNEMEX.EditControl
{
	/// <summary>
	/// 用于表示文本、数值、日期字段的输入框，Value 即文本框的 Text
	/// </summary>
	internal class CTextBox : TextBox, IControl
	{
		private string m_FieldName;
		private FieldType m_FieldType;
		private Label errorLabel = new Label();

		/// <summary>
		/// 不缩进输出，缩进的制表符在 textarea 里会成为回发的文本
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			// The writer's indent is restored afterwards, so controls rendered after this one keep
			// their indentation.
			int indent = writer.Indent;
			writer.Indent = 0;
			base.Render(writer);
			writer.Indent = indent;
		}

		#region IControl 成员

		public string Value
		{
			get { return base.Text; }
			set { base.Text = value; }
		}

		public string FieldName
		{
			get { return m_FieldName; }
			set { m_FieldName = value; }
		}

		public FieldType FieldType
		{
			get { return m_FieldType; }
			set { m_FieldType = value; }
		}

		public Label ErrorLabel
		{
			get { return errorLabel; }
			set { errorLabel = value; }
		}
		#endregion
	}
}
