// A stand-in for SQL Server: this file turns the T-SQL the project sends into SQLite statements.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
	/// <summary>
	/// T-SQL 改写为 SQLite：只改写 SQLite 缺少的写法（TOP、IDENTITY、N''、@@IDENTITY）
	/// </summary>
	static class SqlRewriter
	{
		static readonly Regex Tok = new Regex(@"\s+|--[^\n]*|/\*.*?\*/|N?'(?:[^']|'')*'|\[[^\]]*\]|""[^""]*""|@@?[\w#$]+|[\w#$]+(?:\.\d+)?|<=|>=|<>|!=|\|\||.", RegexOptions.Singleline);

		/// <summary>
		/// 把一批 T-SQL 按分号分成语句，逐条改写
		/// </summary>
		public static List<string> Split(string sql)
		{
			List<string> all = new List<string>();
			List<string> cur = new List<string>();
			foreach (Match m in Tok.Matches(sql))
			{
				string s = m.Value;
				if (char.IsWhiteSpace(s[0]) || s.StartsWith("--") || s.StartsWith("/*"))
					continue;
				// Statements break only at semicolons. SQL Server also accepts statements one
				// after another without them, but here such statements reach SQLite joined as one.
				if (s == ";")
				{
					if (cur.Count > 0)
						all.Add(Rewrite(cur));
					cur = new List<string>();
				}
				else
					cur.Add(s);
			}
			if (cur.Count > 0)
				all.Add(Rewrite(cur));
			return all;
		}

		/// <summary>
		/// 改写一条语句：TOP n 变为所在 SELECT 末尾的 LIMIT n，CREATE TABLE 的 IDENTITY 变为 AUTOINCREMENT，文本列不分大小写
		/// </summary>
		static string Rewrite(List<string> t)
		{
			List<string> o = new List<string>();
			bool create = t[0].ToUpperInvariant() == "CREATE", autoinc = false;
			string[] limit = new string[t.Count + 2];
			int d = 0;
			for (int i = 0; i < t.Count; i++)
			{
				string s = t[i], u = s.ToUpperInvariant();
				string next = i + 1 < t.Count ? t[i + 1].ToUpperInvariant() : "";
				string prev = i > 0 ? t[i - 1].ToUpperInvariant() : "";
				if (u == "@@IDENTITY")
					s = "last_insert_rowid()";
				else if (u.StartsWith("N'"))
					s = s.Substring(1);
				else if (u == "TOP" && prev == "SELECT")
				{
					limit[d] = t[++i];
					continue;
				}
				else if (s == "(")
					limit[++d] = null;
				else if (s == ")" && d > 0)
				{
					if (limit[d] != null)
						o.Add("LIMIT " + limit[d]);
					d--;
				}
				else if (create && u == "IDENTITY" && next == "(")
				{
					while (t[i] != ")") i++;
					o[o.Count - 1] = "INTEGER";
					autoinc = true;
					continue;
				}
				else if (create && autoinc && u == "KEY")
				{
					s = "KEY AUTOINCREMENT";
					autoinc = false;
				}
				else if (create && u == "NVARCHAR")
				{
					// The NOCASE collation added below folds only ASCII letters, unlike SQL
					// Server's case-insensitive collations.
					if (next == "(")
					{
						if (t[i + 2].ToUpperInvariant() != "MAX")
							s += "(" + t[i + 2] + ")";
						i += 3;
					}
					s += " COLLATE NOCASE";
				}
				o.Add(s);
			}
			if (limit[0] != null)
				o.Add("LIMIT " + limit[0]);
			return string.Join(" ", o);
		}
	}
}
