/*
 * An ASP.NET control, derived from Panel, that renders a file input and, after DataBind with a
 * ShowFiles table, a row for each existing attachment with a delete link. OnLoad answers a request
 * carrying this control's image key with an embedded GIF, and otherwise keeps the posted files for
 * UploadFiles. RenderBeginTag writes per-instance script and registers the shared script, and
 * RenderEndTag writes the rows and the input. The delete links pass the hidden field's id to
 * client-side RemoveUpload, and GetDeletedFiles later parses that field's posted value as XML.
 */
using System;
using System.Drawing;
using System.Data;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Drawing.Imaging;

namespace MireRel.MultiUploader{
	[
		ToolboxData("<{0}:MultiUploader runat=server></{0}:MultiUploader>"), 
		ParseChildren(false),
		PersistChildren(false), 
		DefaultProperty("ShowFiles"),
		DesignerAttribute(typeof(MultiUploaderDesigner))
	]
	public class MultiUploader : Panel{		
		/// <summary>
		/// Rendering uses only Width.Value, so the unit is dropped: the default Unit.Pixel(300) is
		/// written as "width:300".
		/// </summary>
		private Unit _width=Unit.Pixel(300);

		[
		DescriptionAttribute("MultiUploader's Width")
		]
		public override System.Web.UI.WebControls.Unit Width{
			get{return _width;}
			set{_width =value;}
		}

		
		private string _strText="";
		private string _NavigationUrlField="";
		private string _strValue="";
		private string ScriptKey ="MireRel.MultiUploader";
		/// <summary>
		/// String.Format template where {0} becomes ThisClientID and {1} the width value; doubled
		/// braces come out as literal JavaScript braces.
		/// </summary>
		private string ScriptParams = @"<script language=""javascript""> 
		var {0}doc = document.createElement(""XmlData"");
		function {0}ChooseFile()
		{{  
			var inpt = document.activeElement;
			var ninpt = new FileInput(""{0}MultiUploader"", inpt, {0}ChooseFile);	
			ninpt.Width = ""{1}"";		
			var div = ninpt.Create(""{0}MultiUploader""); 
			
			ninpt.ShowLabel(inpt.value, inpt);
			ninpt.AddUploader(div);  
		}} 
		</script>";
		private bool isShowFile=false;
		private HttpFileCollection _uploadFiles;
		private DataTable _showFiles;

		private Table tab;

		[
		Category("MultiUploader"),
		ReadOnly(true),
		Bindable(false),
		Browsable(false)
		]
		public string PageName{
			get{
                // Takes the text after the last '/': "/app/upload.aspx" gives LastIndexOf 4, so
                // Substring(5, 11) returns "upload.aspx"; with no '/' the index is -1 and the
                // whole path is returned.
                string pageName=Context.Request.Url.AbsolutePath;
				pageName=pageName.Substring(pageName.LastIndexOf("/")+1,pageName.Length-pageName.LastIndexOf("/")-1);
				return pageName;
			}
		}

		[
		Category("MultiUploader"),
		ReadOnly(true),
		Bindable(false),
		Browsable(false)
		]
		public HttpFileCollection UploadFiles
		{
			get{return _uploadFiles;}
		}

		/// <summary>
		/// Gets and Sets the key field.
		/// </summary>
		[
		Category("MultiUploader"), 
		DefaultValue("")
		]		
		public string DataTextField{
			get{return _strText;}
			set{_strText =value;}
		}
		[
		Category("MultiUploader"), 
		DefaultValue("")
		]	
		public string NavigationUrlField{
			get{return _NavigationUrlField;}
			set{_NavigationUrlField =value;}
		}
		/// <summary>
		/// Gets and Sets the value field.
		/// </summary>
		[
		Category("MultiUploader"), 
		DefaultValue("")
		]
		public string DataValueField{
			get{return _strValue;}
			set{_strValue =value;}
		}
		/// <summary>
		/// Gets and Sets the showFiles field.该属性用于显示附件. 
		/// </summary>
		[
		Category("MultiUploader"), 
		Bindable(false),
		]
		public DataTable ShowFiles
		{
			get{return _showFiles;}
			set{_showFiles =value;}
		}

		[
		Category("MultiUploader"), 
		Bindable(false),
		Browsable(false),
		ReadOnly(true)
		]
		public DataTable GetDeletedFiles
		{
			get
			{
				DataSet myDS=new DataSet();
				// The posted key matches the hidden field id built in CreateChildControls; a
				// missing or blank value returns null instead of an empty table.
				string strValue=(Context.Request[this.ThisClientID+"xmldata"]??"").Trim();
				if(strValue.Trim()=="")return null;
				strValue=HttpUtility.UrlDecode(strValue);
				StringReader stream = new StringReader(strValue);
				XmlReaderSettings settings=new XmlReaderSettings();
				// Parsing forbids DTDs and has no resolver, so the posted XML cannot pull in
				// external entities; only the first table of the resulting DataSet is returned.
				settings.DtdProcessing=DtdProcessing.Prohibit;
				settings.XmlResolver=null;
				XmlReader reader=XmlReader.Create(stream,settings);
				myDS.ReadXml(reader);
				return myDS.Tables[0];
			}
		}

