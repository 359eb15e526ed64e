// Replaces the Excel interop assembly (Microsoft.Office.Interop.Excel and Microsoft.Office.Core),
// which no package source here serves: only the members that the program calls, with Excel's
// documented enum values.
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    public enum MsoAutoShapeType
    {
        msoShapeRectangle = 1
    }

    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0
    }
}

namespace Microsoft.Office.Interop.Excel
{
    using Microsoft.Office.Core;

    public enum XlCalculation
    {
        xlCalculationAutomatic = -4105,
        xlCalculationManual = -4135,
        xlCalculationSemiautomatic = 2
    }

    public enum XlArrangeStyle
    {
        xlArrangeStyleCascade = 7,
        xlArrangeStyleHorizontal = -4128,
        xlArrangeStyleTiled = 1,
        xlArrangeStyleVertical = -4166
    }

    public enum XlWindowState
    {
        xlMaximized = -4137,
        xlMinimized = -4140,
        xlNormal = -4143
    }

    public enum XlReferenceStyle
    {
        xlA1 = 1,
        xlR1C1 = -4150
    }

    public interface Application
    {
        bool Visible { get; set; }
        bool Interactive { get; set; }
        bool ScreenUpdating { get; set; }
        XlCalculation Calculation { get; set; }
        Workbooks Workbooks { get; }
        Windows Windows { get; }
        Window ActiveWindow { get; }
        WorksheetFunction WorksheetFunction { get; }
        void Goto(object Reference, object Scroll);
        void Quit();
    }

    public interface Workbooks
    {
        int Count { get; }
        Workbook this[object Index] { get; }
        Workbook Open(string Filename, [Optional] object UpdateLinks, [Optional] object ReadOnly, [Optional] object Format, [Optional] object Password, [Optional] object WriteResPassword, [Optional] object IgnoreReadOnlyRecommended, [Optional] object Origin, [Optional] object Delimiter, [Optional] object Editable, [Optional] object Notify, [Optional] object Converter, [Optional] object AddToMru);
    }

    public interface Workbook
    {
        string Name { get; }
        Sheets Sheets { get; }
        object ActiveSheet { get; }
        void Close([Optional] object SaveChanges, [Optional] object Filename, [Optional] object RouteWorkbook);
    }

    public interface Sheets : IEnumerable
    {
        int Count { get; }
        object this[object Index] { get; }
    }

    public interface Worksheet
    {
        string Name { get; }
        int Index { get; }
        Range Cells { get; }
        Range Columns { get; }
        Range UsedRange { get; }
        Shapes Shapes { get; }
        void Activate();
    }

    public interface Range
    {
        object this[object RowIndex, object ColumnIndex] { get; }
        int Row { get; }
        int Column { get; }
        Range Rows { get; }
        Range Columns { get; }
        int Count { get; }
        double Left { get; }
        double Top { get; }
        double Width { get; }
        double Height { get; }
        /// <summary>
        /// Read-only here, whereas Excel's Value2 can also be assigned to write cell values.
        /// </summary>
        object Value2 { get; }
        string get_Address([Optional] object RowAbsolute, [Optional] object ColumnAbsolute, XlReferenceStyle ReferenceStyle, [Optional] object External, [Optional] object RelativeTo);
    }

    public interface Windows
    {
        int Count { get; }
        Window this[object Index] { get; }
        bool SyncScrollingSideBySide { get; set; }
        object Arrange(XlArrangeStyle ArrangeStyle, [Optional] object ActiveWorkbook, [Optional] object SyncHorizontal, [Optional] object SyncVertical);
        bool CompareSideBySideWith(object WindowName);
        bool ResetPositionsSideBySide();
    }

    public interface Window
    {
        XlWindowState WindowState { get; set; }
        int ScrollRow { get; set; }
        int ScrollColumn { get; set; }
        Range VisibleRange { get; }
        object Activate();
        bool Close([Optional] object SaveChanges, [Optional] object Filename, [Optional] object RouteWorkbook);
    }

    public interface Shapes
    {
        Shape AddShape(MsoAutoShapeType Type, float Left, float Top, float Width, float Height);
    }

    public interface Shape
    {
        LineFormat Line { get; }
        FillFormat Fill { get; }
        void Delete();
    }

    public interface LineFormat
    {
        ColorFormat ForeColor { get; }
        float Weight { get; set; }
        float Transparency { get; set; }
    }

    public interface FillFormat
    {
        ColorFormat ForeColor { get; }
        float Transparency { get; set; }
        MsoTriState Visible { get; set; }
    }

    public interface ColorFormat
    {
        int SchemeColor { get; set; }
    }

    public interface WorksheetFunction
    {
        /// <summary>
        /// Takes only two arguments here, whereas Excel's WorksheetFunction.Max accepts up to 30,
        /// all but the first of them optional.
        /// </summary>
        double Max(object Arg1, object Arg2);
        double RoundDown(object Arg1, object Arg2);
    }
}
