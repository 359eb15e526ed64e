using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ralnetra.Diffex.Excel
{
    using Excel = Microsoft.Office.Interop.Excel;

    /// <summary>
    /// The values of one sheet, read from its used range at once. Enumerating yields rows 1 to
    /// DataEndRowNumber.
    /// </summary>
    public class WorkSheetData : IEnumerable<ColumnValues>
    {
        private static readonly object[] emptyRow = new object[0];

        private readonly ColumnsData ignoreColumns;

        /// <summary>
        /// rows[r - 1] holds sheet row r from column A, trimmed after its last non-empty cell that is
        /// not ignored, so a value only in an ignored column does not make a row longer.
        /// </summary>
        private readonly object[][] rows;

        public WorkSheetData(Excel.Worksheet worksheet, int sheetIndex, ColumnsData ignoreColumns)
        {
            this.WorkSheet = worksheet;
            this.SheetIndex = sheetIndex;
            this.ignoreColumns = ignoreColumns;

            Excel.Range used = worksheet.UsedRange;
            object value = used.Value2;
            // A single cell gives its value instead of an array.
            object[,] cells = value as object[,] ?? new object[,] { { value } };
            int firstRow = used.Row;
            int firstColumn = used.Column;
            int rowBase = cells.GetLowerBound(0);
            int columnBase = cells.GetLowerBound(1);
            int rowCount = cells.GetUpperBound(0) - rowBase + 1;
            int columnCount = cells.GetUpperBound(1) - columnBase + 1;
            List<object[]> list = new List<object[]>();
            for (int r = 1; r < firstRow; r++)
            {
                list.Add(emptyRow);
            }
            for (int r = 0; r < rowCount; r++)
            {
                int last = columnCount - 1;
                while (last >= 0 && (cells[rowBase + r, columnBase + last] == null || (ignoreColumns != null && ignoreColumns.Contains(firstColumn + last))))
                {
                    last--;
                }
                object[] values = emptyRow;
                if (last >= 0)
                {
                    values = new object[firstColumn + last];
                    for (int c = 0; c <= last; c++)
                    {
                        values[firstColumn - 1 + c] = cells[rowBase + r, columnBase + c];
                    }
                    this.DataEndRowNumber = firstRow + r;
                }
                list.Add(values);
            }
            this.rows = list.Take(this.DataEndRowNumber).ToArray();
        }

        /// <summary>
        /// Raised each time the enumeration moves to the next row.
        /// </summary>
        public event EventHandler CurrentMoved;

        public Excel.Worksheet WorkSheet
        {
            get;
            private set;
        }

        public int SheetIndex
        {
            get;
            private set;
        }

        /// <summary>
        /// The last row holding a non-empty cell that is not ignored; 0 for an empty sheet.
        /// </summary>
        public int DataEndRowNumber
        {
            get;
            private set;
        }

        /// <summary>
        /// The values of the given 1-based columns in the given row, joined by ", ".
        /// </summary>
        public string GetLineText(int row, int[] columns)
        {
            object[] values = this.getRow(row);
            return string.Join(", ", columns.Select(column => column >= 1 && column <= values.Length && values[column - 1] != null ? values[column - 1].ToString() : ""));
        }

        /// <summary>
        /// The 1-based columns, ascending, whose values differ between the two rows, skipped
        /// columns left out. A row past the data counts as empty.
        /// </summary>
        public static int[] FindAllDiffColumns(WorkSheetData oldData, int oldRow, WorkSheetData newData, int newRow, ColumnsData skipColumns)
        {
            object[] oldValues = oldData.getRow(oldRow);
            object[] newValues = newData.getRow(newRow);
            List<int> columns = new List<int>();
            for (int col = 0; col < Math.Max(oldValues.Length, newValues.Length); col++)
            {
                object oldValue = col < oldValues.Length ? oldValues[col] : null;
                object newValue = col < newValues.Length ? newValues[col] : null;
                if ((skipColumns == null || !skipColumns.Contains(col + 1)) && !ColumnValues.ValueEquals(oldValue, newValue))
                {
                    columns.Add(col + 1);
                }
            }
            return columns.ToArray();
        }

        public IEnumerator<ColumnValues> GetEnumerator()
        {
            for (int row = 1; row <= this.DataEndRowNumber; row++)
            {
                EventHandler handler = this.CurrentMoved;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
                yield return new ColumnValues(row, this.rows[row - 1], this.ignoreColumns);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private object[] getRow(int row)
        {
            return row >= 1 && row <= this.rows.Length ? this.rows[row - 1] : emptyRow;
        }
    }
}
