using System;
using DiffLib;

namespace Ralnetra.Diffex.Excel
{
    /// <summary>
    /// Two rows may align when at least one compared column holds the same non-empty value in both.
    /// </summary>
    public class ColumnValuesAlignmentFilter : IAlignmentFilter<ColumnValues>
    {
        private readonly ColumnsData skipColumns;

        public ColumnValuesAlignmentFilter(ColumnsData skipColumns)
        {
            this.skipColumns = skipColumns;
        }

        public bool CanAlign(ColumnValues value1, ColumnValues value2)
        {
            for (int col = 0; col < Math.Min(value1.Values.Length, value2.Values.Length); col++)
            {
                if (this.skipColumns != null && this.skipColumns.Contains(col + 1))
                {
                    continue;
                }
                if (value1.Values[col] != null && ColumnValues.ValueEquals(value1.Values[col], value2.Values[col]))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
