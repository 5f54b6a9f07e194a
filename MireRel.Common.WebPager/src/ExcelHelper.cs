/*
 * Exports a query result as a spreadsheet download. It runs the SQL once and builds one HTML table
 * whose header row and cell order follow the chosen field list. It writes that table to the
 * current response with an Excel content type and an attachment name. Earlier page output is
 * cleared first and the response is ended after, so nothing else the page renders reaches the
 * file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using MireRel.Common.DataAccess;
namespace MireRel.Common.WebPager
{
	/// <summary>
	/// 导出Excel类。把查询结果以HTML表格的形式作为Excel文件发送给浏览器。
	/// </summary>
	internal class ExcelHelper
	{
		/// <summary>
		/// 执行查询并把全部记录导出为Excel下载。列取自表格中可见的绑定列（标题为列的表头），
		/// 表格没有绑定列时导出查询的全部列。
		/// </summary>
		/// <param name="grid">显示数据的表格。</param>
		/// <param name="connectionString">数据库连接字符串。</param>
		/// <param name="sql">查询SQL语句。</param>
		/// <param name="parameters">查询参数。</param>
		public static void ExportExcel(DataGrid grid, string connectionString, string sql, IDataParameter[] parameters)
		{
			DataTable dt = DBHelper.ExecuteDataset(DBHelper.GetConnection(connectionString), CommandType.Text, sql, parameters).Tables[0];
			StringBuilder sb = new StringBuilder("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"></head><body><table border=\"1\"><tr>");
			List<string> fields = new List<string>();
			foreach (DataGridColumn column in grid.Columns)
			{
				BoundColumn bound = column as BoundColumn;
				// A bound column counts only when it is visible and present in the query result,
				// so a DataField the query does not return is skipped instead of failing at
				// row[name] below.
				if (bound != null && bound.Visible && dt.Columns.Contains(bound.DataField))
				{
					sb.AppendFormat("<th>{0}</th>", HttpUtility.HtmlEncode(bound.HeaderText));
					fields.Add(bound.DataField);
				}
			}
			// Reached when no column qualified, for example a grid with only template columns:
			// every query column is then exported, headed by its column name.
			if (fields.Count == 0)
			{
				foreach (DataColumn column in dt.Columns)
				{
					sb.AppendFormat("<th>{0}</th>", HttpUtility.HtmlEncode(column.ColumnName));
					fields.Add(column.ColumnName);
				}
			}
			sb.Append("</tr>");
			foreach (DataRow row in dt.Rows)
			{
				sb.Append("<tr>");
				foreach (string name in fields)
				{
					// Convert.ToString turns DBNull into an empty cell, and HtmlEncode keeps text
					// such as "a<b" from breaking the table markup.
					sb.AppendFormat("<td>{0}</td>", HttpUtility.HtmlEncode(Convert.ToString(row[name])));
				}
				sb.Append("</tr>");
			}
			sb.Append("</table></body></html>");

			HttpResponse response = HttpContext.Current.Response;
			response.Clear();
			response.ContentType = "application/vnd.ms-excel";
			response.ContentEncoding = Encoding.UTF8;
			response.AppendHeader("Content-Disposition", "attachment; filename=export.xls");
			response.Write(sb.ToString());
			// On .NET Framework, End stops the request by aborting the thread, so code after this
			// call in the caller does not run.
			response.End();
		}
	}
}
