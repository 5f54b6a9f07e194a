/*
 * Implements AdoHelper for SQL Server through System.Data.SqlClient. Parameters get an "@" prefix
 * and keywords are wrapped in square brackets.
 */
using System.Data ;
using System.Data.SqlClient ;

namespace MireRel.Common.DataAccess
{
    class SqlServer : AdoHelper
    {
        private const string conParameterPrefix = "@";
		
		internal SqlServer() { }
		
		#region SubClass Implements
		internal override IDbConnection GetConnection(string connectionString)
		{
			return new SqlConnection(connectionString);
		}
		
		internal override IDbCommand CreateCommand(IDbConnection connection,IDbTransaction trans,CommandType commandType,string commandText)
		{
			// The connection must be a SqlConnection, and a transaction passed in must be a
			// SqlTransaction, or the casts throw.
			SqlCommand cmd = (SqlCommand)connection.CreateCommand();
			cmd.Connection = (SqlConnection)connection;
			if(trans!=null)
			{
				cmd.Transaction = (SqlTransaction)trans;
			}
			cmd.CommandType = commandType;
			cmd.CommandText = commandText;
			return cmd;
		}
		
		internal override IDbDataAdapter CreateDataAdapter()
		{
			return new SqlDataAdapter();
		}
		
		internal override IDataParameter CreateParameter(string parameterName,object parameterValue)
		{
			// The prefix is added to the bare name, so "Id" becomes "@Id", and the value's type
			// sets the parameter type.
			return new SqlParameter(conParameterPrefix + parameterName, parameterValue);
		}
		
		internal override string GetParameterPrefix()
		{
			return conParameterPrefix;
		}
		
		internal override string WrapKeyWord(string keyWord)
		{
			// For example, Order becomes [Order], so a reserved word can be used as a column name.
			return "["+keyWord+"]";
		}
		#endregion
	}
}
