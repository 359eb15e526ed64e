// Stands in for Microsoft Excel, a host program that cannot run here, and does Excel's work in
// memory: workbooks are read with ExcelDataReader, and every change a user would see in Excel is
// written as one line to standard error.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using ExcelDataReader;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using static System.FormattableString;

namespace ExcelStandIn
{
    /// <summary>
    /// The object created through the ProgID "Excel.Application"; it also holds the helpers that
    /// the other classes share.
    /// </summary>
    [ComVisible(true)]
    [ProgId("Excel.Application")]
    public class ExcelApplication : Application
    {
        private readonly ExcelWorkspace workspace = new ExcelWorkspace();
        private readonly ExcelWorksheetFunction worksheetFunction = new ExcelWorksheetFunction();
        private bool visible;

        public bool Visible
        {
            get => this.visible;
            set => Change(ref this.visible, value, value ? "application shown" : "application hidden");
        }

        /// <summary>
        /// These three are only stored and affect nothing here. In Excel, turning off Interactive
        /// blocks user input, turning off ScreenUpdating stops the screen from redrawing, and
        /// Calculation sets when formulas recalculate.
        /// </summary>
        public bool Interactive { get; set; } = true;
        public bool ScreenUpdating { get; set; } = true;
        public XlCalculation Calculation { get; set; } = XlCalculation.xlCalculationAutomatic;
        public Workbooks Workbooks => this.workspace;
        public Windows Windows => this.workspace;
        public Window ActiveWindow => this.workspace.Active;
        public WorksheetFunction WorksheetFunction => this.worksheetFunction;

        public void Goto(object Reference, object Scroll)
        {
            // Reference must be an ExcelRange here, whereas Excel also takes a reference string or
            // a name, which makes this cast fail. The range is also not selected here, while
            // Excel's Goto selects it.
            ExcelRange range = (ExcelRange)Reference;
            range.Sheet.Activate();
            if (Flag(Scroll))
            {
                range.Sheet.Workbook.Window.ScrollTo(range.Row, range.Column);
            }
        }

        public void Quit()
        {
            Log("quit");
            this.workspace.CloseAll();
        }

        internal static void Log(string message)
        {
            Console.Error.WriteLine("Excel: " + message);
        }

