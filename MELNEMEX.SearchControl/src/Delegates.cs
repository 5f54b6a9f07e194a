/*
 * Callback signatures: one takes a drop-down list and selected value, two take none.
 */
using System;
using System.Web.UI.WebControls;

namespace MELNEMEX.SearchControl
{
    [Serializable]
    public delegate void AddItemHandler(DropDownList ddListControl, string selItemValue);
    public delegate void AddNewHandler();
    public delegate void DeleteHandler();
}
