/*
 * Runs DBHelper against a live server process. StandInFixture starts it once for the test class on
 * the port taken from the DataAccess connection string, with a temporary database file initialised
 * from TestSchema.sql. After the tests it kills the process and deletes the file. Each call opens
 * a new connection through Conn and builds parameters with P.
 */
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
		/// <summary>
		/// Created empty by GetTempFileName, passed to the process as its database, and deleted in
		/// Dispose.
		/// </summary>
		readonly string m_Db = Path.GetTempFileName();

		public StandInFixture()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			// The data source must be written as host,port; the part after the comma is used as
			// the port.
			string port = new SqlConnectionStringBuilder(DBHelper.ReadConnectionString("DataAccess")).DataSource.Split(',')[1];
			string exe = Path.Combine(dir, "../../../../stubs/SqlServer/bin/Debug/SqlServerStandIn.exe");
			m_Process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" --port {1} --db \"{2}\" --init \"{3}\"", exe, port, m_Db, Path.Combine(dir, "TestSchema.sql")))
				{ UseShellExecute = false, RedirectStandardOutput = true });
			// The first line on standard output is taken as the ready signal; null means the
			// process ended without writing anything.
			if (m_Process.StandardOutput.ReadLine() == null)
				throw new Exception("The SQL Server stand-in did not start.");
		}

		public void Dispose()
		{
			m_Process.Kill();
			// Waits for the process to exit so it no longer holds the database file when the file
			// is deleted.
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

		/// <summary>
		/// On the column kinds of BugMIS.sql, with a row added as BaseBLL adds one
		/// </summary>
		[Fact]
		public void ScalarReaderNonQueryAndDatasetWithParameters()
		{
			DateTime created = new DateTime(2024, 5, 6, 7, 8, 9);
			int id = DBHelper.ConvertToInt(DBHelper.ExecuteScalar(Conn(), CommandType.Text,
				"INSERT INTO Item (Name, Note, CreateTime) VALUES (@Name, @Note, @CreateTime); SELECT @@IDENTITY",
				P("Name", "缺陷二"), P("Note", null), P("CreateTime", created)));
			// The schema is expected to hold one row (缺陷一), so the new row gets ID 2 and the LIKE
			// query below returns both rows.
			Assert.Equal(2, id);
			using (IDataReader r = DBHelper.ExecuteReader(Conn(), CommandType.Text, "SELECT * FROM Item WHERE ID = @ID", P("ID", id)))
			{
				Assert.True(r.Read());
				// The null Note parameter reads back as DBNull, and the DateTime reads back to the
				// second.
				Assert.Equal(new object[] { id, "缺陷二", DBNull.Value, created }, new object[] { r["ID"], r["Name"], r["Note"], r["CreateTime"] });
				Assert.False(r.Read());
			}
			// A 5000-character parameter checks that long text is stored whole, read back below by
			// its length.
			Assert.Equal(1, DBHelper.ExecuteNonQuery(Conn(), CommandType.Text, "UPDATE Item SET Note = @Note WHERE ID = @ID", P("Note", new string('长', 5000)), P("ID", id)));
			DataTable t = DBHelper.ExecuteDataset(Conn(), CommandType.Text, "SELECT Name, Note FROM Item WHERE Name LIKE @Name ORDER BY ID", P("Name", "缺陷%")).Tables[0];
			Assert.Equal(2, t.Rows.Count);
			Assert.Equal("缺陷一", t.Rows[0]["Name"]);
			Assert.Equal(5000, ((string)t.Rows[1]["Note"]).Length);
		}

		[Fact]
		public void ReaderErrorReachesCallerAndClosesTheConnectionItOpened()
		{
			IDbConnection c = Conn();
			Assert.Throws<SqlException>(() => DBHelper.ExecuteReader(c, CommandType.Text, "SELECT ID FROM NoSuchTable"));
			// The connection that ExecuteReader opened is closed again when the query fails.
			Assert.Equal(ConnectionState.Closed, c.State);
		}
	}
}
