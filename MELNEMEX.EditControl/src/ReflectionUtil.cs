using System;
using System.Reflection;

namespace MELNEMEX.EditControl
{
    /// <summary>
    /// 通过反射读写实体类的公共属性
    /// </summary>
    public class ReflectionUtil
    {
        /// <summary>
        /// 读取实体的属性值，实体为空或没有该属性时返回 null
        /// </summary>
        /// <param name="obj">实体</param>
        /// <param name="name">属性名称</param>
        public static object GetProperty(object obj, string name)
        {
            PropertyInfo property = obj == null ? null : obj.GetType().GetProperty(name);
            return property == null ? null : property.GetValue(obj, null);
        }

        /// <summary>
        /// 把值转换为属性的类型后写入实体，如 "12" 或 12.0m 写入 int 属性；无法转换时抛出异常
        /// </summary>
        /// <param name="obj">实体</param>
        /// <param name="name">属性名称</param>
        /// <param name="value">值</param>
        public static void SetProperty(object obj, string name, object value)
        {
            PropertyInfo property = obj.GetType().GetProperty(name);
            property.SetValue(obj, Convert.ChangeType(value, property.PropertyType), null);
        }
    }
}
