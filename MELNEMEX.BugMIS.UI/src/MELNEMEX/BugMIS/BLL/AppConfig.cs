/*
 * Returns the connection string stored under an appSettings key by handing the key to
 * DBHelper.ReadConnectionString; BaseBLL calls it with DataAccess.
 */
using MireRel.Common.DataAccess;

namespace MELNEMEX.BugMIS.BLL
{
    /// <summary>
    /// 读取web.config的配置
    /// </summary>
    public class AppConfig
    {
        /// <summary>
        /// 读取连接字符串：appSettings中Base64编码的值，与DBHelper同一读法
        /// </summary>
        /// <param name="key">appSettings的键名</param>
        public string GetConnectionString(string key)
        {
            return DBHelper.ReadConnectionString(key);
        }
    }
}
