/*
 * Generic table access by reflection: the table is named after the business class and the columns
 * after T's properties. Insert and Update send every writable property except ID as named
 * parameters. Find builds a SELECT from the caller's WHERE text and fills a new T per row by
 * matching column names to properties; FindByID, FindSingle and GetAll all go through it. Each
 * call opens its own connection through Connection().
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using MireRel.Common.DataAccess;

namespace MELNEMEX.BugMIS.BLL
{
    /// <summary>
    /// 业务类基类：按实体的属性读写同名的列。表名与业务类同名，主键为自增的ID。
    /// </summary>
    /// <typeparam name="T">实体类</typeparam>
    public class BaseBLL<T> where T : new()
    {
        /// <summary>
        /// 表名（业务类的类名）
        /// </summary>
        protected string TableName
        {
            // GetType() is the derived class, e.g. Bug gives the table "Bug".
            get { return GetType().Name; }
        }

        /// <summary>
        /// 新建连接（连接字符串为appSettings的DataAccess）
        /// </summary>
        protected static IDbConnection Connection()
        {
            // A new AppConfig reads the DataAccess string on every call.
            return DBHelper.GetConnection(new AppConfig().GetConnectionString("DataAccess"));
        }

        /// <summary>
        /// 除ID外可写的属性名，即要写入的列
        /// </summary>
        private static List<string> Columns()
        {
            // Read-only properties such as MenuNodeInfo.Children are never written; ID is left out
            // because the table generates it.
            List<string> names = new List<string>();
            foreach (PropertyInfo p in typeof(T).GetProperties())
            {
                if (p.CanWrite && p.Name != "ID")
                {
                    names.Add(p.Name);
                }
            }
            return names;
        }

        /// <summary>
        /// One parameter per name, named after the property and holding its current value read by
        /// reflection.
        /// </summary>
        private static List<IDataParameter> Parameters(T info, List<string> names)
        {
            return names.ConvertAll(n => DBHelper.CreateParameter(n, typeof(T).GetProperty(n).GetValue(info, null)));
        }

        /// <summary>
        /// 插入记录
        /// </summary>
        /// <returns>新记录的ID</returns>
        public int Insert(T info)
        {
            List<string> names = Columns();
            // E.g. names [Name, Note] on Project give "INSERT INTO Project (Name,Note) VALUES
            // (@Name,@Note); SELECT @@IDENTITY"; the format's own "@" prefixes the first name and
            // ",@" joins the rest.
            string sql = string.Format("INSERT INTO {0} ({1}) VALUES (@{2}); SELECT @@IDENTITY", TableName, string.Join(",", names), string.Join(",@", names));
            return Convert.ToInt32(DBHelper.ExecuteScalar(Connection(), CommandType.Text, sql, Parameters(info, names).ToArray()));
        }

        /// <summary>
        /// 按ID更新记录
        /// </summary>
        /// <returns>有记录被更新时为true</returns>
        public virtual bool Update(T info, string id)
        {
            // Every writable property is overwritten, so info must carry the full record, not just
            // the changed fields.
            List<string> names = Columns();
            List<IDataParameter> parameters = Parameters(info, names);
            // A non-numeric id throws FormatException here, before any SQL runs.
            parameters.Add(DBHelper.CreateParameter("ID", Convert.ToInt32(id)));
            // E.g. "UPDATE Project SET Name=@Name,Note=@Note WHERE ID=@ID".
            string sql = string.Format("UPDATE {0} SET {1} WHERE ID=@ID", TableName, string.Join(",", names.ConvertAll(n => n + "=@" + n)));
            return DBHelper.ExecuteNonQuery(Connection(), CommandType.Text, sql, parameters.ToArray()) > 0;
        }

        /// <summary>
        /// 按ID查找记录，没有时返回null
        /// </summary>
        public T FindByID(string id)
        {
            // A null id converts to 0; non-numeric text throws FormatException.
            return FindSingle("ID=@ID", DBHelper.CreateParameter("ID", Convert.ToInt32(id)));
        }

        /// <summary>
        /// 查找满足条件的第一条记录，没有时返回null
        /// </summary>
        public T FindSingle(string where, params IDataParameter[] parameters)
        {
            List<T> list = Find(where, parameters);
            // default(T) is null for the class entities used here.
            return list.Count > 0 ? list[0] : default(T);
        }

        /// <summary>
        /// 返回全部记录
        /// </summary>
        public List<T> GetAll()
        {
            // "1=1" gives a WHERE clause that matches every row.
            return Find("1=1");
        }

        /// <summary>
        /// 查找满足条件的记录，按ID排序
        /// </summary>
        /// <param name="where">SQL条件（WHERE之后的部分）</param>
        /// <param name="parameters">条件中的参数</param>
        public List<T> Find(string where, params IDataParameter[] parameters)
        {
            List<T> list = new List<T>();
            // The where text is inserted as written while values travel as parameters; ORDER BY ID
            // requires an ID column in every table.
            string sql = string.Format("SELECT * FROM {0} WHERE {1} ORDER BY ID", TableName, where);
            using (IDataReader reader = DBHelper.ExecuteReader(Connection(), CommandType.Text, sql, parameters))
            {
                while (reader.Read())
                {
                    T info = new T();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // Columns match public instance properties regardless of case; a column
                        // with no matching property is ignored.
                        PropertyInfo p = typeof(T).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                        // A NULL column leaves the property at its default, e.g.
                        // BugInfo.ResolveTime stays null.
                        if (p != null && p.CanWrite && !reader.IsDBNull(i))
                        {
                            // Nullable types are unwrapped so ChangeType targets DateTime for
                            // DateTime?; a decimal 5 column fits an int property as 5.
                            p.SetValue(info, Convert.ChangeType(reader.GetValue(i), Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType), null);
                        }
                    }
                    list.Add(info);
                }
            }
            return list;
        }

        /// <summary>
        /// 删除满足条件的记录
        /// </summary>
        /// <returns>删除的行数</returns>
        public int DeleteByCondition(string where, params IDataParameter[] parameters)
        {
            // Returns the number of rows removed; the where text is used as written.
            return DBHelper.ExecuteNonQuery(Connection(), CommandType.Text, "DELETE FROM " + TableName + " WHERE " + where, parameters);
        }
    }
}
