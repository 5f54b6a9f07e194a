/*
 * Search input contract: text and value, plus field name, type, SQL operator and width for a
 * condition.
 */
using System.Web.UI.WebControls;

namespace MELNEMEX.SearchControl
{
    #region interface
    interface IControl
    {
        string Text { get; set; }
        string Value { get; set; }

        FieldType FieldType { get; set; }
        string FieldName { get; set; }

        SqlOperator Operator { get; set; }

        Unit Width { get; set; }
    }
    #endregion
}
