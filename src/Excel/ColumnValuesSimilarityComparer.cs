/*
 * Rates how alike two sheet rows are; the aligned diff adds these scores to choose which deleted
 * and added rows to pair as changed rows.
 */
using System;
using DiffLib;

namespace Ralnetra.Diffex.Excel
{
    /// <summary>
    /// The share of compared columns, counted over the longer row, whose values are equal.
    /// </summary>
    public class ColumnValuesSimilarityComparer : ISimilarityComparer<ColumnValues>
    {
        private readonly ColumnsData skipColumns;

        public ColumnValuesSimilarityComparer(ColumnsData skipColumns)
        {
            this.skipColumns = skipColumns;
        }

        public double Compare(ColumnValues value1, ColumnValues value2)
        {
            int compared = 0;
            int equal = 0;
            for (int col = 0; col < Math.Max(value1.Values.Length, value2.Values.Length); col++)
            {
                if (this.skipColumns != null && this.skipColumns.Contains(col + 1))
                {
                    continue;
                }
                compared++;
                // A column past the end of one row reads as empty, so any non-empty cell only the
                // longer row has counts against the score.
                object x = col < value1.Values.Length ? value1.Values[col] : null;
                object y = col < value2.Values.Length ? value2.Values[col] : null;
                if (ColumnValues.ValueEquals(x, y))
                {
                    equal++;
                }
            }
            // Rows [1, 2] and [1, 2, 3] with nothing skipped give 2 / 3. When every column is
            // skipped, or both rows are empty, the score is 1.0, not a division by zero.
            return compared == 0 ? 1.0 : (double)equal / compared;
        }
    }
}
