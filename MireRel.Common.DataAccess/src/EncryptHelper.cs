using System;
using System.Text;

namespace MireRel.Common.Encrypt
{
	/// <summary>
	/// 编码帮助类
	/// </summary>
	public sealed class EncryptHelper
	{
		/// <summary>
		/// 将 Base64 文本解码为字符串
		/// </summary>
		/// <param name="text">Base64 文本</param>
		/// <returns>解码后的字符串</returns>
		public static string DecodeBase64(string text)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(text));
		}
	}
}
