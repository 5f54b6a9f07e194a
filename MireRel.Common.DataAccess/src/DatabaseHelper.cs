using System;
using System.Data;
using System.Configuration;
using MireRel.Common.Encrypt;

namespace MireRel.Common.DataAccess
{
	#region enum DatabaseTypes

	/// <summary>
	/// 数据库类型
	/// </summary>
	public enum DatabaseTypes
	{
		/// <summary>
		/// SqlServer 数据库
		/// </summary>
		SqlServer, 
		/// <summary>
		/// Oracle10g 数据库四层架构
		/// </summary>
		Oracle, 
		/// <summary>
		/// 老数据库
		/// </summary>
		OldDb, 
		/// <summary>
		/// Odbc
		/// </summary>
		Odbc
	}
	#endregion
	
	/// <summary>
	/// 静态数据库操作类
	/// </summary>
	public sealed class DBHelper
	{
  	
		#region Parameters
		/// <summary>
		/// 数据操作类
		/// </summary>
		private static AdoHelper m_AdoHelper=null;
  
		/// <summary>
		/// 数据库类型
		/// </summary>
		private static DatabaseTypes m_DatabaseType=DatabaseTypes.SqlServer;

		#endregion

		#region Properties

		/// <summary>
		/// 数据库类型
		/// </summary>
		public static DatabaseTypes DatabaseType
		{
			get
			{
				InitHelper();
				return m_DatabaseType;
			}
		}

		/// <summary>
		/// 参数前缀
		/// </summary>
		public static string ParameterPrefix
		{
			get
			{
				InitHelper();
				return m_AdoHelper.GetParameterPrefix();
			}
		}
		/// <summary>
		/// 初始化帮助类
		/// </summary>
		private static void InitHelper()
		{
			// Loaded lazily on first use and then fixed for the life of the process; a later
			// change to DatabaseType in config has no effect until restart.
			if(m_AdoHelper==null)
			{
				// The setting is the enum's number, not its name: 0 is SqlServer and 1 is Oracle;
				// a missing key keeps the SqlServer default.
				object objDatabaseType=ConfigurationSettings.AppSettings["DatabaseType"];
				if(objDatabaseType!=null)
				{
					// A non-numeric value makes Convert.ToInt32 throw here; an out-of-range number
					// is cast without check and then falls to the SqlServer helper.
					m_DatabaseType=(DatabaseTypes)Convert.ToInt32(objDatabaseType);
				}
				m_AdoHelper=AdoHelper.CreateHelper(m_DatabaseType);
			}		
		}
		#endregion
		#region Common

		/// <summary>
		/// 读取的连接数据库名称
		/// </summary>
		/// <param name="configKeyName"></param>
		/// <returns></returns>
		public static string ReadConnectionString(string configKeyName)
		{
			// The stored value must be Base64 text; a missing key returns an empty string instead
			// of throwing.
			object conStringObj=ConfigurationSettings.AppSettings[configKeyName];
			string conString="";
			if(conStringObj!=null)
			{
				conString=EncryptHelper.DecodeBase64(conStringObj.ToString());
			}
			return conString;
		}

		/// <summary>
		/// 使数据连接对象检测空值
		/// </summary>
		/// <param name="fieldValue">读取的值</param>
		/// <param name="dbType">数据库类型</param>
		/// <returns></returns>
		public static Object CheckDBNull(Object fieldValue, DbType dbType)
		{
			// Replaces a database NULL with a type-shaped default so callers can cast the result
			// without checking for DBNull.
			if (fieldValue == DBNull.Value)
			{
				switch (dbType)
				{
					case DbType.AnsiString:
					case DbType.String:
					case DbType.AnsiStringFixedLength:
					case DbType.StringFixedLength:
						// All string kinds become an empty string, so a NULL and an empty value
						// cannot be told apart afterwards.
						fieldValue = "";
						break;
					case DbType.DateTime:
					case DbType.Date:
					case DbType.Time:
						// A NULL date becomes the current local time, so the result changes from
						// call to call.
						fieldValue = DateTime.Now;
						break;
					case DbType.Binary:
						// A NULL binary becomes a one-byte array holding 0, not an empty array.
						Byte[] outarr = new Byte[1];
						fieldValue = outarr;
						break;
					default:	//Byte Int16 Int32 Int64 Decimal
						// Every other type, including Boolean and Guid, becomes the boxed int 0,
						// so a cast to a different type such as long or decimal fails with
						// InvalidCastException.
						fieldValue = 0;
						break;
				}
			}
			return fieldValue;
		}

		/// <summary>
		/// 转换为int
		/// </summary>
		/// <param name="fieldValue"></param>
		/// <returns></returns>
		public static int ConvertToInt(Object fieldValue)
		{
			int value=0;
			// Null and DBNull both give 0; a string such as "12" is parsed, while a value that is
			// non-numeric or outside the int range throws.
			if(fieldValue!=null && fieldValue!=DBNull.Value)
					value=Convert.ToInt32(fieldValue);
			return value;
		}
		#endregion
		#region DbParameter

		/// <summary>
		/// 创建数据库连接
		/// </summary>
		/// <param name="connectionString">连接字符串</param>
		/// <returns>返回 IDbConnection</returns>
		public static System.Data.IDbConnection GetConnection(string connectionString)
		{
			InitHelper();
			// The connection is returned unopened; the Execute methods open and close it when
			// needed.
			return m_AdoHelper.GetConnection(connectionString);
		}