		/// <summary>
		/// The getter ignores any assigned value, so the control always reports itself as visible.
		/// </summary>
		public override bool Visible {
			get { 
				return true;
			}
		}

		//***************************
		#region 私有属性
		public string UniqueMark
		{
			get
			{
				return base.ClientID;
			}
		}
		private string preMark
		{
			get
			{
				// Yields the naming container's client ID plus "_", or an empty prefix when that
				// ID is null or empty.
				string preName=base.NamingContainer.ClientID;
				preName=preName==null?"":preName;
				return  preName+(preName==""?"":"_");
			}
		}
		private string basePath
		{
			get
			{
				string bPath=Context.Request.Url.AbsoluteUri;
				bPath=bPath+((bPath.IndexOf("?")<0?"?":"&")+UniqueMark);
				return  bPath;
			}
		}
		private string ThisClientID
		{
			get
			{
				// For container "ctl00" and client ID "ctl00_up1" this yields
				// "ctl00_ctl00_up1MultiUploader", used as the input id, the script prefix and the
				// hidden field prefix.
				return this.preMark+this.UniqueMark+"MultiUploader";
			}
		}
		#endregion
		//***************************
		private Table CreateTable(string tabId)
		{
			// Stores the new table in the tab field, which every CreateRow overload needs.
			tab=new Table();
			tab.ID=this.preMark+this.UniqueMark+tabId;
			return tab;
		}
		private TableRow CreateRow(int CellsCount)
		{
			// Row IDs are the table ID plus "Row" and the current row count plus one.
			return this.CreateRow(this.tab.ID+"Row"+(this.tab.Rows.Count+1),-1,CellsCount);
		}
		private TableRow CreateRow(int RowIndex,int CellsCount)
		{
			return this.CreateRow(this.tab.ID+"Row"+(this.tab.Rows.Count+1),RowIndex,CellsCount);
		}
		private TableRow CreateRow(string RowID,int RowIndex,int CellsCount)
		{
		
			// Guards against calling CreateRow before CreateTable has set tab.
			if(tab==null)throw new Exception("The Table hasn't be Created!");
			TableRow row= new TableRow();
			row.ID=RowID;
			for(int i=0;i<CellsCount;i++)
			{
				TableCell cell=new TableCell();
				row.Cells.Add(cell);
			}
			// An index of -1 appends the row; any other value inserts it at that position.
			if(RowIndex==-1)
				this.tab.Rows.Add(row);
			else
				this.tab.Rows.AddAt(RowIndex,row);
			return row;
		}
		#region  重载


		protected override void OnLoad(EventArgs e)
		{
			Assembly myAssembly = Assembly.GetExecutingAssembly();
			// Image requests are answered with the embedded GIF, and Response.End stops the rest
			// of the page from running, so only the image bytes are sent.
			if(this.Context.Request[this.UniqueMark+"Image"]!=null || this.Context.Request["$DrareLia$DesignImage"] !=null)
			{               
				System.IO.Stream myStream=myAssembly.GetManifestResourceStream("MireRel.MultiUploader.rect.gif");
                Bitmap bmp=new Bitmap(myStream);
				
				this.Context.Response.Clear();

				bmp.Save(this.Context.Response.OutputStream, ImageFormat.Gif);
				bmp.Dispose();
				
				this.Context.Response.End();
			}
			else if (this.Context.Request.Files.Count>0)_uploadFiles=this.Context.Request.Files;
		}
		public override void DataBind()
		{
			base.DataBind();
			// The flag is set only here, so a ShowFiles table assigned without calling DataBind
			// renders no attachment rows and no hidden field.
			this.isShowFile= (ShowFiles==null)?false:true;
		}

		//呈现HTML
		public  override void RenderBeginTag(HtmlTextWriter writer)
		{ 
			// Base RenderBeginTag is not called, so the Panel's own opening tag is not written;
			// only the per-instance script is.
			writer.Write(string.Format(this.ScriptParams,this.ThisClientID,this.Width.Value,this.DataTextField,this.DataValueField));
			Assembly myAssembly = Assembly.GetExecutingAssembly();
			
			System.IO.Stream scriptTxtStream=myAssembly.GetManifestResourceStream("MireRel.MultiUploader.CommonScript.htm");    
			scriptTxtStream.Position=0;
			StreamReader sr=new StreamReader(scriptTxtStream);
			string fileJS=sr.ReadToEnd();
			sr.Close();
			// The embedded script is stored URL-encoded and is decoded before the page path
			// placeholder is replaced.
			fileJS=HttpUtility.UrlDecode(fileJS);
			fileJS=fileJS.Replace("[ThisPagePath]",this.basePath);
			// Registration is keyed by ScriptKey, so with several instances on a page the script
			// carries the first instance's basePath.
			if(!Page.IsStartupScriptRegistered(ScriptKey))Page.RegisterStartupScript(ScriptKey,fileJS);
		}
		protected override void CreateChildControls()
		{
			// The hidden field exists only when DataBind ran before child controls were created.
			if(this.isShowFile)
			{
				HtmlInputHidden ipt=new HtmlInputHidden();
				ipt.ID=this.ThisClientID+"xmldata";
				this.Controls.Add(ipt);
			}
		}

