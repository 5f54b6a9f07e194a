/*
 * Builds a 200-pixel date range input for one field: two 80-pixel CTextBox children with a literal
 * separator between them. The first box carries SqlOperator.MoreThanOrEqual and the second carries
 * LessThanOrEqual, so each box holds the bound it adds to the search. Clicking either box calls
 * the client-side setday function with that box.
 */
using System.Web.UI.WebControls;
using System.Web.UI;
using MELNEMEX.SearchControl;

namespace MELNEMEX.SearchControl
{
    internal class DateTimeControl : WebControl
    {
        public DateTimeControl(FieldInfo fieldInfo)
        {
            this.Width = Unit.Pixel(200);

            CTextBox txtStart = CreateDateTextBox(fieldInfo, SqlOperator.MoreThanOrEqual);
            // The IDs join the search control prefix, the field name and "1" or "2", so both boxes
            // of one field stay distinct; for example, field OrderDate gives prefix+"OrderDate1"
            // and prefix+"OrderDate2".
            txtStart.ID = SearchControl.SEARCH_CONTROL_NAME_PRFFIX + fieldInfo.FieldName + "1";
            this.Controls.Add(txtStart);

            this.Controls.Add(new LiteralControl("至"));

            CTextBox txtEnd = CreateDateTextBox(fieldInfo, SqlOperator.LessThanOrEqual);
            txtEnd.ID = SearchControl.SEARCH_CONTROL_NAME_PRFFIX + fieldInfo.FieldName + "2";
            this.Controls.Add(txtEnd);
        }

        /// <summary>
        /// 生成一个日期被选择控件
        /// </summary>
        /// <param name="fieldInfo"></param>
        /// <param name="operatorType"></param>
        /// <returns></returns>
        private CTextBox CreateDateTextBox(FieldInfo fieldInfo, SqlOperator operatorType)
        {
            CTextBox txt = new CTextBox();
            txt.Width = Unit.Pixel(80);
            txt.Attributes.Add("onclick", "setday(this)");
            txt.FieldName = fieldInfo.FieldName;
            txt.FieldType = fieldInfo.FieldType;
            txt.Operator = operatorType;
            return txt;
        }
    }
}
