/*
 * Splits a paging query at its last ORDER BY, counts its rows, and fetches single pages with
 * nested queries. ParseSQL must run before GetPageData, because it stores the query body, the
 * ORDER BY clause and its reversed form in the owning Pager's ViewState, and GetPageData reads
 * them back. Both methods run on the Pager's connection with its filter parameters.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using MireRel.Common.DataAccess;
namespace MireRel.Common.WebPager
{
	/// <summary>
	/// SQL 语句解析执行类。该类用于SQL语句的处理，包括SQL语句的排序的分析，分页时调用SQL语句查询等功能。
	/// </summary>
	internal class SQLParser
	{
		#region class fields
		/// <summary>
		/// 控件指针。
		/// </summary>
		private Pager m_Pager;
		#endregion //class fields

		#region class functions
		/// <summary>
		/// SQLParser构造函数。
		/// </summary>
		/// <param name="p_Pager">控件指针。</param>
		public SQLParser(Pager p_Pager)
		{
			// Every query takes its settings, stored state and parameters from this Pager.
			this.m_Pager = p_Pager;
		}

		/// <summary>
		/// 返回p_PageNo页数据。
		/// </summary>
		/// <param name="p_PageNo">需要返回数据的页页号。</param>
		/// <returns>需要返回的数据。</returns>
		public DataTable GetPageData(int p_PageNo)
		{
			int recordsInPage = this.m_Pager.PageRecords;
			string tempSql = "";
			if (DBHelper.DatabaseType == DatabaseTypes.SqlServer)
			{
				// Takes the first page × size rows in order; for page 1 this is the whole query.
				tempSql = "SELECT TOP "+recordsInPage*p_PageNo+" * FROM (" +this.SQLString+ ") Table1"+this.OrderString;

				if (p_PageNo > 1)
				{
					// Rows on the requested page: size 10, page 3 and 25 records give min(25, 30)
					// − 20 = 5.
					recordsInPage = Math.Min(m_Pager.TotalRecords, recordsInPage * p_PageNo) - recordsInPage * (p_PageNo - 1);
					// The reversed order picks those last rows, and the outer query restores the
					// original order, so the example above yields rows 21 to 25.
					tempSql = "SELECT TOP "+recordsInPage+" * FROM (" +tempSql+ ") Table2"+this.DescOrderString;
					tempSql = "SELECT * FROM (" +tempSql+ ") Table3"+this.OrderString;
				}
			}
			else
			{
				// Other databases use ROWNUM over the ordered query, with the same page
				// arithmetic.
				tempSql = "SELECT * FROM (" +this.SQLString+this.OrderString+ ") Table1 WHERE ROWNUM <= " +recordsInPage*p_PageNo;

				if (p_PageNo > 1)
				{
					recordsInPage = Math.Min(this.m_Pager.TotalRecords, recordsInPage*p_PageNo) - recordsInPage*(p_PageNo-1);
					// The reversed order sits inside the subquery, and the original ORDER BY is
					// appended after the ROWNUM filter.
					tempSql = "SELECT * FROM (" +tempSql+DescOrderString+ ") Table2 WHERE ROWNUM <= "+recordsInPage+OrderString;
				}
			}
			// The first table of the result holds the page.
			return DBHelper.ExecuteDataset(DBHelper.GetConnection(this.m_Pager.ConnectionString), CommandType.Text, tempSql ,this.m_Pager.FilterParameters).Tables[0];
		}
		/// <summary>
		/// 分析SQL语句中的排序，得到SQLString和OrderString。OrderString是ORDER BY字段，SQLString是去掉ORDER BY 字段后的SQL语句。
		/// </summary>
		/// <param name="p_SQLString">传入的分页查询SQL语句。</param>
		/// <returns>查询的记录总数。</returns>
		public int ParseSQL(string p_SQLString)
		{
			// The statement is upper-cased to find ORDER BY and reverse its columns; the part before
			// it runs as given, so its string literals keep their case.
			string tempSql = p_SQLString.ToUpper();
			// The match keeps its leading space, so the stored clause can be appended directly
			// after a table alias.
			int orderByIndex = tempSql.LastIndexOf(" ORDER BY");
			if (orderByIndex < 0)
			{
				throw new Exception("SQL 语句没有排序字段！");
			}
			string strOrder = tempSql.Substring(orderByIndex);
			this.OrderString = strOrder;
			// Columns are split on commas; the first part still carries ORDER BY.
			string[] strTemp = strOrder.Split(new char[] { ',' });
			
			int partCount = strTemp.Length;
			string strDescOrder = "";
			// Each column's direction is flipped, and a column with no direction gets DESC: "
			// ORDER BY NAME, ID DESC" becomes " ORDER BY NAME DESC, ID ASC".
			for (int i = 0; i < partCount; i++)
			{
				// Only a direction that ends the part counts, so a column such as DESCRIPTION stays.
				if (Regex.IsMatch(strTemp[i], " ASC\\s*$"))
				{
					strDescOrder = strDescOrder + Regex.Replace(strTemp[i], " ASC\\s*$", " DESC");
				}
				else if (Regex.IsMatch(strTemp[i], " DESC\\s*$"))
				{
					strDescOrder = strDescOrder + Regex.Replace(strTemp[i], " DESC\\s*$", " ASC");
				}
				else
				{
					strDescOrder = strDescOrder + strTemp[i] + " DESC";
				}
				if (i < (partCount - 1))
				{
					strDescOrder = strDescOrder + ",";
				}
			}
			this.DescOrderString = strDescOrder;

			// The body is cut from the original string at the index found in the upper-case copy.
			tempSql = p_SQLString.Substring(0, orderByIndex);

			// The count wraps the body as a derived table and binds the same filter parameters as
			// the page queries.
			int recordCount = DBHelper.ConvertToInt(DBHelper.ExecuteScalar(DBHelper.GetConnection(this.m_Pager.ConnectionString), CommandType.Text, "SELECT COUNT(*) FROM (" + tempSql + ") Table1",m_Pager.FilterParameters));
			this.SQLString = tempSql;
			return recordCount;
		}

		#endregion //class functions

		#region class properties
		/// <summary>
		/// 控件对象中存储的降序排列SQL语句。
		/// </summary>
		private string DescOrderString
		{
			// This value and the two below are kept in the Pager's ViewState, so they survive
			// postbacks after the parser object is gone.
			get
			{
				return (string) this.m_Pager.GetKeyValue("DescOrderString");
			}
			set
			{
				this.m_Pager.SetKeyValue("DescOrderString", value);
			}
		}
		/// <summary>
		/// 控件对象中存储的排序字段。
		/// </summary>
		private string OrderString
		{
			get
			{
				return (string) this.m_Pager.GetKeyValue("OrderString");
			}
			set
			{
				this.m_Pager.SetKeyValue("OrderString", value);
			}
		}
		/// <summary>
		/// 控件对象中存储的SQL语句。
		/// </summary>
		private string SQLString
		{
			get
			{
				return (string) this.m_Pager.GetKeyValue("SQLString");
			}
			set
			{
				this.m_Pager.SetKeyValue("SQLString", value);
			}
		}
		#endregion //class properties
	}
}
