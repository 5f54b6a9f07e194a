using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
	/// <summary>
	/// Starts the site once with `bash run.sh start` (repo root) and stops it with `bash run.sh stop`.
	/// Test classes join it with [Collection("Site")]; Root is the site's address ending in "/BugMIS/".
	/// </summary>
	public class SiteFixture : IDisposable
	{
		public static string Root;

		/// <summary>The repository's root folder</summary>
		public static string Dir;

		public SiteFixture()
		{
			string output = Run("start");
			Match m = Regex.Match(output, @"http://\S+?/BugMIS/");
			if (!m.Success)
				throw new Exception("run.sh start failed:\n" + output);
			Root = m.Value;
		}

		public void Dispose()
		{
			Run("stop");
		}

		/// <summary>Runs sql with the parameters (name, value, ...) on the site's database (web.config's DataAccess); gives the first value</summary>
		public static object Sql(string sql, params object[] parameters)
		{
			string config = File.ReadAllText(Path.Combine(Dir, "MELNEMEX.BugMIS.UI/src/web.config"));
			string data = Regex.Match(config, "key=\"DataAccess\" value=\"([^\"]*)\"").Groups[1].Value;
			using (SqlConnection c = new SqlConnection(Encoding.UTF8.GetString(Convert.FromBase64String(data))))
			{
				c.Open();
				SqlCommand cmd = new SqlCommand(sql, c);
				for (int i = 0; i + 1 < parameters.Length; i += 2)
					cmd.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
				return cmd.ExecuteScalar();
			}
		}

		private static string Run(string command)
		{
			Dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(Dir, "run.sh")))
				Dir = Path.GetDirectoryName(Dir.TrimEnd('/'));
			ProcessStartInfo info = new ProcessStartInfo("bash", "run.sh " + command)
			{
				WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
			};
			using (Process p = Process.Start(info))
			{
				string err = p.StandardError.ReadToEndAsync().Result;
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return output + err;
			}
		}
	}

	[CollectionDefinition("Site")]
	public class SiteCollection : ICollectionFixture<SiteFixture>
	{
	}
}
