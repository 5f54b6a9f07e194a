/*
 * Builds a numeric range search field from two text boxes joined by the literal "至". Both boxes
 * are bound to the same field; the first uses MoreThanOrEqual and the second uses LessThanOrEqual.
 * Also defines the event arguments that carry newly generated SQL text.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MELNEMEX.SearchControl
{
    public class NumericControl : WebControl
    {
        public NumericControl(FieldInfo fieldInfo)
        {
            //适当添加控件中的文本框控件。
            this.Width=Unit.Pixel(200);
            CTextBox Text1 = this.CreateNumricTextBox(fieldInfo,SqlOperator.MoreThanOrEqual);
            // The suffixes "1" and "2" keep the two IDs distinct. For a field named Price, they
            // are the prefix plus "Price1" and "Price2".
            Text1.ID = SearchControl.SEARCH_CONTROL_NAME_PRFFIX + fieldInfo.FieldName + "1";
            this.Controls.Add(Text1);
            this.Controls.Add(new LiteralControl("至"));
            CTextBox Text2 = this.CreateNumricTextBox(fieldInfo,SqlOperator.LessThanOrEqual);
            Text2.ID = SearchControl.SEARCH_CONTROL_NAME_PRFFIX + fieldInfo.FieldName + "2";
            this.Controls.Add(Text2);
        }

        /// <summary>
        /// Both boxes copy the field name and type, so they map to the same column. Only the
        /// operator differs between them.
        /// </summary>
        private CTextBox CreateNumricTextBox(FieldInfo fieldInfo,SqlOperator operatorType)
        {
            CTextBox txtN = new CTextBox();
            txtN.Width = Unit.Pixel(80);
            txtN.FieldName = fieldInfo.FieldName;
            txtN.FieldType = fieldInfo.FieldType;
            txtN.Operator = operatorType;
            return txtN;
        }
    }

    /// <summary>
    /// 类说明:生成的新SQL改变事件参数。
    /// </summary>
    public class OutSQLChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Set once by the constructor and read-only afterwards.
        /// </summary>
        private string m_OutSQL;

        public OutSQLChangedEventArgs(string outSQL)
        {
            m_OutSQL = outSQL;
        }

        /// <summary>
        /// 返回搜索控件生成的新SQL字符串。
        /// </summary>
        public string OutSQL
        {
            get { return m_OutSQL; }
        }
    }
    
}
