/*
 * A drop-down that carries a field name, a field type and its own error label, with Value reading
 * and setting the selected item's value.
 */
using System;
using System.Web.UI.WebControls;

namespace MELNEMEX.EditControl
{
	/// <summary>
	/// 用于表示 ListControlType.DropDownList 类型及布尔字段的下拉列表，Value 为选中项的值
	/// </summary>
	internal class CDropDownList : DropDownList, IControl
	{
		private string m_FieldName;
		private FieldType m_FieldType;
		private Label errorLabel = new Label();

		/// <summary>
		/// 触发选择改变事件，使关联的下拉列表按当前选中项填充
		/// </summary>
		public void RaiseSelectedIndex()
		{
			// Runs every SelectedIndexChanged handler as if the user had changed the choice.
			this.OnSelectedIndexChanged(EventArgs.Empty);
		}

		#region IControl 成员

		/// <summary>
		/// 不在列表中的值不改变当前选择
		/// </summary>
		public string Value
		{
			get { return base.SelectedValue; }
			set
			{
				// A value not found among the items leaves the current selection unchanged.
				ListItem item = this.Items.FindByValue(value);
				if (item != null)
				{
					// The old selection is cleared first, because DropDownList throws when
					// rendering with more than one selected item.
					this.ClearSelection();
					item.Selected = true;
				}
			}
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
