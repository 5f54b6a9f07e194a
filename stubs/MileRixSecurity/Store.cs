// 权限系统的替身（stand-in for the permission system）：数据文件的读写及已登录的身份。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Xml;

namespace MileRix.Security.Adapter
{
	/// <summary>
	/// 数据文件（appSetting "SecurityDataFile"，相对路径以程序目录为准）及身份字符串到用户名的对应
	/// </summary>
	internal static class Store
	{
		private static readonly Hashtable m_Identities = Hashtable.Synchronized(new Hashtable());

		internal static readonly object FileLock = new object();

		/// <summary>数据文件的完整路径，首次使用时读取设置</summary>
		private static readonly string FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["SecurityDataFile"]);

		internal static XmlDocument Load()
		{
			XmlDocument doc = new XmlDocument();
			lock (FileLock)
				doc.Load(FilePath);
			return doc;
		}

		internal static void Save(XmlDocument doc)
		{
			doc.Save(FilePath);
		}

		/// <summary>按用户名找用户，没有则返回null</summary>
		internal static XmlElement User(XmlDocument doc, string userName)
		{
			foreach (XmlElement e in doc.SelectNodes("//User"))
				if (e.GetAttribute("Name") == userName)
					return e;
			return null;
		}

		/// <summary>身份字符串对应的用户，未登录的身份返回null</summary>
		internal static XmlElement UserOf(XmlDocument doc, string identity)
		{
			string name = identity == null ? null : (string)m_Identities[identity];
			return name == null ? null : User(doc, name);
		}

		/// <summary>验证用户名和密码，通过则返回新的64位身份字符串，否则返回空字符串</summary>
		internal static string Login(string userName, string password)
		{
			XmlElement user = User(Load(), userName);
			if (user == null || user.GetAttribute("Password") != password)
				return "";
			string identity = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
			m_Identities[identity] = userName;
			return identity;
		}

		/// <summary>属性attr（逗号分隔的ID表）与ids（逗号分隔的ID表）有相同ID的元素</summary>
		internal static List<XmlElement> Where(XmlDocument doc, string element, string attr, string ids)
		{
			List<XmlElement> list = new List<XmlElement>();
			string[] wanted = (ids ?? "").Split(',');
			foreach (XmlElement e in doc.SelectNodes("//" + element))
				foreach (string id in e.GetAttribute(attr).Split(','))
					if (id != "" && Array.IndexOf(wanted, id) >= 0)
					{
						list.Add(e);
						break;
					}
			return list;
		}

		/// <summary>把元素的同名属性填入实体的字段</summary>
		internal static T[] To<T>(IEnumerable elements) where T : new()
		{
			List<T> list = new List<T>();
			foreach (XmlElement e in elements)
			{
				T item = new T();
				foreach (FieldInfo f in typeof(T).GetFields())
					if (e.HasAttribute(f.Name))
						f.SetValue(item, Convert.ChangeType(e.GetAttribute(f.Name), f.FieldType));
				list.Add(item);
			}
			return list.ToArray();
		}
	}
}
