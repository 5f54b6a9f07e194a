// A stand-in for SQL Server: this file runs the rewritten statements on one SQLite database file (Debian's libsqlite3).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace SqlServerStandIn
{
	/// <summary>
	/// 服务器返回给客户端的错误（编号、消息）
	/// </summary>
	class SqlError : Exception
	{
		public readonly int Number;
		public SqlError(int number, string message) : base(message) { Number = number; }
	}

	/// <summary>
	/// 结果列：名称、类型（i int, t datetime, s nvarchar）
	/// </summary>
	class Column
	{
		public string Name;
		public char Kind;
	}

	/// <summary>
	/// 一条语句的结果：列（无结果集为 null）、行、影响行数与命令号（0 表示不报行数）
	/// </summary>
	class Result
	{
		public Column[] Columns;
		public List<object[]> Rows = new List<object[]>();
		public long Count;
		public ushort Cmd;
	}

	/// <summary>
	/// SQLite 数据库（单个连接，调用方加锁）
	/// </summary>
	class SqliteEngine
	{
		const string Lib = "libsqlite3.so.0";
		/// <summary>
		/// 日期时间按此文本格式存放，文本比较即时间先后
		/// </summary>
		public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		readonly IntPtr m_Db;

		[DllImport(Lib, CharSet = CharSet.Unicode)] static extern int sqlite3_open16(string file, out IntPtr db);
		[DllImport(Lib, CharSet = CharSet.Unicode)] static extern int sqlite3_prepare16_v2(IntPtr db, string sql, int bytes, out IntPtr stmt, IntPtr tail);
		[DllImport(Lib)] static extern int sqlite3_bind_parameter_count(IntPtr st);
		[DllImport(Lib)] static extern IntPtr sqlite3_bind_parameter_name(IntPtr st, int i);
		[DllImport(Lib)] static extern int sqlite3_bind_null(IntPtr st, int i);
		[DllImport(Lib)] static extern int sqlite3_bind_int64(IntPtr st, int i, long v);
		[DllImport(Lib)] static extern int sqlite3_bind_double(IntPtr st, int i, double v);
		[DllImport(Lib, CharSet = CharSet.Unicode)] static extern int sqlite3_bind_text16(IntPtr st, int i, string v, int bytes, IntPtr destructor);
		[DllImport(Lib)] static extern int sqlite3_step(IntPtr st);
		[DllImport(Lib)] static extern int sqlite3_column_count(IntPtr st);
		[DllImport(Lib)] static extern IntPtr sqlite3_column_name16(IntPtr st, int c);
		[DllImport(Lib)] static extern IntPtr sqlite3_column_decltype16(IntPtr st, int c);
		[DllImport(Lib)] static extern int sqlite3_column_type(IntPtr st, int c);
		[DllImport(Lib)] static extern long sqlite3_column_int64(IntPtr st, int c);
		[DllImport(Lib)] static extern IntPtr sqlite3_column_text16(IntPtr st, int c);
		[DllImport(Lib)] static extern int sqlite3_column_bytes16(IntPtr st, int c);
		[DllImport(Lib)] static extern int sqlite3_changes(IntPtr db);
		[DllImport(Lib)] static extern IntPtr sqlite3_errmsg16(IntPtr db);
		[DllImport(Lib)] static extern int sqlite3_finalize(IntPtr st);

		public SqliteEngine(string file)
		{
			if (sqlite3_open16(file, out m_Db) != 0)
				throw new SqlError(4060, "Cannot open database \"" + file + "\".");
		}

		string Error()
		{
			return Marshal.PtrToStringUni(sqlite3_errmsg16(m_Db));
		}

		/// <summary>
		/// 执行一条改写后的语句；参数按名称匹配，不分大小写
		/// </summary>
		public Result Run(string sql, IDictionary<string, object> prms)
		{
			IntPtr st;
			if (sqlite3_prepare16_v2(m_Db, sql, -1, out st, IntPtr.Zero) != 0)
				throw new SqlError(102, Error());
			try
			{
				for (int i = 1; i <= sqlite3_bind_parameter_count(st); i++)
				{
					string name = Marshal.PtrToStringAnsi(sqlite3_bind_parameter_name(st, i));
					object v = null;
					if (name == null || prms == null || !prms.TryGetValue(name, out v))
						throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".");
					Bind(st, i, v);
				}
				Result r = new Result();
				int n = sqlite3_column_count(st), rc;
				while ((rc = sqlite3_step(st)) == 100)
				{
					object[] row = new object[n];
					for (int c = 0; c < n; c++)
					{
						int type = sqlite3_column_type(st, c);
						row[c] = type == 1 ? (object)sqlite3_column_int64(st, c)
							: type == 5 ? (object)DBNull.Value : Marshal.PtrToStringUni(sqlite3_column_text16(st, c), sqlite3_column_bytes16(st, c) / 2);
					}
					r.Rows.Add(row);
				}
				if (rc != 101)
					throw new SqlError(rc == 19 ? 2627 : 50000, Error());
				string first = sql.Substring(0, Math.Max(0, sql.IndexOf(' '))).ToUpperInvariant();
				r.Cmd = (ushort)(n > 0 ? 0xC1 : first == "INSERT" ? 0xC3 : first == "DELETE" ? 0xC4 : first == "UPDATE" ? 0xC5 : 0);
				r.Count = n > 0 ? r.Rows.Count : sqlite3_changes(m_Db);
				if (n > 0)
				{
					r.Columns = new Column[n];
					for (int c = 0; c < n; c++)
						r.Columns[c] = Describe(Marshal.PtrToStringUni(sqlite3_column_name16(st, c)), Marshal.PtrToStringUni(sqlite3_column_decltype16(st, c)), r.Rows, c);
				}
				return r;
			}
			finally
			{
				sqlite3_finalize(st);
			}
		}

		void Bind(IntPtr st, int i, object v)
		{
			// Decimals are bound as doubles, so digits beyond about 15 significant ones are lost,
			// while SQL Server keeps decimal values exact.
			if (v == null || v is DBNull)
				sqlite3_bind_null(st, i);
			else if (v is decimal)
				sqlite3_bind_double(st, i, Convert.ToDouble(v, Inv));
			else if (v is DateTime)
				BindText(st, i, ((DateTime)v).ToString(DateFormat, Inv));
			else if (v is string)
				BindText(st, i, (string)v);
			else
				sqlite3_bind_int64(st, i, Convert.ToInt64(v, Inv));
		}

		void BindText(IntPtr st, int i, string s)
		{
			sqlite3_bind_text16(st, i, s, s.Length * 2, new IntPtr(-1));
		}

		/// <summary>
		/// 由声明类型定列类型；表达式列（无声明类型）由值推断
		/// </summary>
		static Column Describe(string name, string decl, List<object[]> rows, int c)
		{
			string d = (decl ?? "").ToUpperInvariant();
			Column col = new Column { Name = name ?? "" };
			// Each column is reported as int, datetime or text; a DECIMAL, REAL or BIT column
			// falls to text, while SQL Server reports its own type.
			col.Kind = d.Contains("INT") ? 'i' : d.Contains("DATE") ? 't' : d.Length > 0 ? 's' : '?';
			if (col.Kind == '?')
				col.Kind = rows.Exists(row => row[c] is string) ? 's' : 'i';
			return col;
		}
	}
}
