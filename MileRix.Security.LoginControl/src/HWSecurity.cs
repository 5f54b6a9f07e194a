/*
 * Calls the permission system's web service over SOAP. The constructor takes the endpoint from the
 * "HWSecurity" app setting. Each method passes its arguments in declared order to Invoke under its
 * own SOAP action, then casts the first element of the reply to its return type. Five of the nine
 * calls take an identity string, the same value SecurityHelper reads from the session.
 */
using System.Web.Configuration;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace MileRix.Security.LoginControl
{
	/// <summary>
	/// 权限系统Web服务（站点的WebServices/Security.asmx）的SOAP客户端，地址取自appSetting "HWSecurity"
	/// </summary>
	[WebServiceBinding(Name = "SecuritySoap", Namespace = "http://tempuri.org/")]
	public class HWSecurity : SoapHttpClientProtocol
	{
		public HWSecurity()
		{
			Url = WebConfigurationManager.AppSettings["HWSecurity"];
		}

		[SoapDocumentMethod("http://tempuri.org/VerifyUser")]
		public string VerifyUser(string userName, string userPassword, string serialNumber, string typeID)
		{
			// Invoke finds this method's SOAP description by the name it is given, so the string
			// must equal the C# method name. The array it returns holds the return value at index
			// 0, followed by any out parameters; there are none here.
			return (string)Invoke("VerifyUser", new object[] { userName, userPassword, serialNumber, typeID })[0];
		}

		[SoapDocumentMethod("http://tempuri.org/VerifyUserByID")]
		public string VerifyUserByID(string sessionID)
		{
			return (string)Invoke("VerifyUserByID", new object[] { sessionID })[0];
		}

		[SoapDocumentMethod("http://tempuri.org/ModifyPassword")]
		public bool ModifyPassword(string identity, string userPassword)
		{
			return (bool)Invoke("ModifyPassword", new object[] { identity, userPassword })[0];
		}

		[SoapDocumentMethod("http://tempuri.org/GetOU")]
		public OUInfo GetOU(string identity, int ouID)
		{
			return (OUInfo)Invoke("GetOU", new object[] { identity, ouID })[0];
		}

		[SoapDocumentMethod("http://tempuri.org/GetOUs")]
		public OUInfo[] GetOUs()
		{
			return (OUInfo[])Invoke("GetOUs", new object[0])[0];
		}

		[SoapDocumentMethod("http://tempuri.org/GetOUByUser")]
		public OUInfo[] GetOUByUser(string userName)
		{
			return (OUInfo[])Invoke("GetOUByUser", new object[] { userName })[0];
		}

		[SoapDocumentMethod("http://tempuri.org/GetSimpleUsers")]
		public SimpleUserInfo[] GetSimpleUsers(string identity)
		{
			return (SimpleUserInfo[])Invoke("GetSimpleUsers", new object[] { identity })[0];
		}

		[SoapDocumentMethod("http://tempuri.org/GetUserFunctions")]
		public FunctionInfo[] GetUserFunctions(string identity, string typeID)
		{
			return (FunctionInfo[])Invoke("GetUserFunctions", new object[] { identity, typeID })[0];
		}

		[SoapDocumentMethod("http://tempuri.org/GetUserInfo")]
		public UserInfo GetUserInfo(string identity)
		{
			return (UserInfo)Invoke("GetUserInfo", new object[] { identity })[0];
		}
	}
}