		/// <summary>
		/// 创建数据库参数
		/// </summary>
		/// <param name="parameterName">参数名</param>
		/// <param name="parameterValue">参数值</param>
		/// <returns>返回 IDataParameter</returns>
		public static System.Data.IDataParameter CreateParameter(string parameterName, object parameterValue)
		{
			InitHelper();
			// Pass the name without a prefix; the provider's prefix is added, so "Id" becomes
			// "@Id" or ":Id".
			return m_AdoHelper.CreateParameter(parameterName,parameterValue);
		}

		/// <summary>
		/// 包装关键字
		/// </summary>
		/// <param name="keyWord"></param>
		/// <returns></returns>
		public static string WrapKeyWord(string keyWord)
		{
			InitHelper();
			// Quotes a name that clashes with a reserved word, as [Order] on SQL Server or "Order"
			// on Oracle.
			return m_AdoHelper.WrapKeyWord(keyWord);
		}
		#endregion
		#region Scalar

		/// <summary>
		/// 执行数据库命令,返回第一行第一列
		/// </summary>
		/// <param name="connection">数据库连接</param>
		/// <param name="commandType">存储过程类型</param>
		/// <param name="commandText">TSQL 或存储过程名</param>
		/// <param name="commandParameters">存储过程参数可以为 null</param>
		/// <returns>返回第一行第一列</returns>
		public static object ExecuteScalar(IDbConnection connection,CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			InitHelper();
			return m_AdoHelper.ExecuteScalar(connection,commandType, commandText, commandParameters);
		}

		/// <summary>
		/// 执行数据库命令,返回第一行第一列
		/// </summary>
		/// <param name="trans">数据库事务</param>
		/// <param name="commandType">存储过程类型</param>
		/// <param name="commandText">TSQL 或存储过程名</param>
		/// <param name="commandParameters">存储过程参数可以为 null</param>
		/// <returns>返回第一行第一列</returns>
		public static object ExecuteScalar(IDbTransaction trans, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			InitHelper();
			return m_AdoHelper.ExecuteScalar(trans,commandType, commandText,commandParameters);
		}
		#endregion
		#region Data Reader

		/// <summary>
		///  执行数据库命令,返回 IDataReader
		/// </summary>
		/// <param name="commandType">存储过程类型</param>
		/// <param name="commandText">TSQL 或存储过程名</param>
		/// <param name="commandParameters">存储过程参数可以为 null</param>
		/// <returns>返回 IDataReader 对象</returns>
		public static IDataReader ExecuteReader(IDbConnection connection,CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			InitHelper();
			return m_AdoHelper.ExecuteReader(connection,commandType, commandText,commandParameters);
		}

		/// <summary>
		/// 执行数据库命令,返回 IDataReader
		/// </summary>
		/// <param name="trans">数据库事务</param>
		/// <param name="commandType">存储过程类型</param>
		/// <param name="commandText">TSQL 或存储过程名</param>
		/// <param name="commandParameters">存储过程参数可以为 null</param>
		/// <returns>IDataReader 对象</returns>
		public static IDataReader ExecuteReader(IDbTransaction trans, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			InitHelper();
			return m_AdoHelper.ExecuteReader(trans,commandType, commandText,commandParameters);
		}
		#endregion
		#region Execute

		/// <summary>
		/// 执行数据库命令,返回影响行数
		/// </summary>
		/// <param name="commandType">存储过程类型</param>
		/// <param name="commandText">TSQL 或存储过程名</param>
		/// <param name="commandParameters">存储过程参数 可以为 null</param>
		/// <returns>影响行数</returns>
		public static int ExecuteNonQuery(IDbConnection connection, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			InitHelper();
			return m_AdoHelper.ExecuteNonQuery(connection, commandType, commandText, commandParameters);
		}

		/// <summary>
		///  执行数据库命令,返回影响行数
		/// </summary>
		/// <param name="trans">数据库事务</param>
		/// <param name="commandType">存储过程类型</param>
		/// <param name="commandText">TSQL 或存储过程名</param>
		/// <param name="commandParameters">存储过程参数可以为 null</param>
		/// <returns>影响行数</returns>
		public static int ExecuteNonQuery(IDbTransaction trans, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			InitHelper();
			return m_AdoHelper.ExecuteNonQuery(trans, commandType, commandText, commandParameters);
		}
		#endregion
		#region DataSet
		/// <summary>
		/// 执行数据库命令,返回 DataSet
		/// </summary>
		/// <param name="commandType">存储过程类型</param>
		/// <param name="commandText">TSQL 或存储过程名</param>
		/// <param name="commandParameters">存储过程参数可以为 null</param>
		/// <returns>返回 DataSet 对象</returns>
		public static DataSet ExecuteDataset(IDbConnection connection,CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			InitHelper();
			return m_AdoHelper.ExecuteDataset(connection,commandType, commandText, commandParameters);
		}

		/// <summary>
		/// 执行数据库命令,返回 DataSet
		/// </summary>
		/// <param name="trans">数据库事务</param>
		/// <param name="commandType">存储过程类型</param>
		/// <param name="commandText">TSQL 或存储过程名</param>
		/// <param name="commandParameters">存储过程参数可以为 null</param>
		/// <returns>DataSet 对象</returns>
		public static DataSet ExecuteDataset(IDbTransaction trans, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			InitHelper();
			return m_AdoHelper.ExecuteDataset(trans, commandType, commandText, commandParameters);
		}
		#endregion

	}
}
