/*
 * Checks DBHelper helpers that need no database: reading a named connection string and turning
 * DBNull into a default value for each type.
 */
using System;
using System.Data;
using MireRel.Common.DataAccess;
using Xunit;

namespace DataAccess.Tests
{
	public class DBHelperSettingTests
	{
		[Fact]
		public void ReadConnectionStringDecodesBase64AndMissingKeyIsEmpty()
		{
			Assert.Equal("Data Source=127.0.0.1", DBHelper.ReadConnectionString("TestConnection"));
			// A missing key gives an empty string, not an exception.
			Assert.Equal("", DBHelper.ReadConnectionString("NoSuchKey"));
		}

		[Fact]
		public void CheckDBNullGivesTypeShapedDefaults()
		{
			Assert.Equal("", DBHelper.CheckDBNull(DBNull.Value, DbType.String));
			Assert.Equal(0, DBHelper.CheckDBNull(DBNull.Value, DbType.Int32));
			// A Binary DBNull becomes a one-element zero byte array, not an empty array.
			Assert.Equal(new byte[1], DBHelper.CheckDBNull(DBNull.Value, DbType.Binary));
			Assert.Equal(5, DBHelper.CheckDBNull(5, DbType.Int32));
			Assert.Equal(0, DBHelper.ConvertToInt(DBNull.Value));
			Assert.Equal(12, DBHelper.ConvertToInt("12"));
		}
	}
}
