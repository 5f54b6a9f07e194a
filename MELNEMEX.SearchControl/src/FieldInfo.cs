using System;
using System.Web.UI.WebControls;
using System.Xml.Serialization;

namespace MELNEMEX.SearchControl
{
	/// <summary>
	/// Marked serializable, and the XmlElement attributes below shape its XML form; the
	/// parameterless constructor is what XmlSerializer uses to create instances.
	/// </summary>
	[Serializable]
	public class FieldInfo
	{
		private string m_FieldName;
		private ListItem[] m_Items;
		private string m_DefaultValue;
		private string m_ViewName;
		private FieldType m_FieldType;
		private AddItemHandler m_AddItem;
		/// <summary>
		/// Fields start enabled; the default constructor and XML deserialization both keep true
		/// unless a value is assigned.
		/// </summary>
		private bool m_Enabled=true;


		//字段显示宽度
		private int m_Width=0;
		//指示字段横跨字段数
		private int m_ColumnSpan=0;
		private string m_TargetFieldName;
		public FieldInfo()
		{
		}

		/// <summary>
		/// 初始化一个 FieldInfo类的实例
		/// </summary>
		/// <param name="fieldName">字段名称</param>
		/// <param name="viewName">中文描述</param>
		/// <param name="fieldType">字段类型</param>
		public FieldInfo(string fieldName,string viewName,FieldType fieldType)
		{
			// Assigns through the properties, so any logic later added to these setters also runs
			// here.
			FieldName=fieldName;
			ViewName=viewName;
			FieldType=fieldType;
		}
		/// <summary>
		/// 字段中文描述
		/// </summary>
		public string ViewName
		{
			get
			{
				return m_ViewName;
			}
			set
			{
				m_ViewName=value;
			}
		}

		/// <summary>
		/// 字段名
		/// </summary>
		public string FieldName
		{
			get
			{
				return m_FieldName;
			}
			set
			{
				m_FieldName=value;
			}
		}

		/// <summary>
		/// 字段的类型，如 DropDownList,BaseText等。
		/// 如果是 DropDownList，则需要初始化 Items属性。
		/// </summary>
		[XmlElement(typeof(FieldType))]
		public FieldType FieldType
		{
			get
			{
				return m_FieldType;
			}
			set
			{
				m_FieldType=value;
			}
		}


		/// <summary>
		/// 仅当 FieldType=FieldType.DropDownList 时，此Items属性才有效
		/// </summary>
		[XmlElement(typeof(ListItem))]
		public ListItem[] Items
		{
			get
			{
				return m_Items;
			}
			set
			{
				m_Items=value;
			}
		}

		/// <summary>
		/// 字段的默认值
		/// </summary>
		public string DefaultValue
		{
			get
			{
				return m_DefaultValue;
			}
			set
			{
				m_DefaultValue=value;
			}
		}

		/// <summary>
		/// 字段是否有效
		/// </summary>
		public  bool Enabled
		{
			get{return m_Enabled;}
			set{m_Enabled=value;}
		}

		/// <summary>
		/// 用于当本字段最为查询依据字段时，指定本字段对应的数据库的字段名。
		/// 举例说明，如果搜索控件只用于名为“b_alias”的视图，另外还希望能搜索出
		/// 名为“c_field1”的视图中符合条件的数据，这时可以添加一个受搜索控件支持的字段类型：
		/// PullDownText,并将其这两个视图关联的字段相关联TargetField，如此，此字段对应的查询
		/// 依据将同时用于搜索“b_alias”和“c_field1”视图的数据（在“c_field1”中搜索时将根据
		/// TargetFieldName来搜索）
		/// </summary>
		public string TargetFieldName
		{
			get{return m_TargetFieldName;}
			set{m_TargetFieldName=value;}
		}

		/// <summary>
		///  条件输入框的宽度
		/// </summary>
		public int  Width
		{
			get{return m_Width;}
			// Only positive values are stored; zero or a negative value leaves the previous width
			// in place, so a width once set can never be reset to 0 through this setter.
			set{if(value>0)
				   m_Width=value;}
		}

		/// <summary>
		/// 指示控件有多少列，当值>0时有效
		/// </summary>
		public int ColumnSpan
		{
			get{return m_ColumnSpan;}
			// Unlike Width, any value is stored here, including zero and negatives.
			set{m_ColumnSpan=value;}
		}

		/// <summary>
		/// 填充DropDownList的事件
		/// </summary>
		[XmlElement(typeof(AddItemHandler))]
		public AddItemHandler OnFillItem
		{
			get{return m_AddItem;}
			set{m_AddItem=value;}
		}


	}
}
