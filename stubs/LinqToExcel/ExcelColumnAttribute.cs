// Stand-in for LinqToExcel (not served by any registry here): the column attribute only.
using System;

namespace LinqToExcel.Attributes
{
    /// <summary>
    /// Names the sheet column (header text of the first row) that fills a property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExcelColumnAttribute : Attribute
    {
        public ExcelColumnAttribute(string columnName)
        {
            ColumnName = columnName;
        }

        public string ColumnName { get; private set; }
    }
}
