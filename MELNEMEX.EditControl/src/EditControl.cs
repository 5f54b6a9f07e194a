/*
 * Builds an ASP.NET data-entry form from an array of field descriptions held in session state,
 * lays the fields out as label and content cell pairs in a table, and on save copies the typed
 * values back onto an entity object through reflection. CreateChildControls reads EidtFields and
 * RowControls to build the table, and CreateControls picks a text box, drop-down or check-box list
 * for each field. OnLoad makes sure that table exists before postback events are raised, and on
 * the first request outside Add mode it fills each input from EntityObject. The save button runs
 * HandleSaveClick, which validates and converts every field, collects per-field messages, and
 * calls the OnSaveData delegate only when none failed; the cancel button calls OnCancel. Display
 * settings live in ViewState, the field list and entity live in session under fixed keys, and the
 * two delegates are plain fields set by the page.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Reflection;
using System.Resources;
using System.Drawing;
using MELNEMEX.EditControl;
using System.IO;
namespace MELNEMEX.EditControl
{
    /// <summary>
    /// Signature for the callback the cancel button runs: no arguments and no result; button_Click
    /// invokes it only when one has been assigned.
    /// </summary>
    public delegate void CancelHandler();


 /// <summary>
	///		服务器控件
	/// </summary>
    [
    DefaultProperty("Text"),
    ToolboxData("<{0}:EditControl runat=server width=\"80%\" height=\"20px\"></{0}:EditControl>")
    ]
    public class EditControl : System.Web.UI.WebControls.WebControl
    {

        /// <summary>
        /// 动态生成的控件的前缀
        /// </summary>
        private const string EDIT_CONTROL_NAME_PRFFIX = "ECL_";
        private const string SCRIPT_KEY = "EditControl";
        /// <summary>
        /// Manifest resource name of the embedded calendar script; InitScript looks it up by this
        /// exact name, so it has to match the resource's namespace-qualified name in the assembly.
        /// </summary>
        private const string CALENDAR_EMBEDED_FILE = "MELNEMEX.EditControl.WindowsCalendar.js";
        /// <summary>
        /// The single table that holds every label, input and the button row; OnLoad,
        /// FindCustomControl and HandleSaveClick all find inputs by scanning its cells, so an input
        /// has to be a direct child of a cell to be found.
        /// </summary>
        private Table m_Table = new Table();
        /// <summary>
        /// Set to true only when CreateDynamicControls is called with true; OnLoad passes false, so
        /// the guard there stays open and EnsureChildControls, which skips work once child controls
        /// have been created, decides whether anything is built.
        /// </summary>
        private bool m_DynamicControlsCreated = false;
        /// <summary>
        /// The delegates are held in plain fields, not ViewState, so they do not survive a
        /// postback: the page has to assign OnCancel and OnSaveData on every request before the
        /// button events are raised.
        /// </summary>
        private CancelHandler m_OnCancel;
        private SaveDataHandler m_OnSaveData;
        /// <summary>
        /// Field descriptions are kept in session under a fixed key, so every EditControl in the
        /// same session reads and writes the same array. The getter returns a fresh empty array
        /// when nothing is stored, letting CreateChildControls and the save loop iterate without a
        /// null check. CreateChildControls can also change ColumnSpan on the stored elements.
        /// </summary>
        [Browsable(false)]
        public FieldInfo[] EidtFields
        {
            get
            {
                FieldInfo[] fields = Page.Session["EidtFields"] as FieldInfo[];
                if (fields != null)
                {
                    return fields;
                }
                else
                {
                    return new FieldInfo[] { };
                }
            }
            set
            {
                Page.Session["EidtFields"] = value;
            }

        }
        /// <summary>
        /// 实体类型
        /// </summary>
        [Browsable(false)]
        public Object EntityObject
        {
            // Also session-scoped under a fixed key: OnLoad reads its properties into the inputs,
            // and HandleSaveClick writes converted values back onto this same object before
            // passing it to OnSaveData.
            get
            {
                if (Page.Session["EntityObject"] != null)
                {
                    return Page.Session["EntityObject"] ;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                Page.Session["EntityObject"] = value;
            }

        }

        /// <summary>
        /// Mode of the form, kept in ViewState so it survives postbacks; with nothing stored it is
        /// Add, in which OnLoad leaves inputs at their defaults instead of reading EntityObject.
        /// View makes inputs read-only or disabled and drops the save button.
        /// </summary>
        [Browsable(false)]
        public ControlType ControlType
        {
            get
            {
                if (ViewState["ControlType"] != null)
                {
                    return (ControlType)ViewState["ControlType"];

                }
                else
                {
                    return ControlType.Add;
                }

            }
            set
            {
                ViewState["ControlType"] = value;
            }
        }
        [Browsable(false)]
        public CancelHandler OnCancel
        {
            set
            {
                m_OnCancel = value;
            }
            get
            {
                return m_OnCancel;
            }
        }
        [Browsable(false)]
        public SaveDataHandler OnSaveData
        {
            set
            {
                m_OnSaveData = value;
            }
            get
            {
                return m_OnSaveData;
            }
        }

        /// <summary>
        /// When a save finds errors, a client alert lists them and focus moves to the first failing
        /// input; with this off no alert is emitted, and messages appear only if ShowErrorAfter is
        /// on.
        /// </summary>
        [Category("显示")]
        [DefaultValue(true)]
        [Description("转换错误的时候，是否显示对话框")]
        public bool ShowMessageBox
        {
            get
            {
                return GetViewState("ShowMessageBox", true);
            }
            set
            {
                ViewState["ShowMessageBox"] = value;
            }
        }
        /// <summary>
        /// 默认为False,变换错误的时候在控件的前面。如果值为True则在控件的后面。
        /// </summary>
        [Category("显示")]
        [DefaultValue(false)]
        [Description("转换错误的时候,错误信息是否放在控件的后面")]
        public bool ShowErrorAfter
        {
            // In the code, this flag decides whether HandleSaveClick writes the message into the
            // field's error label, which CreateWebControl always places after the input; with
            // false the label stays empty.
            get
            {
                return GetViewState("ShowErrorAfter", false);
            }
            set
            {
                ViewState["ShowErrorAfter"] = value;
            }
        }

        /// <summary>
        /// 每行放置的控件组数目
        /// </summary>
        [Category("显示")]
        [DefaultValue(2)]
        [Description("每行放置的控件组数目，默认为2个")]
        public int RowControls
        {
            get
            {
                return GetViewState("RowControls", 2);
            }
            set
            {
                // Values of zero or less are dropped without error, which keeps the divisions and
                // remainders by RowControls in CreateChildControls and SetColumnWidth away from
                // zero.
                if (value > 0)
                {
                    ViewState["RowControls"] = value;
                }
            }
        }

        /// <summary>
        /// 保存按钮的显示的文本
        /// </summary>
        [Category("显示")]
        [DefaultValue("保存")]
        [Description("保存按钮的文本")]
        public string SaveButtonText
        {
            get
            {
                return GetViewState("SaveButtonText", "保存");

            }
            set
            {
                ViewState["SaveButtonText"] = value;
            }
        }

        /// <summary>
        /// 取消按钮的显示的文本
        /// </summary>
        [Category("显示")]
        [DefaultValue("取消")]
        [Description("取消按钮的文本")]
        public string CancelButtonText
        {
            get
            {
                return GetViewState("CancelButtonText", "取消");

            }
            set
            {
                ViewState["CancelButtonText"] = value;
            }
        }

        /// <summary>
        /// 标签的水平方向的对齐
        /// </summary>
        [Category("样式")]
        [DefaultValue(typeof(HorizontalAlign), "Right")]
        [Description("标签的水平对齐方式")]
        public HorizontalAlign LabelHorizontalAlign
        {
            get
            {
                if (ViewState["LabelHorizontalAlign"] != null)
                {
                    return (HorizontalAlign)ViewState["LabelHorizontalAlign"];
                }
                else
                {
                    return HorizontalAlign.Right;
                }
            }
            set
            {
                ViewState["LabelHorizontalAlign"] = value;
            }
        }

        /// <summary>
        /// 每一列的宽度,使用Unit类型。假如你想给Label所在的列指定宽度
        /// 可以把数组第1个,第3个位置保留为空值
        /// 70, null, 400, null, null, 200
        /// </summary>
        [Category("样式")]
        [DefaultValue(typeof(Unit), "")]
        [Description("列的宽度集合，宽度使用Unit类型")]
        public Unit[] ColumnWidth
        {
            // Returns an empty array when unset, so SetColumnWidth applies no widths; entries are
            // indexed by column position within a row, with label and content columns alternating.
            get
            {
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
        /// 表格行的高度
        /// </summary>
        [Category("样式")]
        [DefaultValue(typeof(Unit), "")]
        [Description("行的高度集合，高度使用Unit类型")]
        public Unit[] RowHeight
        {
            // Indexed by row number from the top; rows past the end of the array, and the button
            // row, keep their default height.
            get
            {
                if (ViewState["RowHeight"] != null)
                {
                    return (Unit[])ViewState["RowHeight"];
                }
                else
                {
                    return new Unit[] { };
                }
            }
            set
            {
                ViewState["RowHeight"] = value;
            }
        }

        /// <summary>
        /// 所有的文本输入框或者下拉列表的显示宽度
        /// 
        /// </summary>
        [Category("样式")]
        [Description("文本输入款或者下拉列表控件的统一的宽度")]
        public Unit ContentControlWidth
        {
            // When set, it overrides each field's own Width in CreateControls and is also applied
            // to the confirmation password box.
            get
            {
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
        /// 统一的按钮控件显示的宽度
        /// </summary>
        [Category("样式")]
        [DefaultValue(typeof(Unit), "")]
        [Description("所有按钮的宽度")]
        public Unit ButtonWidth
        {
            get
            {

                // When set, it replaces the caption-based width that CreateButton computes.
                if (ViewState["ButtonWidth"] != null)
                {
                    return (Unit)ViewState["ButtonWidth"];
                }
                else
                {
                    return Unit.Empty;
                }

            }
            set
            {
                ViewState["ButtonWidth"] = value;

            }
        }

        /// <summary>
        /// 表格的背景色
        /// </summary>
        [Category("样式")]
        [DefaultValue(typeof(Color), "127, 150, 190")]
        [Description("表格的背景色")]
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
                    //默认的背景颜色
                    return Color.FromArgb(127, 150, 190);

                }

            }
            set
            {
                // Assigning Color.Empty stores the default color instead, so once a value is set
                // the getter never yields Empty; the other three table colors below follow the
                // same pattern.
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
        [Category("样式")]
        [DefaultValue(typeof(Color), "232, 251, 247")]
        [Description("表格行背景色")]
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
                    //默认的背景颜色
                    return Color.FromArgb(232, 251, 247);

                }

            }
            set
            {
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
        /// 表格放置标签的单元格的背景色
        /// </summary>
        [Category("样式")]
        [DefaultValue(typeof(Color), "217, 239, 244")]
        [Description("放置标签信息的单元格背景色")]
        public Color LabelBackColor
        {
            get
            {
                if (ViewState["LabelBackColor"] != null)
                {
                    return (Color)ViewState["LabelBackColor"];
                }
                else
                {
                    return Color.FromArgb(217, 239, 244);

                }

            }
            set
            {
                if (value.Equals(Color.Empty))
                {
                    ViewState["LabelBackColor"] = Color.FromArgb(217, 239, 244);
                }
                else
                {

                    ViewState["LabelBackColor"] = value;
                }

            }
        }

        /// <summary>
        /// 放置内容的单元格的背景色
        /// </summary>
        [Category("样式")]
        [DefaultValue(typeof(Color), "246, 247, 252")]
        [Description("放置显示内容的单元格背景色")]
        public Color ContentBackColor
        {
            get
            {

                if (ViewState["ContentBackColor"] != null)
                {
                    return (Color)ViewState["ContentBackColor"];
                }
                else
                {
                    return Color.FromArgb(246, 247, 252);

                }

            }
            set
            {
                if (value.Equals(Color.Empty))
                {
                    ViewState["ContentBackColor"] = Color.FromArgb(246, 247, 252);
                }
                else
                {
                    ViewState["ContentBackColor"] = value;
                }

            }
        }

        [Category("样式")]
        [DefaultValue(typeof(Color), "")]
        [Description("所有按钮的背景颜色")]
        public Color ButtonBackColor
        {
            get
            {

                // Unlike the table colors, Empty is kept and is the default; CreateButton treats
                // Empty as leaving the button's color alone.
                if (ViewState["ButtonBackColor"] != null)
                {
                    return (Color)ViewState["ButtonBackColor"];
                }
                else
                {
                    return Color.Empty;

                }

            }
            set
            {
                ViewState["ButtonBackColor"] = value;

            }
        }


        /// <summary>
        /// 按钮样式
        /// </summary>
        [Category("样式")]
        [DefaultValue("bt")]
        [Description("所有按钮的样式")]
        public string ButtonCssClass
        {
            get
            {
                return GetViewState("ButtonCssClass", "bt");
            }
            set
            {
                ViewState["ButtonCssClass"] = value;
            }
        }

        /// <summary>
        /// 读取ViewState里相应的值,如果为Null则返回默认值
        /// </summary>
        /// <param name="name">节点名称</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>节点中的值</returns>
        private string GetViewState(string name, string defaultValue)
        {
            // The string overload turns any stored object into text with ToString; the int, bool
            // and Color overloads below unbox by cast, so a value of another type stored under the
            // same key throws InvalidCastException.
            if (ViewState[name] != null)
            {
                return ViewState[name].ToString();
            }
            else
            {
                return defaultValue;
            }
        }
        private int GetViewState(string name, int defaultValue)
        {
            if (ViewState[name] != null)
            {
                return (int)ViewState[name];
            }
            else
            {
                return defaultValue;
            }

        }
        private bool GetViewState(string name, bool defaultValue)
        {
            if (ViewState[name] != null)
            {
                return (bool)ViewState[name];
            }
            else
            {
                return defaultValue;
            }

        }
        private Color GetViewState(string name, Color defaultValue)
        {
            if (ViewState[name] != null)
            {
                return (Color)ViewState[name];
            }
            else
            {
                return defaultValue;
            }

        }

        #region 生命周期处理

        protected override void OnLoad(EventArgs e)
        {
            // Builds the table during Load so the dynamically created buttons and drop-downs exist
            // before postback events are raised, which is what lets button_Click and
            // ddl_SelectedIndexChanged fire.
            if (!m_DynamicControlsCreated)
            {
                CreateDynamicControls(false);
            }

            base.OnLoad (e);
            
            // Only the first request copies entity values into the inputs; on postbacks the inputs
            // keep what the user posted.
            if (!Page.IsPostBack)
            {
                string strText = string.Empty;
                foreach (TableRow row in m_Table.Rows)
                {
                    foreach (TableCell cell in row.Cells)
                    {
                        foreach (Control control in cell.Controls)
                        {
                            IControl c = control as IControl;
                            // Add mode skips this copy and leaves the defaults set in
                            // CreateControls. For a confirmation password box the _ReInput suffix
                            // is stripped, so it reads the same property as the first box and both
                            // start equal.
                            if (ControlType != ControlType.Add && c != null)
                            {
                                // Appending an empty string turns a null result into an empty
                                // string before it is assigned.
                                strText = ReflectionUtil.GetProperty(EntityObject,c.FieldName.Replace("_ReInput",""))+"";
                             
                                c.Value = strText;
                            }
                            CDropDownList ddl = control as CDropDownList;
                            if (ddl != null)
                            {
                                // Fires the cascade for each drop-down at first load, after the
                                // record's value is set, so dependent lists get filled from it.
                                ddl.RaiseSelectedIndex();
                            }
                        }
                    }
                }
            }
	       
        }
        #endregion
        /// <summary>
        /// 处理动态创建控件
        /// </summary>
        /// <param name="update">更新状态标志</param>
        private void CreateDynamicControls(bool update)
        {
            // 确保创建了子控件。
            EnsureChildControls(); 
            // 根据需要设置状态。
            if (update)
            {
                m_DynamicControlsCreated = true;
            }
        }

        /// <summary>
        /// 创建表格，并填充表格内容
        /// </summary>
        protected override void CreateChildControls()
        {

            // The legend text depends on ControlType: Edit and View get their own titles, and Add
            // or any other value gets the entry title.
            string strTitle = "请输入下列信息" ;
            if (ControlType == ControlType.Edit)
            {
                strTitle = "请修改下列的信息";
            }
            else if (ControlType == ControlType.View)
            {
                strTitle = "请查看下列信息" ;

            }

            // Clears earlier children and adds the opening fieldset markup, the table and the
            // closing markup in that order, so the table renders inside the fieldset.
            Controls.Clear();
            Controls.Add(new LiteralControl(string.Format("<fieldset><legend>{0}</legend>", strTitle)));
            Controls.Add(m_Table);
            Controls.Add(new LiteralControl("</fieldset>"));

            //调用插入客户端脚本
            InitScript(CALENDAR_EMBEDED_FILE, "EditControlCalendar");

            // Table styling is applied on every build; only TableBackColor and CssClass come from
            // settings, and the border, padding, spacing, alignment and 98% width are fixed.
            m_Table.BorderWidth = 0;
            m_Table.CellPadding = 0;
            m_Table.CellSpacing = 1;
            m_Table.BackColor = TableBackColor;
            m_Table.HorizontalAlign = HorizontalAlign.Center;
            m_Table.Width = Unit.Percentage(98);
            if (CssClass != null)
            {
                m_Table.CssClass = CssClass;
            }

            //字段数目
            int fieldCount = this.EidtFields.Length;
            // fieldCount counts layout slots rather than fields: a field with ColumnSpan n uses n
            // slots. For example, five fields where one has ColumnSpan 2 give 5 + 1 = 6 slots,
            // which with RowControls 2 fill exactly 3 rows.
            foreach (FieldInfo item in EidtFields)
            {
                if(item.ColumnSpan >0)
                {
                    fieldCount +=item.ColumnSpan-1 ;
                }
            }
            int totalRows = fieldCount / RowControls;

            // Rounds up so a partly filled last row is still created; seven slots with RowControls
            // 2 give 7 / 2 = 3, plus 1, so 4 rows.
            if (fieldCount % RowControls > 0)
            {
                totalRows++;
            }
            //生成的index
            int index = 0;
            //单元格的合并
            String viewName = string.Empty;

            // numFieldsInserted is the index in EidtFields of the field that starts the current
            // row, and spanOffset is the running total of extra slots taken by spanning fields.
            int numFieldsInserted = 0;
            int spanOffset = 0;
            for (int rowIndex = 0; rowIndex < totalRows; rowIndex++)
            {
                TableRow row = new TableRow();
                row.Width = Unit.Percentage(100);
                row.BackColor = TableRowBackColor;

                SetRowHeight(row, rowIndex);

                m_Table.Rows.Add(row);
                // Turns a row's first slot into a field index by removing the extra slots used by
                // spanning fields in earlier rows. For example, in row 1 after a span of 3, the
                // index is 1*2 - 2 = 0 only if that field is not counted again; spanOffset
                // holds the running total of those extra slots.
                numFieldsInserted = rowIndex * RowControls - spanOffset;

                // Counts the slots already used in this row, including the extra ones a spanning
                // field takes; it limits how wide a later spanning field in the row can be.
                int controlCount =0 ;
                // The upper bound is evaluated again on each pass, so lowering numFieldsInserted
                // inside the loop shortens this row.
                for (int j = numFieldsInserted; j < (numFieldsInserted + RowControls); j++)
                {
                    Unit wt;
                    Unit ct;

                    // Each slot gives 30% to its label cell and 60% to its content cell, divided
                    // by RowControls with integer division: with 2 per row that is 15% and 30%,
                    // with 4 it is 7% and 15%.
                    wt = Unit.Percentage(30/RowControls);
                    ct = Unit.Percentage(60/RowControls);

                    if (j < EidtFields.Length)
                    {
                        FieldInfo fieldInfo = EidtFields[j];
                        // The label is 30 px wide per character of ViewName, so a four-character
                        // name gets 120 px.
                        Unit fieldInfoWidthUnit = Unit.Pixel(fieldInfo.ViewName.Length * 30);
                        TableCell cell = CreateTableCell(row, wt);
                        cell.HorizontalAlign = LabelHorizontalAlign;
                        cell.BackColor = LabelBackColor;
                        // index counts every label and content cell created so far, across all
                        // rows; SetColumnWidth reduces it to a position within the row.
                        SetColumnWidth(cell, index++);

                        Label lbl = new Label();
                        lbl.Width = fieldInfoWidthUnit;

                        viewName = fieldInfo.ViewName;
                        // Required fields get a red asterisk in the label markup; HandleSaveClick
                        // is what enforces the requirement.
                        if (fieldInfo.IsRequired)
                        {
                            viewName += "<font color=red>*</font>";
                        }
                        lbl.Text = viewName + "：&nbsp;";
                        cell.Controls.Add(lbl);

                        cell = CreateTableCell(row,ct);
                        cell.BackColor = ContentBackColor;
                        SetColumnWidth(cell, index++);

                        if (fieldInfo.ColumnSpan > 0)
                        {
                           

                            // A spanning field can only take the slots left in its row: in the
                            // first slot it keeps its own ColumnSpan, otherwise the span becomes
                            // RowControls minus the slots used. This writes back into the
                            // FieldInfo, so the next build's slot count sees the reduced span.
                            // With RowControls 2, a ColumnSpan 2 field in the second slot becomes
                            // 1 and spans nothing.
                            int  columnSpan = RowControls;
                            if(controlCount>0)
                            {
                                columnSpan -= controlCount;
                                fieldInfo.ColumnSpan = columnSpan;
                            }

                            // The content cell covers its own column plus a label and a content
                            // column for each extra slot: ColumnSpan 2 gives 2*2-1 = 3 cells.
                            cell.ColumnSpan =2*fieldInfo.ColumnSpan-1;
                            // Ends the row that many slots sooner, so the next field takes the
                            // next free slot.
                            numFieldsInserted -=(fieldInfo.ColumnSpan-1 );
                            spanOffset +=fieldInfo.ColumnSpan-1;
                        }

                        controlCount++;
                        if (fieldInfo.ColumnSpan > 0)
                        {
                            controlCount += fieldInfo.ColumnSpan-1;
                        }


                        // The input is created after the content cell is colored, so
                        // CreateWebControl can copy that background onto disabled or View-mode
                        // inputs.
                        CreateWebControl(cell, fieldInfo);

                    }
                    else if ( j <(rowIndex + 1) * RowControls)
                    {
                        // Past the end of EidtFields, the rest of the row is padded with blank
                        // cells, each spanning a label and a content column, so a short last row
                        // lines up with full ones.
                        TableCell tc = CreateTableCell(row, wt);
                        tc.Controls.Add(new LiteralControl("&nbsp;"));
                        tc.ColumnSpan = 2;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // The button row comes after all field rows, with one cell spanning RowControls*2
            // columns, the full width of a row of pairs.
            TableRow buttonRow = new TableRow();
            buttonRow.BackColor = Color.White;
            m_Table.Rows.Add(buttonRow);
            TableCell tds = CreateTableCell(buttonRow, Unit.Percentage(100)); //放置按钮的表格,合并所有的单元格
        tds.Height =Unit.Pixel(30) ;
            tds.ColumnSpan = RowControls * 2;
            tds.BackColor = Color.White;
            tds.HorizontalAlign = HorizontalAlign.Right;

            // In View mode only the cancel button is shown.
            if (ControlType != ControlType.View)
            {
                tds.Controls.Add(CreateButton("btnSave", this.SaveButtonText));
            }
            tds.Controls.Add(new LiteralControl("&nbsp;"));
            tds.Controls.Add(CreateButton("btnCancel", this.CancelButtonText));
            tds.Controls.Add(new LiteralControl("&nbsp;"));
            base.CreateChildControls();
        }

       

       

        /// <summary>
        /// 选择下拉列表项的时候处理
        /// 自动调用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ddl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs on postback when a drop-down that has an OnFillItem callback changes its
            // selection.
            DropDownList ddl = (DropDownList)sender;
           
            //获得字段信息
            FieldInfo fieldInfo = GetFieldInfo(ddl.ID);
            // GetFieldInfo maps the control ID back to its field by removing the ECL_ prefix;
            // nothing happens when no field matches or no drop-down exists under the target
            // field's ID.
            if(fieldInfo!= null)
            { 
              //寻找目标控件
                CDropDownList targetddl = this.FindControl(EDIT_CONTROL_NAME_PRFFIX + fieldInfo.TargetFieldName) as CDropDownList;
                // The source field's callback fills the target list, the one named by
                // TargetFieldName, and receives the newly selected value.
                if(targetddl!= null)
                { 
                   //调用目标控件的方法
                    fieldInfo.OnFillItem(targetddl,ddl.SelectedValue);
                }
            }
        }

        /// <summary>
        /// 按钮事件处理
        /// </summary>
        /// <param name="sender">按钮</param>
        /// <param name="e">事件</param>
        private void button_Click(object sender, EventArgs e)
        {
            // Dispatches on the button IDs given in CreateChildControls, so these strings have to
            // match the IDs passed to CreateButton there.
            String controlName = ((Button)sender).ID;
            switch (controlName)
            {
                case "btnSave":
                    HandleSaveClick();//保存按钮动作
                    break;
                case "btnCancel":
                    // With no OnCancel assigned on this request, the cancel button does nothing.
                    if (OnCancel != null)
                    {
                        OnCancel();
                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// 保存数据
        /// </summary>
        private void HandleSaveClick()
        {
            Object convertValue;
            string msgText = string.Empty;
            IControl control = null;
            Control firstErrorControl = null;

            // Without a save callback the whole method does nothing: no validation, no conversion
            // and no change to EntityObject.
            if (OnSaveData != null)
            {
                foreach (FieldInfo item in EidtFields)
                {
                    // Each field is checked in its own try block, so one failure does not stop the
                    // others and every message is gathered. Fields that pass are already written
                    // onto EntityObject even if a later field fails, though OnSaveData is then not
                    // called.
                    try
                    {
                        // Fields whose input is not found among the cells' direct children are
                        // skipped without error.
                        control = FindCustomControl(item.FieldName);
                        if (control != null)
                        {
                            // For password fields the confirmation box made in CreateWebControl,
                            // found under the field name plus _ReInput, has to hold the same
                            // value; a mismatch becomes this field's message.
                            if (item.TextBoxMode == TextBoxMode.Password)
                            {
                                IControl reControl = FindCustomControl(item.FieldName + "_ReInput");
                                if (reControl != null)
                                {
                                    if (reControl.Value != control.Value)
                                    {
                                        throw new Exception("两次输入不一致!");
                                    }
                                }
                            }
                            // Whitespace-only input counts as empty for a required field.
                            if (item.IsRequired && control.Value.Trim() == string.Empty)
                            {
                                throw new Exception("内容不能为空!");
                            }
                            //类型转换,调用相应的设置方法
                            convertValue = ConvertControlValue(item.FieldType, control.Value);
                            ReflectionUtil.SetProperty(EntityObject, item.FieldName, convertValue);

                            //清除错误信息
                            control.ErrorLabel.Text = string.Empty;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The message goes into the input's error label only when ShowErrorAfter
                        // is on; otherwise it is only added to the alert text.
                        if (control != null && ShowErrorAfter == true)
                        {
                            control.ErrorLabel.Text = "&nbsp;" + ex.Message;
                        }
                        // Writes backslash-r backslash-n as literal characters, which the
                        // JavaScript string in the alert reads as line breaks; each entry is the
                        // field's ViewName, a colon and the message.
                        msgText += string.Format("{0}：{1}\\r\\n\\r\\n", item.ViewName, ex.Message);

                        // Kept from the first failure, so focus goes to the first failing field.
                        if (firstErrorControl == null)
                        {
                            firstErrorControl = control as Control;
                        }
                    }//try end


                }
                // Any collected message blocks the save; with ShowMessageBox off the page also
                // gets no alert.
                if (msgText != string.Empty)
                {
                    if (ShowMessageBox == true)
                    {
                        // One startup script shows every message in a single alert, then focuses
                        // the first failing input by its client ID.
                        string script = string.Format("<script>alert('{0}');document.forms[0].elements[['{1}']].focus();</script>", msgText, firstErrorControl.ClientID);
                        Page.RegisterStartupScript("", script);
                    }
                }
                else
                {
                    // Reached only when every field passed, with the entity already holding all
                    // converted values.
                    OnSaveData(EntityObject);
                }
            }
        }

        #region ---------------------------文本框高和宽设置--------------------------



        /// <summary>
        /// 设置单元格的宽度
        /// </summary>
        /// <param name="cell">单元格</param>
        /// <param name="columnIndex">当前单元格索引</param>
        private void SetColumnWidth(TableCell cell, int columnIndex)
        {
            // Maps the running cell count to a column position: with RowControls 2 a row has 4
            // columns, so cell 5 gives 5 % 4 = 1, the first content column, and takes
            // ColumnWidth[1] when the array is that long.
            int index = columnIndex % (RowControls * 2);
            if ((ColumnWidth != null) && (index < ColumnWidth.Length))
            {
                if (ColumnWidth[index] != null)
                {
                    cell.Width = ColumnWidth[index];
                }
            }
        }


        /// <summary>
        /// 设置单元格的高度
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="rowIndex">行索引</param>
        private void SetRowHeight(TableRow row, int rowIndex)
        {
            // Heights are looked up by rowIndex; an index past the end of the array leaves the row
            // unchanged.
            if ((RowHeight != null) && (rowIndex < RowHeight.Length))
            {
                if (RowHeight[rowIndex] != null)
                {
                    row.Height = RowHeight[rowIndex];
                }
            }
        }

        #endregion
        /// <summary>
        /// 创建新的表格
        /// </summary>
        /// <param name="ownerRow">表格的行</param>
        /// <param name="widthUnit">宽度</param>
        /// <returns></returns>
        private TableCell CreateTableCell(TableRow ownerRow, Unit widthUnit)
        {
            // The cell is appended to the end of the row, so cells appear in the order they are
            // created.
            TableCell cell = new TableCell();
            cell.Width = widthUnit;
            ownerRow.Cells.Add(cell);
            return cell;
        }

        /// <summary>
        /// 创建按钮，默认宽度：40 + 20 * 一个汉字宽度；背景色按列默认
        /// </summary>
        /// <param name="buttonID">按钮ID</param>
        /// <param name="buttonText">显示的字符串</param>
        /// <returns></returns>
        private System.Web.UI.WebControls.Button CreateButton(String buttonID, String buttonText)
        {

            Button button = new Button();
            button.ID = buttonID;
            button.Text = buttonText;
            button.Style.Add("MARGIN-LEFT: 4px;TEXT-DECORATION", "none");
            button.CssClass = ButtonCssClass;
            // Empty means no override, leaving the color to the CSS class or the browser.
            if (ButtonBackColor != Color.Empty)
            {
                button.BackColor = ButtonBackColor;
            }
            // Width grows with the caption: 40 px plus 20 px per character, so a two-character
            // caption is 80 px; a set ButtonWidth replaces it.
            button.Width = Unit.Pixel(40 + 20 * buttonText.Length);
            if (ButtonWidth != Unit.Empty)
            {
                button.Width = ButtonWidth;
            }
            // Both buttons share button_Click, which tells them apart by ID.
            button.Click += new EventHandler(button_Click);
            return button;
        }

        /// <summary>
        /// 创建网页控件
        /// </summary>
        /// <param name="cell">放置控件的单元格</param>
        /// <param name="fieldInfo">控件</param>
        private void CreateWebControl(TableCell cell, FieldInfo fieldInfo)
        {
            
             IControl iControl = CreateControls(fieldInfo);
            // The created input is used as a WebControl to set its colors and border, while the
            // IControl view still supplies the error label.
            WebControl control = iControl as WebControl;
            // Disabled and View-mode inputs blend into the cell, taking its background, or white
            // when it has none, and losing their border.
            if (!fieldInfo.Enabled || ControlType == ControlType.View)
            { //不可用的话则把背景色和边框去掉

                control.BackColor = cell.BackColor != System.Drawing.Color.Empty ? cell.BackColor : Color.White;
                control.BorderStyle = BorderStyle.None;
            }
            //单元格设置文本控件
            cell.Controls.Add(new LiteralControl("&nbsp;"));
            // Password fields outside View mode get a second, confirmation box after the first;
            // its FieldName ends in _ReInput, which OnLoad and HandleSaveClick rely on to fill and
            // compare it.
            if (fieldInfo.FieldType == FieldType.String 
                && fieldInfo.TextBoxMode == TextBoxMode.Password 
                && (ControlType != ControlType.View))
            {
                CTextBox newTextBox = new CTextBox();
                // The confirmation box follows the field's Enabled setting through ReadOnly, like
                // the first box.
                newTextBox.ReadOnly = !fieldInfo.Enabled;
                newTextBox.FieldName = fieldInfo.FieldName + "_ReInput";
                newTextBox.FieldType = fieldInfo.FieldType;
                newTextBox.TextMode = fieldInfo.TextBoxMode;
                //新建第二个密码框的宽度
                if (!ContentControlWidth.IsEmpty)
                {
                    newTextBox.Width = ContentControlWidth;
                }
                cell.Controls.Add(new LiteralControl("首次输入"));
                cell.Controls.Add(control);
                cell.Controls.Add(new LiteralControl(string.Format("<br>&nbsp;确认输入")));
                cell.Controls.Add(newTextBox);
                // The single error label goes after both boxes, so a mismatch message shows below
                // the pair.
                cell.Controls.Add(iControl.ErrorLabel);

            }//新建第二个文本框
            else
            {
                cell.Controls.Add(control);
                cell.Controls.Add(iControl.ErrorLabel);
            }
        }


        /// <summary>
        /// 根据FieldInfo类型创建控件，默认为文本框
        /// </summary>
        /// <param name="fieldInfo">FieldInfo文本框信息类</param>
        /// <returns>返回创建的控件</returns>
        /// 
        private IControl CreateControls(FieldInfo fieldInfo)
        {
            // Chooses the input by FieldType; at most one of the three typed locals is set, and
            // whether it is the text box decides which shared settings apply after the switch.
            IControl ic = null;
            CTextBox cTextBox = null;
            CDropDownList cDropDownList = null;
            CCheckBoxList cCheckBoxList = null;
            switch (fieldInfo.FieldType)
            {
                case FieldType.Boolean:     //布尔类型,加入下拉列表，False--无， True--有（第一个为隐藏列）
                    cDropDownList = new CDropDownList();
                    if (fieldInfo.Items != null)
                    {
                        foreach (ListItem item in fieldInfo.Items)
                        {
                            cDropDownList.Items.Add(item);
                        }
                    }
                    else
                    {
                        // The default choices carry the values True and False, which
                        // ConvertControlValue parses back with Convert.ToBoolean.
                        cDropDownList.Items.Add(new ListItem("是", "True"));
                        cDropDownList.Items.Add(new ListItem("否", "False"));
                    }
                    // The first item is selected unless DefaultValue names another item's value.
                    cDropDownList.SelectedIndex = 0;
                    // The ECL_ prefix on IDs is what GetFieldInfo strips and
                    // ddl_SelectedIndexChanged adds back when finding cascade targets.
                    cDropDownList.ID = EDIT_CONTROL_NAME_PRFFIX + fieldInfo.FieldName;
                    if (!IsNullOrEmpty(fieldInfo.DefaultValue))
                    {
                        cDropDownList.SelectedValue = fieldInfo.DefaultValue;
                    }
                    ic = cDropDownList;
                    break;

                case FieldType.DateTime:    //时间类型
                    // Dates are entered as text; clicking the box calls the client function
                    // setday, passing the box itself.
                    cTextBox = new CTextBox();
                    //增加打开时间选择对话框事件
                    cTextBox.Attributes.Add("onclick", "setday(this)");
                    if (!IsNullOrEmpty(fieldInfo.DefaultValue))
                    {
                        cTextBox.Text = fieldInfo.DefaultValue; //添加默认值
                    }
                    ic = cTextBox;
                    break;

                case FieldType.Numeric:     //数值型

                    cTextBox = new CTextBox();
                    if (!IsNullOrEmpty(fieldInfo.DefaultValue))
                    {
                        cTextBox.Text = fieldInfo.DefaultValue; //添加默认值
                    }
                    ic = cTextBox;
                    break;

                case FieldType.String:      //字符串，默认文本框
                    // String fields with an Items list become a check-box list or a drop-down
                    // depending on ItemsType; without Items they are plain text boxes.
                    if (fieldInfo.Items != null)
                    {
                        if (fieldInfo.ItemsType == ListControlType.CheckBoxList)
                        {
                            cCheckBoxList = new CCheckBoxList();
                            foreach (ListItem item in fieldInfo.Items)
                            {
                                cCheckBoxList.Items.Add(item);
                            }
                            cCheckBoxList.ID = EDIT_CONTROL_NAME_PRFFIX + fieldInfo.FieldName;
                            //添加默认值
                            if (!IsNullOrEmpty(fieldInfo.DefaultValue))
                            {
                                cCheckBoxList.Text = fieldInfo.DefaultValue;
                            }
                            ic = cCheckBoxList;
                        }
                        else
                        {
                            cDropDownList = new CDropDownList();
                            cDropDownList.SelectedIndex = 0;
                            foreach (ListItem item in fieldInfo.Items)
                            {
                                cDropDownList.Items.Add(item);
                            }
                            cDropDownList.ID = EDIT_CONTROL_NAME_PRFFIX + fieldInfo.FieldName;
                            // Only drop-downs with a fill callback post back on change, and their
                            // change handler drives the cascade into the target list.
                            if (fieldInfo.OnFillItem != null)
                            {
                                cDropDownList.AutoPostBack = true;
                                cDropDownList.SelectedIndexChanged += new EventHandler(ddl_SelectedIndexChanged);
                            }
                            //添加默认值
                            if (!IsNullOrEmpty(fieldInfo.DefaultValue))
                            {
                                cDropDownList.Text = fieldInfo.DefaultValue;
                            }
                            ic = cDropDownList;
                        }

                    }
                    else
                    {
                        cTextBox = new CTextBox();
                        if (!IsNullOrEmpty(fieldInfo.DefaultValue))
                        {
                            cTextBox.Text = fieldInfo.DefaultValue; //添加默认值
                        }
                        ic = cTextBox;

                    }

                    break;
            }


            // Text boxes are made read-only instead of disabled, so their values are still posted
            // back and HandleSaveClick can read them.
            if (cTextBox != null)
            {
                cTextBox.ToolTip = fieldInfo.ToolTip;
                // A positive MaxLength adds client key and paste checks that call InputCheck and
                // PasteCheck with the limit, and appends a note to the tooltip.
                if (fieldInfo.MaxLength > 0)
                {
                    cTextBox.Attributes.Add("onkeypress", string.Format("return InputCheck(this, {0})", fieldInfo.MaxLength));
                    cTextBox.Attributes.Add("onpaste", string.Format("return PasteCheck(this, {0})", fieldInfo.MaxLength));
                    cTextBox.ToolTip += string.Format("只能输入{0}个字符!", fieldInfo.MaxLength);
                }
                cTextBox.TextMode = fieldInfo.TextBoxMode;
                cTextBox.Rows = fieldInfo.TextRows;
                cTextBox.Columns = fieldInfo.TextColumns;
                cTextBox.ReadOnly = !fieldInfo.Enabled;
                if (ControlType == ControlType.View)
                {
                    cTextBox.ReadOnly = true;
                }

            }
            else
            { 
                // Other inputs use Enabled instead; in View mode drop-downs are disabled, but
                // check-box lists keep the field's own Enabled value.
                ic.Enabled = fieldInfo.Enabled ;
                if(ControlType == ControlType.View && cCheckBoxList == null)
                {
                   ic.Enabled = false; 
                }
            }

            if (!fieldInfo.Width.IsEmpty)
            {
                ic.Width = fieldInfo.Width;
            }
            // ContentControlWidth is applied last, so when set it overrides the field's own Width.
            if (!ContentControlWidth.IsEmpty)
            {
                ic.Width = ContentControlWidth;
            }
            // FieldName and FieldType are how FindCustomControl and the save loop match an input
            // back to its field and its conversion.
            ic.FieldName = fieldInfo.FieldName;     //赋值控件信息
            ic.FieldType = fieldInfo.FieldType;     //赋值控件类型
            ic.ErrorLabel.ForeColor = Color.Red;    //添加是错误显示标签颜色
            return ic;      //返回显示控件

        }


        /// <summary>
        /// 判断是否为空字符串
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns>是空返回True,否返回False</returns>
        public bool IsNullOrEmpty(string str)
        {
            // Unlike string.IsNullOrEmpty, a string of only whitespace also counts as empty.
            bool re = true;
            if (str != null && str.Trim() != string.Empty)
            {
                re = false;
            }
            return re;
        }

      

        /// <summary>
        /// 根据控件字符串，匹配字符串数组中的控件字段
        /// </summary>
        /// <param name="ddlControlID">下拉列表ID</param>
        /// <returns>控件字段信息</returns>
        private FieldInfo GetFieldInfo(string ddlControlID)
        {
            FieldInfo fieldInfo = null;
            // Replace removes every occurrence of the prefix in the ID, not only the leading one.
            string fieldName = ddlControlID.Replace(EDIT_CONTROL_NAME_PRFFIX, string.Empty);
            // Returns the first field with that name, or null when none matches.
            foreach (FieldInfo item in EidtFields)
            {
                if (item.FieldName == fieldName)
                {
                    fieldInfo = item;
                    break;
                }
            }
            return fieldInfo;
        }

        /// <summary>
        /// 向客户端发送js脚本
        /// </summary>
        /// <param name="fileName">客户端js文件名</param>
        /// <param name="scriptKey">向客户端添加的脚本键</param>
        private void InitScript(string fileName, string scriptKey)
        {
            Assembly myAssembly = Assembly.GetExecutingAssembly();

            // Reads the embedded resource named by fileName from this assembly as text, using the
            // system's default encoding.
            using (Stream manifestResourceStream = myAssembly.GetManifestResourceStream(fileName))
            {
                manifestResourceStream.Position = 0L;
                //读取脚本
                using (StreamReader streamReader = new StreamReader(manifestResourceStream, System.Text.Encoding.Default))
                {
                    string script = streamReader.ReadToEnd();
                    //向客户端发送脚本
                    if (!base.Page.IsStartupScriptRegistered(scriptKey))
                    {
                        base.Page.RegisterStartupScript(scriptKey, script);
                    }
                }
            }
        }


        /// <summary>
        /// 把FieldInfo的值转换为反射调用所需要的值,供反射设置和调用实体类属性
        /// </summary>
        /// <param name="fieldType">控件类型</param>
        /// <param name="txtValue">字符串</param>
        /// <returns>返回转换后的值</returns>
        private object ConvertControlValue(FieldType fieldType, String txtValue)
        {
            Object result = null;
            // Maps the input text to the value set on the entity property; a FieldType not listed
            // here yields null, and parse errors from the Convert calls propagate to
            // HandleSaveClick.
            switch (fieldType)
            {
                case FieldType.String:
                    result = txtValue;
                    break;

                case FieldType.Numeric:
                    // Blank numeric input becomes 0 instead of an error; otherwise
                    // Convert.ToDecimal parses it using the current culture.
                    if (txtValue != null && txtValue.Trim() != string.Empty)
                    {
                        result = Convert.ToDecimal(txtValue);
                    }
                    else
                    {
                        result = 0;
                    }
                    break;

                case FieldType.DateTime:
                    // Blank date input is replaced by a fixed fallback date instead of raising an
                    // error; other text is parsed with Convert.ToDateTime under the current
                    // culture.
                    if (txtValue != null && txtValue.Trim() != string.Empty)
                    {
                        result = Convert.ToDateTime(txtValue);
                    }
                    else
                    {
                        result = Convert.ToDateTime("1900-01-01");
                    }
                    break;

                case FieldType.Boolean:
                    // Convert.ToBoolean accepts True or False in any letter case, which matches
                    // the values of the default Boolean drop-down; blank input gives false.
                    if (txtValue != null && txtValue.Trim() != string.Empty)
                    {
                        result = Convert.ToBoolean(txtValue);
                    }
                    else
                    {
                        result = false;
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Searches only the controls placed directly in a table cell, comparing
        /// IControl.FieldName, and returns null when nothing matches.
        /// </summary>
        private IControl FindCustomControl(string fieldName)
        {
            IControl result = null;
            foreach (TableRow row in m_Table.Rows)
            {
                foreach (TableCell cell in row.Cells)
                {
                    foreach (Control control in cell.Controls)
                    {
                        IControl item = control as IControl;
                        if (item != null && item.FieldName == fieldName)
                        {
                            result = item;
                            break;
                        }
                    }
                }
            }
            return result;
        }

    }
}
