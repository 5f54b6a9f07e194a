/*
 * Holds the settings that describe one editable field: its names, stored data type, list items and
 * how they are shown, default value, width, and validation and text box options. It is a
 * serializable bag of values whose only rules live in the Width and MaxLength setters, which
 * ignore empty or non-positive input and keep the earlier value. The AddItemHandler delegate
 * declared with it lets a caller fill a dependent drop-down list from the value chosen in another
 * list.
 */
using System;
using System.Web.UI.WebControls;

namespace MELNEMEX.EditControl
{
    /// <summary>
    /// 字段的配置信息类
    /// </summary>
    [Serializable]
    public class FieldInfo
    {
        public FieldInfo()
        { }

        /// <summary>
        /// Sets only the three members that the summaries mark as required, and the others keep
        /// their field defaults.
        /// </summary>
        public FieldInfo(string fieldName, string viewName, FieldType fieldType)
        {
            this.FieldName = fieldName;
            this.ViewName = viewName;
            this.FieldType = fieldType;
        }

        #region 定义成员变量与属性
        private string m_FieldName;
        private ListItem[] m_Items;
        private string m_DefaultValue;
        private ListControlType m_ItemsType;
        private string m_ViewName;
        private FieldType m_FieldType;
        /// <summary>
        /// Backs the OnFillItem property and stays null unless a caller assigns a handler.
        /// </summary>
        private AddItemHandler m_AddItem;
        private string m_TargetFieldName;
        private string m_ToolTip; 
        /// <summary>
        /// Starts as the default Unit, which is Unit.Empty.
        /// </summary>
        private Unit m_Width;
        private bool m_IsRequired = false;
        /// <summary>
        /// A field starts enabled and optional unless a caller changes it.
        /// </summary>
        private bool m_Enabled = true;
        /// <summary>
        /// Stays 0 until a positive value is given, because the setter never stores zero or less.
        /// </summary>
        private int m_MaxLength = 0;
        private TextBoxMode m_TextBoxMode = TextBoxMode.SingleLine;
        private int m_TextRows = 0;
        private int m_TextColumns = 0;
        /// <summary>
        /// No setter checks TextRows, TextColumns or ColumnSpan, so any int is kept, negative
        /// values included.
        /// </summary>
        private int m_ColumnSpan = 0;

        /// <summary>
        /// 获取或设置控件显示用到的字段名称，为数据库表中对应的字段名称，不能为空，为必填项
        /// </summary>
        public string ViewName
        {
            get { return m_ViewName; }
            set { m_ViewName = value; }
        }
        /// <summary>
        /// 获取或设置设计控件用到的字段名称，为数据库表中对应的字段名称，不能为空，为必填项
        /// </summary>
        public string FieldName
        {
            get { return m_FieldName; }
            set { m_FieldName = value; }
        }
        /// <summary>
        /// 获取或设置字段的数据类型，不能为空，为必填项
        /// </summary>
        public FieldType FieldType
        {
            get { return m_FieldType; }
            set { m_FieldType = value; }
        }
        /// <summary>
        /// 获取或设置选择项的内容，如果该字段的控件是一个带下拉列表的控件则需要设置由此属性设置，如果是一个 FieldType = FieldType.Boolean 的则不要设置
        /// </summary>
        public ListItem[] Items
        {
            get { return m_Items; }
            set { m_Items = value; }
        }  
        /// <summary>
        ///  获取或设置选择项的内容类型
        /// </summary>
        public ListControlType ItemsType
        {
            // Defaults to DropDownList, the first member of the enum.
            get { return m_ItemsType; }
            set { m_ItemsType = value; }
        }

        /// <summary>
        /// 获取或设置此字段的默认值
        /// </summary>
        public string DefaultValue
        {
            get { return m_DefaultValue; }
            set { m_DefaultValue = value; }
        }

        /// <summary>
        /// 获取或设置此字段的控件的宽度
        /// </summary>
        public Unit Width
        {
            get { return m_Width; }
            set
            {
                // An empty Unit is dropped, so once a width is set it cannot be cleared back to
                // empty through this property.
                if (!value.IsEmpty)
                {
                    m_Width = value;
                }
            }
        }

        /// <summary>
        /// 获取或设置此字段下面的第一个列表控件对应了数据库表的哪个字段名称，如果此列表的内容是通过下面的方法参数 addItem 添加的则不需要设置此属性
        /// </summary>
        public string TargetFieldName
        {
            get { return m_TargetFieldName; }
            set { m_TargetFieldName = value; }
        }

        /// <summary>
        /// 如果此列表的内容是通过值添加的则不需要设置此属性，此属性用于获取通过数据库添加此列表下面关联的对应的控件设置值
        /// </summary>
        public AddItemHandler OnFillItem
        {
            // Exposed under a different name from its backing field m_AddItem, and the handler
            // receives the list and the selected value.
            get { return m_AddItem; }
            set { m_AddItem = value; }
        }

        /// <summary>
        /// 获取或设置此字段是否是必填的字段
        /// </summary>
        public bool IsRequired
        {
            get { return m_IsRequired; }
            set { m_IsRequired = value; }
        }

        public string ToolTip
        {
            get { return m_ToolTip; }
            set { m_ToolTip = value; }
        }

        public bool Enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int MaxLength
        {
            get { return m_MaxLength; }
            set
            {
                // For example, with 50 stored, assigning 0 or -5 leaves 50 in place.
                if (value > 0)
                {
                    m_MaxLength = value;
                }
            }
        }

        #region TextBox 属性
        public TextBoxMode TextBoxMode
        {
            get { return m_TextBoxMode; }
            set { m_TextBoxMode = value; }
        }

        public int TextRows
        {
            get { return m_TextRows; }
            set { m_TextRows = value; }
        }

        public int TextColumns
        {
            get { return m_TextColumns; }
            set { m_TextColumns = value; }
        }
        #endregion

        public int ColumnSpan
        {
            get { return m_ColumnSpan; }
            set { m_ColumnSpan = value; }
        }
        #endregion
        
    }

    /// <summary>
    /// 增加对于关联控件值的填充的处理方法
    /// </summary>
    /// <param name="ddListControl">当前列表</param>
    /// <param name="selItemValue">被选中的值</param>
    [Serializable]
    public delegate void AddItemHandler(DropDownList ddListControl, string selItemValue);
}
