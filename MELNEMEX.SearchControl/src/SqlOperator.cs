using System;

namespace MELNEMEX.SearchControl
{
    [Serializable]
    public enum SqlOperator
    {
        /// <summary>
        /// 字段等于某值
        /// </summary>
        Equal,
        /// <summary>
        /// 字段不等于某值
        /// </summary>
        NotEqual,
        /// <summary>
        /// 字段大于某值
        /// </summary>
        MoreThan,
        /// <summary>
        /// 字段大于或等于某值
        /// </summary>
        MoreThanOrEqual,
        /// <summary>
        /// 字段小于某值
        /// </summary>
        LessThan,
        /// <summary>
        /// 字段小于或等于某值
        /// </summary>
        LessThanOrEqual,
        /// <summary>
        /// 表达式:Like 'value%'
        /// </summary>
        StartAt,
        /// <summary>
        /// 表达式:Like '%value%'
        /// </summary>
        Like,
        /// <summary>
        /// 表达式:Not Like '%value%'
        /// </summary>
        NotLike,
        /// <summary>
        /// 表达式:Is NULL
        /// </summary>
        IsNull,
        /// <summary>
        /// 表达式:Is Not NULL
        /// </summary>
        IsNotNull
    }

    /// <summary>
    /// Raised with the new condition text after the search values change.
    /// </summary>
    public delegate void OutSQLChangedHandle(object sender, OutSQLChangedEventArgs e);
}
