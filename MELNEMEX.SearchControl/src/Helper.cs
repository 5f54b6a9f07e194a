/*
 * Helpers that turn search inputs into SQL. GetParameterSql writes one condition on alias A whose
 * parameter name joins the prefix, field name and guid. GetKeyword converts the raw text into the
 * typed value bound to that parameter. TrimSql drops a trailing OR or AND from the joined
 * conditions, wraps the inner query as A and appends ordering. DoJs emits a startup script, and
 * IsNullOrEmpty treats whitespace-only text as empty.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using MireRel.Common.DataAccess;

namespace MELNEMEX.SearchControl
{
    class Helper
    {
        /// <summary>
        ///  输出一段javascript
        /// </summary>
        public static void DoJs(Page page, string js)
        {
            // Every call uses the same key, so within one request only the first script registered
            // under it is emitted.
            page.RegisterStartupScript("alert", "<script type=\"text/javascript\">" + js + "</script>");
        }

        /// <summary>
        /// 根据字段类型，返回相应类型的值
        /// </summary>
        /// <param name="fieldType">字段类型</param>
        /// <param name="keyword">要转型的关键字</param>
        /// <param name="sqlOperator">操作符</param>
        /// <returns></returns>
        public static object GetKeyword(FieldType fieldType, string keyword, SqlOperator sqlOperator)
        {
            // An unlisted FieldType leaves the result null.
            object result = null;
            switch (fieldType)
            {
                case FieldType.String:
                    if (sqlOperator == SqlOperator.Like || sqlOperator == SqlOperator.NotLike)
                    {
                        // Like and NotLike match anywhere in the text, so "abc" becomes "%abc%".
                        result = string.Format("%{0}%", keyword);
                    }
                    else if (sqlOperator == SqlOperator.StartAt)
                    {
                        // A prefix match: "abc" becomes "abc%".
                        result = keyword + "%";
                    }
                    else
                    {
                        result = keyword;
                    }
                    break;
                case FieldType.Numeric:
                    // Text that is not a number makes this throw a FormatException.
                    result = Convert.ToDecimal(keyword);
                    break;
                case FieldType.DateTime:
                    result = Convert.ToDateTime(keyword);
                    break;
                case FieldType.Boolean:
                    // Any text other than "0" is true, including an empty string.
                    result = keyword != "0";
                    break;
            }
            return result;
        }

        /// <summary>
        /// 获取当前字段的SQL条件语句
        /// 返回值如： A.UserName  LIKE :UserName
        /// </summary>
        /// <param name="operatorType"></param>
        /// <param name="fieldName"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static string GetParameterSql(SqlOperator operatorType, string fieldName, string guid)
        {
            // An operator with no case here returns an empty string.
            string result = string.Empty;
            string prefix = DBHelper.ParameterPrefix;
            // If the prefix is ":", field UserName with guid "x1" gives the parameter
            // ":UserNamex1", and the same name must be used when binding the value.
            string parameter = prefix + fieldName + guid;
            switch (operatorType)
            {
                case SqlOperator.Equal:
                    result = string.Format("A.{0} = {1}", fieldName, parameter);
                    break;
                case SqlOperator.NotEqual:
                    result = string.Format("A.{0} <> {1}", fieldName, parameter);
                    break;
                case SqlOperator.MoreThan:
                    result = string.Format("A.{0} > {1}", fieldName, parameter);
                    break;
                case SqlOperator.MoreThanOrEqual:
                    result = string.Format("A.{0} >= {1}", fieldName, parameter);
                    break;
                case SqlOperator.LessThan:
                    result = string.Format("A.{0} < {1}", fieldName, parameter);
                    break;
                case SqlOperator.LessThanOrEqual:
                    result = string.Format("A.{0} <= {1}", fieldName, parameter);
                    break;
                // StartAt and Like render the same LIKE; they differ only in the pattern that
                // GetKeyword builds.
                case SqlOperator.StartAt:
                    result = string.Format("A.{0} LIKE {1}", fieldName, parameter);
                    break;
                case SqlOperator.Like:
                    result = string.Format("A.{0} LIKE {1}", fieldName, parameter);
                    break;
                case SqlOperator.NotLike:
                    result = string.Format("A.{0} NOT LIKE {1}", fieldName, parameter);
                    break;
                // There is no parameter placeholder here, so no value from GetKeyword is
                // referenced.
                case SqlOperator.IsNull:
                    result = string.Format("A.{0} IS NULL ", fieldName);
                    break;
                case SqlOperator.IsNotNull:
                    result = string.Format("A.{0} IS NOT NULL ", fieldName);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns true for null, empty or whitespace-only text.
        /// </summary>
        public static bool IsNullOrEmpty(string str)
        {
            bool result = true;
            if (str != null && str.Trim() != string.Empty)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 更改SQL
        /// 1.AND OR 的处理
        /// 2.排序语句的添加
        /// </summary>
        /// <param name="outSQL"></param>
        /// <param name="inSQL"></param>
        /// <param name="orderFieldName"></param>
        /// <param name="sortAscend"></param>
        /// <returns></returns>
        public static string TrimSql(string outSQL, string inSQL, string orderFieldName, bool sortAscend)
        {
            // The input is trimmed first so that the suffix checks below look at the real last
            // words.
            outSQL = outSQL.Trim();
            inSQL = inSQL.Trim();

            if (outSQL != string.Empty)
            {
                // Remove(0, Length - 2) keeps only the last two characters; for example, "A.X =
                // :p1 OR" ends in "OR" and is cut to "A.X = :p1 ".
                if (outSQL.Remove(0, outSQL.Length - 2) == "OR")
                {
                    outSQL = outSQL.Substring(0, outSQL.Length - 2); 
                }
                // The AND check runs on the string as it is after the OR step; for example, "A.X =
                // :p1 AND" becomes "A.X = :p1 ".
                if (outSQL.Remove(0, outSQL.Length - 3) == "AND")
                {
                    outSQL = outSQL.Substring(0, outSQL.Length - 3);
                }
                // The inner query becomes a derived table aliased A, which matches the "A." column
                // prefix that GetParameterSql writes.
                outSQL = "SELECT * FROM (" + inSQL + ")A WHERE " + " " + outSQL;
            }
            else
            {
                // With no conditions, the inner query is returned without a wrapper.
                outSQL = inSQL; 
            }

            if (!IsNullOrEmpty(orderFieldName))
            {
                // The order field is appended as given; sortAscend picks ASC, otherwise DESC.
                outSQL += string.Format(" ORDER BY {0}", orderFieldName);
                outSQL += sortAscend ? " ASC " : " DESC ";
            }

            return outSQL;
        }
    }
}
