/*
 * Wraps a CheckBoxList as an IControl so that a multi-choice field can be read and written as one
 * comma-separated string, either by item text through Text or by item value through Value. Enabled
 * and Width come from the base web control, and the field name, data type and error label are held
 * alongside.
 */
using System;
using System.Web.UI.WebControls;

namespace MELNEMEX.EditControl
{
	/// <summary>
	/// 用于表示 ListControlType.CheckBoxList 类型的控件
	/// </summary>
	internal class CCheckBoxList : CheckBoxList, IControl
	{
		private string m_FieldName;
		private FieldType m_FieldType;

		public CCheckBoxList()
			: base()
		{
			// Lays the check boxes out side by side instead of in the default vertical list.
			this.RepeatDirection = System.Web.UI.WebControls.RepeatDirection.Horizontal;
		}

		private Label errorLabel = new Label();

		#region IControl 成员

		/// <summary>
		/// 获取或设置控件的值，多项之间用逗号做为分隔符
		/// </summary>
		public string Text
		{
			get
			{
				string str = "";
				for (int i = 0; i < this.Items.Count; i++)
				{
					if (this.Items[i].Selected)
					{
						// With items A, B and C where A and C are selected, the loop builds "A,C,"
						// and the trim returns "A,C"; with nothing selected it returns an empty
						// string.
						str += string.Format("{0},", this.Items[i].Text);
					}
				}
				return str.Trim(',');
			}
			set
			{
				if (value == null)
					value = "";
				// Matching is exact after trimming spaces, unmatched parts are skipped, and items
				// that are already selected stay selected.
				string[] strArray = value.Split(',');
				for (int i = 0; i < strArray.Length; i++)
				{
					string selValue = strArray[i].Trim();
					ListItem item = this.Items.FindByText(selValue);
					if (item != null)
						item.Selected = true;
				}
			}
		}


		/// <summary>
		/// 获取或设置控件的值，多项之间用逗号做为分隔符
		/// </summary>
		public string Value
		{
			get
			{
				string str = "";
				for (int i = 0; i < this.Items.Count; i++)
				{
					if (this.Items[i].Selected)
					{
						str += string.Format("{0},", this.Items[i].Value);
					}
				}
				return str.Trim(',');
			}
			set
			{
				if (value == null)
					value = "";
				string[] strArray = value.Split(',');
				for (int i = 0; i < strArray.Length; i++)
				{
					string selValue = strArray[i].Trim();
					ListItem item = this.Items.FindByValue(selValue);
					if (item != null)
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