		//呈现HTML
		public  override void RenderEndTag(HtmlTextWriter writer)
		{
			if(this.isShowFile)
			{
				// Each row shows the text field, linked when NavigationUrlField is set, then the
				// image and a delete link whose element id is the row's value field.
				foreach(DataRow dr in this.ShowFiles.Rows)
				{
					writer.RenderBeginTag(HtmlTextWriterTag.Tr);
					writer.RenderBeginTag(HtmlTextWriterTag.Td);
					writer.RenderBeginTag(HtmlTextWriterTag.Font);
					if(this.NavigationUrlField!="")
					{
						writer.AddAttribute(HtmlTextWriterAttribute.Target,"1");
						writer.AddAttribute(HtmlTextWriterAttribute.Href,dr[this.NavigationUrlField].ToString());
						writer.RenderBeginTag(HtmlTextWriterTag.A);
						writer.Write(HttpUtility.HtmlEncode(dr[this.DataTextField].ToString()));
						writer.RenderEndTag();
					}
					else
						writer.Write(HttpUtility.HtmlEncode(dr[this.DataTextField].ToString()));
					writer.RenderEndTag();
					// The image source points back at this page with the image key, which OnLoad
					// serves.
					writer.Write("&nbsp;&nbsp;<IMG src=\"[ThisPagePath]Image=true\"> ".Replace("[ThisPagePath]",HttpUtility.HtmlAttributeEncode(this.basePath)));
				
					// The first argument is the unquoted name of the per-instance "doc" variable
					// declared in the script template, so it reaches RemoveUpload as a JavaScript
					// object.
					writer.AddAttribute(HtmlTextWriterAttribute.Onclick,
						String.Format("javascript:RemoveUpload(this, {0}, \"{1}\", \"{2}\", \"{3}\")",ThisClientID+"doc",ThisClientID+"xmldata",this.DataTextField,this.DataValueField));
					writer.AddAttribute(HtmlTextWriterAttribute.Target,"1");
					writer.AddAttribute(HtmlTextWriterAttribute.Id,dr[this.DataValueField].ToString());
					writer.AddAttribute(HtmlTextWriterAttribute.Href,"javascript:;");
					writer.RenderBeginTag(HtmlTextWriterTag.A);
					writer.Write("删除");
					writer.RenderEndTag();

					writer.RenderEndTag();
					writer.RenderEndTag();
				}
			}
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			writer.AddAttribute(HtmlTextWriterAttribute.Type,"file");
			writer.AddAttribute(HtmlTextWriterAttribute.Id,this.ThisClientID);
			writer.AddAttribute(HtmlTextWriterAttribute.Name,this.ThisClientID);
			writer.AddAttribute(HtmlTextWriterAttribute.Style,string.Format("width:{0}",this.Width.Value));		
			// Each change calls this instance's ChooseFile, defined by the ScriptParams template.
			writer.AddAttribute(HtmlTextWriterAttribute.Onchange,this.ThisClientID+"ChooseFile()");
			writer.RenderBeginTag(HtmlTextWriterTag.Input);//Input类型不用加结束标志
			writer.RenderEndTag();

			// Base RenderEndTag is not called, matching the missing opening Panel tag.
			writer.RenderEndTag();
			writer.RenderEndTag();
		}
	
		#endregion
	}
	/// <summary>
	///  用于设计阶段呈现
	/// </summary>
	public class MultiUploaderDesigner : PanelDesigner
	{
		public MultiUploaderDesigner():base(){
			// Marks the designer read-only while AllowResize still permits resizing.
			this.ReadOnly=true;
		}
		
		public override bool AllowResize{
			get{ return true;}
		}
		
		public override string GetDesignTimeHtml() 
		{   
			MultiUploader _this=(MultiUploader)(this.Component);
			System.Web.UI.HtmlControls.HtmlInputFile ipt=new HtmlInputFile();
			// The design-time preview is one unit narrower than the configured width value.
			ipt.Attributes["style"]=string.Format("width:{0}",_this.Width.Value-1);
			System.IO.StringWriter sw=new System.IO.StringWriter();
			HtmlTextWriter _tw=new HtmlTextWriter(sw);
			ipt.RenderControl(_tw);
			return sw.ToString();
		}
	}

}
