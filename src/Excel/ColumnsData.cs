using System.Collections.Generic;

namespace Ralnetra.Diffex.Excel
{
    /// <summary>
    /// A set of 1-based column numbers, such as the columns to ignore.
    /// </summary>
    public class ColumnsData
    {
        private readonly HashSet<int> columns = new HashSet<int>();

        public void Add(int column)
        {
            this.columns.Add(column);
        }

        public bool Contains(int column)
        {
            return this.columns.Contains(column);
        }
    }
}
