// Stand-in for LinqToExcel (not served by any registry here): only the members that src/ calls.
// The reading of .xls and .xlsx is handed on to ExcelDataReader.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using ExcelDataReader;
using LinqToExcel.Attributes;

namespace LinqToExcel
{
    public class ExcelQueryFactory
    {
        private readonly string fileName;

        public ExcelQueryFactory(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// The rows of one sheet as T. The first row holds the headers; a property is filled from
        /// the column named by its ExcelColumn attribute, else from the column named like the
        /// property. A blank cell, or a header the sheet lacks, leaves the default value, and a row
        /// with no value at all is skipped.
        /// </summary>
        public IQueryable<T> Worksheet<T>(string worksheetName) where T : new()
        {
            var rows = new List<T>();
            using (var stream = File.OpenRead(fileName))
            using (var reader = ExcelReaderFactory.CreateReader(stream))
            {
                while (!string.Equals(reader.Name, worksheetName, StringComparison.OrdinalIgnoreCase))
                {
                    if (!reader.NextResult())
                        throw new ArgumentException("'" + worksheetName + "' is not a worksheet of " + fileName);
                }
                if (!reader.Read())
                    return rows.AsQueryable();

                var columns = new Dictionary<string, int>();
                for (int i = reader.FieldCount - 1; i >= 0; i--)
                {
                    string header = Convert.ToString(reader.GetValue(i), CultureInfo.CurrentCulture).Trim();
                    if (header != "")
                        columns[header] = i;
                }
                var fields = (from p in typeof(T).GetProperties()
                              let column = p.GetCustomAttribute<ExcelColumnAttribute>()
                              let name = column != null ? column.ColumnName : p.Name
                              where p.CanWrite && columns.ContainsKey(name)
                              select new { Property = p, Index = columns[name] }).ToList();

                while (reader.Read())
                {
                    var row = new T();
                    bool blank = true;
                    foreach (var field in fields)
                    {
                        object value = reader.GetValue(field.Index);
                        if (value == null || value as string == "")
                            continue;
                        blank = false;
                        field.Property.SetValue(row, field.Property.PropertyType == typeof(string)
                            ? Convert.ToString(value, CultureInfo.CurrentCulture)
                            : Convert.ChangeType(value, field.Property.PropertyType, CultureInfo.CurrentCulture));
                    }
                    if (!blank)
                        rows.Add(row);
                }
            }
            return rows.AsQueryable();
        }
    }
}
