using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Site.Tests
{
	/// <summary>
	/// A small browser: keeps cookies, follows redirects, posts the current page's form back as a browser
	/// would (hidden/text inputs, checked boxes, selected options, textareas) with the given fields on top.
	/// Field and button names may be given in full or by their last part (e.g. "txtName" for ctl00$…$txtName).
	/// </summary>
	public class Browser
	{
		public CookieContainer Cookies = new CookieContainer();
		public string Html = "";
		public Uri Url;
		public HttpStatusCode Status;

		/// <summary>A new browser signed in on Login.aspx (ends on default.aspx when the sign-in passed)</summary>
		public static Browser SignIn(string user, string password)
		{
			Browser b = new Browser();
			b.Get("Login.aspx");
			b.Post("确定", b.Inputs("text")[0], user, b.Inputs("password")[0], password);
			return b;
		}

		/// <summary>Chooses a project by its link on default.aspx (which opens Pages/Bug/ListBug.aspx)</summary>
		public void ChooseProject(string project)
		{
			PostBack(Regex.Match(Html, "__doPostBack\\(&#39;([^&]+)&#39;,&#39;&#39;\\)\">" + project + "<").Groups[1].Value, "");
		}

		/// <summary>Names of the page's inputs of a type, in page order</summary>
		public List<string> Inputs(string type)
		{
			return Regex.Matches(Html, "<input[^>]*type=\"" + type + "\"[^>]*>").Cast<Match>().Select(m => Attr(m.Value, "name")).ToList();
		}

		/// <summary>GET a path relative to the site root ("Login.aspx") or an absolute URL</summary>
		public string Get(string path)
		{
			return Send(new Uri(new Uri(SiteFixture.Root), path), null, null);
		}

		/// <summary>Clicks a submit/image button (or none when null) with fields given as name, value, name, value …</summary>
		public string Post(string button, params string[] fields)
		{
			Dictionary<string, string> form = Form(fields);
			if (button != null)
			{
				string name = Name(button);
				Match b = Regex.Match(Html, "<input[^>]*name=\"" + Regex.Escape(name) + "\"[^>]*>");
				if (b.Success && Attr(b.Value, "type") == "image")
				{
					form[name + ".x"] = "1";
					form[name + ".y"] = "1";
				}
				else
					form[name] = b.Success ? Attr(b.Value, "value") ?? "" : "";
			}
			string body = string.Join("&", form.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value)));
			return Send(Action, "application/x-www-form-urlencoded", Encoding.UTF8.GetBytes(body));
		}

		/// <summary>__doPostBack(target, argument), as a LinkButton or grid command does; target in full or its last part</summary>
		public string PostBack(string target, string argument, params string[] fields)
		{
			string full = Regex.Matches(Html, "__doPostBack\\((?:'|&#39;)([^'&]+)").Cast<Match>().Select(m => m.Groups[1].Value)
				.FirstOrDefault(n => n == target || n.EndsWith("$" + target)) ?? target;
			return Post(null, new[] { "__EVENTTARGET", full, "__EVENTARGUMENT", argument }.Concat(fields).ToArray());
		}

		/// <summary>Clicks a button sending a file in the file input fileField along with the form</summary>
		public string Upload(string button, string fileField, string fileName, byte[] data, params string[] fields)
		{
			Dictionary<string, string> form = Form(fields);
			if (button != null)
				form[Name(button)] = "";
			string boundary = "----b" + Guid.NewGuid().ToString("N");
			MemoryStream ms = new MemoryStream();
			Action<string> w = s => { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
			foreach (KeyValuePair<string, string> f in form)
				w("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
			w("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + Name(fileField) + "\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
			ms.Write(data, 0, data.Length);
			w("\r\n--" + boundary + "--\r\n");
			return Send(Action, "multipart/form-data; boundary=" + boundary, ms.ToArray());
		}

		/// <summary>Value of the input/select, or the text of the element, whose id is idPart or ends with "_" + idPart</summary>
		public string Text(string idPart)
		{
			Match m = Regex.Match(Html, "<(\\w+)[^>]*\\sid=\"(?:[^\"]*_)?" + Regex.Escape(idPart) + "\"[^>]*>", RegexOptions.IgnoreCase);
			if (!m.Success)
				return null;
			string tag = m.Groups[1].Value.ToLower();
			if (tag == "input")
				return Attr(m.Value, "value") ?? "";
			string rest = Html.Substring(m.Index + m.Length);
			string inner = rest.Substring(0, Math.Max(0, rest.IndexOf("</" + tag, StringComparison.OrdinalIgnoreCase)));
			if (tag == "select")
				return Regex.Match(inner, "<option[^>]*selected[^>]*value=\"([^\"]*)\"|<option[^>]*value=\"([^\"]*)\"[^>]*selected").Groups.Cast<Group>().Skip(1).Select(g => g.Value).FirstOrDefault(v => v != "");
			return HttpUtility.HtmlDecode(Regex.Replace(inner, "<[^>]*>", "")).Trim();
		}

		/// <summary>Messages of the alert("…") calls in the page</summary>
		public List<string> Alerts
		{
			get { return Regex.Matches(Html, "alert\\([\"'](.*?)[\"']\\)").Cast<Match>().Select(m => Regex.Unescape(m.Groups[1].Value)).ToList(); }
		}

		/// <summary>Full name of a form field given by its full name, its last part, or (buttons) its value</summary>
		public string Name(string part)
		{
			foreach (Match m in Regex.Matches(Html, "\\sname=\"([^\"]+)\""))
			{
				string n = HttpUtility.HtmlDecode(m.Groups[1].Value);
				if (n == part || n.EndsWith("$" + part))
					return n;
			}
			foreach (Match m in Regex.Matches(Html, "<input[^>]*>"))
				if (Attr(m.Value, "value") == part && Attr(m.Value, "name") != null)
					return Attr(m.Value, "name");
			return part;
		}

		private Uri Action
		{
			get
			{
				Match form = Regex.Match(Html, "<form[^>]*>", RegexOptions.IgnoreCase);
				string action = form.Success ? Attr(form.Value, "action") : null;
				return string.IsNullOrEmpty(action) ? Url : new Uri(Url, action);
			}
		}

		private Dictionary<string, string> Form(string[] fields)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (Match m in Regex.Matches(Html, "<input[^>]*>", RegexOptions.IgnoreCase))
			{
				string type = (Attr(m.Value, "type") ?? "text").ToLower(), name = Attr(m.Value, "name");
				if (name == null || type == "submit" || type == "image" || type == "button" || type == "file" || type == "reset"
					|| (type == "checkbox" || type == "radio") && !Regex.IsMatch(m.Value, "\\schecked"))
					continue;
				form[name] = Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : "");
			}
			foreach (Match m in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
			{
				Match o = Regex.Match(m.Groups[2].Value, "<option[^>]*selected[^>]*>");
				if (!o.Success)
					o = Regex.Match(m.Groups[2].Value, "<option[^>]*>");
				if (o.Success)
					form[HttpUtility.HtmlDecode(m.Groups[1].Value)] = Attr(o.Value, "value") ?? "";
			}
			foreach (Match m in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
				form[HttpUtility.HtmlDecode(m.Groups[1].Value)] = HttpUtility.HtmlDecode(Regex.Replace(m.Groups[2].Value, "^\r?\n", ""));
			for (int i = 0; i + 1 < fields.Length; i += 2)
				form[Name(fields[i])] = fields[i + 1];
			return form;
		}

		private static string Attr(string tag, string name)
		{
			Match m = Regex.Match(tag, "\\s" + name + "=(?:\"([^\"]*)\"|'([^']*)')", RegexOptions.IgnoreCase);
			return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value) : null;
		}

		private string Send(Uri url, string contentType, byte[] body)
		{
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
			req.CookieContainer = Cookies;
			req.Timeout = 120000;
			if (body != null)
			{
				req.Method = "POST";
				req.ContentType = contentType;
				using (Stream s = req.GetRequestStream())
					s.Write(body, 0, body.Length);
			}
			HttpWebResponse res;
			try
			{
				res = (HttpWebResponse)req.GetResponse();
			}
			catch (WebException e) when (e.Response != null)
			{
				res = (HttpWebResponse)e.Response;
			}
			using (res)
			using (StreamReader r = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
			{
				Status = res.StatusCode;
				Url = res.ResponseUri;
				Html = r.ReadToEnd();
			}
			return Html;
		}
	}
}
