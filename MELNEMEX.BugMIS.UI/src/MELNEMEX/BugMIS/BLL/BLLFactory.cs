/*
 * Holds one shared instance of each business class T, made once per closed type by the static
 * field initializer and returned to every caller.
 */
namespace MELNEMEX.BugMIS.BLL
{
    /// <summary>
    /// 业务类工厂，每个业务类只有一个实例
    /// </summary>
    public class BLLFactory<T> where T : new()
    {
        private static readonly T instance = new T();

        /// <summary>
        /// 业务类的实例
        /// </summary>
        public static T Instance
        {
            get { return instance; }
        }
    }
}
