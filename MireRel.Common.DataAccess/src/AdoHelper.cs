/*
 * Provides an abstract base for database access, where each provider subclass supplies
 * connections, commands, data adapters, parameters, a parameter prefix and keyword quoting, and
 * the base class runs scalar, reader, non-query and DataSet commands on top of them. CreateHelper
 * picks the subclass from a DatabaseTypes value. Each execute kind has a connection overload and a
 * transaction overload, and both feed one private method. That method opens the connection if it
 * is closed, builds the command through CreateCommand and adds parameters through
 * AttachParameters. It closes the connection only when it was the one that opened it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OracleClient;

namespace MireRel.Common.DataAccess
{
	/// <summary>
	/// AdoHelper 数据操作类抽象基类
	/// </summary>
	abstract class AdoHelper
	{
		#region SubClass Should Override

		/// <summary>
		/// 创建连接
		/// </summary>
		/// <param name="connectionString"></param>
		/// <returns></returns>
		internal abstract IDbConnection GetConnection(string connectionString);

		/// <summary>
		/// 创建 dbcommand 对象
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="commandType"></param>
		/// <param name="commandText"></param>
		/// <returns></returns>
		internal abstract IDbCommand CreateCommand(IDbConnection connection, IDbTransaction trans, CommandType commandType, string commandText);

		/// <summary>
		/// 创建 da 对象
		/// </summary>
		/// <returns></returns>
		internal abstract IDbDataAdapter CreateDataAdapter();

		/// <summary>
		/// 创建参数
		/// </summary>
		/// <param name="parameterName"></param>
		/// <param name="parameterValue"></param>
		/// <returns></returns>
		internal abstract IDataParameter CreateParameter(string parameterName, object parameterValue);

		/// <summary>
		/// 获取参数前静态
		/// </summary>
		/// <returns></returns>
		internal abstract string GetParameterPrefix();

		/// <summary>
		/// 将关键字包装起来使用，以免关键字跟字段冲突
		/// </summary>
		/// <param name="keyWord"></param>
		/// <returns></returns>
		internal abstract string WrapKeyWord(string keyWord);

		#endregion

		#region Normal

		/// <summary>
		/// 根据数据库类型创建相应的对象
		/// </summary>
		/// <param name="dataBaseType"></param>
		/// <returns></returns>
		internal static AdoHelper CreateHelper(DatabaseTypes dataBaseType)
		{
			AdoHelper helper=null;
			// Only Oracle gets OracleServer. Any other value, including OldDb and Odbc, falls to
			// the default and gets SqlServer.
			switch (dataBaseType)
			{
				case DatabaseTypes.Oracle:
					helper = new OracleServer();
					break;
				default:
					helper = new SqlServer();
					break;
			}
			return helper;
		}

		internal virtual object ExecuteScalar(IDbConnection connection, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			return ExecuteScalar(connection, null, commandType, commandText, commandParameters);
		}

		/// <summary>
		/// The command runs on the transaction's own connection, and that transaction is passed to
		/// CreateCommand so the command joins it.
		/// </summary>
		internal virtual object ExecuteScalar(IDbTransaction trans, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			return ExecuteScalar(trans.Connection, trans, commandType, commandText, commandParameters);
		}

		private object ExecuteScalar(IDbConnection connection, IDbTransaction trans, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			// isAutoClose records whether this call opened the connection. A connection the caller
			// opened, such as one carrying a transaction, is left open afterwards.
			bool isAutoClose = false;
			if (connection.State != ConnectionState.Open)
			{
				connection.Open();
				isAutoClose = true;
			}

			IDbCommand cmd = null;
			object retValue = null;
			try
			{
				cmd = CreateCommand(connection,trans,commandType, commandText);
				AttachParameters(cmd, commandParameters);
				retValue = cmd.ExecuteScalar();
				cmd.Dispose();
			}
			finally
			{
				// Closing inside finally means a connection opened here is closed even when the
				// command throws.
				if (isAutoClose)
					connection.Close();
			}

			return retValue;
		}

		internal virtual IDataReader ExecuteReader(IDbConnection connection, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			return ExecuteReader(connection, null, commandType, commandText, commandParameters);
		}

		internal virtual IDataReader ExecuteReader(IDbTransaction trans, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			return ExecuteReader(trans.Connection, trans, commandType, commandText, commandParameters);
		}

		private IDataReader ExecuteReader(IDbConnection connection, IDbTransaction trans, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			bool isAutoClose = false;
			if (connection.State != ConnectionState.Open)
			{
				connection.Open();
				isAutoClose = true;
			}
			IDbCommand cmd = null;
			IDataReader retValue = null;
			try
			{
				cmd = CreateCommand(connection,trans,commandType, commandText);
				AttachParameters(cmd, commandParameters);
				// For a connection opened here, CloseConnection hands closing to the reader, so
				// the connection closes when the caller closes the reader. A connection the caller
				// opened stays open.
				if (isAutoClose)
					retValue = cmd.ExecuteReader(CommandBehavior.CloseConnection);
				else
					retValue = cmd.ExecuteReader();
				cmd.Dispose();
			}
			catch
			{
				// There is no finally here because on success the reader still needs the
				// connection. Only on failure is a connection opened here closed, and then the
				// exception is rethrown.
				if (isAutoClose)
					connection.Close();
				throw;
			}

			return retValue;
		}

		internal virtual int ExecuteNonQuery(IDbConnection connection, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			return ExecuteNonQuery(connection, null, commandType, commandText, commandParameters);
		}

		internal virtual int ExecuteNonQuery(IDbTransaction trans, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			return ExecuteNonQuery(trans.Connection, trans, commandType, commandText, commandParameters);
		}

		
		private int ExecuteNonQuery(IDbConnection connection, IDbTransaction trans, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			bool isAutoClose = false;
			if (connection.State != ConnectionState.Open)
			{
				connection.Open();
				isAutoClose = true;
			}
			IDbCommand cmd = null;
			int retValue = 0;
			try
			{
				cmd = CreateCommand(connection,trans,commandType, commandText);
				AttachParameters(cmd, commandParameters);

				// The result is the affected-row count that the provider reports for the command.
				retValue = cmd.ExecuteNonQuery();

				cmd.Dispose();
			}
			finally
			{
				if (isAutoClose)
					connection.Close();
			}

			return retValue;
		}

		internal virtual DataSet ExecuteDataset(IDbConnection connection, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			return ExecuteDataset(connection, null, commandType, commandText, commandParameters);
		}

		internal virtual DataSet ExecuteDataset(IDbTransaction trans, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			return ExecuteDataset(trans.Connection, trans, commandType, commandText, commandParameters);
		}
		
		private DataSet ExecuteDataset(IDbConnection connection, IDbTransaction trans, CommandType commandType, string commandText, params IDataParameter[] commandParameters)
		{
			bool isAutoClose = false;
			if (connection.State != ConnectionState.Open)
			{
				connection.Open();
				isAutoClose = true;
			}

			// The adapter is created outside the try block. The finally block disposes it after
			// Fill, whether Fill succeeds or fails.
			IDbDataAdapter adapter = CreateDataAdapter();
			IDbCommand cmd = null;
			DataSet ds = new DataSet();
			try
			{
				cmd = CreateCommand(connection,trans,commandType, commandText);
				AttachParameters(cmd, commandParameters);
				adapter.SelectCommand = cmd;
				// Fill runs SelectCommand on the already opened connection and adds a table to ds
				// for each result set returned.
				adapter.Fill(ds);
				cmd.Dispose();
			}
			finally
			{
				if (isAutoClose)
					connection.Close();
				// IDbDataAdapter does not extend IDisposable, so the adapter is disposed only when
				// the concrete type implements it.
				if (adapter is IDisposable)
					((IDisposable)adapter).Dispose();
			}

			return ds;
		}

		/// <summary>
		/// 从 commandParameters 数组中将参数加到 command 中
		/// </summary>
		/// <param name="command">执行命令</param>
		/// <param name="commandParameters">参数</param>
		protected virtual void AttachParameters(IDbCommand command, params IDataParameter[] commandParameters)
		{
			// A null array attaches nothing. A params call with no arguments passes an empty
			// array, so the loop simply does not run.
			if (commandParameters == null)
				return;

			if (command == null) throw new ArgumentNullException("command");
			if (commandParameters != null)
			{
				foreach (IDataParameter p in commandParameters)
				{
					// Null entries in the array are skipped rather than added.
					if (p != null)
					{
						// An Input or InputOutput parameter with a null Value gets DBNull.Value,
						// which the provider sends as a database NULL. Output and ReturnValue
						// parameters keep their values.
						if ((p.Direction == ParameterDirection.InputOutput || p.Direction == ParameterDirection.Input) && (p.Value == null))
						{
							p.Value = DBNull.Value;
						}
						command.Parameters.Add(p);
					}
				}
			}
		}
		#endregion
	}
}
