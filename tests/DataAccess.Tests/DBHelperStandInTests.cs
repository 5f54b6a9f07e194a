using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using MireRel.Common.DataAccess;
using Xunit;

namespace DataAccess.Tests
{
	/// <summary>
	/// Starts the SQL Server stand-in on the port of the DataAccess setting with a fresh database and TestSchema.sql.
	/// </summary>
	public class StandInFixture : IDisposable
	{
		readonly Process m_Process;
		readonly string m_Db = Path.GetTempFileName();

		public StandInFixture()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			string port = new SqlConnectionStringBuilder(DBHelper.ReadConnectionString("DataAccess")).DataSource.Split(',')[1];
			string exe = Path.Combine(dir, "../../../../stubs/SqlServer/bin/Debug/SqlServerStandIn.exe");
			m_Process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" --port {1} --db \"{2}\" --init \"{3}\"", exe, port, m_Db, Path.Combine(dir, "TestSchema.sql")))
				{ UseShellExecute = false, RedirectStandardOutput = true });
			if (m_Process.StandardOutput.ReadLine() == null)
				throw new Exception("The SQL Server stand-in did not start.");
		}

		public void Dispose()
		{
			m_Process.Kill();
			m_Process.WaitForExit();
			File.Delete(m_Db);
		}
	}

	public class DBHelperStandInTests : IClassFixture<StandInFixture>
	{
		static IDbConnection Conn()
		{
			return DBHelper.GetConnection(DBHelper.ReadConnectionString("DataAccess"));
		}

		static IDataParameter P(string name, object value)
		{
			return DBHelper.CreateParameter(name, value);
		}

		[Fact]
		public void ScalarReaderNonQueryAndDatasetWithParameters()
		{
			DateTime created = new DateTime(2024, 5, 6, 7, 8, 9);
			int id = DBHelper.ConvertToInt(DBHelper.ExecuteScalar(Conn(), CommandType.Text,
				"INSERT INTO [Item] (Name, Note, Big, Price, Rate, Closed, Created) VALUES (@Name, @Note, @Big, @Price, @Rate, @Closed, @Created); SELECT SCOPE_IDENTITY()",
				P("Name", "缺陷二"), P("Note", null), P("Big", 5000000000L), P("Price", 12.345m), P("Rate", 0.5), P("Closed", true), P("Created", created)));
			Assert.Equal(2, id);
			using (IDataReader r = DBHelper.ExecuteReader(Conn(), CommandType.Text, "SELECT * FROM [Item] WHERE ID = @Id", P("Id", id)))
			{
				Assert.True(r.Read());
				Assert.Equal(new object[] { id, "缺陷二", DBNull.Value, DBNull.Value, 5000000000L, 12.35m, 0.5, true, created, DBNull.Value },
					new object[] { r["ID"], r["Name"], r["Code"], r["Note"], r["Big"], r["Price"], r["Rate"], r["Closed"], r["Created"], r["Body"] });
				Assert.False(r.Read());
			}
			Assert.Equal(1, DBHelper.ExecuteNonQuery(Conn(), CommandType.Text, "UPDATE [Item] SET Body = @Body WHERE ID = @Id", P("Body", new string('长', 5000)), P("Id", id)));
			DataTable t = DBHelper.ExecuteDataset(Conn(), CommandType.Text, "SELECT Name, Body, Closed FROM [Item] ORDER BY ID").Tables[0];
			Assert.Equal(2, t.Rows.Count);
			Assert.Equal("缺陷一", t.Rows[0]["Name"]);
			Assert.Equal(false, t.Rows[0]["Closed"]);
			Assert.Equal(5000, ((string)t.Rows[1]["Body"]).Length);
		}

		/// <summary>
		/// The statements as SQLParser builds them: upper-cased (parameter names too), TOP inside nested selects.
		/// </summary>
		[Fact]
		public void PagerStatementsGiveTheRightRowsOfPageTwoAndOfAShortLastPage()
		{
			string sql = "SELECT * FROM (SELECT ID, Name FROM Page)A WHERE A.Name LIKE @Name0a ".ToUpper();
			string order = " ORDER BY ID ASC ", desc = " ORDER BY ID DESC ";
			Assert.Equal(7, DBHelper.ConvertToInt(DBHelper.ExecuteScalar(Conn(), CommandType.Text, "SELECT COUNT(*) FROM (" + sql + ") Table1", P("Name0a", "页%"))));
			Func<int, int, object[]> page = (no, size) =>
			{
				string s = "SELECT TOP " + 3 * no + " * FROM (" + sql + ") Table1" + order;
				s = "SELECT * FROM (SELECT TOP " + size + " * FROM (" + s + ") Table2" + desc + ") Table3" + order;
				DataTable dt = DBHelper.ExecuteDataset(Conn(), CommandType.Text, s, P("Name0a", "页%")).Tables[0];
				object[] ids = new object[dt.Rows.Count];
				for (int i = 0; i < ids.Length; i++)
					ids[i] = dt.Rows[i]["ID"];
				return ids;
			};
			Assert.Equal(new object[] { 5, 6, 7 }, page(2, 3));
			Assert.Equal(new object[] { 8 }, page(3, 1));
		}

		[Fact]
		public void TSqlFormsOfTheBusinessLayer()
		{
			IDbDataParameter from = (IDbDataParameter)P("From", new DateTime(2000, 1, 1));
			from.DbType = DbType.DateTime2;
			IDbDataParameter code = (IDbDataParameter)P("Code", "abc");
			code.DbType = DbType.AnsiString;
			DataTable t = DBHelper.ExecuteDataset(Conn(), CommandType.Text,
				"SELECT TOP 1 [Name], ISNULL(Note, N'无') AS Note, Price, Created FROM [Item] WHERE Code = @Code AND Created >= @From ORDER BY ID DESC", code, from).Tables[0];
			Assert.Equal(new object[] { "缺陷一", "无", 1.5m }, new object[] { t.Rows[0]["Name"], t.Rows[0]["Note"], t.Rows[0]["Price"] });
			Assert.InRange((DateTime)t.Rows[0]["Created"], DateTime.Now.AddHours(-1), DateTime.Now.AddMinutes(1));
			object id = DBHelper.ExecuteScalar(Conn(), CommandType.Text, "INSERT INTO Page (Name) VALUES (N'新') SELECT @@IDENTITY");
			Assert.Equal(9, DBHelper.ConvertToInt(id));
		}

		[Fact]
		public void BadSqlAndUndeclaredParameterRaiseSqlException()
		{
			Assert.Throws<SqlException>(() => DBHelper.ExecuteNonQuery(Conn(), CommandType.Text, "UPDATE NoSuchTable SET A = 1"));
			SqlException e = Assert.Throws<SqlException>(() => DBHelper.ExecuteScalar(Conn(), CommandType.Text, "SELECT ID FROM Page WHERE ID = @Id", P("Other", 1)));
			Assert.Equal(137, e.Number);
			Assert.Equal(1, DBHelper.ConvertToInt(DBHelper.ExecuteScalar(Conn(), CommandType.Text, "SELECT COUNT(*) FROM Page WHERE Name = @Name", P("Name", "页1"))));
		}
	}
}
