/*
 * Compares an old and a new workbook in one Excel instance over COM, and shows the row differences
 * in a list. The Excel instance is started lazily and shared by both workbooks. The form opens
 * both workbooks, places their windows side by side, and aligns each sheet pair with DiffLib's
 * AlignedDiff. Each difference becomes a DiffInfomation, which showResult turns into two adjacent
 * list rows: the old side at an even index and the new side just after it. Selecting a row is
 * deferred to the next idle moment, where the differing cells are outlined with rectangle shapes
 * on both sheets and each window is scrolled to them. Both workbooks must be opened through
 * buttonLoad_Click or the startup idle handler before runCompare will run, and closing the form
 * closes the Excel windows and quits Excel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DiffLib;
using System.Resources;
using System.Globalization;
using Ralnetra.Diffex.Excel;
using Ralnetra.Diffex.ComWrappers;

namespace Ralnetra.Diffex.Gui
{
    using Excel = Microsoft.Office.Interop.Excel;

    public partial class FormMain : Form
    {
        #region Fields

        [DllImport("User32")]
        private static extern short GetAsyncKeyState(int vKey);

        /// <summary>
        /// Wrapped Excel application, null until XlsApp is first read. isExistWorkbook, OnClosing,
        /// OnClosed and Dispose test this field directly, so they never start Excel just to check
        /// it.
        /// </summary>
        private Excel.Application xlsApp = null;

        /// <summary>
        /// Unwrapped COM object created from the ProgID, kept beside the wrapped instance stored in
        /// xlsApp.
        /// </summary>
        private object xlsAppRealInstance;

        /// <summary>
        /// Excel window that was active right after the old workbook opened; its VisibleRange sizes
        /// the scroll target when a diff is selected.
        /// </summary>
        private Excel.Window windowOld = null;

        /// <summary>
        /// Excel window that was active right after the new workbook opened, used the same way as
        /// windowOld for the new side.
        /// </summary>
        private Excel.Window windowNew = null;

        /// <summary>
        /// Old-side workbook, null until opened and after a failed open; runCompare and the
        /// selection handler return early while either workbook is null.
        /// </summary>
        private Excel.Workbook workbookOld = null;

        private Excel.Workbook workbookNew = null;

        #endregion

        #region  Properties

        /// <summary>
        /// Starts Excel on first access from its ProgID and wraps the instance with
        /// ComWrapper.Wrap. It sets Visible to true on every read, so any use of this property also
        /// makes the instance visible again.
        /// </summary>
        private Excel.Application XlsApp
        {
            get
            {
                if (this.xlsApp == null)
                {
                    Type type = Program.GetTypeFromProgID("Excel.Application");
                    xlsAppRealInstance = Activator.CreateInstance(type);
                    this.xlsApp = (Excel.Application)ComWrapper.Wrap(xlsAppRealInstance, typeof(Excel.Application));
                }
                this.xlsApp.Visible = true;
                return this.xlsApp;
            }
        }


        #endregion

        /// <summary>
        /// Cache from column letters to 1-based column numbers. It is static, so it is shared by
        /// every form instance, and getColumnNameTable rebuilds it only when the column count
        /// changes.
        /// </summary>
        private static Dictionary<string, int> columnNameTable = new Dictionary<string, int>();

        /// <summary>
        /// Kind of change found for one row; None gets no type text in getDiffTypeText and no row
        /// or text cells in showResult.
        /// </summary>
        private enum DiffType
        {
            None = 0,
            Modify,
            Delete,
            Add
        }

        /// <summary>
        /// One row-level difference between two sheets: the sheet data of both sides, the 1-based
        /// row on each side and the 1-based columns that differ. For Add, the old row is the row
        /// after the last old row seen and the old column list is empty; for Delete, the same holds
        /// for the new side.
        /// </summary>
        private class DiffInfomation
        {
            public DiffInfomation(WorkSheetData oldWorkSheetData, WorkSheetData newWorkSheetData, DiffType lineDiffType, int diffOldRow, int[] diffOldColumns, int diffNewRow, int[] diffNewColumns)
            {
                this.OldWorkSheetData = oldWorkSheetData;
                this.NewWorkSheetData = newWorkSheetData;
                this.LineDiffType = lineDiffType;
                this.DiffOldRow = diffOldRow;
                // The column arrays are copied into lists, so later changes to the caller's arrays
                // do not reach this object.
                this.diffOldColumns = new List<int>(diffOldColumns);
                this.DiffNewRow = diffNewRow;
                this.diffNewColumns = new List<int>(diffNewColumns);
            }

            public WorkSheetData OldWorkSheetData
            {
                get;
                private set;
            }

            public WorkSheetData NewWorkSheetData
            {
                get;
                private set;
            }

            private List<int> diffOldColumns;

            private List<int> diffNewColumns;

            public int DiffOldRow
            {
                get;
                private set;
            }

            public int DiffNewRow
            {
                get;
                private set;
            }

            public DiffType LineDiffType
            {
                get;
                private set;
            }

            /// <summary>
            /// Each read builds a new array from the private list, so a caller may change the
            /// result without affecting the diff, and each access allocates.
            /// </summary>
            public int[] DiffOldColumns
            {
                get
                {
                    return diffOldColumns.ToArray();
                }
            }

            public int[] DiffNewColumns
            {
                get
                {
                    return diffNewColumns.ToArray();
                }
            }

        }

        /// <summary>
        /// Row equality used by AlignedDiff. Two ColumnValues match when they hold the same number
        /// of values and every value outside the skipped columns is equal under object.Equals; two
        /// nulls count as equal.
        /// </summary>
        private class ColumnValuesEqualityComparer : EqualityComparer<ColumnValues>
        {
            public ColumnValuesEqualityComparer(ColumnsData skipColumns)
            {
                this.skipColumns = skipColumns;
            }

            public override bool Equals(ColumnValues x, ColumnValues y)
            {
                // A length difference makes two rows unequal even when the extra columns are in
                // the skip set.
                if (x.Values.Length != y.Values.Length)
                {
                    return false;
                }
                for (int col = 0; col < x.Values.Length; col++)
                {
                    // Values is 0-based while ColumnsData holds 1-based column numbers, hence col
                    // + 1: index 2 is checked as column 3.
                    if (skipColumns != null && skipColumns.Contains(col + 1))
                    {
                        continue;
                    }
                    object xo = x.Values[col];
                    object yo = y.Values[col];
                    if (xo == null && yo == null)
                    {
                        continue;
                    }
                    if (xo != null && yo == null)
                    {
                        return false;
                    }
                    if (yo != null && xo == null)
                    {
                        return false;
                    }
                    // Boxed values of different types compare unequal, since a boxed double's
                    // Equals returns false for a boxed int or a string.
                    if (!xo.Equals(yo))
                    {
                        return false;
                    }
                }
                return true;
            }

            public override int GetHashCode(ColumnValues obj)
            {
                return obj.GetHashCode();
            }

            private ColumnsData skipColumns = null;

        }

        /// <summary>
        /// Fills the path boxes from the first two command-line arguments and hooks the
        /// modal-state, settings and status-strip wheel events. When both paths are given and
        /// OpenFileImmediatly is set, it also schedules an immediate load. The compare and load
        /// buttons start disabled; Application_Idle_ForInit enables them once the message loop is
        /// idle.
        /// </summary>
        public FormMain()
        {
            InitializeComponent();
            Text = "Diffex V2.01";
            Properties.Settings.Default.PropertyChanged += Default_PropertyChanged;

            if (Program.Args.Length > 0)
            {
                this.textBoxOld.Text = Program.Args[0];
            }
            if (Program.Args.Length > 1)
            {
                this.textBoxNew.Text = Program.Args[1];
            }
            // Loading is deferred to the first Application.Idle event, which is raised only after
            // the message loop is running.
            if (Program.Args.Length > 1 && Properties.Settings.Default.OpenFileImmediatly)
            {
                this.loadImmediately = true;
                Application.Idle += Application_Idle;
            }
            // These handlers toggle enterModal, which keeps OnDeactivate from dimming the form
            // while a modal dialog on this thread is open.
            Application.EnterThreadModal += Application_EnterThreadModal;
            Application.LeaveThreadModal += Application_LeaveThreadModal;
            this.statusStrip.MouseWheel += statusStrip_MouseWheel;
            updateTopMostAndOpacity(true);

            buttonGo.Enabled = false;
            buttonGoCurrent.Enabled = false;
            buttonLoad.Enabled = false;
            Application.Idle += Application_Idle_ForInit;
        }

        /// <summary>
        /// Runs once, because it unsubscribes itself first. It enables the buttons only if a type
        /// is found for the Excel.Application ProgID; otherwise it shows an error and the buttons
        /// stay disabled for the rest of the session.
        /// </summary>
        void Application_Idle_ForInit(object sender, EventArgs e)
        {
            Application.Idle -= Application_Idle_ForInit;

            Type type = Program.GetTypeFromProgID("Excel.Application");
            if (type == null)
            {
                Program.ShowErrorMessage(Properties.Resources.ExcelIsNotInstalled);
                return;
            }

            buttonGo.Enabled = true;
            buttonGoCurrent.Enabled = true;
            buttonLoad.Enabled = true;
        }

        private void buttonGoCurrent_Click(object sender, EventArgs e)
        {
            runCompare(false);
        }

        private void buttonGoAll_Click(object sender, EventArgs e)
        {
            runCompare(true);
        }

        /// <summary>
        /// Maps column letters to numbers using whichever sheet reports the larger Columns.Count.
        /// Each letter comes from the A1 address of a row-1 cell: column 28 gives "$AB$1", and
        /// Split('$')[1] yields "AB". The static table is reused as long as its entry count equals
        /// that larger count.
        /// </summary>
        private static Dictionary<string, int> getColumnNameTable(Excel.Worksheet worksheet1, Excel.Worksheet worksheet2)
        {
            int count1 = worksheet1.Columns.Count;
            int count2 = worksheet2.Columns.Count;
            Excel.Worksheet tableLongSheet = count1 > count2 ? worksheet1 : worksheet2;
            int tableLongCount = count1 > count2 ? count1 : count2;
            if (columnNameTable.Count != tableLongCount)
            {
                columnNameTable.Clear();
                for (int i = 1; i <= tableLongCount; i++)
                {
                    string colname = ((Excel.Range)tableLongSheet.Cells[1, i]).get_Address(Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing).Split('$')[1];
                    columnNameTable.Add(colname, i);
                }
            }
            return columnNameTable;
        }

        /// <summary>
        /// Compares either every pair of same-named sheets or the two active sheets, then shows the
        /// result. Excel interaction and screen updating are turned off during reading, and
        /// calculation is set to manual. A finally block restores them, setting calculation to
        /// automatic whatever its earlier mode was. The three buttons are disabled for the duration
        /// and re-enabled on every exit path.
        /// </summary>
        private void runCompare(bool checkAllSheets)
        {
            // Both workbooks must still be open in the Excel instance; a workbook the user closed
            // inside Excel fails isExistWorkbook.
            if (workbookOld == null
                || workbookNew == null
                || !isExistWorkbook(workbookOld)
                || !isExistWorkbook(workbookNew))
            {
                Program.ShowErrorMessage(Properties.Resources.ExcelFilesAreNotOpened);
                return;
            }
            bool escape = false;
            try
            {
                try
                {
                    this.buttonGoCurrent.Enabled = false;
                    this.buttonGo.Enabled = false;
                    this.buttonLoad.Enabled = false;
                    try
                    {
                        this.XlsApp.Interactive = false;
                        this.XlsApp.ScreenUpdating = false;
                        this.XlsApp.Calculation = Excel.XlCalculation.xlCalculationManual;
                        Dictionary<int, WorkSheetData> oldWorkSheetDataList = new Dictionary<int, WorkSheetData>();
                        Dictionary<int, WorkSheetData> newWorkSheetDataList = new Dictionary<int, WorkSheetData>();
                        ColumnsData ignoreColumns = null;
                        // Ignore-column letters are resolved against the first sheet of each
                        // workbook, and the resulting set is applied to every compared sheet. For
                        // "A, C,,AB" the empty entry is dropped and the rest are trimmed, giving
                        // the set {1, 3, 28}. Letters missing from the table are skipped without a
                        // message; this includes lowercase letters, because the lookup is
                        // case-sensitive and Excel addresses are uppercase.
                        if (!string.IsNullOrEmpty(this.textBoxIgnoreColumns.Text) && this.workbookOld.Sheets.Count > 0 && this.workbookNew.Sheets.Count > 0)
                        {
                            ignoreColumns = new ColumnsData();
                            Dictionary<string, int> nameTable = getColumnNameTable((Excel.Worksheet)this.workbookOld.Sheets[1], (Excel.Worksheet)this.workbookNew.Sheets[1]);
                            foreach (string name in this.textBoxIgnoreColumns.Text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                string n = name.Trim();
                                if (nameTable.ContainsKey(n))
                                {
                                    ignoreColumns.Add(nameTable[n]);
                                }
                            }
                        }
                        List<DiffInfomation> diffInfos = new List<DiffInfomation>();
                        {
                            if (checkAllSheets)
                            {
                                // srcSheets and destSheets are deferred queries, so destSheets
                                // enumerates the new workbook's Sheets again for every old sheet.
                                var srcSheets = from Excel.Worksheet osheet in this.workbookOld.Sheets select new
                                {
                                    Worksheet = osheet,
                                    Index = osheet.Index,
                                    Name = osheet.Name
                                };
                                var destSheets = from Excel.Worksheet nsheet in this.workbookNew.Sheets select new
                                {
                                    Worksheet = nsheet,
                                    Index = nsheet.Index,
                                    Name = nsheet.Name
                                };
                                foreach (var srcSheet in srcSheets)
                                {
                                    foreach (var destSheet in destSheets)
                                    {
                                        // Sheets are paired by exact, case-sensitive name, and the
                                        // first same-named sheet is used. Sheets without a partner
                                        // are neither compared nor reported.
                                        if (destSheet.Name.Equals(srcSheet.Name))
                                        {
                                            // The bar shows fixed steps of 33 and 66 while each
                                            // side is read into WorkSheetData; compareSheets then
                                            // takes the bar over from 0.
                                            this.toolStripProgressBar.Visible = true;
                                            this.toolStripProgressBar.Value = 33;
                                            this.toolStripProgressBar.ProgressBar.Refresh();
                                            WorkSheetData oldWorkSheetData = new WorkSheetData(srcSheet.Worksheet, srcSheet.Index, ignoreColumns);
                                            // Sheet data is keyed by sheet index so that
                                            // showResult can find the data belonging to each diff.
                                            oldWorkSheetDataList.Add(srcSheet.Index, oldWorkSheetData);

                                            this.toolStripProgressBar.Value = 66;
                                            this.toolStripProgressBar.ProgressBar.Refresh();
                                            WorkSheetData newWorkSheetData = new WorkSheetData(destSheet.Worksheet, destSheet.Index, ignoreColumns);
                                            newWorkSheetDataList.Add(destSheet.Index, newWorkSheetData);
                                            this.toolStripProgressBar.Visible = false;
                                            DiffInfomation[] dis = compareSheets(oldWorkSheetData, newWorkSheetData, ignoreColumns);
                                            // A null result stops the whole comparison, and the
                                            // escape flag then skips showResult, so the list keeps
                                            // its previous contents.
                                            if (dis == null)
                                            {
                                                escape = true;
                                                break;
                                            }
                                            diffInfos.AddRange(dis);
                                            break;
                                        }
                                    }
                                    if (escape)
                                    {
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Single-sheet mode compares whichever sheets are active, even
                                // when their names differ.
                                Excel.Worksheet oldSheet = (Excel.Worksheet)this.workbookOld.ActiveSheet;
                                Excel.Worksheet newSheet = (Excel.Worksheet)this.workbookNew.ActiveSheet;

                                this.toolStripProgressBar.Visible = true;
                                this.toolStripProgressBar.Value = 33;
                                this.toolStripProgressBar.ProgressBar.Refresh();
                                WorkSheetData oldWorkSheetData = new WorkSheetData(oldSheet, oldSheet.Index, ignoreColumns);
                                oldWorkSheetDataList.Add(oldWorkSheetData.SheetIndex, oldWorkSheetData);

                                this.toolStripProgressBar.Value = 66;
                                this.toolStripProgressBar.ProgressBar.Refresh();
                                WorkSheetData newWorkSheetData = new WorkSheetData(newSheet, newSheet.Index, ignoreColumns);
                                newWorkSheetDataList.Add(newWorkSheetData.SheetIndex, newWorkSheetData);
                                this.toolStripProgressBar.Visible = false;
                                DiffInfomation[] dis = compareSheets(oldWorkSheetData, newWorkSheetData, ignoreColumns);
                                if (dis == null)
                                {
                                    escape = true;
                                }
                                else
                                {
                                    diffInfos.AddRange(dis);
                                }
                            }
                        }
                        if (escape)
                        {
                            return;
                        }
                        showResult(oldWorkSheetDataList, newWorkSheetDataList, diffInfos);
                    }
                    finally
                    {
                        this.XlsApp.Calculation = Excel.XlCalculation.xlCalculationAutomatic;
                        this.XlsApp.Interactive = true;
                        this.XlsApp.ScreenUpdating = true;
                    }
                }
                catch (Exception e)
                {
                    // Exceptions whose runtime type is exactly SystemException or Exception are
                    // rethrown. Any derived type, such as a COMException raised by Excel, is shown
                    // in an error message and ends the comparison.
                    if (e.GetType() == typeof(System.SystemException))
                    {
                        throw;
                    }
                    else if (e.GetType() == typeof(Exception))
                    {
                        throw;
                    }
                    else
                    {
                        Program.ShowErrorMessage(Properties.Resources.UnknownErrorOccured + "(" + e.Message + ")");
                    }
                }
            }
            finally
            {
                this.buttonGoCurrent.Enabled = true;
                this.buttonGo.Enabled = true;
                this.buttonLoad.Enabled = true;
                // The second Activate is queued, so it runs again after the messages already
                // waiting have been handled.
                this.Activate();
                this.BeginInvoke(new MethodInvoker(this.Activate));
            }
        }

        /// <summary>
        /// Rebuilds the list with two items per diff: the old side at an even index and the new
        /// side at the odd index right after it, both tagged with the same DiffInfomation.
        /// Application_Idle_ForSelectionChanged relies on this pairing to select partner rows and
        /// to draw each diff only once.
        /// </summary>
        private void showResult(Dictionary<int, WorkSheetData> oldWorkSheetDataList, Dictionary<int, WorkSheetData> newWorkSheetDataList, List<DiffInfomation> diffInfos)
        {
            try
            {
                this.listViewDiff.BeginUpdate();
                this.listViewDiff.Items.Clear();
                for (int iDif = 0; iDif < diffInfos.Count; iDif++)
                {
                    // Sheet data is looked up by the diff's sheet index in the per-side
                    // dictionary, so a diff whose index is missing throws KeyNotFoundException
                    // here.
                    WorkSheetData oldWorkSheetData = oldWorkSheetDataList[diffInfos[iDif].OldWorkSheetData.SheetIndex];
                    WorkSheetData newWorkSheetData = newWorkSheetDataList[diffInfos[iDif].NewWorkSheetData.SheetIndex];

                    ListViewItem itemOld = new ListViewItem();
                    ListViewItem itemNew = new ListViewItem();
                    itemOld.Tag = diffInfos[iDif];
                    itemNew.Tag = itemOld.Tag;
                    // Only the old-side item carries the diff number, counted from 0.
                    itemOld.Text = iDif.ToString(CultureInfo.CurrentCulture);
                    itemNew.Text = "";
                    itemOld.SubItems.Add(getDiffTypeText(diffInfos[iDif].LineDiffType));
                    itemNew.SubItems.Add("");
                    string oldSheetName = oldWorkSheetData.WorkSheet.Name;
                    string newSheetName = newWorkSheetData.WorkSheet.Name;
                    itemOld.SubItems.Add(oldSheetName);
                    // The new side shows its sheet name only when it differs from the old one,
                    // which can happen only in active-sheet mode.
                    if (!oldSheetName.Equals(newSheetName))
                        itemNew.SubItems.Add(newWorkSheetData.WorkSheet.Name);
                    else
                        itemNew.SubItems.Add("");
                    // Subitems follow the five columns: number, type, sheet, row, line text. Add
                    // leaves the old row and text empty, and Delete leaves the new ones empty.
                    switch (diffInfos[iDif].LineDiffType)
                    {
                        case DiffType.Modify:
                            itemOld.BackColor = Color.LightYellow;
                            itemNew.BackColor = Color.LightYellow;
                            itemOld.SubItems.Add(diffInfos[iDif].DiffOldRow.ToString());
                            itemNew.SubItems.Add(diffInfos[iDif].DiffNewRow.ToString());
                            itemOld.SubItems.Add(oldWorkSheetData.GetLineText(diffInfos[iDif].DiffOldRow, diffInfos[iDif].DiffOldColumns));
                            itemNew.SubItems.Add(newWorkSheetData.GetLineText(diffInfos[iDif].DiffNewRow, diffInfos[iDif].DiffNewColumns));
                            break;
                        case DiffType.Add:
                            itemOld.BackColor = Color.LightGreen;
                            itemNew.BackColor = Color.LightGreen;
                            itemOld.SubItems.Add("");
                            itemNew.SubItems.Add(diffInfos[iDif].DiffNewRow.ToString());
                            itemOld.SubItems.Add("");
                            itemNew.SubItems.Add(newWorkSheetData.GetLineText(diffInfos[iDif].DiffNewRow, diffInfos[iDif].DiffNewColumns));
                            break;
                        case DiffType.Delete:
                            itemOld.BackColor = Color.LightSalmon;
                            itemNew.BackColor = Color.LightSalmon;
                            itemOld.SubItems.Add(diffInfos[iDif].DiffOldRow.ToString());
                            itemNew.SubItems.Add("");
                            itemOld.SubItems.Add(oldWorkSheetData.GetLineText(diffInfos[iDif].DiffOldRow, diffInfos[iDif].DiffOldColumns));
                            itemNew.SubItems.Add("");
                            break;
                        default:
                            break;
                    }
                    this.listViewDiff.Items.Add(itemOld);
                    this.listViewDiff.Items.Add(itemNew);
                }
            }
            finally
            {
                // Width -1 sizes each column to its longest item. It runs in finally, so partly
                // filled results are still laid out.
                this.listViewDiff.Columns[0].Width = -1;
                this.listViewDiff.Columns[1].Width = -1;
                this.listViewDiff.Columns[2].Width = -1;
                this.listViewDiff.Columns[3].Width = -1;
                this.listViewDiff.Columns[4].Width = -1;
                this.listViewDiff.EndUpdate();
            }
        }

        /// <summary>
        /// Aligns two sheets with AlignedDiff and converts the change stream into DiffInfomation
        /// entries. In the first phase the diff is built while WorkSheetData raises CurrentMoved,
        /// and the bar follows whichever side has advanced further. In the second phase the changes
        /// are walked while tracking the last old and new row numbers seen; these anchor the
        /// inserted and deleted rows.
        /// </summary>
        private DiffInfomation[] compareSheets(WorkSheetData oldWorkSheetData, WorkSheetData newWorkSheetData, ColumnsData skipColumns)
        {
            int endRowOld = oldWorkSheetData.DataEndRowNumber;
            int endRowNew = newWorkSheetData.DataEndRowNumber;
            // endRowNum is one past the larger end row. With end rows 99 and 149 it is 150, so a
            // counter at 75 shows 50 percent; Math.Min keeps the value at or below 100.
            int endRowNum = Math.Max(endRowOld, endRowNew) + 1;

            List<DiffInfomation> diffInfoList = new List<DiffInfomation>();

            AlignedDiff<ColumnValues> diff = null;
            int count1 = 0;
            int count2 = 0;
            EventHandler oldCurrentMoved = delegate
            {
                count1++;
                toolStripProgressBar.Value = (int)(100f * Math.Min(endRowNum, Math.Max(count1, count2)) / endRowNum);
                toolStripProgressBar.ProgressBar.Refresh();
            };
            EventHandler newCurrentMoved = delegate
            {
                count2++;
                toolStripProgressBar.Value = (int)(100f * Math.Min(endRowNum, Math.Max(count1, count2)) / endRowNum);
                toolStripProgressBar.ProgressBar.Refresh();
            };
            try
            {
                toolStripProgressBar.Value = 0;
                toolStripProgressBar.Visible = true;
                // The handlers are detached in finally, so later reads of the same WorkSheetData
                // no longer move this bar.
                oldWorkSheetData.CurrentMoved += oldCurrentMoved;
                newWorkSheetData.CurrentMoved += newCurrentMoved;
                diff = new AlignedDiff<ColumnValues>(oldWorkSheetData, newWorkSheetData,
                                                        new ColumnValuesEqualityComparer(skipColumns),
                                                        new ColumnValuesSimilarityComparer(skipColumns),
                                                        new ColumnValuesAlignmentFilter(skipColumns));
            }
            finally
            {
                oldWorkSheetData.CurrentMoved -= oldCurrentMoved;
                newWorkSheetData.CurrentMoved -= newCurrentMoved;
                toolStripProgressBar.Visible = false;
            }
            try
            {
                toolStripProgressBar.Value = 0;
                toolStripProgressBar.Visible = true;
                int oldRowNumber = 0;
                int newRowNumber = 0;
                // This phase uses the smaller of the two row numbers, so the bar advances only as
                // far as the side that is behind.
                foreach (AlignedDiffChange<ColumnValues> change in diff)
                {
                    toolStripProgressBar.Value = (int)(100f * Math.Min(endRowNum, Math.Min(oldRowNumber, newRowNumber)) / endRowNum);
                    toolStripProgressBar.ProgressBar.Refresh();
                    switch (change.Change)
                    {
                        case ChangeType.Same:
                            oldRowNumber = change.Element1.RowNumber;
                            newRowNumber = change.Element2.RowNumber;
                            break;
                        // An added new row has no old counterpart. The old anchor is the row after
                        // the last old row seen, and it becomes the position of the insertion band
                        // on the old sheet. For example, after a Same pair of old 10 and new 12,
                        // an added new row 13 is recorded as old row 11 and new row 13.
                        case ChangeType.Added:
                            {
                                newRowNumber = change.Element2.RowNumber;

                                int[] columns = WorkSheetData.FindAllDiffColumns(oldWorkSheetData, oldRowNumber + 1, newWorkSheetData, newRowNumber, skipColumns);
                                diffInfoList.Add(new DiffInfomation(oldWorkSheetData, newWorkSheetData, DiffType.Add, oldRowNumber + 1, new int[0], newRowNumber, columns));
                            }
                            break;
                        // Mirror of Added, using the row after the last new row seen. For example,
                        // after a Same pair of old 10 and new 12, a deleted old row 11 is recorded
                        // as old row 11 and new row 13.
                        case ChangeType.Deleted:
                            {
                                oldRowNumber = change.Element1.RowNumber;

                                int[] columns = WorkSheetData.FindAllDiffColumns(oldWorkSheetData, oldRowNumber, newWorkSheetData, newRowNumber + 1, skipColumns);
                                diffInfoList.Add(new DiffInfomation(oldWorkSheetData, newWorkSheetData, DiffType.Delete, oldRowNumber, columns, newRowNumber + 1, new int[0]));
                            }
                            break;
                        // Changed rows store the same column list for both sides, so the same
                        // columns are outlined on each sheet.
                        case ChangeType.Changed:
                            {
                                oldRowNumber = change.Element1.RowNumber;
                                newRowNumber = change.Element2.RowNumber;

                                int[] columns = WorkSheetData.FindAllDiffColumns(oldWorkSheetData, oldRowNumber, newWorkSheetData, newRowNumber, skipColumns);
                                diffInfoList.Add(new DiffInfomation(oldWorkSheetData, newWorkSheetData, DiffType.Modify, oldRowNumber, columns, newRowNumber, columns));
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            finally
            {
                toolStripProgressBar.Visible = false;
            }
            return diffInfoList.ToArray();
        }

        /// <summary>
        /// Passes both path-box values to Program.LaunchDiffProgram with the ExternalProgram
        /// setting; the files do not have to be loaded.
        /// </summary>
        private void buttonExternal_Click(object sender, EventArgs e)
        {
            Program.LaunchDiffProgram(Properties.Settings.Default.ExternalProgram, this.textBoxOld.Text, this.textBoxNew.Text);
        }

        /// <summary>
        /// Same as buttonExternal_Click, but with the ExternalProgram2 setting.
        /// </summary>
        private void buttonExternal2_Click(object sender, EventArgs e)
        {
            Program.LaunchDiffProgram(Properties.Settings.Default.ExternalProgram2, this.textBoxOld.Text, this.textBoxNew.Text);
        }

        /// <summary>
        /// Draws a rectangle outline around one cell, or, when column is below 1, a thin band
        /// across the row's top edge that reaches the right edge of column 256, and appends it to
        /// shapesList for clearShapes. A rectangle equal to the one recorded for this sheet is
        /// skipped. The rectangle is computed only when the sheet already has a recorded shape, so
        /// on the first call it stays RectangleF.Empty. Only that first shape per sheet gets the
        /// 3-point, half-transparent line and is recorded.
        /// </summary>
        private static void drawDiffShape(Excel.Worksheet sheet, int row, int column, List<Excel.Shape> shapesList, DiffType diffType)
        {
            Excel.Shape shape = null;
            RectangleF rect = RectangleF.Empty;
            if (lastShape.ContainsKey(sheet))
            {
                if (column < 1)
                {
                    Excel.Range cell1 = (Excel.Range)sheet.Cells[row, 1];
                    Excel.Range cell2 = (Excel.Range)sheet.Cells[row, 256];
                    // The band is half a row tall and centred on the row's top boundary: a row at
                    // Top 30 with Height 15 gives top 26.25 and height 7.5. The width argument is
                    // the right edge of column 256.
                    rect = new RectangleF((float)cell1.Left, (float)(cell1.Top - cell1.Height / 4), (float)(cell2.Left + cell2.Width), (float)cell1.Height / 4 * 2);
                }
                else
                {
                    Excel.Range cell = (Excel.Range)sheet.Cells[row, column];
                    // A one-point margin on every side: a cell at (48, 15) sized 48 by 15 gives
                    // the rectangle (47, 14, 50, 17).
                    rect = new RectangleF((float)(cell.Left - 1), (float)(cell.Top - 1), (float)cell.Width + 2, (float)cell.Height + 2);
                }
                if (rect == lastShapeRect[sheet])
                {
                    return;
                }
            }
            try
            {
                if (column < 1)
                {
                    Excel.Range cell1 = (Excel.Range)sheet.Cells[row, 1];
                    Excel.Range cell2 = (Excel.Range)sheet.Cells[row, 256];
                    shape = sheet.Shapes.AddShape(Microsoft.Office.Core.MsoAutoShapeType.msoShapeRectangle, (float)cell1.Left, (float)(cell1.Top - cell1.Height / 4), (float)(cell2.Left + cell2.Width), (float)cell1.Height / 4 * 2);
                }
                else
                {
                    Excel.Range cell = (Excel.Range)sheet.Cells[row, column];
                    shape = sheet.Shapes.AddShape(Microsoft.Office.Core.MsoAutoShapeType.msoShapeRectangle, (float)(cell.Left - 1), (float)(cell.Top - 1), (float)cell.Width + 2, (float)cell.Height + 2);
                }
            }
            catch (Exception e)
            {
                // AddShape failures of any other type are swallowed and leave shape null, and that
                // null is still appended to shapesList.
                if (e.GetType() == typeof(System.SystemException))
                {
                    throw;
                }
                else if (e.GetType() == typeof(Exception))
                {
                    throw;
                }
            }
            // Scheme colour per diff type; None leaves it at 0.
            int diffColor = 0;
            switch (diffType)
            {
                case DiffType.Add:
                    diffColor = 11;//green
                    break;
                case DiffType.Delete:
                    diffColor = 10;//red
                    break;
                case DiffType.Modify:
                    diffColor = 51;//orange
                    break;
            }
            if (shape != null)
            {
                shape.Line.ForeColor.SchemeColor = diffColor;
                if (Properties.Settings.Default.FillDiffIndicator)
                {
                    shape.Fill.ForeColor.SchemeColor = diffColor;
                    // 透明度設定
                    if (column < 1)
                    {
                        // The row band gets a fully transparent fill, so only its outline shows,
                        // while cell boxes keep a light tint.
                        shape.Fill.Transparency = 1f;
                    }
                    else
                    {
                        shape.Fill.Transparency = 0.8f;
                    }
                }
                else
                {
                    shape.Fill.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
                }
            }
            if (shape != null && !lastShape.ContainsKey(sheet))
            {
                shape.Line.Weight = 3;
                shape.Line.Transparency = 0.5f;
                lastShape.Add(sheet, shape);
                lastShapeRect.Add(sheet, rect);
            }
            shapesList.Add(shape);
        }

        /// <summary>
        /// Range form of drawDiffShape. It outlines columns column1 through column2 of one row as a
        /// single rectangle, or draws the same row band as the other overload when column1 is below
        /// 1. Unlike the single-cell overload, it always computes the rectangle, gives every shape
        /// the thick line, and replaces the sheet's recorded shape and rectangle on each call.
        /// </summary>
        private static void drawDiffShape(Excel.Worksheet sheet, int row, int column1, int column2, List<Excel.Shape> shapesList, DiffType diffType)
        {
            Excel.Shape shape = null;
            RectangleF rect = RectangleF.Empty;
            if (column1 < 1)
            {
                Excel.Range cell1 = (Excel.Range)sheet.Cells[row, 1];
                Excel.Range cell2 = (Excel.Range)sheet.Cells[row, 256];
                rect = new RectangleF((float)cell1.Left, (float)(cell1.Top - cell1.Height / 4), (float)(cell2.Left + cell2.Width), (float)cell1.Height / 4 * 2);
            }
            else
            {
                Excel.Range cell1 = (Excel.Range)sheet.Cells[row, column1];
                Excel.Range cell2 = (Excel.Range)sheet.Cells[row, column2];
                // The width runs from column1's left edge to column2's right edge, plus the
                // 2-point margin. For C at Left 96 through E at Left 192 with width 48, that is
                // 192 - 96 + 48 + 2 = 146. The height comes from column2's cell.
                rect = new RectangleF((float)(cell1.Left - 1), (float)(cell1.Top - 1), (float)(cell2.Left - cell1.Left + cell2.Width + 2), (float)cell2.Height + 2);
            }
            if (lastShape.ContainsKey(sheet))
            {
                if (rect == lastShapeRect[sheet])
                {
                    return;
                }
            }
            try
            {
                shape = sheet.Shapes.AddShape(Microsoft.Office.Core.MsoAutoShapeType.msoShapeRectangle, rect.Left, rect.Top, rect.Width, rect.Height);
            }
            catch (Exception e)
            {
                if (e.GetType() == typeof(System.SystemException))
                {
                    throw;
                }
                else if (e.GetType() == typeof(Exception))
                {
                    throw;
                }
            }
            int diffColor = 0;
            switch (diffType)
            {
                case DiffType.Add:
                    diffColor = 11;//green
                    break;
                case DiffType.Delete:
                    diffColor = 10;//red
                    break;
                case DiffType.Modify:
                    diffColor = 51;//orange
                    break;
            }
            if (shape != null)
            {
                shape.Line.ForeColor.SchemeColor = diffColor;
                if (Properties.Settings.Default.FillDiffIndicator)
                {
                    shape.Fill.ForeColor.SchemeColor = diffColor;
                    // 透明度設定
                    if (column1 < 1)
                    {
                        shape.Fill.Transparency = 1f;
                    }
                    else
                    {
                        shape.Fill.Transparency = 0.8f;
                    }
                }
                else
                {
                    shape.Fill.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
                }
            }
            if (shape != null)
            {
                shape.Line.Weight = 3;
                shape.Line.Transparency = 0.5f;
                if (!lastShape.ContainsKey(sheet))
                {
                    lastShape.Add(sheet, shape);
                    lastShapeRect.Add(sheet, rect);
                }
                else
                {
                    lastShape[sheet] = shape;
                    lastShapeRect[sheet] = rect;
                }
            }
            shapesList.Add(shape);
        }

        /// <summary>
        /// Latest indicator and its rectangle for each sheet, used only to skip drawing an
        /// identical rectangle. Both dictionaries are static, so they are shared by every form
        /// instance, and clearShapes empties them.
        /// </summary>
        private static Dictionary<Excel.Worksheet, Excel.Shape> lastShape = new Dictionary<Excel.Worksheet, Excel.Shape>();
        private static Dictionary<Excel.Worksheet, RectangleF> lastShapeRect = new Dictionary<Excel.Worksheet, RectangleF>();

        /// <summary>
        /// Shapes drawn on the old and new sheets for the current selection. clearShapes deletes
        /// them before each redraw and before a workbook is reopened.
        /// </summary>
        private List<Excel.Shape> lastOldShapes = new List<Excel.Shape>();
        private List<Excel.Shape> lastNewShapes = new List<Excel.Shape>();

        /// <summary>
        /// Each list is deleted inside its own try, so a failure stops the rest of that list but
        /// not the other one. Both lists and the per-sheet records are emptied afterwards even when
        /// a delete fails, so shapes that were not deleted stay on the sheet untracked.
        /// </summary>
        private void clearShapes()
        {
            try
            {
                foreach (Excel.Shape shape in lastOldShapes)
                {
                    shape.Delete();
                }
            }
            catch (Exception e)
            {
                if (e.GetType() == typeof(System.SystemException))
                {
                    throw;
                }
                else if (e.GetType() == typeof(Exception))
                {
                    throw;
                }
            }
            try
            {
                foreach (Excel.Shape shape in lastNewShapes)
                {
                    shape.Delete();
                }
            }
            catch (Exception e)
            {
                if (e.GetType() == typeof(System.SystemException))
                {
                    throw;
                }
                else if (e.GetType() == typeof(Exception))
                {
                    throw;
                }
            }
            lastOldShapes.Clear();
            lastNewShapes.Clear();
            lastShape.Clear();
            lastShapeRect.Clear();
        }

        /// <summary>
        /// Opacity used while the form is topmost and inactive; the status-strip wheel adjusts it
        /// within 0.2 to 0.8.
        /// </summary>
        private double opacity = 0.75;

        /// <summary>
        /// True while a selection update is queued on Application.Idle, so a burst of
        /// SelectedIndexChanged events schedules only one update.
        /// </summary>
        private bool listViewDiffSelectedIndexChanged = false;

        /// <summary>
        /// An empty selection does nothing, so the indicators from the last selection stay on the
        /// sheets.
        /// </summary>
        private void listViewDiff_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.listViewDiff.SelectedItems.Count == 0)
            {
                return;
            }
            if (!listViewDiffSelectedIndexChanged)
            {
                listViewDiffSelectedIndexChanged = true;
                Application.Idle += Application_Idle_ForSelectionChanged;
            }
        }

        /// <summary>
        /// Runs once per queued selection change. It first selects the partner row of each selected
        /// item. Then, with screen updates, interaction and side-by-side sync scrolling turned off,
        /// it deletes the old indicators, draws new ones for each distinct selected diff on the old
        /// sheet and then on the new sheet, and scrolls each window to the last such diff.
        /// </summary>
        private void Application_Idle_ForSelectionChanged(object sender, EventArgs e)
        {
            Application.Idle -= Application_Idle_ForSelectionChanged;

            if (this.IsDisposed)
            {
                return;
            }
            if (this.workbookOld == null || this.workbookNew == null)
                return;
            //select both sides
            ListViewItem[] selected = new ListViewItem[this.listViewDiff.SelectedItems.Count];
            // A copy is taken because selecting partner items changes SelectedItems while the loop
            // runs.
            this.listViewDiff.SelectedItems.CopyTo(selected, 0);
            foreach (ListViewItem item in selected)
            {
                // Even indices are old-side items whose partner follows; odd indices are new-side
                // items whose partner precedes, as showResult lays them out.
                if (item.Index % 2 == 0)
                {
                    this.listViewDiff.Items[item.Index + 1].Selected = true;
                }
                else
                {
                    this.listViewDiff.Items[item.Index - 1].Selected = true;
                }
            }
            // The flag is reset only after the partners are selected, so the events raised by
            // those Selected assignments do not queue another update.
            listViewDiffSelectedIndexChanged = false;

            try
            {
                // Screen updating, interaction and calculation are restored in the finally block
                // even if drawing or scrolling fails.
                this.XlsApp.ScreenUpdating = false;
                this.XlsApp.Interactive = false;
                this.XlsApp.Calculation = Excel.XlCalculation.xlCalculationManual;
                this.XlsApp.Windows.SyncScrollingSideBySide = false;

                clearShapes();

                DiffInfomation selectedDiff = null;
                {
                    int lastSheetIndex = -1;
                    foreach (ListViewItem item in this.listViewDiff.SelectedItems)
                    {
                        DiffInfomation diff = (DiffInfomation)item.Tag;
                        // Paired items share one DiffInfomation and sit next to each other, so
                        // this check draws each selected diff once.
                        if (selectedDiff != diff)
                        {
                            selectedDiff = diff;

                            Excel.Worksheet oldSheet = diff.OldWorkSheetData.WorkSheet;
                            // A sheet is activated only when its index differs from the previous
                            // diff's sheet index.
                            if (lastSheetIndex != diff.OldWorkSheetData.SheetIndex)
                            {
                                oldSheet.Activate();
                                lastSheetIndex = diff.OldWorkSheetData.SheetIndex;
                            }
                            this.toolStripProgressBar.Value = 0;
                            this.toolStripProgressBar.Visible = true;
                            switch (diff.LineDiffType)
                            {
                                case DiffType.Modify:
                                case DiffType.Delete:
                                    {
                                        int colCount = diff.DiffOldColumns.Length;
                                        // Runs of consecutive columns are merged into one range
                                        // shape. For [2, 3, 4, 7], the inner loop moves k to the 4
                                        // and columns 2 to 4 are drawn as one rectangle; column 7
                                        // is then drawn alone.
                                        for (int k = 0; k < colCount; k++)
                                        {
                                            int colNum1 = diff.DiffOldColumns[k];
                                            int colNum2 = colNum1;
                                            int count = 1;
                                            for (int j = k + 1; j < colCount; j++)
                                            {
                                                if ((colNum1 + count) != diff.DiffOldColumns[j])
                                                {
                                                    break;
                                                }
                                                k = j;
                                                colNum2 = diff.DiffOldColumns[j];
                                                count++;
                                            }
                                            this.toolStripProgressBar.Value = (int)(100f * k / colCount);
                                            this.toolStripProgressBar.ProgressBar.Refresh();
                                            if (colNum1 == colNum2)
                                            {
                                                drawDiffShape(oldSheet, diff.DiffOldRow, colNum1, lastOldShapes, diff.LineDiffType);
                                            }
                                            else
                                            {
                                                drawDiffShape(oldSheet, diff.DiffOldRow, colNum1, colNum2, lastOldShapes, diff.LineDiffType);
                                            }
                                        }
                                    }
                                    break;
                                case DiffType.Add:
                                    // An added row has no old cells, so the old sheet gets a row
                                    // band at DiffOldRow, where the new row would fit.
                                    drawDiffShape(oldSheet, diff.DiffOldRow, -1, lastOldShapes, diff.LineDiffType);
                                    break;
                                default:
                                    break;
                            }
                            this.toolStripProgressBar.Visible = false;
                        }
                    }

                    if (selectedDiff != null)
                    {
                        Excel.Worksheet oldSheet = (Excel.Worksheet)this.workbookOld.Sheets[selectedDiff.OldWorkSheetData.SheetIndex];
                        // For Add the scroll target is the row above the band, clamped to row 1.
                        int visiblePosRowNum = selectedDiff.DiffOldRow + (selectedDiff.LineDiffType == DiffType.Add ? -1 : 0);
                        if (visiblePosRowNum < 1)
                        {
                            visiblePosRowNum = 1;
                        }
                        // The target cell is in the first differing column, or in column 1 when
                        // the list is empty.
                        Excel.Range visiblePos = (Excel.Range)oldSheet.Cells[visiblePosRowNum, selectedDiff.DiffOldColumns.Length > 0 ? selectedDiff.DiffOldColumns[0] : 1];
                        // The Goto below subtracts half of these halved counts, so the target
                        // lands about a quarter of the window from the top-left corner. With 40
                        // visible rows and 20 visible columns, a target at row 100, column 12
                        // scrolls so that row 90, column 7 is at the top left. Max keeps both
                        // values at 1 or more.
                        int visibleRowNum = windowOld.VisibleRange.Rows.Count / 2;
                        int visibleColNum = windowOld.VisibleRange.Columns.Count / 2;
                        this.XlsApp.Goto(oldSheet.Cells[XlsApp.WorksheetFunction.Max(1, visiblePos.Row + visiblePos.Rows.Count / 2 - visibleRowNum / 2),
                                                            XlsApp.WorksheetFunction.Max(1, visiblePos.Column + visiblePos.Columns.Count / 2 - (int)XlsApp.WorksheetFunction.RoundDown(visibleColNum / 2, 0))], true);
                    }
                }

                // The new side repeats the same steps, with the roles of Add and Delete swapped.
                selectedDiff = null;
                {
                    int lastSheetIndex = -1;
                    foreach (ListViewItem item in this.listViewDiff.SelectedItems)
                    {
                        DiffInfomation diff = (DiffInfomation)item.Tag;
                        if (selectedDiff != diff)
                        {
                            selectedDiff = diff;
                            Excel.Worksheet newSheet = diff.NewWorkSheetData.WorkSheet;
                            if (lastSheetIndex != diff.NewWorkSheetData.SheetIndex)
                            {
                                newSheet.Activate();
                                lastSheetIndex = diff.NewWorkSheetData.SheetIndex;
                            }
                            this.toolStripProgressBar.Value = 0;
                            this.toolStripProgressBar.Visible = true;
                            switch (diff.LineDiffType)
                            {
                                case DiffType.Modify:
                                case DiffType.Add:
                                    {
                                        int colCount = diff.DiffNewColumns.Length;
                                        for (int k = 0; k < colCount; k++)
                                        {
                                            int colNum1 = diff.DiffNewColumns[k];
                                            int colNum2 = colNum1;
                                            int count = 1;
                                            for (int j = k + 1; j < colCount; j++)
                                            {
                                                if ((colNum1 + count) != diff.DiffNewColumns[j])
                                                {
                                                    break;
                                                }
                                                k = j;
                                                colNum2 = diff.DiffNewColumns[j];
                                                count++;
                                            }
                                            this.toolStripProgressBar.Value = (int)(100f * k / colCount);
                                            this.toolStripProgressBar.ProgressBar.Refresh();
                                            if (colNum1 == colNum2)
                                            {
                                                drawDiffShape(newSheet, diff.DiffNewRow, colNum1, lastNewShapes, diff.LineDiffType);
                                            }
                                            else
                                            {
                                                drawDiffShape(newSheet, diff.DiffNewRow, colNum1, colNum2, lastNewShapes, diff.LineDiffType);
                                            }
                                        }
                                    }
                                    break;
                                case DiffType.Delete:
                                    // A deleted row has no new cells, so the new sheet gets a row
                                    // band at DiffNewRow instead.
                                    drawDiffShape(newSheet, diff.DiffNewRow, -1, lastNewShapes, diff.LineDiffType);
                                    break;
                                default:
                                    break;
                            }
                            this.toolStripProgressBar.Visible = false;
                        }
                    }

                    if (selectedDiff != null)
                    {
                        Excel.Worksheet newSheet = (Excel.Worksheet)this.workbookNew.Sheets[selectedDiff.NewWorkSheetData.SheetIndex];
                        if (newSheet != null)
                        {
                            int visiblePosRowNum = selectedDiff.DiffNewRow + (selectedDiff.LineDiffType == DiffType.Delete ? -1 : 0);
                            if (visiblePosRowNum < 1)
                            {
                                visiblePosRowNum = 1;
                            }
                            Excel.Range visiblePos = (Excel.Range)newSheet.Cells[visiblePosRowNum, selectedDiff.DiffNewColumns.Length > 0 ? selectedDiff.DiffNewColumns[0] : 1];
                            int visibleRowNum = windowNew.VisibleRange.Rows.Count / 2;
                            int visibleColNum = windowNew.VisibleRange.Columns.Count / 2;
                            this.XlsApp.Goto(newSheet.Cells[XlsApp.WorksheetFunction.Max(1, visiblePos.Row + visiblePos.Rows.Count / 2 - visibleRowNum / 2),
                                                            XlsApp.WorksheetFunction.Max(1, visiblePos.Column + visiblePos.Columns.Count / 2 - (int)XlsApp.WorksheetFunction.RoundDown(visibleColNum / 2, 0))], true);
                        }
                    }
                }

                // Sync scrolling stays off through both Goto calls, so each window scrolls on its
                // own; it is switched back on only when the SyncScroll setting is set.
                if (Properties.Settings.Default.SyncScroll)
                {
                    this.XlsApp.Windows.SyncScrollingSideBySide = true;
                }
            }
            finally
            {
                this.XlsApp.Calculation = Excel.XlCalculation.xlCalculationAutomatic;
                this.XlsApp.Interactive = true;
                this.XlsApp.ScreenUpdating = true;
            }
            // The queued activation gives focus back to the form once the pending messages are
            // processed.
            this.BeginInvoke(new MethodInvoker(this.Activate));
        }

        /// <summary>
        /// Set by the constructor when two paths arrive on the command line and immediate opening
        /// is enabled; cleared by the first idle run.
        /// </summary>
        private bool loadImmediately = false;

        /// <summary>
        /// Loads both files once, then unsubscribes, so later idle events do nothing.
        /// </summary>
        private void Application_Idle(object sender, EventArgs e)
        {
            if (this.loadImmediately)
            {
                this.loadImmediately = false;
                Application.Idle -= Application_Idle;
                openOldXlsFile();
                openNewXlsFile();
                arrangeWindow();
                this.Activate();
            }
        }

        /// <summary>
        /// Reopens both workbooks from the path boxes even when they are already loaded, then lays
        /// out the windows and returns focus to the form.
        /// </summary>
        private void buttonLoad_Click(object sender, EventArgs e)
        {
            openOldXlsFile();
            openNewXlsFile();
            arrangeWindow();
            this.Activate();
        }

        /// <summary>
        /// Closes any previous old workbook without saving, then opens the file named in the old
        /// box through XlsApp, which starts Excel if needed. Existing indicators and list rows are
        /// removed first, because they refer to the workbook being replaced. When the file is
        /// missing or fails to open, an error is shown and workbookOld stays null.
        /// </summary>
        private void openOldXlsFile()
        {
            clearShapes();
            this.listViewDiff.Items.Clear();
            if (this.workbookOld != null)
            {
                try
                {
                    if (isExistWorkbook(this.workbookOld))
                        this.workbookOld.Close(false, Type.Missing, false);
                }
                catch (Exception e)
                {
                    if (e.GetType() == typeof(System.SystemException))
                    {
                        throw;
                    }
                    else if (e.GetType() == typeof(Exception))
                    {
                        throw;
                    }
                }
                this.workbookOld = null;
            }
            string oldFile = this.textBoxOld.Text;
            if (!System.IO.File.Exists(oldFile))
            {
                Program.ShowErrorMessage(string.Format(Properties.Resources.FaildToOpenFile, System.IO.Path.GetFileName(oldFile)));
                return;
            }
            try
            {
                // The read-only flag follows the OpenReadOnly setting, and the final argument,
                // AddToMru, keeps the file out of Excel's recent-file list.
                this.workbookOld = this.XlsApp.Workbooks.Open(oldFile
                    , Type.Missing, Properties.Settings.Default.OpenReadOnly
                    , Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, false);
            }
            catch (Exception e)
            {
                if (e.GetType() == typeof(System.SystemException))
                {
                    throw;
                }
                else if (e.GetType() == typeof(Exception))
                {
                    throw;
                }
                Program.ShowErrorMessage(string.Format(Properties.Resources.FaildToOpenFile, System.IO.Path.GetFileName(oldFile)));
                return;
            }
            // The newly opened workbook owns the active window, so that window is scrolled to A1
            // and stored as windowOld.
            this.XlsApp.ActiveWindow.ScrollRow = 1;
            this.XlsApp.ActiveWindow.ScrollColumn = 1;
            windowOld = this.XlsApp.ActiveWindow;
            windowOld.Activate();
        }

        /// <summary>
        /// Same steps for the new side, storing the results in workbookNew and windowNew.
        /// </summary>
        private void openNewXlsFile()
        {
            clearShapes();
            this.listViewDiff.Items.Clear();
            if (this.workbookNew != null)
            {
                try
                {
                    if (isExistWorkbook(this.workbookNew))
                        this.workbookNew.Close(false, Type.Missing, Type.Missing);

                }
                catch (Exception e)
                {
                    if (e.GetType() == typeof(System.SystemException))
                    {
                        throw;
                    }
                    else if (e.GetType() == typeof(Exception))
                    {
                        throw;
                    }
                }
                this.workbookNew = null;
            }
            string newFile = this.textBoxNew.Text;
            if (!System.IO.File.Exists(newFile))
            {
                Program.ShowErrorMessage(string.Format(Properties.Resources.FaildToOpenFile, System.IO.Path.GetFileName(newFile)));
                return;
            }
            try
            {
                this.workbookNew = this.XlsApp.Workbooks.Open(newFile
                    , Type.Missing, Properties.Settings.Default.OpenReadOnly
                    , Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, false);
            }
            catch (Exception e)
            {
                if (e.GetType() == typeof(System.SystemException))
                {
                    throw;
                }
                else if (e.GetType() == typeof(Exception))
                {
                    throw;
                }
                Program.ShowErrorMessage(string.Format(Properties.Resources.FaildToOpenFile, System.IO.Path.GetFileName(newFile)));
                return;
            }
            this.XlsApp.ActiveWindow.ScrollRow = 1;
            this.XlsApp.ActiveWindow.ScrollColumn = 1;
            windowNew = this.XlsApp.ActiveWindow;
            windowNew.Activate();
        }

        /// <summary>
        /// Needs both workbooks. Every Excel window is restored to normal size, from the last index
        /// down. Side-by-side comparison is then set up against the new workbook and then the old
        /// one, and the positions are reset. MdiLayoutOpen 0 arranges the windows horizontally and
        /// 1 vertically; any other value keeps the side-by-side positions.
        /// </summary>
        private void arrangeWindow()
        {
            if (this.workbookNew == null || this.workbookOld == null)
                return;
            for (int i = this.XlsApp.Windows.Count; i > 0; i--)
            {
                this.XlsApp.Windows[i].Activate();
                this.XlsApp.Windows[i].WindowState = Excel.XlWindowState.xlNormal;
            }
            this.XlsApp.Windows.CompareSideBySideWith(this.workbookNew.Name);
            this.XlsApp.Windows.CompareSideBySideWith(this.workbookOld.Name);
            this.XlsApp.Windows.ResetPositionsSideBySide();
            // Sync scrolling starts in whatever state the SyncScroll setting holds.
            this.XlsApp.Windows.SyncScrollingSideBySide = Properties.Settings.Default.SyncScroll;
            switch (Properties.Settings.Default.MdiLayoutOpen)
            {
                default:
                    break;
                case 0:
                    this.XlsApp.Windows.Arrange(Excel.XlArrangeStyle.xlArrangeStyleHorizontal, false, false, false);
                    break;
                case 1:
                    this.XlsApp.Windows.Arrange(Excel.XlArrangeStyle.xlArrangeStyleVertical, false, false, false);
                    break;
            }
        }

        /// <summary>
        /// Reports whether the workbook is still among the open workbooks of the Excel instance,
        /// comparing it with Equals against each entry of the 1-based Workbooks collection. It
        /// reads the field, not XlsApp, so it returns false rather than starting Excel when none
        /// has been started.
        /// </summary>
        private bool isExistWorkbook(Excel.Workbook workbook)
        {
            if (this.xlsApp == null)
                return false;
            int count = this.xlsApp.Workbooks.Count;
            for (int i = 1; i <= count; i++)
            {
                Excel.Workbook wb = this.xlsApp.Workbooks[i];
                if (wb.Equals(workbook))
                {
                    return true;
                }
            }
            return false;
        }

        private void ExitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Escape closes the form; the key is still passed on to the base handler.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                Close();
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// WindowStateForExit 0 and 1 both tile the windows, then maximize and close each one
        /// without saving, from the last index down; 2 leaves them open. Exceptions other than a
        /// bare SystemException or Exception are swallowed, so the form still closes.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (this.xlsApp != null)
            {
                try
                {
                    switch (Properties.Settings.Default.WindowStateForExit)
                    {
                        case 0:
                            this.XlsApp.Windows.Arrange(Excel.XlArrangeStyle.xlArrangeStyleTiled, false, false, false);
                            for (int i = this.XlsApp.Windows.Count; i > 0; i--)
                            {
                                this.XlsApp.Windows[i].WindowState = Excel.XlWindowState.xlMaximized;
                                this.XlsApp.Windows[i].Close(false, Type.Missing, false);
                            }
                            break;
                        case 1:
                            this.XlsApp.Windows.Arrange(Excel.XlArrangeStyle.xlArrangeStyleTiled, false, false, false);
                            for (int i = this.XlsApp.Windows.Count; i > 0; i--)
                            {
                                this.XlsApp.Windows[i].WindowState = Excel.XlWindowState.xlMaximized;
                                this.XlsApp.Windows[i].Close(false, Type.Missing, false);
                            }
                            break;
                        case 2:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    if (ex.GetType() == typeof(System.SystemException))
                    {
                        throw;
                    }
                    else if (ex.GetType() == typeof(Exception))
                    {
                        throw;
                    }
                }
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Quits Excel if it was started, then forces a collection and waits for finalizers, so COM
        /// references that are no longer reachable are released.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (xlsApp != null)
            {
                try
                {
                    this.xlsApp.Quit();
                }
                catch (Exception ex)
                {
                    if (ex.GetType() == typeof(System.SystemException))
                    {
                        throw;
                    }
                    else if (ex.GetType() == typeof(Exception))
                    {
                        throw;
                    }
                }
                this.xlsApp = null;
            }
            GC.Collect();
            GC.WaitForPendingFinalizers();
            base.OnClosed(e);
        }

        private void VersionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FormVersion fv = new FormVersion();
            fv.ShowDialog(this);
        }

        /// <summary>
        /// OK saves all settings and reapplies the topmost state and opacity. Any other result
        /// reloads the saved values, which also reverts toolbar toggles that were not saved.
        /// </summary>
        private void OptionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FormOption fo = new FormOption();
            DialogResult result = fo.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                Properties.Settings.Default.Save();
                updateTopMostAndOpacity(true);
            }
            else
            {
                Properties.Settings.Default.Reload();
            }
        }

        /// <summary>
        /// Flips the setting in memory only. The form's TopMost and Opacity pick up the change at
        /// the next activation or deactivation.
        /// </summary>
        private void toolStripButtonTopMost_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.TopMost = !Properties.Settings.Default.TopMost;
            toolStripButtonTopMost.Checked = Properties.Settings.Default.TopMost;
        }

        private void toolStripButtonSyncScroll_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.SyncScroll = !Properties.Settings.Default.SyncScroll;
            toolStripButtonSyncScroll.Checked = Properties.Settings.Default.SyncScroll;
        }

        private void toolStripButtonFill_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.FillDiffIndicator = !Properties.Settings.Default.FillDiffIndicator;
            toolStripButtonFill.Checked = Properties.Settings.Default.FillDiffIndicator;
        }

        /// <summary>
        /// Keeps the toolbar buttons' checked state in step with these three settings whenever they
        /// change.
        /// </summary>
        private void Default_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "TopMost":
                    toolStripButtonTopMost.Checked = Properties.Settings.Default.TopMost;
                    break;
                case "SyncScroll":
                    toolStripButtonSyncScroll.Checked = Properties.Settings.Default.SyncScroll;
                    break;
                case "FillDiffIndicator":
                    toolStripButtonFill.Checked = Properties.Settings.Default.FillDiffIndicator;
                    break;
            }
        }

        private void buttonRefOld_Click(object sender, EventArgs e)
        {
            DialogResult result = openFileDialog.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                this.textBoxOld.Text = openFileDialog.FileName;
            }
        }

        private void buttonRefNew_Click(object sender, EventArgs e)
        {
            DialogResult result = openFileDialog.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                this.textBoxNew.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// Accepts only file drops, shown as a copy.
        /// </summary>
        private void textBox_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// The first dropped path goes to the box it was dropped on, and a second path goes to the
        /// other box. Dropping a.xlsx and b.xlsx on the new box gives new = a.xlsx and old =
        /// b.xlsx; further paths are ignored.
        /// </summary>
        private void textBox_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] fileNames = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (fileNames != null && fileNames.Length > 0)
                {
                    ((TextBox)sender).Text = fileNames[0];
                    if (fileNames.Length > 1)
                    {
                        if (sender == this.textBoxNew)
                        {
                            this.textBoxOld.Text = fileNames[1];
                        }
                        else if (sender == this.textBoxOld)
                        {
                            this.textBoxNew.Text = fileNames[1];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wheel movement not yet turned into whole scroll lines, carried over between events.
        /// </summary>
        private float wheelDelta = 0;

        /// <summary>
        /// Converts wheel movement into scroll lines and changes the inactive opacity by a
        /// twentieth per line, clamped to 0.2 through 0.8. With a delta of 120 per notch and 3
        /// lines per notch, one notch up gives count 3 and raises 0.75 to 0.9, which is clamped to
        /// 0.8. It acts only while the form is topmost and not fully opaque.
        /// </summary>
        private void statusStrip_MouseWheel(object sender, MouseEventArgs e)
        {
            wheelDelta += e.Delta;
            float wheelNotches = wheelDelta / SystemInformation.MouseWheelScrollDelta;
            int count = (int)(SystemInformation.MouseWheelScrollLines * wheelNotches);
            if (count != 0)
            {
                if (this.TopMost && Opacity < 1)
                {
                    opacity += count / 20d;
                    if (opacity > 0.8)
                    {
                        opacity = 0.8;
                    }
                    else if (opacity < 0.2)
                    {
                        opacity = 0.2;
                    }
                    Opacity = opacity;
                }
                // The accumulator is reset after any whole line, even when opacity was not
                // changed, and the fractional remainder is dropped.
                wheelDelta = 0;
            }
        }

        /// <summary>
        /// With the TopMost setting on, the form is topmost; it is fully opaque while active and
        /// uses the opacity field while inactive. With the setting off, the form is neither topmost
        /// nor transparent.
        /// </summary>
        private void updateTopMostAndOpacity(bool active)
        {
            if (Properties.Settings.Default.TopMost)
            {
                this.TopMost = true;
                if (active)
                {
                    this.Opacity = 1;
                }
                else
                {
                    this.Opacity = opacity;
                }
            }
            else
            {
                this.TopMost = false;
                this.Opacity = 1;
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            updateTopMostAndOpacity(true);
            base.OnActivated(e);
        }

        /// <summary>
        /// Dimming is skipped while a modal dialog is open, so the form stays opaque behind its own
        /// dialogs.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            if (!enterModal)
                updateTopMostAndOpacity(false);
            base.OnDeactivate(e);
        }

        private bool enterModal = false;

        private void Application_LeaveThreadModal(object sender, EventArgs e)
        {
            this.enterModal = false;
        }

        private void Application_EnterThreadModal(object sender, EventArgs e)
        {
            this.enterModal = true;
        }

        /// <summary>
        /// Maps a diff type to its resource text; None and any other value give an empty string.
        /// </summary>
        private static string getDiffTypeText(DiffType diffType)
        {
            switch (diffType)
            {
                case DiffType.Add:
                    return Properties.Resources.Add;
                case DiffType.Delete:
                    return Properties.Resources.Delete;
                case DiffType.Modify:
                    return Properties.Resources.Modify;
            }
            return string.Empty;
        }

        /// <summary>
        /// Closes each workbook still open without saving and quits Excel, each step in its own
        /// try, so one failure does not skip the rest. It then runs two collect-and-finalize
        /// passes; the second pass collects objects that became unreachable only after the first
        /// pass's finalizers had run.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.workbookOld != null)
                    {
                        if (isExistWorkbook(this.workbookOld))
                        {
                            this.workbookOld.Close(false, Type.Missing, Type.Missing);
                        }
                        this.workbookOld = null;
                    }
                }
                catch (Exception e)
                {
                    if (e.GetType() == typeof(System.SystemException))
                    {
                        throw;
                    }
                    else if (e.GetType() == typeof(Exception))
                    {
                        throw;
                    }
                }
                try
                {
                    if (this.workbookNew != null)
                    {
                        if (isExistWorkbook(this.workbookNew))
                        {
                            this.workbookNew.Close(false, Type.Missing, Type.Missing);
                        }
                        this.workbookNew = null;
                    }
                }
                catch (Exception e)
                {
                    if (e.GetType() == typeof(System.SystemException))
                    {
                        throw;
                    }
                    else if (e.GetType() == typeof(Exception))
                    {
                        throw;
                    }
                }
                try
                {
                    if (this.xlsApp != null)
                    {
                        this.xlsApp.Quit();
                        this.xlsApp = null;
                    }
                }
                catch (Exception e)
                {
                    if (e.GetType() == typeof(System.SystemException))
                    {
                        throw;
                    }
                    else if (e.GetType() == typeof(Exception))
                    {
                        throw;
                    }
                }
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
