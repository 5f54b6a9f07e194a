// A stand-in for SQL Server: a small TDS server on 127.0.0.1 that keeps its data in one SQLite file.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStandIn
{
	/// <summary>
	/// 启动：--port N --db 文件 --init 脚本；脚本只在新库时执行
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			int port = int.Parse(Setting(args, "port"));
			string db = Setting(args, "db"), init = Setting(args, "init");
			bool fresh = !File.Exists(db) || new FileInfo(db).Length == 0;
			SqliteEngine engine = new SqliteEngine(db);
			if (fresh)
			{
				// 语句之间以只有 GO 的行分隔
				foreach (string batch in Regex.Split(File.ReadAllText(init), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
					foreach (string s in SqlRewriter.Split(batch))
					{
						try
						{
							engine.Run(s, null);
						}
						catch (SqlError e)
						{
							Console.Error.WriteLine(init + ": " + e.Message + " in: " + s);
							return 1;
						}
					}
			}
			// Listens on the loopback address only, so unlike a SQL Server instance with TCP
			// enabled it cannot be reached from another machine.
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port + ", database " + Path.GetFullPath(db));
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				client.NoDelay = true;
				new Thread(() =>
				{
					using (client)
					{
						try
						{
							new TdsSession(client.GetStream(), engine).Run();
						}
						catch (Exception e)
						{
							// 客户端断开或发来坏的数据包：只结束这个连接
							Console.Error.WriteLine(e.Message);
						}
					}
				}) { IsBackground = true }.Start();
			}
		}

		static string Setting(string[] args, string arg)
		{
			return args[Array.IndexOf(args, "--" + arg) + 1];
		}
	}
}
