/*
 * Implements AdoHelper for Oracle through System.Data.OracleClient. It builds Oracle connections,
 * commands and adapters, names parameters with a ":" prefix and wraps keywords in double quotes.
 */
using System.Data ;
using System.Data.OracleClient ;

namespace MireRel.Common.DataAccess
{
    class OracleServer : AdoHelper
    {

        private const string conParameterPrefix = ":";

		internal OracleServer() { }
		
		#region SubClass Implements
		internal override IDbConnection GetConnection(string connectionString)
		{
			return new OracleConnection(connectionString);
		}
		
		internal override IDbCommand CreateCommand(IDbConnection connection,IDbTransaction trans,CommandType commandType,string commandText)
		{
			// The connection must be an OracleConnection, such as one from GetConnection, because
			// any other type fails this cast.
			OracleCommand cmd = (OracleCommand)connection.CreateCommand();
			cmd.Connection = (OracleConnection)connection;

			if(trans!=null)
			{
				cmd.Transaction = (OracleTransaction)trans;
			}
			cmd.CommandType = commandType;
			cmd.CommandText = commandText;
			return cmd;
		}
		
		internal override IDbDataAdapter CreateDataAdapter()
		{
			return new OracleDataAdapter();
		}
		
		internal override IDataParameter CreateParameter(string parameterName,object parameterValue)
		{
			IDataParameter parm=null;
			// A string value gets an NVarChar parameter whose size is the string's length. An
			// empty string is counted as " ", so its size is 1, but the parameter's value stays
			// the original string.
			if(parameterValue is string)
			{
				string str=(string)parameterValue;
				if(str.Length==0)
				{
					str=" ";
				}
				parm=new OracleParameter(conParameterPrefix + parameterName, OracleType.NVarChar,str.Length);
				parm.Value=parameterValue;
			}
			else
			{
                parm = new OracleParameter(conParameterPrefix + parameterName, parameterValue);
			}
			return parm;
		}
		
		internal override string GetParameterPrefix()
		{
			return conParameterPrefix;
		}
		
		internal override string WrapKeyWord(string keyWord)
		{
			// For example, LEVEL becomes "LEVEL" in double quotes.
			return "\""+keyWord+"\"";
		}
		#endregion
	}
}
