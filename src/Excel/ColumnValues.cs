namespace Ralnetra.Diffex.Excel
{
    /// <summary>
    /// One sheet row: Values[0] is column A, up to the last non-empty cell that is not ignored;
    /// empty cells are null.
    /// </summary>
    public class ColumnValues
    {
        private readonly ColumnsData skipColumns;

        public ColumnValues(int rowNumber, object[] values, ColumnsData skipColumns)
        {
            this.RowNumber = rowNumber;
            this.Values = values;
            this.skipColumns = skipColumns;
        }

        /// <summary>
        /// The 1-based sheet row.
        /// </summary>
        public int RowNumber
        {
            get;
            private set;
        }

        public object[] Values
        {
            get;
            private set;
        }

        /// <summary>
        /// Agrees with the row equality comparer: the length and the non-skipped values only.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = this.Values.Length;
            for (int col = 0; col < this.Values.Length; col++)
            {
                if (this.skipColumns != null && this.skipColumns.Contains(col + 1))
                {
                    continue;
                }
                object value = this.Values[col];
                hash = unchecked(hash * 31 + (value == null ? 0 : value.GetHashCode()));
            }
            return hash;
        }

        /// <summary>
        /// Two cell values are equal when both are empty or they are Equals.
        /// </summary>
        internal static bool ValueEquals(object value1, object value2)
        {
            if (value1 == null || value2 == null)
            {
                return value1 == null && value2 == null;
            }
            return value1.Equals(value2);
        }
    }
}
