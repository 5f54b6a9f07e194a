// A stand-in for SQL Server: this file speaks TDS 7.4 (MS-TDS) to System.Data.SqlClient for one client connection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
	/// <summary>
	/// 一个客户端连接：PRELOGIN（不加密）、LOGIN7（接受任何登录）、SQL 批、sp_executesql 的 RPC
	/// </summary>
	class TdsSession
	{
		/// <summary>
		/// SQL_Latin1_General_CP1_CI_AS：登录时与文本结果列的排序规则
		/// </summary>
		static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
		static readonly DateTime Base1900 = new DateTime(1900, 1, 1);
		readonly Stream m_Stream;
		readonly SqliteEngine m_Engine;
		byte m_PacketId;

		public TdsSession(Stream stream, SqliteEngine engine)
		{
			m_Stream = stream;
			m_Engine = engine;
		}

		/// <summary>
		/// 读消息、答消息，直到客户端断开
		/// </summary>
		public void Run()
		{
			byte type;
			byte[] msg;
			while ((msg = ReadMessage(out type)) != null)
			{
				MemoryStream ms = new MemoryStream();
				BinaryWriter w = new BinaryWriter(ms);
				try
				{
					if (type == 0x12)
						PreLogin(w);
					else if (type == 0x10)
						Login(w);
					else if (type == 0x01)
					{
						int skip = BitConverter.ToInt32(msg, 0);
						Execute(w, Encoding.Unicode.GetString(msg, skip, msg.Length - skip), null, false);
					}
					else if (type == 0x03)
						Rpc(w, new BinaryReader(new MemoryStream(msg)));
					else if (type == 0x06)
						Done(w, 0xFD, 0x20, 0, 0);
					else
						throw new SqlError(50000, "TDS message type " + type + " is not supported.");
				}
				catch (Exception e)
				{
					// Results of statements that already ran in this batch are dropped and only
					// the error is sent, though their changes stay in the file. SQL Server would
					// already have sent those results.
					ms.SetLength(0);
					Error(w, e);
					Done(w, type == 0x03 ? (byte)0xFE : (byte)0xFD, 0x02, 0, 0);
				}
				w.Flush();
				Send(0x04, ms.ToArray());
			}
		}

		byte[] ReadMessage(out byte type)
		{
			MemoryStream ms = new MemoryStream();
			byte[] h = new byte[8];
			type = 0;
			do
			{
				if (!Fill(h))
					return null;
				type = h[0];
				byte[] body = new byte[(h[2] << 8 | h[3]) - 8];
				if (!Fill(body))
					return null;
				ms.Write(body, 0, body.Length);
			}
			while ((h[1] & 1) == 0);
			return ms.ToArray();
		}

		bool Fill(byte[] b)
		{
			for (int n = 0, k; n < b.Length; n += k)
				if ((k = m_Stream.Read(b, n, b.Length - n)) <= 0)
					return false;
			return true;
		}

		/// <summary>
		/// 按 4096 字节分包发送（表格结果，类型 4）
		/// </summary>
		void Send(byte type, byte[] data)
		{
			int off = 0;
			do
			{
				int n = Math.Min(4088, data.Length - off);
				byte[] p = new byte[n + 8];
				p[0] = type;
				p[1] = (byte)(off + n == data.Length ? 1 : 0);
				p[2] = (byte)((n + 8) >> 8);
				p[3] = (byte)(n + 8);
				p[6] = ++m_PacketId;
				Buffer.BlockCopy(data, off, p, 8, n);
				m_Stream.Write(p, 0, p.Length);
				off += n;
			}
			while (off < data.Length);
			m_Stream.Flush();
		}

		static void PreLogin(BinaryWriter w)
		{
			// VERSION, ENCRYPTION = 2 (not supported), INSTOPT, MARS; each option: token, offset, length (big-endian)
			byte[][] data = { new byte[] { 11, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
			byte[] tokens = { 0, 1, 2, 4 };
			int off = tokens.Length * 5 + 1;
			for (int i = 0; i < tokens.Length; i++)
			{
				w.Write(tokens[i]);
				w.Write(new byte[] { (byte)(off >> 8), (byte)off, 0, (byte)data[i].Length });
				off += data[i].Length;
			}
			w.Write((byte)0xFF);
			foreach (byte[] d in data)
				w.Write(d);
		}

		/// <summary>
		/// Every login succeeds without the user name or password being read, while SQL Server
		/// refuses bad credentials with error 18456.
		/// </summary>
		static void Login(BinaryWriter w)
		{
			Token(w, 0xE3, t => { t.Write((byte)1); BVar(t, "master"); BVar(t, "master"); });
			Token(w, 0xE3, t => { t.Write((byte)7); t.Write((byte)5); t.Write(Collation); t.Write((byte)0); });
			// LOGINACK: interface 1 (T-SQL), TDS 7.4 (0x74000004, high byte first), program name and version
			Token(w, 0xAD, t => { t.Write((byte)1); t.Write(new byte[] { 0x74, 0, 0, 4 }); BVar(t, "SqlServerStandIn"); t.Write(new byte[] { 11, 0, 0, 0 }); });
			Done(w, 0xFD, 0, 0, 0);
		}

		/// <summary>
		/// 只接受 sp_executesql：第一个参数是语句，第二个是参数声明，其余是参数值
		/// </summary>
		void Rpc(BinaryWriter w, BinaryReader r)
		{
			r.ReadBytes(r.ReadInt32() - 4);
			ushort len = r.ReadUInt16();
			string proc = len == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "#") : Chars(r, len);
			r.ReadUInt16();
			if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
				throw new SqlError(2812, "Could not find stored procedure '" + proc + "'.");
			List<object> values = new List<object>();
			Dictionary<string, object> prms = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			while (r.BaseStream.Position < r.BaseStream.Length)
			{
				string name = Chars(r, r.ReadByte());
				r.ReadByte();
				object v = ReadValue(r);
				values.Add(v);
				if (values.Count > 2)
					prms[name] = v;
			}
			Execute(w, (string)values[0], prms, true);
		}

		/// <summary>
		/// 读一个参数的 TYPE_INFO 与值（MS-TDS 2.2.5）
		/// </summary>
		static object ReadValue(BinaryReader r)
		{
			byte type = r.ReadByte();
			byte[] b;
			switch (type)
			{
				case 0x26: case 0x6F:
					r.ReadByte();
					b = r.ReadBytes(r.ReadByte());
					if (b.Length == 0) return DBNull.Value;
					if (type == 0x26) return BitConverter.ToInt32(b, 0);
					return Base1900.AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds((long)(BitConverter.ToUInt32(b, 4) / 0.3 + 0.5));
				case 0x6C:
					r.ReadBytes(2);
					byte scale = r.ReadByte();
					b = r.ReadBytes(r.ReadByte());
					if (b.Length == 0) return DBNull.Value;
					int[] p = new int[3];
					Buffer.BlockCopy(b, 1, p, 0, Math.Min(12, b.Length - 1));
					return new decimal(p[0], p[1], p[2], b[0] == 0, scale);
				case 0xE7:
					ushort max = r.ReadUInt16();
					r.ReadBytes(5);
					b = max == 0xFFFF ? Plp(r) : Bytes16(r);
					return b == null ? (object)DBNull.Value : Encoding.Unicode.GetString(b);
				case 0x63:
					// NTEXT (the client sends a statement over 4000 characters so): LONGLEN, collation, LONGLEN and data
					r.ReadBytes(9);
					int n = r.ReadInt32();
					return n < 0 ? (object)DBNull.Value : Encoding.Unicode.GetString(r.ReadBytes(n));
			}
			throw new SqlError(50000, "Parameter type 0x" + type.ToString("X2") + " is not supported.");
		}

		static byte[] Bytes16(BinaryReader r)
		{
			ushort n = r.ReadUInt16();
			return n == 0xFFFF ? null : r.ReadBytes(n);
		}

		static byte[] Plp(BinaryReader r)
		{
			if (r.ReadUInt64() == ulong.MaxValue)
				return null;
			MemoryStream ms = new MemoryStream();
			for (int n; (n = r.ReadInt32()) != 0; )
				ms.Write(r.ReadBytes(n), 0, n);
			return ms.ToArray();
		}

		/// <summary>
		/// 逐条执行：结果集、DONE（行数）；出错时 ERROR 令牌并停止
		/// </summary>
		void Execute(BinaryWriter w, string sql, IDictionary<string, object> prms, bool inProc)
		{
			lock (m_Engine)
			{
				foreach (string s in SqlRewriter.Split(sql))
				{
					Result r = m_Engine.Run(s, prms);
					if (r.Columns != null)
						WriteResult(w, r);
					Done(w, inProc ? (byte)0xFF : (byte)0xFD, (ushort)(r.Cmd != 0 ? 0x11 : 0x01), r.Cmd, r.Count);
				}
			}
			Done(w, inProc ? (byte)0xFE : (byte)0xFD, 0, 0, 0);
		}

		static void WriteResult(BinaryWriter w, Result r)
		{
			w.Write((byte)0x81);
			w.Write((ushort)r.Columns.Length);
			foreach (Column c in r.Columns)
			{
				w.Write(0u);
				w.Write((ushort)1);
				switch (c.Kind)
				{
					case 'i': w.Write(new byte[] { 0x26, 4 }); break;
					case 't': w.Write(new byte[] { 0x6F, 8 }); break;
					// Text columns are always described as nvarchar(max), while SQL Server
					// describes them with their declared length.
					default: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation); break;
				}
				BVar(w, c.Name);
			}
			foreach (object[] row in r.Rows)
			{
				w.Write((byte)0xD1);
				for (int i = 0; i < row.Length; i++)
					WriteValue(w, r.Columns[i], row[i]);
			}
		}

		static void WriteValue(BinaryWriter w, Column c, object v)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			if (v is DBNull)
			{
				if (c.Kind == 's') w.Write(ulong.MaxValue);
				else w.Write((byte)0);
				return;
			}
			switch (c.Kind)
			{
				// Values come from SQLite as 64-bit integers but go out as 4-byte int. A value
				// outside the int range makes Convert throw and the whole batch fails, where SQL
				// Server would send a bigint column.
				case 'i': w.Write((byte)4); w.Write(Convert.ToInt32(v, inv)); break;
				case 't':
					DateTime dt = v is string ? DateTime.Parse((string)v, inv) : Convert.ToDateTime(v, inv);
					int days = (dt.Date - Base1900).Days, ticks = (int)((long)dt.TimeOfDay.TotalMilliseconds * 0.3 + 0.5);
					if (ticks >= 25920000) { days++; ticks = 0; }
					w.Write((byte)8); w.Write(days); w.Write(ticks);
					break;
				default:
					byte[] b = Encoding.Unicode.GetBytes(Convert.ToString(v, inv));
					w.Write((ulong)b.Length);
					if (b.Length > 0) { w.Write(b.Length); w.Write(b); }
					w.Write(0);
					break;
			}
		}

		static void Error(BinaryWriter w, Exception e)
		{
			SqlError se = e as SqlError;
			Token(w, 0xAA, t =>
			{
				t.Write(se != null ? se.Number : 50000);
				t.Write((byte)1);
				// Every error goes out with severity 16 whatever its number, while SQL Server's
				// severities differ between errors.
				t.Write((byte)16);
				t.Write((ushort)e.Message.Length);
				t.Write(Encoding.Unicode.GetBytes(e.Message));
				BVar(t, "SqlServerStandIn");
				BVar(t, "");
				t.Write(1);
			});
		}

		static void Done(BinaryWriter w, byte token, ushort status, ushort cmd, long count)
		{
			w.Write(token);
			w.Write(status);
			w.Write(cmd);
			w.Write(count);
		}

		/// <summary>
		/// 带 2 字节长度的令牌（ENVCHANGE、LOGINACK、ERROR）
		/// </summary>
		static void Token(BinaryWriter w, byte token, Action<BinaryWriter> body)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter t = new BinaryWriter(ms);
			body(t);
			t.Flush();
			w.Write(token);
			w.Write((ushort)ms.Length);
			w.Write(ms.ToArray());
		}

		static void BVar(BinaryWriter w, string s)
		{
			w.Write((byte)s.Length);
			w.Write(Encoding.Unicode.GetBytes(s));
		}

		static string Chars(BinaryReader r, int n)
		{
			return Encoding.Unicode.GetString(r.ReadBytes(n * 2));
		}
	}
}
