/*
 * A drop-down list that also carries a field name, a field type and a SQL operator, so search code
 * can treat it like the text box through IControl. Setting Text or Value selects a matching item
 * and then raises the selection-changed event. The operator defaults to Equal.
 */
using System.Web.UI.WebControls;
using System.Web.UI;

namespace MELNEMEX.SearchControl
{
    /// <summary>
    /// 类说明:带操作符的下拉列表，用于封装SqlOperator、FieldType等。
    /// </summary>
    class CDropDownList : DropDownList, IControl
    {
        //为了跟着TextBox的Text属性看齐，经过比较，最终DropDownList的Text属性返回的是SelectedItem.Text。
        public string Text
        {
            get
            {
                // SelectedItem is null when the list has no items; the text is then empty.
                return base.SelectedItem == null ? string.Empty : base.SelectedItem.Text;
            }
            set
            {
                // The match is on display text. If no item matches, the current selection is left
                // unchanged.
                ListItem li = base.Items.FindByText(value);
                if (li != null)
                {
                    // Clearing the index first deselects the previous item. Otherwise setting
                    // Selected on a second item can leave two items selected in a single-select
                    // list, which ASP.NET rejects when rendering.
                    base.SelectedIndex = -1;
                    li.Selected = true;
                }
                // The event fires on every set, even when nothing matched, and it passes null as
                // the event argument, so handlers must not read it.
                this.OnSelectedIndexChanged(null);
            }
        }

        private SqlOperator m_Operator = SqlOperator.Equal;
        private string m_FieldName;
        private FieldType m_FieldType;

        #region IControl 成员

        public string Value
        {
            // SelectedValue is an empty string when no item is selected.
            get { return base.SelectedValue; }
            set 
            {
                // The match is on item value rather than text; otherwise this works like the Text
                // setter.
                ListItem li = base.Items.FindByValue(value);
                if (li != null)
                {
                    base.SelectedIndex = -1;
                    li.Selected = true;
                }
                this.OnSelectedIndexChanged(null);
            }
        }

        public string FieldName
        {
            get
            {
                return m_FieldName;
            }
            set
            {
                m_FieldName = value;
            }
        }

        public FieldType FieldType
        {
            get
            {
                return m_FieldType;
            }
            set
            {
                m_FieldType = value;
            }
        }

        public SqlOperator Operator
        {
            get
            {
                return m_Operator;
            }
            set
            {
                m_Operator = value;
            }
        }

        #endregion
    }
}
