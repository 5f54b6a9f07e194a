/*
 * Builds a breadcrumb trail for the current page from navigation.xml at the application root. The
 * page's file name, lower-cased and without its extension, is matched against an `Item` element's
 * `id`. That element becomes entry 0 of the hashtable `ht`, shown as text with no link, and each
 * ancestor element is added as a link under keys 1, 2, and so on. `Bind` then writes them
 * root-first into `lblNavigation`, with an arrow image between them. A host page can bypass the
 * XML by setting `LinkHash`, and can override the displayed name through `Name`.
 */
namespace MELNEMEX.BugMIS.UI
{
    using System;
    using System.Collections;
    using System.Configuration;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Xml;

	/// <summary>
	///		Summary description for Navigation.
	/// </summary>
	public class Navigation : System.Web.UI.UserControl 
	{
		protected System.Web.UI.WebControls.Label uc_lblPageName;
		protected System.Web.UI.WebControls.Label lblNavigation;

		/// <summary>
		/// Next key for ancestor links; starts at 1 because key 0 is reserved for the current page,
		/// and GetParentNode advances it once per ancestor.
		/// </summary>
		private int i = 1;
		private Hashtable  ht;

		//导航字符串
		//   /首页/系统设置/功能树管理
		private string title;

		/// <summary>
		/// 获取导航标题
		/// </summary>
		public string Title
		{
			get
			{
				return title;
			}
		}

		/// <summary>
		/// 设置或获取页面名
		/// </summary>
		public string Name
		{
			get
			{
				return pageName;
			}
			set
			{
				pageName=value;
			}
		}


		/// <summary>
		/// 获取当前页面名称
		/// </summary>
		public string PageName
		{
			get
			{
				return pageName;
			}
		}

		/// <summary>
		/// 获取或设置链接链表
		/// </summary>
		public Hashtable LinkHash
		{
			// When set before Page_Load, this table replaces the XML lookup; its keys must be the
			// ints 0..Count-1 with HtmlAnchor values, because Bind indexes it that way.
			set
			{
				linkHash=value;
			}
		}
		private string pageName;
		private Hashtable linkHash;
		private string appName;	
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面

			//1.得到导航链表
			ht=new Hashtable();

			 
			//2.获取当前服务器节点
			string strRoot="";
			string strAppName=string.Format(" ",Request.ApplicationPath);
			System.Web.UI.WebControls.Literal literalControl=new Literal();
			literalControl.Text=strAppName;
			lblNavigation.Controls.Add(literalControl);
			
			appName =ConfigurationSettings.AppSettings["AppName"];
			
			if(linkHash==null)
			{
				string filePath=Server.MapPath(Request.ApplicationPath+"/navigation.xml");
				   
				//3.获取当前页名
				string fileName=Request.PhysicalPath;
				// Example: a physical path ending in \Pages\Admin\FuncTree.aspx becomes
				// "functree", which must equal an Item id in navigation.xml.
				fileName=fileName.Replace("\\","/");
				fileName=fileName.Substring(fileName.LastIndexOf("/")+1);
				fileName=fileName.Substring(0,fileName.LastIndexOf(".")).ToLower();
    
				//4.初始化XmlDoc
				XmlDocument xmlDoc=new XmlDocument();
				xmlDoc.Load(filePath);
    
				//5.检索现在节点
				string strSearch=string.Format("//Item[@id='{0}']",fileName);
				XmlNode currNode=xmlDoc.SelectSingleNode(strSearch);

				// A page with no matching Item gets no breadcrumb, title or page-name label,
				// because the method returns before Bind.
				if(currNode==null)
					return;

 
				//站点现节点导航链接控件
				ht.Add(0,CurrentNodeLinkControl(currNode));

				//得到父节点
				GetParentNode(currNode);
               

			}
			else
			{
				ht=linkHash;
			}
  
			// An explicit Name takes precedence; otherwise the text of entry 0 (the current node's
			// name attribute) becomes the page name and title.
			if(pageName!=null && pageName!="")
			{
				title=appName+ "-"+pageName;
				uc_lblPageName.Text=pageName;

			}
			else
			{
				if(ht.Count >0)
					strRoot=((HtmlAnchor)ht[0]).InnerText;
				title=appName+"-"+strRoot;
				uc_lblPageName.Text=strRoot;
				pageName=strRoot;
			}

			Bind();
		}

		/// <summary>
		/// The current page is shown as plain text: the anchor gets no HRef.
		/// </summary>
		private HtmlAnchor CurrentNodeLinkControl(XmlNode node)
		{
			string pageRoot=Request.ApplicationPath;

			string name=node.Attributes["name"].Value;
			string url=node.Attributes["url"].Value;

			HtmlAnchor linkControl= new HtmlAnchor();
			linkControl.InnerText=name;
			return linkControl;
		}

		private HtmlAnchor CreateLinkControl(XmlNode node)
		{
			string pageRoot=Request.ApplicationPath;

			string name=node.Attributes["name"].Value;
			string url=node.Attributes["url"].Value;

			HtmlAnchor linkControl= new HtmlAnchor();
			linkControl.HRef=pageRoot + @"/" + url;
			linkControl.InnerText=name;
			return linkControl;
		}

		private HtmlImage CreateImageControl()
		{
			HtmlImage imageControl=new HtmlImage();
			string pageRoot=Request.ApplicationPath;

			string imageUrl=pageRoot + @"/Images/jianttu1.gif";
			imageControl.Src=imageUrl;
			return imageControl;
		}
		/// <summary>
		/// Walks up the XML tree until it reaches the document node. This means the document
		/// element itself is added, so it needs name and url attributes. Example: for Root &gt;
		/// Settings &gt; FuncTree, the result is ht[1]=Settings and ht[2]=Root.
		/// </summary>
		private void GetParentNode(XmlNode node)
		{
			if(node.ParentNode.NodeType ==XmlNodeType.Document)
				return;
			XmlNode currNode=node.ParentNode;

			ht.Add(  i++ ,CreateLinkControl(currNode));
			GetParentNode(currNode);
		}

		private void Bind()
		{
			if(ht.Count <1)
				return;
			// Iterates from the highest key down so the root comes first; an image separates each
			// entry from the next, and none follows the current page at key 0.
			for( int i=ht.Count-1;i>=0;i--)
			{
				lblNavigation.Controls.Add(ht[i] as HtmlAnchor);
				if(i!=0)
				{
					lblNavigation.Controls.Add(CreateImageControl());
				}
			}
		}
	}
}
