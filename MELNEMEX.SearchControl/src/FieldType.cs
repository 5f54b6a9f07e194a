using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using MireRel.Common.WebPager;
using MireRel.Common.DataAccess;

namespace MELNEMEX.SearchControl
{
    /// <summary>
    /// Chooses how the entered text is converted before binding: String stays text, Numeric becomes
    /// decimal, DateTime becomes DateTime, Boolean becomes bool.
    /// </summary>
    [Serializable]
    public enum FieldType
    {
        /// <summary>
        /// 字符串类型
        /// </summary>
        String = 1,
        /// <summary>
        /// 数字类型
        /// 整数，小数点的都算
        /// </summary>
        Numeric = 2,
        /// <summary>
        /// 日期时间类型
        /// </summary>
        DateTime = 3,
        /// <summary>
        /// bool 布尔类型
        /// </summary>
        Boolean = 4
    }
}
