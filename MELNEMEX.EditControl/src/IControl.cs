/*
 * Declares the members that each field edit control exposes, and the enums that describe stored
 * data types, form modes and list kinds.
 */
using System;
using System.Web.UI.WebControls;

namespace MELNEMEX.EditControl
{
    /// <summary>
    /// Has no access modifier, so it is internal to the assembly.
    /// </summary>
    interface IControl
    {
        bool Enabled { get; set; }
        string Text { get; set; }
        string Value { get; set; }
        FieldType FieldType { get; set; }
        string FieldName { get; set; }
        Unit Width { get; set; }
        Label ErrorLabel { get; set; }
    }

    #region 所有的类型，入库的值缺省为下面这些类型的值

    /// <summary>
    /// 存储时的数据类型
    /// </summary>
    [Serializable]
    public enum FieldType
    {
        /// <summary>
        /// Numbering starts at 1, so Numeric is 2, DateTime is 3 and Boolean is 4, and an unset
        /// FieldType, which is 0, matches no member.
        /// </summary>
        String = 1,
        Numeric,
        DateTime,
        Boolean
    }

    /// <summary>
    /// Save按钮的类型类型
    /// </summary>
    [Serializable]
    public enum ControlType
    {
        Add,
        Edit,
        View
    }

    /// <summary>
    /// 表示显示数据库内容的显示类型，是基于Asp.Net标准类型还是经过转换后的类型，标准填默认类型
    /// </summary>
    [Serializable]
    public enum ListControlType
    {
        DropDownList,
        CheckBoxList
    }
    #endregion
    
}