        /// <summary>Stores a new value and logs the change; an unchanged value is not logged.</summary>
        internal static void Change<T>(ref T field, T value, string message)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                Log(message);
            }
        }

        internal static T Item<T>(List<T> list, object index)
        {
            // The index must be a number here; Excel's collections also accept a name, such as a
            // workbook's file name, which makes Convert.ToInt32 throw here.
            return list[Convert.ToInt32(index) - 1];
        }

        /// <summary>An optional flag: Type.Missing or null counts as false.</summary>
        internal static bool Flag(object value)
        {
            return value is IConvertible && Convert.ToBoolean(value);
        }

        /// <summary>Names an enum value without its prefix, e.g. xlArrangeStyleVertical as "vertical".</summary>
        internal static string Describe(Enum value, string prefix)
        {
            string name = value.ToString();
            return name.StartsWith(prefix, StringComparison.Ordinal) ? name.Substring(prefix.Length).ToLowerInvariant() : name;
        }
    }

    /// <summary>
    /// The open workbooks and their windows, both in opening order, with the active window and
    /// the pair of windows compared side by side; it serves as both Workbooks and Windows.
    /// </summary>
    internal class ExcelWorkspace : Workbooks, Windows
    {
        private readonly List<ExcelWorkbook> workbooks = new List<ExcelWorkbook>();
        private readonly List<ExcelWindow> windows = new List<ExcelWindow>();
        private ExcelWindow[] sideBySide;
        private bool syncScrolling;

        int Workbooks.Count => this.workbooks.Count;
        Workbook Workbooks.this[object Index] => ExcelApplication.Item(this.workbooks, Index);
        int Windows.Count => this.windows.Count;
        Window Windows.this[object Index] => ExcelApplication.Item(this.windows, Index);
        internal ExcelWindow Active { get; private set; }

        public bool SyncScrollingSideBySide
        {
            get => this.syncScrolling;
            set => ExcelApplication.Change(ref this.syncScrolling, value, "sync scrolling " + (value ? "on" : "off"));
        }

        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter, object AddToMru)
        {
            // Apart from Filename, the arguments are ignored here, and ReadOnly only shapes the
            // log line; Excel applies them when it opens the file.
            ExcelWorkbook workbook = new ExcelWorkbook(this, Filename);
            this.workbooks.Add(workbook);
            this.windows.Add(workbook.Window);
            string sheets = workbook.Count == 1 ? "1 sheet" : Invariant($"{workbook.Count} sheets");
            ExcelApplication.Log("opened " + workbook.Name + " (" + sheets + (ExcelApplication.Flag(ReadOnly) ? ", read-only)" : ")"));
            this.Active = workbook.Window;
            return workbook;
        }

        public object Arrange(XlArrangeStyle ArrangeStyle, object ActiveWorkbook, object SyncHorizontal, object SyncVertical)
        {
            // Only logs here; Excel moves and resizes the windows in the given style.
            ExcelApplication.Log("windows arranged " + ExcelApplication.Describe(ArrangeStyle, "xlArrangeStyle"));
            return true;
        }

        public bool CompareSideBySideWith(object WindowName)
        {
            string caption = Convert.ToString(WindowName, CultureInfo.InvariantCulture);
            ExcelWindow other = this.windows.Find(w => string.Equals(w.Caption, caption, StringComparison.OrdinalIgnoreCase));
            // Only records the pair here, whereas Excel places the two windows next to each other;
            // likewise ResetPositionsSideBySide only logs where Excel lays the windows out again.
            if (other != null && other != this.Active && !(this.IsSideBySide(other) && this.IsSideBySide(this.Active)))
            {
                this.sideBySide = new[] { this.Active, other };
                ExcelApplication.Log(this.Active.Caption + " side by side with " + other.Caption);
            }
            return true;
        }

        public bool ResetPositionsSideBySide()
        {
            if (this.sideBySide != null)
            {
                ExcelApplication.Log("windows reset side by side");
            }
            return true;
        }

        internal void Activate(ExcelWindow window)
        {
            if (this.Active != window)
            {
                this.Active = window;
                if (window != null)
                {
                    ExcelApplication.Log("window " + window.Caption + " activated");
                }
            }
        }

        /// <summary>
        /// Closes a workbook and its window, which leaves the side-by-side pair; when it was the
        /// active window, the last window left becomes active.
        /// </summary>
        internal void Remove(ExcelWorkbook workbook)
        {
            this.workbooks.Remove(workbook);
            ExcelApplication.Log("closed " + workbook.Name);
            this.windows.Remove(workbook.Window);
            if (this.IsSideBySide(workbook.Window))
            {
                this.sideBySide = null;
            }
            if (this.Active == workbook.Window)
            {
                this.Activate(this.windows.Count > 0 ? this.windows[this.windows.Count - 1] : null);
            }
        }

        internal void CloseAll()
        {
            for (int i = this.workbooks.Count - 1; i >= 0; i--)
            {
                this.workbooks[i].Close(false, Type.Missing, Type.Missing);
            }
        }

        private bool IsSideBySide(ExcelWindow window)
        {
            return this.sideBySide != null && Array.IndexOf(this.sideBySide, window) >= 0;
        }
    }

    /// <summary>
    /// A workbook read from a file, with one window; it is also its own Sheets collection.
    /// </summary>
    internal class ExcelWorkbook : Workbook, Sheets
    {
        private readonly List<ExcelWorksheet> sheets = new List<ExcelWorksheet>();
        private ExcelWorksheet activeSheet;

        public ExcelWorkbook(ExcelWorkspace workspace, string path)
        {
            this.Workspace = workspace;
            this.Name = Path.GetFileName(path);
            bool csv = string.Equals(Path.GetExtension(path), ".csv", StringComparison.OrdinalIgnoreCase);
            using (FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (IExcelDataReader reader = csv ? ExcelReaderFactory.CreateCsvReader(stream) : ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    List<object[]> rows = new List<object[]>();
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                        {
                            // Value2 gives dates as serial numbers; an empty CSV field is an empty cell.
                            object value = reader.GetValue(i);
                            row[i] = value is DateTime date ? date.ToOADate() : csv && "".Equals(value) ? null : value;
                        }
                        rows.Add(row);
                    }
                    string name = string.IsNullOrEmpty(reader.Name) ? Path.GetFileNameWithoutExtension(path) : reader.Name;
                    this.sheets.Add(new ExcelWorksheet(this, name, rows.ToArray()));
                }
                while (reader.NextResult());
            }
            this.activeSheet = this.sheets[0];
            this.Window = new ExcelWindow(this);
        }

        public string Name { get; }
        public Sheets Sheets => this;
        public object ActiveSheet => this.activeSheet;
        public int Count => this.sheets.Count;
        public object this[object Index] => ExcelApplication.Item(this.sheets, Index);
        internal ExcelWorkspace Workspace { get; }
        internal ExcelWindow Window { get; }
        internal ExcelWorksheet CurrentSheet => this.activeSheet;

        public IEnumerator GetEnumerator()
        {
            return this.sheets.GetEnumerator();
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            // Nothing is ever written back here: SaveChanges and Filename are ignored, while Excel
            // saves the workbook when SaveChanges is true.
            this.Workspace.Remove(this);
        }

        internal int IndexOf(ExcelWorksheet sheet)
        {
            return this.sheets.IndexOf(sheet);
        }

        internal void Activate(ExcelWorksheet sheet)
        {
            this.Workspace.Activate(this.Window);
            ExcelApplication.Change(ref this.activeSheet, sheet, "sheet " + sheet.Name + " of " + this.Name + " activated");
        }
    }

    /// <summary>
    /// One sheet: its cell values as read (row by row, null for an empty cell) and its shapes; it
    /// is also its own Shapes collection, whose shape ids count up and are not reused.
    /// </summary>
    internal class ExcelWorksheet : Worksheet, Shapes
    {
        internal const int MaxRows = 1048576;
        internal const int MaxColumns = 16384;

        private readonly object[][] rows;
        private readonly List<ExcelShape> shapes = new List<ExcelShape>();
        private readonly ExcelRange usedRange;
        private int lastShapeId;

        public ExcelWorksheet(ExcelWorkbook workbook, string name, object[][] rows)
        {
            this.Workbook = workbook;
            this.Name = name;
            this.rows = rows;
            // The used range spans the first to the last non-empty row and, separately, column;
            // an empty sheet gives A1.
            int firstRow = 0, firstColumn = 0, lastRow = 0, lastColumn = 0;
            for (int r = 1; r <= rows.Length; r++)
            {
                for (int c = 1; c <= rows[r - 1].Length; c++)
                {
                    if (rows[r - 1][c - 1] != null)
                    {
                        firstRow = firstRow == 0 ? r : firstRow;
                        lastRow = r;
                        firstColumn = firstColumn == 0 ? c : Math.Min(firstColumn, c);
                        lastColumn = Math.Max(lastColumn, c);
                    }
                }
            }
            this.usedRange = lastRow == 0
                ? new ExcelRange(this, 1, 1, 1, 1)
                : new ExcelRange(this, firstRow, firstColumn, lastRow - firstRow + 1, lastColumn - firstColumn + 1);
        }

        public string Name { get; }
        public int Index => this.Workbook.IndexOf(this) + 1;
        public Range Cells => new ExcelRange(this, 1, 1, MaxRows, MaxColumns);
        public Range Columns => new ExcelRange(this, 1, 1, MaxRows, MaxColumns, MaxColumns);
        public Shapes Shapes => this;
        internal ExcelWorkbook Workbook { get; }
        public Range UsedRange => this.usedRange;
        internal int DataRows => this.rows.Length;

        public void Activate()
        {
            this.Workbook.Activate(this);
        }

        public Shape AddShape(MsoAutoShapeType Type, float Left, float Top, float Width, float Height)
        {
            // Type is ignored here, so every shape is alike, whereas Excel draws the shape type
            // that was asked for.
            ExcelShape shape = new ExcelShape(this, ++this.lastShapeId);
            this.shapes.Add(shape);
            ExcelApplication.Log(Invariant($"shape {shape.Id} added on {this.Name} of {this.Workbook.Name} at left {Left:0.##}, top {Top:0.##}, width {Width:0.##}, height {Height:0.##}"));
            return shape;
        }

        internal void RemoveShape(ExcelShape shape)
        {
            this.shapes.Remove(shape);
        }

        internal object Value(int row, int column)
        {
            object[] cells = row <= this.rows.Length ? this.rows[row - 1] : null;
            return cells != null && column <= cells.Length ? cells[column - 1] : null;
        }
    }

    /// <summary>
    /// A rectangle of cells on a sheet; every cell is 48 points wide and 15 points high.
    /// </summary>
    internal class ExcelRange : Range
    {
        private readonly int rows;
        private readonly int columns;
        private readonly int count;

        /// <summary>A count of 0 makes Count count cells; Rows and Columns pass their own count.</summary>
        public ExcelRange(ExcelWorksheet sheet, int row, int column, int rows, int columns, int count = 0)
        {
            this.Sheet = sheet;
            this.Row = row;
            this.Column = column;
            this.rows = rows;
            this.columns = columns;
            this.count = count;
        }

        public object this[object RowIndex, object ColumnIndex]
        {
            get
            {
                // Both indexes must be numbers here, whereas Excel also accepts a column letter
                // such as "A", which makes Convert.ToInt32 throw here.
                return new ExcelRange(this.Sheet, this.Row + Convert.ToInt32(RowIndex) - 1, this.Column + Convert.ToInt32(ColumnIndex) - 1, 1, 1);
            }
        }

        public int Row { get; }
        public int Column { get; }
        public Range Rows => new ExcelRange(this.Sheet, this.Row, this.Column, this.rows, this.columns, this.rows);
        public Range Columns => new ExcelRange(this.Sheet, this.Row, this.Column, this.rows, this.columns, this.columns);
        /// <summary>
        /// Every column is 48 points wide and every row 15 points high here; in Excel, Left, Top,
        /// Width and Height follow the actual width of each column and height of each row.
        /// </summary>
        public double Left => (this.Column - 1) * 48.0;
        public double Top => (this.Row - 1) * 15.0;
        public double Width => this.columns * 48.0;
        public double Height => this.rows * 15.0;
        internal ExcelWorksheet Sheet { get; }

        public int Count => this.count > 0 ? this.count : checked((int)((long)this.rows * this.columns));

        public object Value2
        {
            get
            {
                if (this.rows == 1 && this.columns == 1)
                {
                    return this.Sheet.Value(this.Row, this.Column);
                }
                Array values = Array.CreateInstance(typeof(object), new[] { this.rows, this.columns }, new[] { 1, 1 });
                int lastRow = Math.Min(this.rows, this.Sheet.DataRows - this.Row + 1);
                for (int r = 1; r <= lastRow; r++)
                {
                    for (int c = 1; c <= this.columns; c++)
                    {
                        values.SetValue(this.Sheet.Value(this.Row + r - 1, this.Column + c - 1), r, c);
                    }
                }
                return values;
            }
        }

        public string get_Address(object RowAbsolute, object ColumnAbsolute, XlReferenceStyle ReferenceStyle, object External, object RelativeTo)
        {
            // The arguments are ignored, so the address is always absolute and in A1 style here.
            // In Excel, passing false for RowAbsolute or ColumnAbsolute drops the dollar signs,
            // and xlR1C1 gives R1C1 notation.
            Func<int, int, string> cell = (row, column) => "$" + ColumnName(column) + "$" + row.ToString(CultureInfo.InvariantCulture);
            string address = cell(this.Row, this.Column);
            if (this.rows > 1 || this.columns > 1)
            {
                address += ":" + cell(this.Row + this.rows - 1, this.Column + this.columns - 1);
            }
            return address;
        }

        private static string ColumnName(int column)
        {
            string name = "";
            for (; column > 0; column = (column - 1) / 26)
            {
                name = (char)('A' + (column - 1) % 26) + name;
            }
            return name;
        }
    }

    /// <summary>
    /// The window of a workbook, captioned with its name; it shows 40 rows by 10 columns of the
    /// workbook's active sheet from its scroll position.
    /// </summary>
    internal class ExcelWindow : Window
    {
        private readonly ExcelWorkbook workbook;
        private XlWindowState windowState = XlWindowState.xlNormal;
        private int scrollRow = 1;
        private int scrollColumn = 1;

        public ExcelWindow(ExcelWorkbook workbook)
        {
            this.workbook = workbook;
        }

        public XlWindowState WindowState
        {
            get => this.windowState;
            set => ExcelApplication.Change(ref this.windowState, value, "window " + this.Caption + " " + ExcelApplication.Describe(value, "xl"));
        }

        public int ScrollRow
        {
            get => this.scrollRow;
            set => this.ScrollTo(value, this.scrollColumn);
        }

        public int ScrollColumn
        {
            get => this.scrollColumn;
            set => this.ScrollTo(this.scrollRow, value);
        }

        /// <summary>
        /// Always 40 rows by 10 columns here, cut only at the sheet's edge (from scroll row 1048570
        /// that leaves 7 rows); in Excel the visible range depends on the window size, the zoom and
        /// the cell sizes.
        /// </summary>
        public Range VisibleRange => new ExcelRange(this.workbook.CurrentSheet, this.scrollRow, this.scrollColumn,
            Math.Min(40, ExcelWorksheet.MaxRows - this.scrollRow + 1), Math.Min(10, ExcelWorksheet.MaxColumns - this.scrollColumn + 1));

        internal string Caption => this.workbook.Name;

        public object Activate()
        {
            this.workbook.Workspace.Activate(this);
            return true;
        }

        public bool Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            this.workbook.Close(SaveChanges, Filename, RouteWorkbook);
            return true;
        }

        internal void ScrollTo(int row, int column)
        {
            if (row != this.scrollRow || column != this.scrollColumn)
            {
                this.scrollRow = row;
                this.scrollColumn = column;
                ExcelApplication.Log(Invariant($"window {this.Caption} scrolled to row {row}, column {column}"));
            }
        }
    }

    /// <summary>A shape with its outline and fill.</summary>
    internal class ExcelShape : Shape
    {
        private readonly ExcelWorksheet sheet;

        public ExcelShape(ExcelWorksheet sheet, int id)
        {
            this.sheet = sheet;
            this.Id = id;
            this.Line = new ExcelFormat("shape " + id + " line");
            this.Fill = new ExcelFormat("shape " + id + " fill");
        }

        public LineFormat Line { get; }
        public FillFormat Fill { get; }
        internal int Id { get; }

        public void Delete()
        {
            this.sheet.RemoveShape(this);
            ExcelApplication.Log("shape " + this.Id + " deleted");
        }
    }

    /// <summary>
    /// A shape's outline (as LineFormat) or fill (as FillFormat), which is also its own ForeColor.
    /// </summary>
    internal class ExcelFormat : LineFormat, FillFormat, ColorFormat
    {
        private readonly string label;
        private int schemeColor;
        private float transparency;
        private float weight = 0.75f;
        private MsoTriState visible = MsoTriState.msoTrue;

        public ExcelFormat(string label)
        {
            this.label = label;
        }

        public ColorFormat ForeColor => this;

        public int SchemeColor
        {
            get => this.schemeColor;
            set => ExcelApplication.Change(ref this.schemeColor, value, Invariant($"{this.label} colour {value}"));
        }

        public float Transparency
        {
            get => this.transparency;
            set => ExcelApplication.Change(ref this.transparency, value, Invariant($"{this.label} transparency {value:0.##}"));
        }

        public float Weight
        {
            get => this.weight;
            set => ExcelApplication.Change(ref this.weight, value, Invariant($"{this.label} weight {value:0.##}"));
        }

        public MsoTriState Visible
        {
            get => this.visible;
            set => ExcelApplication.Change(ref this.visible, value, this.label + (value == MsoTriState.msoFalse ? " hidden" : " shown"));
        }
    }

    /// <summary>The worksheet functions the program calls.</summary>
    internal class ExcelWorksheetFunction : WorksheetFunction
    {
        public double Max(object Arg1, object Arg2)
        {
            return Math.Max(Convert.ToDouble(Arg1), Convert.ToDouble(Arg2));
        }

        /// <summary>
        /// Rounds toward zero to the given number of digits.
        /// </summary>
        public double RoundDown(object Arg1, object Arg2)
        {
            // Scaling by a power of ten in binary floating point can lose a digit that Excel
            // keeps. For 0.29 to 2 digits, 0.29 * 100 gives 28.999999999999996, which truncates to
            // 28 and so yields 0.28 here, while Excel's ROUNDDOWN gives 0.29.
            double power = Math.Pow(10, Convert.ToDouble(Arg2));
            return Math.Truncate(Convert.ToDouble(Arg1) * power) / power;
        }
    }
}
