/*
 * Builds a search form from field definitions kept in Session and turns the entered values into a
 * parameterized SQL query. CreateChildControls fills m_Table with label and input cells, restores
 * remembered values from cookies and adds a row of buttons. Button clicks come back through
 * button_Click, which raises the add, delete or search events. OutSQL builds the table if needed
 * and walks its cells to collect conditions and PagerParameter values. It then passes the
 * condition, InSQL and the sort settings to Helper.TrimSql and caches the result in m_OutSQL,
 * which PagerParameters also reads. Most settings live in ViewState, SearchFields in Session and
 * remembered input values in cookies.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Drawing;
using MireRel.Common.WebPager;

namespace MELNEMEX.SearchControl {
	/// <summary>
	/// SearchControl：查询控件类，根据字段定义生成查询条件输入界面，并输出查询SQL
	/// </summary>
	[DefaultProperty("Text")]
	[ToolboxData("<{0}:SearchControl runat=\"server\" width=\"80%\" height=\"25\"></{0}:SearchControl>")]
	public class SearchControl : WebControl {

		#region 内部变量

        /// <summary>
        /// Only CreateDynamicControls(true) sets this flag to true; OnLoad checks it before asking
        /// for the child controls.
        /// </summary>
        private bool m_DynamicControlsCreated = false;			//控件是否已经创建
        /// <summary>
        /// Filled by GetSqlCondition while OutSQL builds the query, and returned as an array by
        /// PagerParameters. Each build replaces it with a new list, so arrays handed out earlier
        /// keep their contents.
        /// </summary>
        private ArrayList m_PagerParameters = new ArrayList();  //参数
        /// <summary>
        /// Cache of the finished query. While it is empty, OutSQL and PagerParameters build it.
        /// Once it is set, it is returned unchanged for the rest of this control instance.
        /// </summary>
        private string m_OutSQL = string.Empty;
        /// <summary>
        /// Caption of the first item in the drop-downs built by CreateControls. That item's value
        /// is empty, so selecting it leaves the control's value empty and sends
        /// GetParameterSqlAndValue to its IN-list branch.
        /// </summary>
        private const string DROPDOWNLIST_DEFAULTVALUE = "--所有--";
		//2005-09-26添加
		private System.Web.UI.WebControls.Table m_Table = new System.Web.UI.WebControls.Table();

		/// <summary>
		/// 控件名称的前缀
		/// </summary>
		public const string SEARCH_CONTROL_NAME_PRFFIX = "SCL_";
		private const string SCRIPT_KEY = "SearchControl";	//索引
		/// <summary>
		/// Manifest resource name of the embedded calendar script that InitScript reads; it must
		/// match the embedded resource name exactly, namespace prefix included.
		/// </summary>
		private const string CALENDAR_EMBEDED_FILE = "MELNEMEX.SearchControl.WindowsCalendar.js";		//日历文件名称


        /// <summary>
        /// Extra buttons supplied by the page. InitNormalSearchControl adds them to the button cell
        /// as they are, without attaching button_Click.
        /// </summary>
        private System.Web.UI.WebControls.Button[] m_AppendedButtons;        //额外增加的按钮

		#endregion

        /// <summary>
        /// 当“增加”按钮被单击时触发
        /// </summary>
		public event AddNewHandler OnAddNew;

        /// <summary>
        /// 当“删除”按钮被单击时触发
        /// </summary>
        public event DeleteHandler OnDelete;

        /// <summary>
        /// 当OutSQL发生改变时触发
        /// </summary>
        public event OutSQLChangedHandle OutSQLValueChanged;

        /// <summary>
        /// 返回查询SQL的参数数组
        /// </summary>
        [Browsable(false)]
        public PagerParameter[] PagerParameters {
            // Reading OutSQL is what fills m_PagerParameters, so the local variable exists only to
            // force that build; once m_OutSQL is set, the list from the last build is returned.
            get
            {
                if (Helper.IsNullOrEmpty(m_OutSQL))
                {
                    string sql = this.OutSQL;  //生成SQL						
                }
                return (PagerParameter[])m_PagerParameters.ToArray(typeof(PagerParameter));
            }
        }

        /// <summary>
        /// 返回查询结果SQL
        /// </summary>
        [Browsable(false)]
        public string OutSQL {
            get {
                // A cached query is returned as is, so inputs read after the first build do not
                // change what this instance returns.
                if (Helper.IsNullOrEmpty(m_OutSQL)) {
                        // Makes sure m_Table already holds its rows and inputs; without them
                        // GetSqlCondition would find no cells and return an empty condition.
                        CreateDynamicControls(false);                        
                }
                if (Helper.IsNullOrEmpty(m_OutSQL)) {										
                    // With no sort field set, the first search field's name is used, so
                    // SearchFields must hold at least one entry here or the index throws.
                    if (Helper.IsNullOrEmpty(SortFieldNames)) {
                        SortFieldNames = this.SearchFields[0].FieldName;
                    }

                    StringBuilder sbWhere = new StringBuilder();
                    try {
                        // A fresh list per build keeps parameters from an earlier build out of
                        // this one.
                        m_PagerParameters = new ArrayList();
                        sbWhere.Append(GetSqlCondition(m_PagerParameters));							
                    }
                    catch(Exception ex) {
                        // The exception message is escaped and passed to Helper.DoJs as an alert
                        // call, so a failing condition becomes a browser message instead of an
                        // error page.
                        string js = string.Format("alert('{0}');",EscapeJsString(ex.Message));
                        Helper.DoJs(this.Page,js);
                        m_OutSQL = InSQL;
                    }

                    // The condition text ends with " AND " whenever at least one condition was
                    // added; Helper.TrimSql receives it together with InSQL, the sort field names
                    // and the sort direction.
                    m_OutSQL = Helper.TrimSql(sbWhere.ToString(),InSQL,SortFieldNames,SortFieldAscend);
                }
                return m_OutSQL;
            }
        }

        /// <summary>
        /// 将文本转换为可放入JavaScript字符串中的形式
        /// </summary>
        private static string EscapeJsString(string value)
        {
            // Null becomes an empty string, so the alert text is never null.
            if (value == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (char.IsLetterOrDigit(c) || c == ' ')
                {
                    sb.Append(c);
                }
                else
                {
                    sb.AppendFormat("\\u{0:x4}", (int)c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 获取控件的值
        /// </summary>
        private string GetControlValue(string fieldName)
        {
            string controlValue = "";
            // The cookie name joins the full request URL, the control name prefix and the field
            // name, so each page address and field has its own value. The value is URL-decoded as
            // UTF-8, and a missing cookie yields an empty string.
            string key = this.Page.Request.Url.ToString()+SEARCH_CONTROL_NAME_PRFFIX+fieldName;         
            HttpCookie valueCookie = this.Page.Request.Cookies.Get(key);
            if (valueCookie != null)
            {
                controlValue = HttpUtility.UrlDecode(valueCookie.Value, System.Text.Encoding.UTF8);
            }

            return controlValue;
        }

        /// <summary>
        /// 获取查询的SQL的条件部分和参数
        /// </summary>
        /// <param name="pagerParameters">返回查询的参数集合</param>
        public string GetSqlCondition(ArrayList pagerParameters)
        {
            // Walks m_Table as built by CreateChildControls; before that build the table has no
            // rows and the result is an empty string.
            StringBuilder sbSql = new StringBuilder();
            
            //获取表行列表
            foreach (TableRow row in m_Table.Rows) { 
                //获取单元格列表
                foreach (TableCell cell in row.Cells) {            
                    //获取特定单元格中的子控件列表
                    foreach (Control control in cell.Controls) {
                        // Date and numeric fields are composites, so their inner inputs are
                        // examined instead of the composite itself. Labels and literal spacers
                        // also reach GetParameterSqlAndValue but are not IControl and add nothing.
                        DateTimeControl dateTimeControl = control as DateTimeControl;
                        if (dateTimeControl != null)
                        { //如果是日期控件
                            foreach (Control dateControl in dateTimeControl.Controls)
                            { //遍历其中的子控件
                                GetParameterSqlAndValue(sbSql,pagerParameters,dateControl);
                            }
                        }
                        else
                        {
                            NumericControl numericControl = control as NumericControl;
                            if (numericControl != null)
                            { //如果是数字控件
                                foreach (Control numControl in numericControl.Controls)
                                { //遍历其中的子控件
                                    GetParameterSqlAndValue(sbSql, pagerParameters, numControl);
                                }
                            }
                            else
                            {//普通单个控件
                                GetParameterSqlAndValue(sbSql, pagerParameters, control);
                            }
                        }
                    }
                }
            }

            // Every appended condition is followed by " AND ", so two filled fields give "cond1
            // AND cond2 AND ".
            return sbSql.ToString();
        }

        /// <summary>
        /// 根据传入控件，增加查询条件，将条件写入sb，将参数写入pagerParameters
        /// </summary>
        /// <param name="sb">查询条件</param>
        /// <param name="pagerParameters">查询参数集合</param>
        /// <param name="control">查询控件</param>
        private void GetParameterSqlAndValue(StringBuilder sb, ArrayList pagerParameters, Control control)
        {
            string controlValue = string.Empty;
            // Only controls implementing IControl carry a field name, type, operator and value;
            // any other control adds no condition.
            IControl iControl = control as IControl;
            if (iControl != null) {//如果是识别控件
                if (!Helper.IsNullOrEmpty(iControl.FieldName) && !Helper.IsNullOrEmpty(iControl.Value))
                {//如果字段数据值存在
                    // A GUID in "N" format is 32 hex digits, which keeps parameter names distinct
                    // even when several inputs share one field name.
                    string parameterName = Guid.NewGuid().ToString("N");
                    // Helper.GetKeyword converts the raw text according to field type and
                    // operator; a null result means no parameter is added for this input.
                    object parameterValue = Helper.GetKeyword(iControl.FieldType, iControl.Value, iControl.Operator);
                    if (parameterValue != null)
                    {
                        // The parameter is registered as the field name followed by the GUID, e.g.
                        // field Name gives "Name" plus 32 hex digits.
                        pagerParameters.Add(new PagerParameter(iControl.FieldName + parameterName, parameterValue));
                    }
                    controlValue = Helper.GetParameterSql(iControl.Operator, iControl.FieldName, parameterName);
                    sb.Append(controlValue);
                    sb.Append(" AND ");
                }
                // An empty value on a drop-down does not drop the field. Instead the field is
                // restricted to the values listed in that drop-down.
                if (Helper.IsNullOrEmpty(iControl.Value))//如果操作数数据值为空
                {
                    CDropDownList ddl = control as CDropDownList;//识别为下拉选择控制
                    // More than one item means there is something besides the placeholder; a list
                    // holding only the placeholder adds no condition.
                    if (ddl != null && ddl.Items.Count > 1) //如果选择值各数多余1条
                    {
                        foreach (ListItem li in ddl.Items)  //遍历列表数值
                        {
                            if (!Helper.IsNullOrEmpty(li.Value))//如果列表项存在
                            {
                                // Each non-empty item value is quoted inline with single quotes
                                // doubled; empty values such as the placeholder's are skipped.
                                controlValue += string.Format("'{0}',", li.Value.Replace("'", "''"));
                            }
                        }
                        //去掉逗号，并配置成字段In条件
                        controlValue = string.Format(" {0} In ({1}) ", iControl.FieldName, controlValue.Trim(','));
                        sb.Append(controlValue);
                        sb.Append(" AND ");
                    }
                }                
            }
        }
                       

        /// <summary>
        /// 输入的查询语句
        /// </summary>
        [Description("输入的查询语句。")]
        [Category("数据")]
        [DefaultValue("")]
        public string InSQL
        {
            get
            {
                return GetViewState("InSQL", string.Empty);
            }
            set
            {
                ViewState["InSQL"] = value;
            }
        }

        /// <summary>
        /// 控件链接数据库的链接字符串
        /// </summary>
        [DefaultValue("")]
        [Category("数据")]
        [Description("数据库链接字符串")]
        public string ConnectionString {
            get {
                return GetViewState("ConnectionString", string.Empty);
            }
            set {
                ViewState["ConnectionString"] = value;
            }
        }        

		/// <summary>
		/// 查询字段定义对象数组
		/// </summary>
		[Browsable(false)]
		public FieldInfo[] SearchFields {
			get {
                // Field definitions live in Session under one fixed key, so every SearchControl in
                // the same session reads and writes the same array. With nothing stored, the
                // getter returns a new empty array rather than null. The setter must run before
                // the table is built, since InitNormalSearchControl reads this list then.
                FieldInfo[] field = this.Page.Session["NormalFields"] as FieldInfo[];
                if (field != null)
                {
                    return field;
                }else {
				    return new FieldInfo[] {};
                }
			}
			set {
				this.Page.Session["NormalFields"] = value;
			}
		}


		/// <summary>
		/// 排序字段名称集合，多个使用逗号分隔
		/// </summary>
		[Description("查询排序字段名称集合，多个使用逗号分隔")]
		[Category("数据")]
		[DefaultValue("")]
		public string SortFieldNames {
			get {
				// Kept under the ViewState key NormalSortFieldName. OutSQL assigns the first
				// field's name here when it is empty.
				return GetViewState("NormalSortFieldName", string.Empty);
			}
			set {
				ViewState["NormalSortFieldName"] = value;
			}
		}


		/// <summary>
		/// 排序字段的排序类型
		/// True：从小到大；False：从大到小
		/// </summary>
		[Description("下拉选择排序字段的排序类型，默认为true（升序）")]
		[Category("数据")]
		[DefaultValue(true)]
		public bool SortFieldAscend {
			get {
				return GetViewState("SortFieldAscend", true);
			}
			set {
				ViewState["SortFieldAscend"] = value;
			}
		}

		/// <summary>
		/// 获取或设置每行放置多少个控件
		/// </summary>
		[Description("每行放置多少控件")]
		[Category("显示")]
		[DefaultValue(4)]
		public int RowControls {
			get {
				// Number of field slots per row. Each slot takes two table columns, a label and a
				// content cell, so a full row is RowControls * 2 columns. It is used as a divisor,
				// so zero throws DivideByZeroException when the table is built.
				return GetViewState("RowControls", 4);
			}
			set {
				ViewState["RowControls"] = value;
			}
		}

		/// <summary>
		/// 对于输入框，以及下拉列表使用点选文件的使用，
		/// 操作符和输入框的值将被记忆，使用此属性关闭此记忆功能
		/// </summary>
		[Description("是否记录查询的历史值，如果记录，则控件显示历史值")]
		[Category("显示")]
		[DefaultValue(true)]
		public bool RememberValue {
			get {
				// When false, SetSearchValue and SaveSearchValue return at once, so no cookie is
				// read or written.
				return GetViewState("RememberValue", true);
			}
			set {
				ViewState["RememberValue"] = value;
			}
		}

		/// <summary>
		/// 是否显示增加按钮
		/// </summary>
		[Description("是否显示增加按钮")]
		[Category("显示")]
		[DefaultValue(true)]
		public bool ShowAddNew {
			get {
				return GetViewState("ShowAddNew", true);
			}
			set {
				ViewState["ShowAddNew"] = value;
			}
		}

		/// <summary>
		/// 是否显示删除按钮
		/// </summary>
		[Description("是否显示删除按钮")]
		[Category("显示")]
		[DefaultValue(true)]
		public bool ShowDelete {
			get {
				return GetViewState("ShowDelete", true);
			}
			set {
				ViewState["ShowDelete"] = value;
			}
		}
			
		/// <summary>
		/// 增加按钮文字
		/// </summary>
		[Description("增加按钮文本")]
		[DefaultValue("增加")]
		[Category("显示")]
		public string AddNewButtonText {
			get {
				return GetViewState("AddNewButtonText", "增加");
			}
			set {
				ViewState["AddNewButtonText"] = value;
			}
		}
			
		/// <summary>
		/// 删除按钮文字
		/// </summary>
		[Description("删除按钮文本")]
		[Category("显示")]
		[DefaultValue("删除")]
		public string DeleteButtonText {
			get {
				return GetViewState("DeleteButtonText", "删除");
			}
			set {
				ViewState["DeleteButtonText"] = value;
			}
		}

		/// <summary>
		/// 查询按钮文字
		/// </summary>
		[Category("显示")]
		[DefaultValue("查询")]
		[Description("所有按钮的宽度")]
		public string SearchButtonText {
			get {
				return GetViewState("SearchButtonText", "查询");
			}
			set {
				ViewState["SearchButtonText"] = value;
			}
		}

		/// <summary>
		/// 删除确认框的提示内容
		/// </summary>
		[Category("显示")]
		[Description("删除前的确认提示")]
		[DefaultValue("此删除将不能恢复。请按确定继续，按取消撤消删除！")]
		public string DeleteConfirmText {
			get {
				return GetViewState("DeleteConfirmText", "此删除将不能恢复。请按确定继续，按取消撤消删除！");
			}
			set {
				ViewState["DeleteConfirmText"] = value;
			}
		}

        /// <summary>
        /// 标签的水平对齐方式
        /// </summary>
        [Description("标签的水平对齐方式")]
        [Category("样式")]
        [DefaultValue(HorizontalAlign.Left)]
        public HorizontalAlign LabelHorizontalAlign
        {
            get
            {
                // Applied to every label cell by InitNormalSearchControl.
                if (ViewState["LabelHorizontalAlign"] != null)
                {
                    return (HorizontalAlign)ViewState["LabelHorizontalAlign"];
                }
                else
                {
                    return HorizontalAlign.Left;
                }
            }
            set
            {
                ViewState["LabelHorizontalAlign"] = value;
            }
        }


        /// <summary>
        /// 列宽度集合
        /// </summary>
        public Unit[] ColumnWidth
        {
            get
            {
                // Indexed by column position within a row, with label and content columns counted
                // separately. SetColumnWidth applies an entry only where one exists, so a shorter
                // array leaves the remaining columns without a set width.
                if (ViewState["ColumnWidth"] != null)
                {
                    return (Unit[])ViewState["ColumnWidth"];
                }
                else
                {
                    return new Unit[] { };
                }
            }
            set
            {
                ViewState["ColumnWidth"] = value;
            }
        }

		/// <summary>
		/// 行高度集合
		/// </summary>
		[DefaultValue(typeof(Unit), "")]
		[Category("样式")]
		[Description("行的高度集合，高度使用Unit类型")]
		public Unit[] RowHeight {
			get {
				// Indexed by field row; rows past the end of the array, and the button row, get no
				// explicit height.
				if (ViewState["RowHeight"] != null) {
					return (Unit[])ViewState["RowHeight"];
				}else {
				    return new Unit[]{};
                }
			}
			set {
				ViewState["RowHeight"] = value;
			}
		}

		/// <summary>
		/// 所有按钮的样式
		/// </summary>
		[Description("所有按钮的样式")]
		[Category("样式")]
		[DefaultValue("bt")]
		public string ButtonCssClass {
			get {
				return GetViewState("ButtonCssClass","bt");
			}
			set {
				ViewState["ButtonCssClass"] = value;
			}
		}
        /// <summary>
        /// 数据输入框或者下拉选择控件的宽度
        /// </summary>
        [Category("样式")]
        [Description("文本输入款或者下拉列表控件的统一的宽度")]
        [DefaultValue(typeof(Unit), "")]
        public Unit ContentControlWidth
        {
            get
            {
                // When set, SetControlInfo applies it after the per-field width, so it overrides
                // FieldInfo.Width on every drop-down and text box.
                if (ViewState["ContentControlWidth"] != null)
                {
                    return (Unit)ViewState["ContentControlWidth"];
                }
                else
                {
                    return Unit.Empty;
                }
            }
            set
            {
                ViewState["ContentControlWidth"] = value;
            }
        }

		/// <summary>
		/// 所有按钮的宽度
		/// </summary>
		[DefaultValue(typeof(Unit), "")]
		[Category("样式")]
		[Description("所有按钮的宽度")]
		public Unit ButtonWidth {
			get {
				// When set, it replaces the caption-based width that CreateButton computes.
				if (ViewState["ButtonWidth"] != null) {
					return (Unit)ViewState["ButtonWidth"];
				}
                else
                {
					return Unit.Empty;
				}
			}
			set {
				ViewState["ButtonWidth"] = value;
			}
		}

        /// <summary>
        /// 表格的背景颜色
        /// </summary>
        [DefaultValue(typeof(Color), "127, 150, 190")]
        [Description("表格的背景色")]
        [Category("样式")]
        public Color TableBackColor
        {
            get
            {
                if (ViewState["TableBackColor"] != null)
                {
                    return (Color)ViewState["TableBackColor"];
                }
                else
                {
                    return Color.FromArgb(127, 150, 190);
                }
            }
            set
            {
                // Assigning Color.Empty stores the default color instead, so this property can
                // never hold an empty color.
                if (value.Equals(Color.Empty))
                {
                    ViewState["TableBackColor"] = Color.FromArgb(127, 150, 190);
                }
                else
                {
                    ViewState["TableBackColor"] = value;
                }
            }
        }

        /// <summary>
        /// 表格行的背景颜色
        /// </summary>
        [DefaultValue(typeof(Color), "232, 251, 247")]
        [Description("表格行背景色")]
        [Category("样式")]
        public Color TableRowBackColor
        {
            get
            {
                if (ViewState["TableRowBackColor"] != null)
                {
                    return (Color)ViewState["TableRowBackColor"];
                }
                else
                {
                    return Color.FromArgb(232, 251, 247);
                }
            }
            set
            {
                // Same rule as TableBackColor: assigning Color.Empty stores the default.
                if (value.Equals(Color.Empty))
                {
                    ViewState["TableRowBackColor"] = Color.FromArgb(232, 251, 247);
                }
                else
                {
                    ViewState["TableRowBackColor"] = value;
                }
            }
        }

		/// <summary>
		/// 放置<Label>的列的背景颜色
		/// </summary>
		[Description("放置标签信息的单元格背景色")]
		[DefaultValue(typeof(Color), "217, 239, 244")]
		[Category("样式")]
		public Color LabelBackColor {
			get {
				if (ViewState["LabelBackColor"] != null) {
					return (Color)ViewState["LabelBackColor"];
				}else {
				    return Color.FromArgb(217, 239, 244);
                }
			}
			set {
                // Same rule: assigning Color.Empty stores the default label color.
                if (value.Equals(Color.Empty))
                {
					ViewState["LabelBackColor"] = Color.FromArgb(217, 239, 244);
				}else {
					ViewState["LabelBackColor"]	= value;
                }
			}
		}

		/// <summary>
		/// 放置控件内容的列的背景颜色
		/// </summary>
		[Description("放置显示内容的单元格背景色")]
		[DefaultValue(typeof(Color), "246, 247, 252")]
		[Category("样式")]
		public Color ContentBackColor {
			get {
				if (ViewState["ContentBackColor"] != null) {
					return (Color)ViewState["ContentBackColor"];
				}else {
				    return Color.FromArgb(246, 247, 252);
                }
			}
			set {
                // Same rule: assigning Color.Empty stores the default content color.
                if (value.Equals(Color.Empty))
                {
					ViewState["ContentBackColor"] = Color.FromArgb(246, 247, 252);
				}else {
					ViewState["ContentBackColor"]	= value;
                }
			}
		}

		/// <summary>
		/// 按钮的背景颜色，如果不设置，会采用平台的样式进行渲染
		/// </summary>
		[Category("样式")]
		[DefaultValue(typeof(Color), "")]
		[Description("所有按钮的背景颜色")]
		public Color ButtonBackColor {
			get	{
				// Unlike the table colors, Color.Empty is kept here; CreateButton then leaves the
				// button background unset.
				if (ViewState["ButtonBackColor"] != null) {
					return (Color)ViewState["ButtonBackColor"];
				}else {
				    return Color.Empty;
                }
			}
			set	{
				ViewState["ButtonBackColor"] = value;
			}
		}



        /// <summary>
        /// 用户自定义的按钮集合
        /// </summary>
        [Browsable(false)]
        public System.Web.UI.WebControls.Button[] AppendedButtons
        {
            get
            {
                return this.m_AppendedButtons;
            }
            set
            {
                this.m_AppendedButtons = value;
            }
        }

		/// <summary>
		/// 获取字符串 ViewState
		/// </summary>
		/// <param name="name">控件属性名</param>
		/// <param name="defaultValue">没有取到设置的默认值</param>
		private string GetViewState(string name, string defaultValue) {
			// The stored value comes back through ToString, so any stored type yields text.
			if (this.ViewState[name] != null) {
				return this.ViewState[name].ToString();
			}else {
			    return defaultValue;
            }
		}

		/// <summary>
		/// 获取int ViewState
		/// </summary>
		/// <param name="name">控件属性名</param>
		/// <param name="defaultValue">没有取到设置的默认值</param>
		private int GetViewState(string name, int defaultValue) {
			if (this.ViewState[name] != null) {
				// The unboxing cast requires an int under this name; any other stored type throws
				// InvalidCastException.
				return (int)this.ViewState[name];
			}else	{
			    return defaultValue;
            }
		}

		/// <summary>
		/// 获取bool ViewState
		/// </summary>
		/// <param name="name">控件属性名</param>
		/// <param name="defaultValue">没有取到设置的默认值</param>
		private bool GetViewState(string name, bool defaultValue) {
			if (this.ViewState[name] != null){
				// The unboxing cast requires a bool under this name; any other stored type throws
				// InvalidCastException.
				return (bool)this.ViewState[name];
			}else{
			    return defaultValue;
            }
		}

		/// <summary>
		/// 获取Color类型ViewState
		/// </summary>
		/// <param name="name">控件属性名</param>
		/// <param name="defaultValue">没有取到设置的默认值</param>
		private Color GetViewState(string name, Color defaultValue)	{
			if (this.ViewState[name] != null){
				return (Color)this.ViewState[name];
			}else {
			    return defaultValue;
            }
		}


		/// <summary>
		/// 加载时确保查询控件已经创建
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLoad(EventArgs e)	{
			// Ensures the child controls exist by the load stage at the latest.
			// CreateDynamicControls(false) leaves the flag false, so this check does not stop the
			// call. EnsureChildControls itself does nothing once the children exist.
			base.OnLoad(e);
			if (!m_DynamicControlsCreated) {
				CreateDynamicControls(false);
			}
            

		}

		/// <summary>
		/// 建立每个控件
		/// </summary>
		/// <param name="update"></param>
        private void CreateDynamicControls(bool update)
        {
            // EnsureChildControls runs CreateChildControls only if the children have not been
            // created yet, so repeated calls do not build the table again.
            this.EnsureChildControls(); //第二次控制控件初始值和生命周期 2005-5-17add

                if (update)
                    m_DynamicControlsCreated = true;
        }

        /// <summary>
        /// Loads remembered cookie values into every control placed directly in a table cell;
        /// CreateChildControls calls it right after the table is filled.
        /// </summary>
        private void SetControlsValue() {
            //获取表行列表
            foreach (TableRow row in m_Table.Rows)
            {
                //获取单元格列表
                foreach (TableCell cell in row.Cells)
                {
                    //获取特定单元格中的子控件列表
                    foreach (Control control in cell.Controls)
                    {
                        SetSearchValue(control);
                    }
                }
            }
        }

		/// <summary>
        /// 根据配置生成控件
		/// </summary>
        protected override void CreateChildControls()
        {
            // Clears earlier children, so the fieldset markup, the table and the closing literal
            // are each added once.
            this.Controls.Clear();
            // The table is filled before it is added to Controls below, so it enters the control
            // tree complete.
            InitNormalSearchControl();            

            //初始化用于调用日历的脚本
            InitScript(CALENDAR_EMBEDED_FILE, "SearchControlCalendar");
            //添加表标题文本
            string headText = "查询功能";

            // The table is wrapped in an HTML fieldset written as literal markup on both sides;
            // the legend text is fixed.
            this.Controls.Add(new LiteralControl(string.Format("<fieldset><legend>{0}</legend>", headText)));
            this.Controls.Add(m_Table);
            this.Controls.Add(new LiteralControl("</fieldset>"));

            // Runs last, so every input created above exists when remembered values are loaded
            // into it.
            SetControlsValue();
			base.CreateChildControls();
		}

        /// <summary>
        /// Raises OutSQLValueChanged with the query built from the current inputs; OutSQL is read
        /// here only when a handler is attached.
        /// </summary>
        private void m_BtnNormalSearch_Click(object sender, System.EventArgs e)
        {
            if (this.OutSQLValueChanged != null)
            {
                this.OutSQLValueChanged(this, new OutSQLChangedEventArgs(this.OutSQL));
            }
        }


		#region 本方案采用表格的方式，先采用原始的方法来处理
        /// <summary>
        /// Fills m_Table with rows of label and content cells, RowControls field slots per row,
        /// followed by a separate row for the buttons.
        /// </summary>
        private void InitNormalSearchControl()
        {
            //设置表格样式的属性
            //2005-9-26添加
            m_Table.BorderWidth = 0;
            m_Table.CellPadding = 0;
            m_Table.CellSpacing = 1;
            m_Table.BackColor = this.TableBackColor;
            m_Table.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
            m_Table.Width = Unit.Percentage(99);
            if (CssClass != null)
            {
                m_Table.CssClass = CssClass;
            }

            // Counts slots rather than fields: a field with ColumnSpan n takes n slots, e.g. five
            // fields where one has ColumnSpan 3 count as 7 slots.
            int fieldCount = this.SearchFields.Length;
            foreach (FieldInfo fieldInfo in this.SearchFields)
            {
                if (fieldInfo.ColumnSpan > 0)
                {
                    fieldCount +=  fieldInfo.ColumnSpan - 1;
                }
            }

            // Rows needed is slots divided by RowControls, rounded up. For example, 7 slots with 4
            // per row give 7 / 4 = 1, plus one row for the remainder of 3, so 2 rows.
            int iRow = fieldCount / this.RowControls;

            if (fieldCount % this.RowControls > 0) {
                iRow++;
            }

            // columnIndex keeps running across all rows and SetColumnWidth reduces it modulo the
            // row width. spanOffset adds up the extra slots taken by spanned fields.
            int columnIndex = 0;
            int spanOffset = 0;

            int controlDefineIndex = 0;

            for (int rowIndex = 0; rowIndex < iRow; rowIndex++)
            {
                TableRow row = new TableRow();
                row.BackColor = TableRowBackColor;
                SetRowHeight(row, rowIndex);
                m_Table.Rows.Add(row);                
                 
                // Maps the first slot of this row back to a field index by subtracting the slots
                // already used by spans. Without spans, row 1 with RowControls 4 starts at field
                // 4.
                controlDefineIndex = rowIndex * this.RowControls - spanOffset;
                // Slots used so far in this row, including a spanned field's extra slots; it
                // limits how wide a later spanned field in the row may be.
                int controlCount = 0;
                for (int controlIndex = controlDefineIndex; controlIndex < controlDefineIndex + this.RowControls; controlIndex++)
                {                      
                    // Reaching the end of the field list mid-row fills the rest of the row with
                    // one blank cell. For example, 3 fields with RowControls 4 leave one slot, so
                    // the cell spans (1 * 4 - 3) * 2 = 2 columns and the loop stops.
                    if (controlIndex == this.SearchFields.Length)
                    {   //最后一行有剩余列，填充空白单元格
                        TableCell buttonCell = CreateTableCell(row, Unit.Empty);
                        buttonCell.BackColor = this.ContentBackColor;
                        buttonCell.ColumnSpan = ((rowIndex + 1) * RowControls - controlIndex) * 2;
                        buttonCell.Controls.Add(new LiteralControl("&nbsp;"));
                        break;
                    }else if (controlIndex < this.SearchFields.Length) {
                        FieldInfo searchField = this.SearchFields[controlIndex];

                        Label labelForControl = new Label();
                        //设置Label的宽度
                        int iWidth = (searchField.ViewName.Length * 30);
                        // Label width grows with the caption, 30 pixels per character, so a
                        // four-character caption gets 120 pixels.
                        labelForControl.Width = Unit.Pixel(iWidth);
                        //处理特殊字符于文字间留空格
                        labelForControl.Text = searchField.ViewName + ":&nbsp;";
                        //创建标签
                        TableCell labelCell = new TableCell();
                        // The label cell joins the row at once, so cells appear in the order they
                        // are created.
                        row.Cells.Add(labelCell);
                        labelCell.BackColor = this.LabelBackColor;
                        labelCell.HorizontalAlign = this.LabelHorizontalAlign;
                        SetColumnWidth(labelCell, columnIndex++);
                        labelCell.Controls.Add(labelForControl);

                        //创建列
                        TableCell cell = labelCell;
                        // cell starts as the label cell. If CreateControls returns no control for
                        // the field's type, the trailing spaces below still have a cell to go
                        // into.
                        ArrayList controls = CreateControls(searchField);
                        foreach (Control control in controls)
                        {
                            cell = CreateTableCell(row, Unit.Empty);
                            cell.HorizontalAlign = HorizontalAlign.Left;
                            cell.BackColor = this.ContentBackColor;
                            // columnIndex advances once per cell, label included, matching the
                            // column positions that ColumnWidth is indexed by.
                            SetColumnWidth(cell, columnIndex++);
                            cell.Controls.Add(new LiteralControl("&nbsp;"));
                            cell.Controls.Add(control);
                            // For a spanned field, the content cell covers the rest of the field's
                            // columns. ColumnSpan slots are 2 * ColumnSpan columns, less the one
                            // taken by the label, so 3 slots give 5 columns.
                            if (searchField.ColumnSpan > 0)
                            {
                                int columnSpan = this.RowControls;
                                // If the row already holds fields, the span is cut to the slots
                                // left in the row and written back into the FieldInfo object from
                                // SearchFields. For example, RowControls 4 with one slot used
                                // gives a span of 3.
                                if (controlCount > 0)
                                {
                                    columnSpan = columnSpan - controlCount;
                                    searchField.ColumnSpan = columnSpan;
                                }
                                cell.ColumnSpan = searchField.ColumnSpan * 2 - 1;
                                // Skips the extra slots in this row's loop and adds them to
                                // spanOffset, which later rows subtract when computing their
                                // starting field index.
                                controlIndex += searchField.ColumnSpan - 1;
                                spanOffset += searchField.ColumnSpan - 1;                                
                            }

                            // After this, controlCount includes every slot the field used, its
                            // span included.
                            controlCount++;

                            if (searchField.ColumnSpan > 0)
                            {
                                controlCount +=  searchField.ColumnSpan - 1;
                            }
                        }
                        // Two trailing spaces go into the field's last cell: the content cell, or
                        // the label cell when no control was created.
                        cell.Controls.Add(new LiteralControl("&nbsp;&nbsp;"));
                                                                       
                    }                    
                    
                }
            }



            //最后增加一行按钮行
            TableRow buttonRow = new TableRow();
            // A final row, outside the RowHeight numbering, holds all buttons in one right-aligned
            // cell spanning the full RowControls * 2 columns.
            buttonRow.BackColor = TableRowBackColor;
            m_Table.Rows.Add(buttonRow);

            buttonRow.HorizontalAlign = HorizontalAlign.Right;
            TableCell btnCell = CreateTableCell(buttonRow, Unit.Empty);
            btnCell.BackColor = this.ContentBackColor;
            btnCell.ColumnSpan = this.RowControls * 2;
            btnCell.Controls.Add(new LiteralControl("&nbsp;"));

            // The IDs given here are the ones button_Click switches on.
            Button button = CreateButton("btnNormalSearch", this.SearchButtonText);                            
            btnCell.Controls.Add(button);
                        
            if (this.ShowAddNew) {
                Button btnAdd = CreateButton("btnAddNew", this.AddNewButtonText);                            
                btnCell.Controls.Add(btnAdd);
            }
            if (this.ShowDelete) {
                Button btnDelete = CreateButton("btnDelete", this.DeleteButtonText);                            
                // onclick returns the browser confirm result, so choosing cancel stops the
                // postback and OnDelete is not raised.
                btnDelete.Attributes.Add("onclick", string.Format("javascript:return confirm(\"{0}\");", this.DeleteConfirmText));
                btnCell.Controls.Add(btnDelete);
            }
            // Appended buttons keep their own IDs and handlers; they are not routed through
            // button_Click.
            if (this.AppendedButtons != null)
            {
                foreach (System.Web.UI.WebControls.Button btn in this.AppendedButtons)
                {
                    btnCell.Controls.Add(btn);
                }
            }

        }

        /// <summary>
        /// A layout variant that reserves the slot after the last field for the buttons instead of
        /// adding a separate button row; it does not take ColumnSpan into account.
        /// </summary>
        private void InitNormalSearchControl2() {
            //设置表格样式的属性
            //2005-9-26添加
            m_Table.BorderWidth = 0;
            m_Table.CellPadding = 0;
            m_Table.CellSpacing = 1;
            m_Table.BackColor = this.TableBackColor;
            m_Table.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
            m_Table.Width = Unit.Percentage(99);
            if (CssClass != null)
            {
                m_Table.CssClass = CssClass;
            }

            // Rows count the fields plus the button slot, rounded up. Three fields with
            // RowControls 4 give 4 / 4 = 1 row. Four fields give 5 / 4 = 1, plus one for the
            // remainder, so 2 rows, and the buttons then fill the whole second row, (2 * 4 - 4) *
            // 2 = 8 columns.
            int iRow = (this.SearchFields.Length + 1) / this.RowControls;

            if ((this.SearchFields.Length + 1) % this.RowControls > 0) {
                iRow++;
            }

            int columnIndex = 0;
            for (int rowIndex = 0; rowIndex < iRow; rowIndex++)
            {
                TableRow row = new TableRow();
                row.BackColor = TableRowBackColor;
                SetRowHeight(row, rowIndex);
                m_Table.Rows.Add(row);                

                for (int controlIndex = rowIndex * this.RowControls ; controlIndex < (rowIndex + 1) * this.RowControls; controlIndex++)
                {
                    // The slot right after the last field receives every button in one cell
                    // spanning the rest of the row, and the loop ends.
                    if (controlIndex == this.SearchFields.Length)
                    {   //最后一行有剩余列表，放置按钮
                        TableCell buttonCell = CreateTableCell(row, Unit.Empty);
                        buttonCell.BackColor = this.ContentBackColor;
                        buttonCell.ColumnSpan = ((rowIndex + 1) * RowControls - controlIndex) * 2;
                        buttonCell.Controls.Add(new LiteralControl("&nbsp;"));

                        Button btnSearch = CreateButton("btnNormalSearch", this.SearchButtonText);                            
                        buttonCell.Controls.Add(btnSearch);
                        
                        if (this.ShowAddNew) {
                            Button btnAdd = CreateButton("btnAddNew", this.AddNewButtonText);                            
                            buttonCell.Controls.Add(btnAdd);
                        }
                        if (this.ShowDelete) {
                            Button btnDelete = CreateButton("btnDelete", this.DeleteButtonText);                            
                            buttonCell.Controls.Add(btnDelete);
                        }

                        if (this.AppendedButtons != null)
                        {
                            foreach (System.Web.UI.WebControls.Button b in this.AppendedButtons)
                            {
                                buttonCell.Controls.Add(b);
                            }
                        }
                        break;
                    }

                    FieldInfo searchField = this.SearchFields[controlIndex];

                    Label labelForControl = new Label();
                    //设置Label的宽度
                    int iWidth = (searchField.ViewName.Length * 30);
                    labelForControl.Width = Unit.Pixel(iWidth);
                    //处理特殊字符于文字间留空格
                    labelForControl.Text = searchField.ViewName + ":&nbsp;";
                    //创建标签
                    TableCell labelCell = CreateTableCell(row, Unit.Pixel(iWidth + 10));
                    // Here the label cell was created 10 pixels wider than its label;
                    // SetColumnWidth replaces that width only where ColumnWidth has an entry.
                    labelCell.BackColor = this.LabelBackColor;
                    SetColumnWidth(labelCell, columnIndex++);
                    labelCell.Controls.Add(labelForControl);

                    //创建列
                    TableCell cell = labelCell;
                    ArrayList controls = CreateControls(searchField);
                    foreach (Control control in controls)
                    {
                        cell = CreateTableCell(row, Unit.Empty);
                        cell.BackColor = this.ContentBackColor;
                        SetColumnWidth(cell, columnIndex++);
                        cell.Controls.Add(new LiteralControl("&nbsp;"));
                        cell.Controls.Add(control);
                    }
                    cell.Controls.Add(new LiteralControl("&nbsp;&nbsp;"));
                }
            }
        }

		/// <summary>
		/// 响应按钮点击事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void button_Click(object sender, System.EventArgs e)
        {
            // Dispatches on the ID assigned in CreateButton; any other ID does nothing.
            string desID = ((Button)sender).ID;
            switch (desID)
            {
                case "btnAddNew":
                    if (this.OnAddNew != null)
                    {
                        this.OnAddNew();
                    }
                    break;
                case "btnDelete":
                    if (this.OnDelete != null)
                    {
                        this.OnDelete();
                    }
                    break;
                case "btnNormalSearch":
                    // The search button raises OutSQLValueChanged first, then stores the current
                    // inputs in cookies if RememberValue is on.
                    this.m_BtnNormalSearch_Click(sender,e);
                    this.SaveSearchValue(sender, e);
                    break;
            }

        }

		/// <summary>
		/// 建立按钮
		/// </summary>
		/// <param name="buttonID">按钮ID</param>
		/// <param name="buttonText">按钮显示的文本</param>
		private Button CreateButton(string buttonID, string buttonText) {
			Button button = new Button();
			button.ID		= buttonID;
			button.Text		= buttonText;
			button.Style.Add("MARGIN-LEFT: 4px;TEXT-DECORATION", "none");
			button.CssClass	= ButtonCssClass;
			if (ButtonBackColor != Color.Empty) {
				button.BackColor = ButtonBackColor;
			}

			// The default width grows with the caption, 40 pixels plus 20 per character, so a
			// two-character caption gives 80 pixels; ButtonWidth, when set, replaces it.
			button.Width	= Unit.Pixel(40 + 20 * buttonText.Length);
			if (ButtonWidth != Unit.Empty) {
				button.Width = ButtonWidth;
			}

			// Every button made here is routed to button_Click, which tells the buttons apart only
			// by ID.
			button.Click	+= new EventHandler(this.button_Click);

			return button;
		}

		/// <summary>
		/// 建立表格单元格
		/// </summary>
		/// <param name="ownerRow">单元格所属的行</param>
		/// <param name="widthUnit">单元格宽度</param>
        private TableCell CreateTableCell(TableRow ownerRow, Unit widthUnit)
        {
            TableCell cell = new TableCell();
            cell.Width = widthUnit;
            // The cell is appended at once, so the order of calls is the order of cells in the
            // row.
            ownerRow.Cells.Add(cell);
            return cell;
        }		

		/// <summary>
        /// 增加单元格数据，返回控件集合
		/// </summary>
        /// <param name="fieldInfo">控件初始化信息</param>
        private ArrayList CreateControls(FieldInfo fieldInfo)
        {
            ArrayList controls = new ArrayList();
            CTextBox textbox;
            CDropDownList ddl;
            DateTimeControl dtControl;
            NumericControl numControl;
            // Each matched field type yields exactly one control; any other type yields an empty
            // list, leaving the field with only its label.
            switch (fieldInfo.FieldType)
            {
                case FieldType.Boolean:
                    ddl = new CDropDownList();
                    ddl.Items.Add(new ListItem(DROPDOWNLIST_DEFAULTVALUE, ""));
                    // Supplied items are used only if there are exactly two. Otherwise a yes/no
                    // pair with values "1" and "0" follows the placeholder.
                    if ((fieldInfo.Items != null) && (fieldInfo.Items.Length == 2)) {
                        ddl.Items.AddRange(fieldInfo.Items);
                    }else {
                        ddl.Items.Add(new ListItem("是", "1"));
                        ddl.Items.Add(new ListItem("否", "0"));
                    }                                       
                    ddl.SelectedIndex = 0;
                    // The ID is the prefix plus the field name; GetFieldInfo and the target lookup
                    // in ddl_SelectedIndexChanged both rely on this form.
                    ddl.ID = SEARCH_CONTROL_NAME_PRFFIX + fieldInfo.FieldName;
                    if (!Helper.IsNullOrEmpty(fieldInfo.DefaultValue)) {
                        ddl.SelectedValue = fieldInfo.DefaultValue;
                    }                    
                    ddl.Enabled = fieldInfo.Enabled;

                    SetControlInfo(ddl, fieldInfo);

                    controls.Add(ddl);
                    break;
                case FieldType.DateTime:
                    // Date and numeric composites are built directly from the field definition and
                    // do not pass through SetControlInfo here.
                    dtControl = new DateTimeControl(fieldInfo);
                    controls.Add(dtControl);
                    break;
                case FieldType.Numeric:
                    numControl = new NumericControl(fieldInfo);
                    controls.Add(numControl);
                    break;
                case FieldType.String:
                    if (fieldInfo.Items != null)
                    { //如果字段存在下拉列表类型
                        ddl = new CDropDownList();
                        ddl.Items.Add(new ListItem(DROPDOWNLIST_DEFAULTVALUE, ""));
                        ddl.SelectedIndex = 0;
						ddl.Items.AddRange(fieldInfo.Items);

                        ddl.ID = SEARCH_CONTROL_NAME_PRFFIX + fieldInfo.FieldName;
                        if (!Helper.IsNullOrEmpty(fieldInfo.DefaultValue)) {
                            ddl.SelectedValue = fieldInfo.DefaultValue;
                        }
                        
                        ddl.Enabled = fieldInfo.Enabled;

                        SetControlInfo(ddl, fieldInfo);
                        
                        controls.Add(ddl);

                        // A fill callback makes the list post back on change, so
                        // ddl_SelectedIndexChanged can refill the drop-down named by
                        // TargetFieldName.
                        if (fieldInfo.OnFillItem != null)
                        {
                            ddl.AutoPostBack = true;
                            ddl.SelectedIndexChanged += new EventHandler(this.ddl_SelectedIndexChanged);
                        }
                    }
                    else
                    {
                        textbox = new CTextBox();
                        textbox.ID = SEARCH_CONTROL_NAME_PRFFIX + fieldInfo.FieldName;
                        if (!Helper.IsNullOrEmpty(fieldInfo.DefaultValue)) {
                            textbox.Text = fieldInfo.DefaultValue;
                        }
                        
                        // A disabled field becomes a read-only text box rather than a disabled
                        // one.
                        textbox.ReadOnly = !fieldInfo.Enabled;                        

                        SetControlInfo(textbox, fieldInfo);

                        controls.Add(textbox);
                    }
                    break;
            }

            return controls;
        }

        /// <summary>
        /// Copies the field name and type into the input, which GetParameterSqlAndValue later reads
        /// to build the condition.
        /// </summary>
        private void SetControlInfo(IControl iControl, FieldInfo fieldInfo)
        {
            if (iControl != null)
            {                
                iControl.FieldName = fieldInfo.FieldName;
                iControl.FieldType = fieldInfo.FieldType;
                
                // The field's own width is applied first and ContentControlWidth second, so a set
                // ContentControlWidth wins.
                if (fieldInfo.Width > 0)
                {
                    iControl.Width = Unit.Pixel(fieldInfo.Width);
                }

                if (ContentControlWidth != Unit.Empty)
                {
                    iControl.Width = ContentControlWidth;
                }
            }
        }

        private void SaveSearchValue(object sender, System.EventArgs e)
        {
            // Passes every control in every cell to CookieHelper, plus the inner inputs of date
            // and numeric composites. Labels and literals are passed too and left to CookieHelper
            // to handle.
            if (!this.RememberValue)
            {
                return;
            }

            //获取表行列表
            foreach (TableRow row in m_Table.Rows)
            {
                //获取单元格列表
                foreach (TableCell cell in row.Cells)
                {
                    //获取特定单元格中的子控件列表
                    foreach (Control control in cell.Controls)
                    {
                        CookieHelper.SaveControlValue(this.Page, control);
                        DateTimeControl dateTimeControl = control as DateTimeControl;
                        if (dateTimeControl != null)
                        { //如果是日期控件
                            foreach (Control dateControl in dateTimeControl.Controls)
                            { //遍历其中的子控件
                                CookieHelper.SaveControlValue(this.Page, dateControl);
                            }
                        }
                        NumericControl numericControl = control as NumericControl;
                        if (numericControl != null)
                        { //如果是数字控件
                            foreach (Control numControl in numericControl.Controls)
                            { //遍历其中的子控件
                                CookieHelper.SaveControlValue(this.Page, numControl);
                            }
                        }
                    }
                }
            }
        }

		/// <summary>
		/// 根据记忆功能开关，直接恢复控件的值
		/// </summary>
		private void SetSearchValue(Control control) {
			if (!this.RememberValue) {
				return;
			}

            IControl iControl = control as IControl;
            if (iControl != null)
            {
                // A top-level input is filled from its cookie only while its value is empty, so a
                // value it already holds is kept.
                if (Helper.IsNullOrEmpty(iControl.Value))
                {
                    CookieHelper.LoadControlValue(this.Page, iControl as System.Web.UI.Control);
                }
            }

            DateTimeControl dateTimeControl = control as DateTimeControl;
            if (dateTimeControl != null)
            { //如果是日期控件
                // Inner inputs of composites are loaded without that emptiness check.
                foreach (Control dateControl in dateTimeControl.Controls)
                { //遍历其中的子控件
                    iControl = dateControl as IControl;
                    if (iControl != null)
                    {
                        CookieHelper.LoadControlValue(this.Page, iControl as System.Web.UI.Control);
                    }
                }
            }

            NumericControl numericControl = control as NumericControl;
            if (numericControl != null)
            { //如果是数字控件
                foreach (Control numControl in numericControl.Controls)
                { //遍历其中的子控件
                    iControl = numControl as IControl;
                    if (iControl != null)
                    {
                        CookieHelper.LoadControlValue(this.Page, iControl as System.Web.UI.Control);
                    }

                }
            }
		}        
		
		/// <summary>
        /// 初始化脚本
		/// </summary>
        private void InitScript(string fileName, string scriptKey)
        {
            Assembly assem = Assembly.GetExecutingAssembly();
            // The resource must exist under exactly this name. Otherwise GetManifestResourceStream
            // returns null and setting Position throws.
            using (Stream stream = assem.GetManifestResourceStream(fileName)) {
                stream.Position = 0;
                // The script text is decoded with the system's default code page.
                using (StreamReader tReader = new StreamReader(stream, System.Text.Encoding.Default)) {
                    string scriptIncludes = tReader.ReadToEnd();

                    // Registered once per page under scriptKey, so several instances on one page
                    // emit the script only once.
                    if (!base.Page.IsStartupScriptRegistered(scriptKey)) {
                        base.Page.RegisterStartupScript(scriptKey, scriptIncludes);
                    }
                }       
            }
        }

        /// <summary>
        /// 处理下拉菜单的动态填充
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ddl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The sender's ID, minus the prefix, identifies the field definition; that
            // definition's TargetFieldName names the drop-down to refill.
            DropDownList ddl = (DropDownList)sender;

            FieldInfo fieldInfo = GetFieldInfo(ddl.ID);
            if (fieldInfo != null)
            {
                CDropDownList ddlTarget = this.FindControl(SEARCH_CONTROL_NAME_PRFFIX + fieldInfo.TargetFieldName) as CDropDownList;
                if (ddlTarget != null)
                {
                    // OnFillItem receives the target list and the selected value; with the
                    // placeholder selected, that value is an empty string.
                    fieldInfo.OnFillItem(ddlTarget,ddl.SelectedValue);
                }
            }
        }

        /// <summary>
        /// 获取控件对应的字段定义对象
        /// </summary>
        /// <param name="ddlControlID">下拉控件ID</param>
        private FieldInfo GetFieldInfo(string ddlControlID)
        {
            FieldInfo info = null;

            // Replace removes every occurrence of the prefix, so "SCL_Area" becomes "Area".
            string searchFieldName = ddlControlID.Replace(SEARCH_CONTROL_NAME_PRFFIX,string.Empty);
            foreach (FieldInfo fInfo in this.SearchFields)
            {
                // The first field with a matching name wins; with no match the method returns
                // null, which the caller checks.
                if (fInfo.FieldName == searchFieldName) {
                    info = fInfo;
                    break;                    
                }
            }

            return info;
        }
		#endregion

        private void SetColumnWidth(TableCell cell, int columnIndex)
        {
            // Column positions wrap per row. With RowControls 4 a row has 8 columns, so running
            // index 9 maps to ColumnWidth[1], the first content column.
            int index = columnIndex % (this.RowControls * 2);

            if (ColumnWidth != null
                && index < ColumnWidth.Length) //如果设置了特别的列宽度列表，并且当前列存在对应的预定义列宽度
            {
                cell.Width = ColumnWidth[index];
            }
        }

		/// <summary>
		/// 获取设置的行高度
		/// </summary>
		/// <param name="row"></param>
		/// <param name="rowIndex"></param>
		private void SetRowHeight(TableRow row, int rowIndex) {
			// Only rows whose index has an entry in RowHeight get an explicit height.
			if (RowHeight != null
                && rowIndex < RowHeight.Length) //如果设置了特别的行高度列表，并且当前行存在对应的预定义行高度
            {
				row.Height = RowHeight[rowIndex];
			}
		}
	}
}
