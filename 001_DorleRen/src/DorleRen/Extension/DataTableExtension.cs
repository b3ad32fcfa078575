using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace DorleRen.Extension
{
    /// <summary>
    /// 数据表扩展类
    /// </summary>
    public static class DataTableExtension
    {
        /// <summary>
        /// 数据表转实体集合（扩展方法）：each row becomes a new T whose writable public properties
        /// take the value of the column of the same name (case ignored), converted to the
        /// property's type. A missing column or DBNull leaves the property as constructed.
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <param name="table">数据表</param>
        /// <returns>实体集合</returns>
        public static List<T> ToList<T>(this DataTable table) where T : class, new()
        {
            List<T> list = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                T entity = new T();
                foreach (PropertyInfo property in typeof(T).GetProperties())
                {
                    if (!property.CanWrite || !table.Columns.Contains(property.Name) || row[property.Name] == DBNull.Value)
                        continue;
                    Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    property.SetValue(entity, Convert.ChangeType(row[property.Name], type));
                }
                list.Add(entity);
            }
            return list;
        }
    }
}
