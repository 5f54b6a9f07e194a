/*
 * A text box whose IControl Value is its Text, together with a field name, a field type and a SQL
 * operator that the search code reads. The operator defaults to Like, whereas the drop-down
 * defaults to Equal.
 */
using System.Web.UI.WebControls;

namespace MELNEMEX.SearchControl
{
    /// <summary>
    /// 类说明:带操作符的文本框,用于封装SqlOperator、FieldType等。
    /// </summary>
    class CTextBox : TextBox, IControl
    {
        /// <summary>
        /// Like applies unless a creator sets another operator; NumericControl sets range operators
        /// instead.
        /// </summary>
        private SqlOperator m_Operator = SqlOperator.Like;
        private string m_FieldName;
        private FieldType m_FieldType;
        #region IControl 成员

        public string Value
        {
            get
            {
                // Value and Text share one string, so a write through either one is visible
                // through the other.
                return base.Text;
            }
            set
            {
                base.Text = value;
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
